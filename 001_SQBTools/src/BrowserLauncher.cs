using System;
using System.ComponentModel;
using System.Diagnostics;

/// <summary>
/// Opens a web address in the user's browser.
/// </summary>
internal static class BrowserLauncher
{
	/// <summary>
	/// Throws ArgumentOutOfRangeException when the address is not an absolute http(s) or file
	/// address, or when no browser could be started for it.
	/// </summary>
	public static void Open(string url)
	{
		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri) ||
			(uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeFile))
		{
			throw new ArgumentOutOfRangeException("url", url, "Not a web address");
		}
		try
		{
			Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
		}
		catch (Win32Exception ex)
		{
			throw new ArgumentOutOfRangeException("url", url, ex.Message);
		}
	}
}
