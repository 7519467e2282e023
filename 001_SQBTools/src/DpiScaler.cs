using System.Drawing;

/// <summary>
/// Scales sizes designed at 96 dpi to the screen's dpi.
/// </summary>
internal static class DpiScaler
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

	public static int ScaleLength(int value)
	{
		return (int)(value * Scale + 0.5f);
	}

	public static Size ScaleSize(Image image)
	{
		return new Size(ScaleLength(image.Width), ScaleLength(image.Height));
	}
}
