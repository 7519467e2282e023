/*
 * Shows product help in one of three ways: a compiled CHM file next to the assembly, a web help
 * page, or an in-app viewer for interactive help resources. The static entry points forward to the
 * shared Instance, so every request runs through the virtual methods of whatever type that field
 * holds. Context IDs go to DoShowHelp, which opens the CHM when the file exists and otherwise
 * builds a web address from the assembly title and version. Help URIs go through HandleHelpUri,
 * which turns a numeric suffix into a context ID and any other suffix into a resource ID for
 * ShowInteractiveHelp.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ZalriLio.Shared.Controls.InteractiveHelp;

internal class HelpSystem
{
	/// <summary>
	/// Every static entry point calls into this shared instance; the field is not readonly, so the
	/// type stored here decides which overrides run.
	/// </summary>
	protected static HelpSystem Instance = new HelpSystem();

	/// <summary>
	/// Filled on the first read of ProductWebPath and ChmPath and never cleared, so the assembly is
	/// inspected only once.
	/// </summary>
	private string cachedProductWebPath;

	private string cachedChmPath;

	private HelpResources resourceSource;

	/// <summary>
	/// Maps a resource ID (the part before any '?') to its live viewer. It is read and written only
	/// under syncRoot, because viewers register and unregister from thread-pool threads.
	/// </summary>
	private readonly Dictionary<string, HelpViewerForm> openViewers = new Dictionary<string, HelpViewerForm>();

	private object syncRoot = new object();

	protected HelpSystem()
	{
	}

	public static void ShowHelp(Control parent, long contextHelpId)
	{
		HelpSystem.Instance.DoShowHelp(parent, contextHelpId);
	}

	protected static bool HandleLinkClick(Control caller, string resourceId)
	{
		// The subclass hook gets the first chance; the built-in viewer runs only when the hook
		// returns false.
		return HelpSystem.Instance.OnInteractiveHelpLinkClicked(caller, resourceId) || HelpSystem.Instance.ShowInteractiveHelp(caller, resourceId);
	}

	public static void ForwardHelpUri(object sender, HelpUriEventArgs args)
	{
		HelpSystem.Instance.HandleHelpUri(sender, args);
	}

	protected virtual void DoShowHelp(Control parent, long contextHelpId)
	{
		Log2.Debug("SHC.HelpSystem", "Showing help topic with topic id {0}", new object[]{contextHelpId});
		// The CHM file wins whenever it exists; web help is the fallback.
		if (File.Exists(this.ChmPath)) {
			this.ShowCompiledHelp(parent, contextHelpId);
		} else {
			this.ShowWebHelp(contextHelpId);
		}
	}

	protected virtual bool OnInteractiveHelpLinkClicked(Control caller, string resourceId)
	{
		return false;
	}

	protected bool ShowInteractiveHelp(Control caller, string resourceId)
	{
		if (this.ResourceSource == null) {
			Log2.Warn("SHC.HelpSystem", "Showing interactive help failed, no RresourceManager set for HelpSystem");
			return false;
		}
		string arguments = null;
		// Only a '?' after the first character splits the ID. For example,
		// "Intro?width=400&height=500" gives text "Intro" and arguments "width=400&height=500",
		// while "?x" stays whole.
		int separatorIndex = resourceId.IndexOf('?');
		string text;
		if (separatorIndex > 0) {
			text = resourceId.Substring(0, separatorIndex);
			arguments = resourceId.Substring(separatorIndex + 1);
		} else {
			text = resourceId;
		}
		string resource = this.ResourceSource.GetObject<string>(text);
		if (resource == null) {
			Log2.Warn("SHC.HelpSystem", "Showing informative help failed, no such resource {0}", new object[]{text});
			return false;
		}
		lock (this.syncRoot) {
			HelpViewerForm viewer;
			// A viewer already open for this resource is raised instead of opening a second one.
			// If showing it throws, its entry is dropped and a new viewer is built below.
			if (this.openViewers.TryGetValue(text, out viewer)) {
				try {
					viewer.Show();
					viewer.BringToFront();
					return true;
				} catch (Exception) {
					this.RemoveViewer(viewer);
				}
			}
			HelpRequest request = new HelpRequest(this.ResourceSource, text, caller, Resources.HelpIcon);
			((IHelpRequestLayout)request).Size = new Size(300, 600);
			request.Title = "Help";
			request.ShowOnOwnThread = true;
			this.CustomizeHelpRequest(request, arguments);
			// ShowOnOwnThread is set to true just above, so unless an override clears it, the
			// viewer is created on a thread-pool thread.
			if (request.ShowOnOwnThread) {
				ThreadPoolRunner.QueueRequest(new RequestPair<HelpRequest, string>(request, text), this.ShowQueuedRequest);
			}
			else {
				this.ShowHelpViewer(request, text);
			}
		}
		return true;
	}

	private void ShowHelpViewer(HelpRequest request, string resourceId)
	{
		HelpViewerForm viewer = new HelpViewerForm();
		// Pooled viewers are registered under the resource ID and unregister themselves on Closed
		// or Disposed. Viewers shown on the calling thread are not tracked, so they are never
		// reused.
		if (request.ShowOnOwnThread) {
			viewer.Closed += this.OnViewerClosed;
			viewer.Disposed += this.OnViewerClosed;
			// Win32 HWND_TOPMOST (-1) with SWP_NOSIZE | SWP_NOMOVE (1|2) keeps the viewer above
			// other windows without moving or resizing it; reading Handle creates the window
			// first.
			NativeMethods.SetWindowPos(viewer.Handle, -1, 0, 0, 0, 0, 1u | 2u);
			viewer.LoadRequest(request);
			lock (this.syncRoot) {
				this.openViewers[resourceId] = viewer;
			}
			// ShowDialog keeps this pool thread in a modal loop until the viewer closes.
			viewer.ShowDialog();
			return;
		}

		viewer.LoadRequest(request);
		viewer.Show();
	}

	protected virtual void CustomizeHelpRequest(HelpRequest helpRequest, string linkParameters)
	{
		if (linkParameters == null) {
			return;
		}
		// Splitting on spaces, tabs, '/', '&' and '=' turns "width=400&height=500" into width,
		// 400, height, 500, which gives a 400x500 viewer; a key that is absent keeps its 300 or
		// 600 default.
		string[] array = linkParameters.Split(new char[]{' ', '\t', '/', '&', '='}, StringSplitOptions.RemoveEmptyEntries);
		int width = 300;
		int height = 600;
		for (int i = 0; i < array.Length; i++) {
			if (array[i] == "width") {
				if (i + 1 < array.Length) {
					int.TryParse(array[i + 1], out width);
				}
				// Skips the value token so it is not tested as a key.
				i++;
			}
			if (array[i] == "height") {
				if (i + 1 < array.Length) {
					int.TryParse(array[i + 1], out height);
				}
				i++;
			}
		}
		((IHelpRequestLayout)helpRequest).Size = new Size(width, height);
	}

	private void RemoveViewer(HelpViewerForm viewer)
	{
		// The viewer is looked up by value because the closing form does not carry its key; the
		// loop breaks right after Remove, so the changed dictionary is not enumerated further.
		foreach (KeyValuePair<string, HelpViewerForm> current in this.openViewers) {
			if (current.Value == viewer) {
				this.openViewers.Remove(current.Key);
				break;
			}
		}
	}

	private void OnViewerClosed(object sender, EventArgs e)
	{
		lock (this.syncRoot) {
			this.RemoveViewer((HelpViewerForm)sender);
		}
	}

	protected virtual bool IsDefaultId(long contextHelpId)
	{
		// Both -1 and 0 mean no specific topic, so CHM and web help open at their start page.
		return contextHelpId == -1L || contextHelpId == 0L;
	}

	protected virtual Assembly Assembly
	{
		get
		{
			return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
		}
	}

	protected virtual string AssemblyName
	{
		get
		{
			Assembly assembly = this.Assembly;
			// The result is the title with spaces removed, plus the major version when the title
			// does not end in a digit. For example, title "Data Tool" at version 5.2 gives
			// "DataTool5".
			string text = string.Empty;
			object[] customAttributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			if (customAttributes.Length > 0) {
				AssemblyTitleAttribute assemblyTitleAttribute = customAttributes[0] as AssemblyTitleAttribute;
				if (assemblyTitleAttribute != null) {
					text = assemblyTitleAttribute.Title;
					if (text != null) {
						text = text.Replace(" ", "");
					}
				}
			}
			if (!HelpSystem.EndsWithDigit(text)) {
				text += this.GetAssemblyMajorVersion(assembly);
			}
			return text;
		}
	}

	protected virtual string ProductWebPath
	{
		get
		{
			if (this.cachedProductWebPath == null) {
				string text = string.Empty;
				try {
					// For version 5.2 this gives "help/DataTool5/help_2.aspx". On failure the
					// empty string is cached and never retried.
					text = string.Format("help/{0}/help_{1}.aspx", this.AssemblyName, this.GetAssemblyMinorVersion(this.Assembly));
				}
				catch (Exception ex) {
					Log2.Warn("SHC.HelpSystem", ex, "Could not get assembly info");
				}
				this.cachedProductWebPath = text;
			}
			return this.cachedProductWebPath;
		}
	}

	protected virtual string ChmPath
	{
		get
		{
			if (this.cachedChmPath == null) {
				string text = string.Empty;
				try {
					text = this.AssemblyName + ".CHM";
					// Resolves to the CHM beside the assembly file, such as <dir>/DataTool5.CHM.
					// If this throws, the bare file name or an empty string is cached instead.
					this.cachedChmPath = Path.Combine(Path.GetDirectoryName(this.Assembly.Location), text);
				}
				catch (Exception ex) {
					Log2.Warn("SHC.HelpSystem", ex, "Could not get assembly info");
					this.cachedChmPath = text;
				}
			}
			return this.cachedChmPath;
		}
	}

	private static bool EndsWithDigit(string text)
	{
		bool result = false;
		if (!string.IsNullOrEmpty(text)) {
			result = char.IsDigit(text[text.Length - 1]);
		}
		return result;
	}

	protected virtual string GetAssemblyMinorVersion(Assembly assembly)
	{
		return assembly.GetName().Version.Minor.ToString();
	}

	protected virtual string GetAssemblyMajorVersion(Assembly assembly)
	{
		return assembly.GetName().Version.Major.ToString();
	}

	protected virtual void ShowWebHelp(long contextHelpId)
	{
		string webAddress = string.Format("http://help.vendor.example/{0}?lang=en", this.ProductWebPath);
		if (!this.IsDefaultId(contextHelpId)) {
			// Only a real topic ID is appended as a topic query parameter.
			webAddress = string.Format("{0}&topic={1}", webAddress, contextHelpId);
		}
		this.StartWebPage(webAddress);
	}

	protected virtual void HandleHelpUri(object sender, HelpUriEventArgs args)
	{
		// A handler that already set Handled wins, and only URIs under the interactive-help prefix
		// are processed.
		if (!args.Handled) {
			string text = args.Uri.ToString();
			if (text.StartsWith("http://ih.vendor.example/")) {
				string suffix = text.Substring("http://ih.vendor.example/".Length);
				long id;
				// A numeric suffix is a context help ID. Anything else is a resource ID, possibly
				// with "?" arguments, and it needs a Control sender to act as the caller.
				if (long.TryParse(suffix, out id)) {
					HelpSystem.ShowHelp(null, id);
					args.Handled = true;
					return;
				}
				Control control = sender as Control;
				if (control != null) {
					args.Handled = HelpSystem.HandleLinkClick(control, suffix);
				}
			}
		}
	}

	protected virtual void StartWebPage(string webAddress)
	{
		try {
			BrowserLauncher.Open(webAddress);
		}
		catch (ArgumentOutOfRangeException ex) {
			MessageBox.Show(string.Format(Resources.WebPageErrorFormat, webAddress, ex.ToString()), Resources.WebPageErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	protected virtual void ShowCompiledHelp(Control parent, long contextHelpId)
	{
		string chmPath = this.ChmPath;
		// Without a parent, FindParentForm supplies one; when no form is open at all, help falls
		// back to the web.
		parent = (parent ?? HelpSystem.FindParentForm());
		if (parent == null) {
			Log2.Debug("SHC.HelpSystem", "Could not find parent form for CHM help '{0}', falling back to web", new object[]{this.ChmPath});
			this.ShowWebHelp(contextHelpId);
			return;
		}
		if (this.IsDefaultId(contextHelpId)) {
			Help.ShowHelp(parent, chmPath);
			return;
		}
		Help.ShowHelp(parent, chmPath, HelpNavigator.TopicId, contextHelpId.ToString());
	}

	protected static Form FindParentForm()
	{
		Form form = null;
		// Returns the first open form without an owner, else the first open form, else null when
		// none are open.
		foreach (Form openForm in Application.OpenForms) {
			if (form == null) {
				form = openForm;
			}
			if (openForm.Owner == null) {
				form = openForm;
				break;
			}
		}
		return form;
	}

	public HelpResources ResourceSource
	{
		get { return this.resourceSource; }
		set { this.resourceSource = value; }
	}

	private void ShowQueuedRequest(RequestPair<HelpRequest, string> pair)
	{
		this.ShowHelpViewer(pair.request, pair.resourceId);
	}

	protected class NativeMethods
	{
		[DllImport("user32.dll", EntryPoint = "SetWindowPos")]
		public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
	}

	public static class ThreadPoolRunner
	{
		public static bool QueueRequest<T>(T state, Action<T> action)
		{
			Action<T> callback = action;
			// The state is passed as object and cast back to T inside the pool callback; the
			// return value reports whether the item was queued.
			return ThreadPool.QueueUserWorkItem(delegate(object s)
			{
				callback((T)s);
			}, state);
		}
	}
}
