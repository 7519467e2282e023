using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A message with its image above it, both centred in the label.
/// </summary>
internal class ImageMessageLabel : Label
{
	public ImageMessageLabel()
	{
		ImageAlign = ContentAlignment.MiddleCenter;
		TextAlign = ContentAlignment.MiddleCenter;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		// Without an image, the label paints as usual.
		if (Image == null)
		{
			base.OnPaint(e);
			return;
		}
		Size textSize = TextRenderer.MeasureText(e.Graphics, Text, Font, new Size(Width, 0), TextFormatFlags.WordBreak);
		// The block is centred with a 6-pixel gap: Height 100, image 32 and text 20 give top
		// (100-32-6-20)/2 = 21. If the content is taller, top goes negative and the image is
		// clipped.
		int top = (Height - Image.Height - 6 - textSize.Height) / 2;
		e.Graphics.DrawImage(Image, (Width - Image.Width) / 2, top, Image.Width, Image.Height);
		Rectangle textBounds = new Rectangle(0, top + Image.Height + 6, Width, textSize.Height);
		TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);
	}
}
