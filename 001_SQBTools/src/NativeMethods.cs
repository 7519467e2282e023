using System;
using System.Runtime.InteropServices;

/// <summary>
/// The user32 calls behind WindowMenu and HiddenMenuWindow.
/// </summary>
internal static class NativeMethods
{
	// GetSystemMenu: the window's system menu; revert restores the default menu
	[DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
	public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

	[DllImport("user32.dll", EntryPoint = "PostMessage")]
	public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
}
