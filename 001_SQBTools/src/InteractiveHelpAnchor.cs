/*
 * Draws a fixed 16×16 help icon and, on click, Enter or Space, builds a help request and opens a
 * help viewer window owned by the control. The icon comes from a custom or default image, with
 * disabled and hover variants derived from it in SetCustomHelpImage and chosen at paint time by
 * CurrentHelpImage. ShowInteractiveHelpForm picks the content: inline text held in helpFileName if
 * set, otherwise the source resolved by GetEffectiveHelpSource. That resolution falls back from
 * the instance source, to the resource-manager delegates, to a shared source built from an
 * assembly's Properties.Resources. Errors from the request land in lastError, and the showing and
 * size-changed events are raised along the way.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using ZalriLio.Shared.Controls.InteractiveHelp;

[ToolboxBitmap(typeof (InteractiveHelpAnchor), "InteractiveHelpAnchor.png")]
internal class InteractiveHelpAnchor : UserControl
{
	[Obsolete("Use HelpSource")]
	public delegate ResourceManager ResourceManagerProvider();
    
    /// <summary>
    /// Default size handed to every new help request; changing it affects only requests created
    /// afterwards.
    /// </summary>
    private Size windowSize = new Size(300, 400);
    private string helpTitle = string.Empty;
    /// <summary>
    /// Holds help text itself, not a path: LoadHelpFile stores file contents here, and
    /// ShowInteractiveHelpForm wraps any non-empty value in a SingleHelpSource.
    /// </summary>
    private string helpFileName = string.Empty;
    HelpStyle helpStyle = HelpStyle.Default;
    public static new readonly Color DefaultBackColor = SystemColors.Info;
    Color helpBackColor = InteractiveHelpAnchor.DefaultBackColor;
    /// <summary>
    /// Cleared at the start of each show and set to the message of any exception the request
    /// reports.
    /// </summary>
    string lastError;
    bool hovered;
    Image customHelpImage;
    /// <summary>
    /// Image drawn in the normal state; the disabled and hover variants are always derived from it,
    /// so the three stay in step.
    /// </summary>
    Image helpImage;
    Image hoverHelpImage;
    Image disabledHelpImage;
    string resourceName;
    HelpResources helpSource;

    /// <summary>
    /// Built once when the type initializes and shared by every anchor as the last fallback source.
    /// </summary>
    private static readonly CompositeHelpSource defaultHelpSource = new CompositeHelpSource(new HelpResources[] { InteractiveHelpAnchor.CreateEntryAssemblyHelpSource()});
    [Obsolete("Use HelpSource")]
    public InteractiveHelpAnchor.ResourceManagerProvider ResourceProvider;
    [Obsolete("Use GlobalHelpSource")]
    public static InteractiveHelpAnchor.ResourceManagerProvider GlobalResourceProvider;
    EventHandler helpRequested;
    EventHandler helpClosed;
    EventHandler helpShowing;
    EventHandler helpSizeChanged;
    private IContainer components;

    /// <summary>
    /// The high bit (0x8000) of the result is set while the key is held down.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
    private static extern short GetAsyncKeyState(Keys key);

    /// <summary>
    /// Synchronized locks this instance, serializing subscribe and unsubscribe calls so concurrent
    /// updates to the delegate field are not lost.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddHelpRequested(EventHandler handler)
    {
        this.helpRequested += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveHelpRequested(EventHandler handler)
    {
        this.helpRequested -= handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddHelpClosed(EventHandler handler)
    {
        this.helpClosed += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveHelpClosed(EventHandler handler)
    {
        this.helpClosed -= handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddHelpShowing(EventHandler handler)
    {
        this.helpShowing += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveHelpShowing(EventHandler handler)
    {
        this.helpShowing -= handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddHelpSizeChanged(EventHandler handler)
    {
        this.helpSizeChanged += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveHelpSizeChanged(EventHandler handler)
    {
        this.helpSizeChanged -= handler;
    }

    protected override void OnChangeUICues(UICuesEventArgs e)
    {
        base.OnChangeUICues(e);
        // Repaint so the focus rectangle drawn in OnPaint follows keyboard cue and focus changes.
        this.Invalidate();
    }

    protected override void OnEnter(EventArgs e)
    {
        base.OnEnter(e);
        this.Invalidate();
    }

    protected override void OnLeave(EventArgs e)
    {
        base.OnLeave(e);
        this.Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // The image is stretched to the client area, which InitializeComponent pins to 16×16.
        e.Graphics.DrawImage((Image) this.CurrentHelpImage, this.ClientRectangle);
        // The focus rectangle appears only when keyboard cues are on and this control has focus.
        if (this.ShowFocusCues && this.Focused)
            ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangle);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        base.OnMouseEnter(e);
        this.SetHovered(true);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        this.SetHovered(false);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        // The hovered flag comes from mouse enter/leave, so a press that began elsewhere and
        // arrives here without a preceding enter does nothing.
        if (!this.GetHovered())
            return;
        ShowInteractiveHelpForm();
    }

    /// <summary>
    /// The empty body skips base handling, so KeyDown subscribers are not raised.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // keyData includes modifiers, so only bare Enter or Space opens help and is reported
        // handled; Ctrl+Enter, for example, goes to the base.
        if (keyData != Keys.Return && keyData != Keys.Space)
            return base.ProcessCmdKey(ref msg, keyData);
        ShowInteractiveHelpForm();
        return true;
    }

    public InteractiveHelpAnchor()
    {
    	// Passing null builds helpImage from the default and derives its variants, so the first
    	// paint already has images.
    	this.SetCustomHelpImage((Image) null);
        this.InitializeComponent();
    }

    public Size GetWindowSize()
    {
        return this.windowSize;
    }

    public void SetWindowSize(Size value)
    {
        this.windowSize = value;
    }

    public string GetHelpTitle()
    {
        return this.helpTitle;
    }

    public void SetHelpTitle(string value)
    {
        this.helpTitle = value;
    }

    [DebuggerStepThrough]
    public string GetHelpFileName()
    {
        return this.helpFileName;
    }

    public void SetHelpFileName(string value)
    {
        this.helpFileName = value;
    }

    public string GetLastError()
    {
        return this.lastError;
    }

    public HelpStyle GetHelpStyle()
    {
        return this.helpStyle;
    }

    public void SetHelpStyle(HelpStyle value)
    {
        this.helpStyle = value;
    }

    public Color GetHighlightColor()
    {
        return Color.HotPink;
    }

    public void SetHighlightColor(Color value)
    {
    }

    public Color GetBackColor()
    {
        return this.helpBackColor;
    }

    public void SetBackColor(Color value)
    {
        this.helpBackColor = value;
    }

    [DebuggerStepThrough]
    private bool GetHovered()
    {
        return this.hovered;
    }

    private void SetHovered(bool value)
    {
        // Repaint only on a real change, avoiding redundant invalidation on repeated enter or
        // leave.
        if (this.hovered == value)
            return;
        this.hovered = value;
        this.Invalidate();
    }

    protected virtual Image CurrentHelpImage
    {
        get
        {
            // A disabled control shows the disabled image regardless of hover.
            Image image = this.disabledHelpImage;
            if (this.Enabled)
                image = this.GetHovered() ? this.hoverHelpImage : this.helpImage;
            return image;
        }
    }

    [Browsable(false)]
    public virtual Image DefaultHelpImage
    {
        get
        {
            return Resources.GetHelpImage();
        }
    }

    public Image GetCustomHelpImage()
    {
        return this.customHelpImage;
    }

    public void SetCustomHelpImage(Image value)
    {
        // Invalidate only queues a repaint, so the images rebuilt below are in place before the
        // next paint.
        this.customHelpImage = value;
        this.Invalidate();
        // Null falls back to the default image, so helpImage is never left as the null custom
        // image.
        this.helpImage = this.customHelpImage ?? this.DefaultHelpImage;
        this.disabledHelpImage = HelpImageTools.ApplyColorMatrix(this.helpImage, HelpImageTools.GetDisabledMatrix());
        this.hoverHelpImage = HelpImageTools.ApplyColorMatrix(this.helpImage, HelpImageTools.GetHoverMatrix());
    }

    public string GetResourceName()
    {
        return this.resourceName;
    }

    public void SetResourceName(string value)
    {
        this.resourceName = value;
    }

    public HelpResources GetHelpSource()
    {
        return this.helpSource;
    }

    public void SetHelpSource(HelpResources value)
    {
        this.helpSource = value;
    }

    public static CompositeHelpSource GetDefaultHelpSource()
    {
        return InteractiveHelpAnchor.defaultHelpSource;
    }

    [Obsolete("Use ResourceName instead")]
    public void LoadHelpFile(string fileName)
    {
        Assembly entryAssembly = Assembly.GetEntryAssembly();
        // Without an entry assembly there is no base directory, and the current help text and
        // title are left as they are.
        if (entryAssembly == null)
            return;
        string filePath = null;
        try
        {
            string directoryName = Path.GetDirectoryName(entryAssembly.Location);
            // The name is resolved against the entry assembly's folder; for example "help.txt"
            // beside "App.exe" becomes that folder plus "help.txt".
            filePath = Path.Combine(directoryName, fileName);
            using (StreamReader streamReader = new StreamReader(filePath))
            {
                this.SetHelpTitle(string.Empty);
                this.SetHelpFileName(streamReader.ReadToEnd());
                // Holding Ctrl and Shift while the file loads puts the file name in the title.
                if (((int) InteractiveHelpAnchor.GetAsyncKeyState(Keys.ControlKey) & 32768) == 32768 && ((int) InteractiveHelpAnchor.GetAsyncKeyState(Keys.ShiftKey) & 32768) == 32768)
                    this.SetHelpTitle(fileName);
            }
        }
        catch (PathTooLongException)
        {
            // Failures become the help content itself, so opening help shows the error text with a
            // short title.
            this.SetHelpFileName(string.Format("Path {0} is too long", entryAssembly.Location));
            this.SetHelpTitle("Path Too Long Error");
        }
        catch (Exception ex)
        {
            // filePath is still null here if building the path threw.
            this.SetHelpFileName(string.Format("No Help File:'{0}', Error {1} ", filePath, ex));
            this.SetHelpTitle(ex.Message);
        }
    }

    protected virtual void ShowInteractiveHelpForm()
    {
        HelpResources steps;
        string title;
        // With no inline text, the effective source supplies everything and the resource name is
        // the title; otherwise inline content comes first in a composite with the effective source
        // behind it.
        if (string.IsNullOrEmpty(this.helpFileName))
        {
            steps = this.GetEffectiveHelpSource();
            title = this.GetResourceName();
        }
        else
        {
            SingleHelpSource<string> steps1 = new SingleHelpSource<string>(this.helpFileName);
            title = steps1.GetTitle();
            steps = (HelpResources)new CompositeHelpSource(new HelpResources[] { (HelpResources) steps1, this.GetEffectiveHelpSource()});
        }
        // Reset so lastError describes only this request.
        this.lastError = null;
        HelpRequest request = new HelpRequest(steps, title, (Control) this, this.helpImage, this.helpBackColor);
        request.AddSizeChanged(new EventHandler<ValueEventArgs<Size>>(this.OnRequestSizeChanged));
        request.AddError((EventHandler<ValueEventArgs<Exception>>) ((sender, e) => this.lastError = e.GetValue().Message));
        ((IHelpRequestLayout) request).SetWindowSize(this.windowSize);
        request.SetTitle(this.helpTitle);
        request.SetFont(this.Font);
        // Raised before the window exists and before DisplayRequest runs.
        this.RaiseHelpShowing();
        this.Invalidate();
        this.DisplayRequest(request);
    }

    /// <summary>
    /// Virtual so a subclass can present the request differently; the default opens a separate
    /// viewer window.
    /// </summary>
    protected virtual void DisplayRequest(HelpRequest request)
    {
            InteractiveHelpAnchor.ShowHelpWindow(request);
    }

    public static void ShowHelpWindow(HelpRequest request)
    {
        HelpViewerForm viewerForm = new HelpViewerForm();
        viewerForm.LoadRequest(request);
        // Show is modeless, so ShowInteractiveHelpForm returns immediately while the window stays
        // owned by the anchor.
        viewerForm.Show((IWin32Window) request.GetOwner());
    }

   
    private void RaiseHelpSizeChanged()
    {
        // Copying to a local keeps a concurrent unsubscribe from nulling the delegate between the
        // check and the call.
        EventHandler eventHandler = this.helpSizeChanged;
        if (eventHandler == null)
            return;
        eventHandler(this, new EventArgs());
    }

    private void OnRequestSizeChanged(object sender, ValueEventArgs<Size> e)
    {
        // Fired whenever the request reports a new size, forwarding it as the HelpSizeChanged
        // event without the size value.
        this.RaiseHelpSizeChanged();
        this.Invalidate();
    }
    
    private void RaiseHelpShowing()
    {
        EventHandler eventHandler = this.helpShowing;
        if (eventHandler == null)
            return;
        eventHandler(this, EventArgs.Empty);
    }

    private HelpResources GetEffectiveHelpSource()
    {
        if (this.GetHelpSource() != null)
            return this.GetHelpSource();
        // An instance provider wins over the global one; the chosen delegate is called on every
        // show, producing a fresh ResourceHelpSource each time.
        if (InteractiveHelpAnchor.GlobalResourceProvider != null || this.ResourceProvider != null)
        {
            ResourceManager resourceManager = (this.ResourceProvider ?? InteractiveHelpAnchor.GlobalResourceProvider)();
            return (HelpResources) new ResourceHelpSource(resourceManager);
        }
        return (HelpResources) InteractiveHelpAnchor.GetDefaultHelpSource();
    }

    private static HelpResources CreateEntryAssemblyHelpSource()
    {
        // Falls back through calling and executing assembly; for an assembly named "MyApp" the
        // base name becomes "MyApp.Properties.Resources".
        Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly() ?? Assembly.GetExecutingAssembly();
        return (HelpResources) new ResourceHelpSource(new ResourceManager(assembly.GetName().Name + ".Properties.Resources", assembly));
    }

    protected override void Dispose(bool disposing)
    {
        // Only managed components are released when disposing; the base then releases the window.
        if (disposing && this.components != null)
            this.components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Equal minimum and maximum sizes lock the control at 16×16 regardless of layout.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleMode = AutoScaleMode.Inherit;
        this.Cursor = Cursors.Hand;
        this.DoubleBuffered = true;
        this.MaximumSize = new Size(16, 16);
        this.MinimumSize = new Size(16, 16);
        this.Name = "InteractiveHelpAnchor";
        this.Size = new Size(16, 16);
        this.ResumeLayout(false);
    }

}
