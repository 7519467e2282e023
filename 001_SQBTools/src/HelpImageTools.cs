using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Colour matrices that give an image its disabled (greyed, faded) and hover (brightened) looks.
/// </summary>
internal static class HelpImageTools
{
	public static ColorMatrix GetDisabledMatrix()
	{
		// Luminance weights to grey, with alpha halved.
		return new ColorMatrix(new float[][]
		{
			new float[] { 0.299f, 0.299f, 0.299f, 0, 0 },
			new float[] { 0.587f, 0.587f, 0.587f, 0, 0 },
			new float[] { 0.114f, 0.114f, 0.114f, 0, 0 },
			new float[] { 0, 0, 0, 0.5f, 0 },
			new float[] { 0, 0, 0, 0, 1 }
		});
	}

	public static ColorMatrix GetHoverMatrix()
	{
		ColorMatrix matrix = new ColorMatrix();
		matrix.Matrix40 = 0.15f;
		matrix.Matrix41 = 0.15f;
		matrix.Matrix42 = 0.15f;
		return matrix;
	}

	// Attributes for drawing an image disabled
	public static ImageAttributes GetDisabledAttributes()
	{
		ImageAttributes attributes = new ImageAttributes();
		attributes.SetColorMatrix(GetDisabledMatrix());
		return attributes;
	}

	/// <summary>
	/// A copy of the image drawn through the matrix; null for a null image.
	/// </summary>
	public static Image ApplyColorMatrix(Image image, ColorMatrix matrix)
	{
		if (image == null)
		{
			return null;
		}
		Bitmap result = new Bitmap(image.Width, image.Height);
		using (Graphics graphics = Graphics.FromImage(result))
		using (ImageAttributes attributes = new ImageAttributes())
		{
			attributes.SetColorMatrix(matrix);
			graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
		}
		return result;
	}
}
