/*
 * Captures a form's normal-state size and position, its window state and its screen, stores them
 * as values under a per-user registry key, and restores them later. A placement built from a form
 * is written with Save. Load reads the key back into a new instance, and ApplyToForm then sizes
 * and places the form, clamped to the screen's working area. Positions are kept relative to the
 * working area's top-left corner and tied to the screen's device name, so a window reopens on the
 * same monitor while that monitor exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;

internal sealed class WindowPlacement
{
	private Screen screen;
	private FormWindowState windowState;
	/// <summary>
	/// True only after Load finds a saved record with positive width and height; ApplyToForm does
	/// nothing otherwise.
	/// </summary>
	private bool saved;
	private Point location = Point.Empty;
	private Size size = Size.Empty;

	public WindowPlacement()
	{
	}

	public WindowPlacement(Form form)
	{
		if (form == null)
		{
			throw new ArgumentNullException("form");
		}

		// For maximized or minimized forms, RestoreBounds holds the normal-state rectangle, so
		// that rectangle is what gets saved.
		if (form.WindowState != FormWindowState.Normal) {
			this.location = form.RestoreBounds.Location;
			this.size = form.RestoreBounds.Size;
		}
		else {
			this.location = form.Location;
			this.size = form.Size;
		}

		windowState = form.WindowState;
		screen = Screen.FromControl(form);
	}

	public void Save(string keyPath, bool includePosition)
	{
		EnsureKey(keyPath);
		WriteBool(keyPath, "Saved", true);
		WriteInt(keyPath, "Width", this.size.Width);
		WriteInt(keyPath, "Height", this.size.Height);
		if (includePosition) {
			// X and Y are stored relative to the working area. For example, a form at (2020, 100)
			// on a screen whose working area starts at (1920, 0) saves (100, 100).
			WriteString(keyPath, "Screen", StripControlChars(screen.DeviceName));
			WriteInt(keyPath, "X", this.location.X - this.screen.WorkingArea.Left);
			WriteInt(keyPath, "Y", this.location.Y - this.screen.WorkingArea.Top);
			// A minimized window is saved as Normal, so it never reopens minimized.
			if (this.windowState == FormWindowState.Minimized) {
				WriteInt(keyPath, "State", (int)FormWindowState.Normal);
			} else {
				WriteInt(keyPath, "State", (int)this.windowState);
			}
		}
	}

	public static WindowPlacement Load(string keyPath, bool includePosition, Form form)
	{
		WindowPlacement placement = new WindowPlacement();
		// The key is created first because the read helpers open it and assume it exists.
		EnsureKey(keyPath);
		bool wasSaved = ReadBool(keyPath, "Saved", false);
		if (!wasSaved) {
			return placement;
		}
		placement.Saved = true;
		int width = ReadInt(keyPath, "Width", -1);
		int height = ReadInt(keyPath, "Height", -1);
		// A missing or non-positive size clears Saved, so ApplyToForm leaves the form unchanged.
		if ((width > 0) && (height > 0)) {
			placement.Size = new Size(width, height);
		} else {
			placement.Saved = false;
		}

		if (includePosition) {
			int x = ReadInt(keyPath, "X", 0);
			int y = ReadInt(keyPath, "Y", 0);
			placement.Location = new Point(x, y);
			string screenName = ReadString(keyPath, "Screen", "");
			if (screenName.Length > 0) {
				foreach (Screen s in Screen.AllScreens) {
					if (StripControlChars(s.DeviceName).Equals(screenName)) {
						placement.screen = s;
						break;
					}
				}
			}
			// A saved screen name that matches no current monitor falls back to the primary
			// screen.
			if (placement.screen == null) {
				placement.screen = Screen.PrimaryScreen;
			}
			placement.WindowState = (FormWindowState)ReadInt(keyPath, "State", 0);
		}
		else if (form != null) {
			// Without position data, the screen only bounds the size clamp in ApplyToForm.
			placement.screen = Screen.FromControl(form);
		} else {
			placement.screen = Screen.PrimaryScreen;
		}
		return placement;
	}

	private static string StripControlChars(string text)
	{
		StringBuilder builder = new StringBuilder();
		string source = text;
		// Keeps only the characters before the first control character, so a device name followed
		// by a NUL and padding compares as just the name.
		for (int i = 0; i < source.Length; i++) {
			char c = source[i];
			if (char.IsControl(c)) {
				break;
			}
			builder.Append(c);
		}
		return builder.ToString();
	}

	public bool Saved
	{
		get { return this.saved; }
		set { this.saved = value; }
	}

	public Point Location
	{
		get { return this.location; }
		set { this.location = value; }
	}

	public Size Size
	{
		get { return this.size; }
		set { this.size = value; }
	}

	public FormWindowState WindowState
	{
		get { return this.windowState; }
		set { this.windowState = value; }
	}

	public void ApplyToForm(Form form)
	{
		if (form == null) {
			throw new ArgumentNullException("form");
		}

		if (!this.saved) {
			return;
		}

		int width = this.Size.Width;
		int height = this.Size.Height;
		// Size is first limited to the working area so the window fits on the screen.
		if (width > this.screen.WorkingArea.Width) {
			width = this.screen.WorkingArea.Width;
		}
		if (height > this.screen.WorkingArea.Height) {
			height = this.screen.WorkingArea.Height;
		}

		// A relative location of (0, 0) counts as no location, so only the size is applied.
		if (this.Location != Point.Empty) {
			form.StartPosition = FormStartPosition.Manual;
			// The working-area offset is added back, then the window is pushed inside. For
			// example, with working area left 1920 and right 3840, saved X 1800 and width 300 give
			// left 3720; since 3720 + 300 > 3840, left becomes 3540.
			int left = this.Location.X + this.screen.WorkingArea.Left;
			int top = this.Location.Y + this.screen.WorkingArea.Top;
			if (left < this.screen.WorkingArea.Left) {
				left = this.screen.WorkingArea.Left;
			}
			if (left + width > this.screen.WorkingArea.Right) {
				left = this.screen.WorkingArea.Right - width;
			}
			if (top < this.screen.WorkingArea.Top) {
				top = this.screen.WorkingArea.Top;
			}
			if (top + height > this.screen.WorkingArea.Bottom) {
				top = this.screen.WorkingArea.Bottom - height;
			}
			// The form is set to Normal first so the bounds apply to the restored window; the
			// saved state, which may be Maximized, is applied after.
			form.WindowState = FormWindowState.Normal;
			form.SetDesktopBounds(left, top, width, height);
		} else if (this.Size != Size.Empty) {
			form.Size = new Size(width, height);
		}

		form.WindowState = this.WindowState;
	}

	private static void EnsureKey(string keyPath)
	{
		using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, false)) {
			if (registryKey == null) {
				using (RegistryKey createdKey = Registry.CurrentUser.CreateSubKey(keyPath)) {
					createdKey.Close();
				}
			}
			else {
				registryKey.Close();
			}
		}
	}

	private static int ReadInt(string keyPath, string name, int defaultValue)
	{
		int result;
		using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, false)) {
			// A missing value is first written with the default, so the following read returns it
			// and the registry keeps it.
			if (registryKey.GetValue(name) == null) {
				WindowPlacement.WriteInt(keyPath, name, defaultValue);
			}
			result = (int)registryKey.GetValue(name);
		}
		return result;
	}

	private static void WriteInt(string keyPath, string name, int value)
	{
		using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true)) {
			registryKey.SetValue(name, value);
		}
	}

	internal static bool ReadBool(string keyPath, string name, bool defaultValue)
	{
		bool result;
		using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, false)) {
			if (registryKey.GetValue(name) == null) {
				WindowPlacement.WriteBool(keyPath, name, defaultValue);
			}
			int storedValue;
			if (!int.TryParse(registryKey.GetValue(name).ToString(), out storedValue)) {
				storedValue = (defaultValue ? 1 : 0);
			}
			// Only a stored 1 reads as true; a value that is not a number falls back to the
			// default.
			result = (storedValue == 1);
		}
		return result;
	}

	private static void WriteBool(string keyPath, string name, bool value)
	{
		using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true)) {
			// Booleans are stored as the integers 1 and 0, which ReadBool parses back.
			registryKey.SetValue(name, value ? 1 : 0);
		}
	}

	internal static string ReadString(string keyPath, string name, string defaultValue)
	{
		string result;
		using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, false)) {
			if (registryKey.GetValue(name) == null) {
				WindowPlacement.WriteString(keyPath, name, defaultValue);
			}
			result = registryKey.GetValue(name).ToString();
		}
		return result;
	}

	internal static void WriteString(string keyPath, string name, string value)
	{
		using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true)) {
			registryKey.SetValue(name, value);
		}
	}
}
