using System.Drawing;

/// <summary>
/// Scales sizes designed at 96 dpi to the screen's dpi.
/// </summary>
internal static class cM
{
	private static float scale;

	private static float Scale
	{
		get
		{
			if (scale == 0)
			{
				using (Graphics graphics = Graphics.FromHwnd(System.IntPtr.Zero))
				{
					scale = graphics.DpiX / 96f;
				}
			}
			return scale;
		}
	}

	// Scales a length
	public static int a(int value)
	{
		return (int)(value * Scale + 0.5f);
	}

	// The image's size, scaled
	public static Size a(Image image)
	{
		return new Size(a(image.Width), a(image.Height));
	}
}
