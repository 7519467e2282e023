/*
 * Pairs a value with an image for list display. The text comes from the value's ToString, and a
 * missing image falls back to a shared blank 16x16 bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;

internal class ImageItem
{
	private object value;

	private Image icon;

	private static readonly Image blankIcon = new Bitmap(16, 16, PixelFormat.Format32bppArgb);

	public ImageItem(object value, Image image)
	{
		this.value = value;
		this.icon = image;
	}

	public object Value
	{
		get { return this.value; }
		set { this.value = value; }
	}

	public Image Icon
	{
		get
		{
			if (this.icon != null)
			{
				return this.icon;
			}
			return blankIcon;
		}
		set { this.icon = value; }
	}

	public override string ToString()
	{
		return this.Value.ToString();
	}
}
