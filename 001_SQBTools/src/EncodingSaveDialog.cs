/*
 * Shows a Windows save-as dialog through comdlg32, adds a label and an encoding combo box beneath
 * the dialog's own fields, and reads the chosen file name and encoding back. ShowSaveDialog fills
 * the native structure from the properties and passes HookProc as its hook. The hook centres and
 * enlarges the dialog, creates the two controls and selects the current encoding in the combo. It
 * copies the combo selection back on one notification and destroys the controls on another
 * message. When comdlg32 cannot be loaded, a SaveFileDialog whose file types are the encodings is
 * shown instead. AnimatedSpinner steps a shared frame index on a timer and asks the controls that
 * drew it since the last step to repaint those areas.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZalriLio.Shared.Controls.Spinner;

/// <summary>
/// Holds the settings between ShowSaveDialog calls; FileName and SelectedEncoding carry both the
/// input and the result.
/// </summary>
internal class EncodingSaveDialog
{
	/// <summary>
	/// Laid out field by field to match the native save-dialog structure; StructSize is taken from
	/// its marshalled size, and the last three int fields are the 12 bytes cut off on non-NT
	/// platforms.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	private struct OpenFileName
	{
		public int StructSize;

		public nint OwnerHandle;

		public int Instance;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string Filter;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string CustomFilter;

		public int MaxCustomFilter;

		public int FilterIndex;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string File;

		public int MaxFile;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string FileTitle;

		public int MaxFileTitle;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string InitialDirectoryPath;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string Title;

		public int Flags;

		public short FileOffset;

		public short FileExtension;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string DefaultExtensionPath;

		public int CustomData;

		public DialogHook Hook;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string TemplateName;

		public int Reserved1;

		public int Reserved2;

		public int FlagsEx;
	}

	private struct WinRect
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;
	}

	private struct ClientPoint
	{
		public int X;

		public int Y;
	}

	private delegate nint DialogHook(nint hdlg, int msg, int wParam, int lParam);

	/// <summary>
	/// Read from the notification's lParam in HookProc; only Code is used, to pick out one
	/// notification code.
	/// </summary>
	private struct NotifyHeader
	{
		public int HwndFrom;

		public int IdFrom;

		public int Code;
	}

	/// <summary>
	/// Monitor the dialog is centred on. It is set from the active form in ShowSaveDialog and
	/// otherwise kept from an earlier call; the primary screen is used while it is null.
	/// </summary>
	private Screen screen;

	[DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern bool GetSaveFileName(ref OpenFileName openFileName);

	[DllImport("Comdlg32.dll")]
	private static extern int CommDlgExtendedError();

	[DllImport("user32.dll")]
	private static extern bool SetWindowPos(nint hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint wFlags);

	[DllImport("user32.dll")]
	private static extern bool GetWindowRect(nint hWnd, ref WinRect rect);

	[DllImport("user32.dll")]
	private static extern nint GetParent(nint hWnd);

	[DllImport("user32.dll", CharSet = CharSet.Ansi)]
	private static extern bool SetWindowTextA(nint hWnd, string text);

	[DllImport("user32.dll")]
	private static extern nint SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern nint SendMessage(nint hWnd, int msg, nint wParam, string lParam);

	[DllImport("user32.dll")]
	private static extern bool DestroyWindow(nint hWnd);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern nint GetDlgItem(nint hDlg, int nIDDlgItem);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern nint CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, uint dwStyle, int x, int y, int nWidth, int nHeight, nint hWndParent, nint hMenu, nint hInstance, nint lpParam);

	[DllImport("user32.dll")]
	private static extern bool ScreenToClient(nint hWnd, ref ClientPoint point);

	/// <summary>
	/// Handles of the controls HookProc creates; 0 means not created, so the teardown branch skips
	/// them.
	/// </summary>
	private nint labelHandle = 0;

	private nint comboHandle = 0;

	private string filter = "";

	private string defaultExtension = "";

	private string initialDirectory = "";

	private string fileName = "";

	/// <summary>
	/// The combo index and this value are the same number: the combo is selected with
	/// (int)selectedEncoding and its index is read back by casting.
	/// </summary>
	private EncodingKind selectedEncoding;

	private nint HookProc(nint dialog, int message, int wParam, int lParam)
	{
		switch (message)
		{
		// Teardown branch: destroys the added controls when their handles are set.
		case 2:
			if (comboHandle != 0)
			{
				DestroyWindow(comboHandle);
			}
			if (labelHandle != 0)
			{
				DestroyWindow(labelHandle);
			}
			break;
		// Notification branch: only on code -606 is the combo's current index stored, so
		// SelectedEncoding holds the index the combo had at that notification.
		case 78:
		{
			NotifyHeader header = (NotifyHeader)Marshal.PtrToStructure(new IntPtr(lParam), typeof(NotifyHeader));
			if (header.Code == -606)
			{
				selectedEncoding = (EncodingKind)(int)SendMessage(comboHandle, 327, 0, 0);
			}
			break;
		}
		// Setup branch: the hook receives a child dialog, so its parent is the visible window that
		// gets moved and searched for items.
		case 272:
		{
			Rectangle bounds = (screen ?? Screen.PrimaryScreen).Bounds;
			WinRect rect = default(WinRect);
			nint parent = GetParent(dialog);
			GetWindowRect(parent, ref rect);
			// Centres on the chosen monitor: for bounds 0..1920 and a dialog 800 wide, x = (1920 +
			// 0 - 800) / 2 = 560; y is worked out the same way.
			int x = (bounds.Right + bounds.Left - (rect.Right - rect.Left)) / 2;
			int y = (bounds.Bottom + bounds.Top - (rect.Bottom - rect.Top)) / 2;
			// The height grows by 32 pixels to make room for the label and combo placed below the
			// existing fields.
			SetWindowPos(parent, 0, x, y, rect.Right - rect.Left, rect.Bottom - rect.Top + 32, 4u);
			// The label goes 12 pixels under the bottom-left corner of item 1089, after converting
			// that corner from screen to the parent's client coordinates.
			nint fileNameItem = GetDlgItem(parent, 1089);
			GetWindowRect(fileNameItem, ref rect);
			ClientPoint point = default(ClientPoint);
			point.X = rect.Left;
			point.Y = rect.Bottom;
			ScreenToClient(parent, ref point);
			nint label = CreateWindowEx(0, "STATIC", "mylabel", 1342242816u, point.X, point.Y + 12, 200, 100, parent, 0, 0, 0);
			SetWindowTextA(label, LocalizedText.GetString("LBL_ENCODING"));
			// The font of item 1089 is copied to both new controls so their text matches the
			// dialog's.
			nint font = SendMessage(fileNameItem, 49, 0, 0);
			SendMessage(label, 48, font, 0);
			// The combo sits 8 pixels below item 1136 and spans that item's left-to-right width,
			// with both corners converted to client coordinates.
			nint fileTypeItem = GetDlgItem(parent, 1136);
			GetWindowRect(fileTypeItem, ref rect);
			point = default(ClientPoint);
			point.X = rect.Left;
			point.Y = rect.Bottom;
			ScreenToClient(parent, ref point);
			ClientPoint topRight = default(ClientPoint);
			topRight.X = rect.Right;
			topRight.Y = rect.Top;
			ScreenToClient(parent, ref topRight);
			nint combo = CreateWindowEx(0, "ComboBox", "mycombobox", 1342243331u, point.X, point.Y + 8, topRight.X - point.X, 100, parent, 0, 0, 0);
			SendMessage(combo, 48, font, 0);
			string utf8 = LocalizedText.GetString("ENCODING_UTF8");
			string utf8Preamble = LocalizedText.GetString("ENCODING_UTF8PREAMBLE");
			string unicode = LocalizedText.GetString("ENCODING_UNICODE");
			string ascii = LocalizedText.GetString("ENCODING_ASCII");
			// The order of these four adds fixes which combo index each name has; selectedEncoding
			// is used as that index in both directions.
			SendMessage(combo, 323, 0, utf8);
			SendMessage(combo, 323, 0, utf8Preamble);
			SendMessage(combo, 323, 0, unicode);
			SendMessage(combo, 323, 0, ascii);
			SendMessage(combo, 334, (int)selectedEncoding, 0);
			// The handles are stored only after setup, so the teardown branch can destroy them.
			labelHandle = label;
			comboHandle = combo;
			break;
		}
		}
		return 0;
	}

	public string DefaultExtension
	{
		get
		{
			return defaultExtension;
		}
		set
		{
			defaultExtension = value;
		}
	}

	public string InitialDirectory
	{
		get
		{
			return initialDirectory;
		}
		set
		{
			initialDirectory = value;
		}
	}

	public string Filter
	{
		get
		{
			return filter;
		}
		set
		{
			filter = value;
		}
	}

	public string FileName
	{
		get
		{
			return fileName;
		}
		set
		{
			fileName = value;
		}
	}

	public EncodingKind SelectedEncoding
	{
		get
		{
			return selectedEncoding;
		}
		set
		{
			selectedEncoding = value;
		}
	}

	/// <summary>
	/// Returns OK with FileName updated, Cancel when the user closes the dialog, and throws when
	/// comdlg32 reports an extended error.
	/// </summary>
	public DialogResult ShowSaveDialog()
	{
		OpenFileName openFileName = default(OpenFileName);
		openFileName.StructSize = Marshal.SizeOf(openFileName);
		// The filter becomes null-separated pairs with a trailing null; for example, "Text|*.txt"
		// becomes "Text\0*.txt\0".
		openFileName.Filter = filter.Replace('|', '\0') + "\0";
		// The 512 padding spaces give the dialog room to write the chosen path; MaxFile and
		// MaxFileTitle report those lengths.
		openFileName.File = fileName + new string(' ', 512);
		openFileName.MaxFile = openFileName.File.Length;
		openFileName.FileTitle = Path.GetFileName(fileName) + new string(' ', 512);
		openFileName.MaxFileTitle = openFileName.FileTitle.Length;
		openFileName.Title = LocalizedText.GetString("LBL_SAVEAS");
		openFileName.DefaultExtensionPath = defaultExtension;
		openFileName.InitialDirectoryPath = initialDirectory;
		if (Form.ActiveForm != null)
		{
			openFileName.OwnerHandle = Form.ActiveForm.Handle;
			screen = Screen.FromControl(Form.ActiveForm);
		}
		openFileName.Flags = 591910;
		// HookProc is bound to this instance, so the hook reads and writes this object's fields
		// during the call.
		openFileName.Hook = HookProc;
		if (Environment.OSVersion.Platform != PlatformID.Win32NT)
		{
			// On non-NT platforms, drops the trailing 12 bytes, which are the three final int
			// fields, from the reported size.
			openFileName.StructSize -= 12;
		}
		bool saved;
		try
		{
			saved = GetSaveFileName(ref openFileName);
		}
		catch (TypeLoadException)
		{
			// No comdlg32 (Mono off Windows): the managed dialog, with the encodings as its file types.
			return ShowManagedSaveDialog();
		}
		if (!saved)
		{
			// A zero extended error means the user cancelled rather than a failure.
			int error = CommDlgExtendedError();
			if (error != 0)
			{
				throw new ApplicationException("Couldn't show file open dialog - " + error);
			}
			return DialogResult.Cancel;
		}
		// The path the dialog wrote into the padded buffer replaces the input name.
		fileName = openFileName.File;
		return DialogResult.OK;
	}

	/// <summary>
	/// A SaveFileDialog offering the encodings of the native dialog's combo box, in EncodingKind
	/// order, each for the first pattern of the filter.
	/// </summary>
	private DialogResult ShowManagedSaveDialog()
	{
		// The pattern is the second filter segment: "Scripts|*.sql|All|*.*" gives "*.sql", and a
		// filter without '|' gives "*.*".
		string[] parts = filter.Split('|');
		string pattern = parts.Length > 1 ? parts[1] : "*.*";
		string types = "";
		foreach (string name in new string[] { "ENCODING_UTF8", "ENCODING_UTF8PREAMBLE", "ENCODING_UNICODE", "ENCODING_ASCII" })
		{
			// Each encoding becomes one file type using the same pattern, such as "name
			// (*.sql)|*.sql"; the types are joined with '|'.
			types += (types.Length == 0 ? "" : "|") + LocalizedText.GetString(name) + " (" + pattern + ")|" + pattern;
		}
		using (SaveFileDialog dialog = new SaveFileDialog())
		{
			dialog.Title = LocalizedText.GetString("LBL_SAVEAS");
			dialog.Filter = types;
			// FilterIndex is 1-based, so encoding value 0 selects the first type; after OK it is
			// mapped back with -1.
			dialog.FilterIndex = (int)selectedEncoding + 1;
			dialog.FileName = fileName;
			dialog.InitialDirectory = initialDirectory;
			dialog.DefaultExt = defaultExtension;
			if (dialog.ShowDialog(Form.ActiveForm) != DialogResult.OK)
			{
				return DialogResult.Cancel;
			}
			fileName = dialog.FileName;
			selectedEncoding = (EncodingKind)(dialog.FilterIndex - 1);
			return DialogResult.OK;
		}
	}
}
/// <summary>
/// Cycles through a list of frames on a timer. Speed sets both direction and rate, and each step
/// notifies ImageChanged subscribers and repaints the areas recorded by DrawSpinner.
/// </summary>
[ToolboxBitmap(typeof(AnimatedSpinner), "Spinner.png")]
internal class AnimatedSpinner : Component
{
	/// <summary>
	/// Frame position, kept in 0..Count-1 by PerformSpin and read under syncRoot.
	/// </summary>
	private int imageIndex;

	private readonly object syncRoot;

	private static readonly Image[] defaultImages;

	private EventHandler imageChanged;

	private IContainer components;

	protected Timer SpinTimer;

	private int period = 50;

	private float speed = 1f;

	private bool running = true;

	/// <summary>
	/// The area drawn per control since the last step, locked on itself; InvalidateRegions empties
	/// it and repaints those areas.
	/// </summary>
	private readonly Dictionary<Control, Region> invalidRegions = new Dictionary<Control, Region>();

	protected int Period
	{
		[DebuggerStepThrough]
		get
		{
			return period;
		}
		[DebuggerStepThrough]
		set
		{
			period = value;
			UpdateTimer();
		}
	}

	/// <summary>
	/// Synchronized locks the instance, so adding and removing handlers cannot race each other.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddImageChanged(EventHandler value)
	{
		imageChanged = (EventHandler)Delegate.Combine(imageChanged, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveImageChanged(EventHandler value)
	{
		imageChanged = (EventHandler)Delegate.Remove(imageChanged, value);
	}

	public AnimatedSpinner()
	{
		syncRoot = new object();
		InitializeComponent();
	}

	public AnimatedSpinner(IContainer container)
	{
		syncRoot = new object();
		container.Add(this);
		InitializeComponent();
	}

	protected virtual IList<Image> Images => defaultImages;

	public virtual Image StoppedImage => Images[0];

	public Image CurrentImage
	{
		get
		{
			lock (syncRoot)
			{
				IList<Image> images = Images;
				// The modulo keeps the index valid if Images is overridden with a list shorter
				// than the stored index.
				return images[imageIndex % images.Count];
			}
		}
	}

	/// <summary>
	/// Interval and Speed are two views of one setting. With Period 50, setting Interval to 100
	/// gives Speed 0.5, and UpdateTimer turns that back into a 100 ms timer; an Interval of 0 stops
	/// the spinner.
	/// </summary>
	public int Interval
	{
		get
		{
			if (Speed != 0f)
			{
				return SpinTimer.Interval;
			}
			return 0;
		}
		set
		{
			Speed = (value != 0) ? ((float)Period / (float)value) : 0f;
		}
	}

	public float Speed
	{
		get
		{
			return speed;
		}
		set
		{
			// Magnitudes up to 16 are accepted; the sign sets the direction in PerformSpin.
			if (Math.Abs(value) > 16f)
			{
				throw new ArgumentException("Magnitude of speed too large.");
			}
			speed = value;
			UpdateTimer();
		}
	}

	public bool Running
	{
		get
		{
			return running;
		}
		set
		{
			running = value;
			UpdateTimer();
		}
	}

	/// <summary>
	/// Disables the timer at design time, when stopped or at Speed 0; otherwise the timer interval
	/// is Period divided by the speed's magnitude.
	/// </summary>
	protected void UpdateTimer()
	{
		if (base.DesignMode || !Running || Speed == 0f)
		{
			SpinTimer.Enabled = false;
			return;
		}
		float value = Math.Abs((float)Period / Speed);
		int interval;
		try
		{
			// Convert.ToInt32 rounds to nearest, with ties to even: Period 50 at Speed 16 gives
			// 3.125, so 3 ms. Very small speeds that overflow are clamped to int.MaxValue.
			interval = Convert.ToInt32(value);
		}
		catch (OverflowException)
		{
			interval = int.MaxValue;
		}
		// A quotient that rounds to 0, such as Period 5 at Speed 16 (0.3125), is rejected because
		// the timer needs a positive interval.
		if (interval == 0)
		{
			throw new ArgumentException("Speed cannot be set this large.");
		}
		SpinTimer.Interval = interval;
		SpinTimer.Enabled = true;
	}

	/// <summary>
	/// Drops and disposes the area recorded for a control, so the next step does not repaint it.
	/// </summary>
	public void ClearRegion(Control window)
	{
		lock (invalidRegions)
		{
			if (invalidRegions.TryGetValue(window, out var value))
			{
				invalidRegions.Remove(window);
				value.Dispose();
			}
		}
	}

	public void DrawSpinner(Control window, Graphics graphics, Rectangle bounds)
	{
		if (graphics == null)
		{
			throw new ArgumentException("Graphics object was null", "graphics");
		}
		graphics.DrawImage(CurrentImage, bounds);
		// Records the drawn area so the next step invalidates only that area.
		AddInvalidRegion(window, bounds);
	}

	private void AddInvalidRegion(Control window, Rectangle invalid)
	{
		lock (invalidRegions)
		{
			if (!invalidRegions.TryGetValue(window, out var value))
			{
				value = new Region();
				value.MakeEmpty();
				invalidRegions.Add(window, value);
			}
			// Areas that one control draws between steps are merged into a single region.
			value.Union(invalid);
		}
	}

	[Obsolete("Use PerformSpin instead.")]
	public void SpinLegacy(object sender, EventArgs e)
	{
		PerformSpin();
	}

	private void OnTimerTick(object sender, EventArgs e)
	{
		PerformSpin();
	}

	public void PerformSpin()
	{
		lock (syncRoot)
		{
			IList<Image> images = Images;
			// Adding Count before the modulo keeps the result non-negative when running backward:
			// index 0, 12 frames and a negative speed give (0 + 12 - 1) % 12 = 11. Only the sign
			// of speed matters here; its size is handled by the timer interval.
			imageIndex += images.Count + Math.Sign(speed);
			imageIndex %= images.Count;
		}
		OnImageChanged();
		InvalidateRegions();
	}

	private void InvalidateRegions()
	{
		Dictionary<Control, Region> dictionary = null;
		lock (invalidRegions)
		{
			if (invalidRegions.Count > 0)
			{
				// The map is copied and cleared under the lock, so the repaints run without
				// holding it and areas drawn meanwhile start a new batch.
				dictionary = new Dictionary<Control, Region>(invalidRegions);
				invalidRegions.Clear();
			}
		}
		if (dictionary == null)
		{
			return;
		}
		foreach (KeyValuePair<Control, Region> item in dictionary)
		{
			Control window = item.Key;
			Region region = item.Value;
			try
			{
				if (!window.IsHandleCreated)
				{
					continue;
				}
				// Posted with BeginInvoke so Invalidate runs on the control's own thread; the
				// region is disposed there after use.
				MethodInvoker value = delegate
				{
					try
					{
						window.Invalidate(region);
					}
					finally
					{
						region.Dispose();
					}
				};
				window.BeginInvoke(value);
			}
			catch (InvalidOperationException)
			{
			}
		}
	}

	protected virtual void OnImageChanged()
	{
		imageChanged?.Invoke(this, EventArgs.Empty);
	}

	protected override void Dispose(bool disposing)
	{
		// SpinTimer belongs to components, so disposing the container also disposes the timer
		// before the field is cleared.
		if (disposing && components != null)
		{
			components.Dispose();
			if (SpinTimer != null)
			{
				SpinTimer.Dispose();
				SpinTimer = null;
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new Container();
		SpinTimer = new Timer(components);
		SpinTimer.Enabled = true;
		SpinTimer.Interval = 50;
		SpinTimer.Tick += OnTimerTick;
	}

	/// <summary>
	/// Twelve frames shared by all instances unless Images is overridden; frame 0 serves as the
	/// stopped image.
	/// </summary>
	static AnimatedSpinner()
	{
		defaultImages = new Image[12]
		{
			SpinnerImages.Spinner0,
			SpinnerImages.Spinner1,
			SpinnerImages.Spinner2,
			SpinnerImages.Spinner3,
			SpinnerImages.Spinner4,
			SpinnerImages.Spinner5,
			SpinnerImages.Spinner6,
			SpinnerImages.Spinner7,
			SpinnerImages.Spinner8,
			SpinnerImages.Spinner9,
			SpinnerImages.Spinner10,
			SpinnerImages.Spinner11
		};
	}
}
