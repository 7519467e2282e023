using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ZalriLio.Shared.Controls.UI
{
    /// <summary>
    /// The debugger treats the class as non-user code, so stepping passes over it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class SharedProductIDControl : Form
    {
        internal SharedProductIDControl()
        {
        }

        /// <summary>
        /// Fields follow the order of the Win32 MSG structure, with the point split into X and Y.
        /// PeekMessage fills this structure by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeMessage
        {
            public IntPtr Hwnd;
            public int Message;
            public IntPtr WParam;
            public IntPtr LParam;
            public int Time;
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", EntryPoint = "PeekMessage")]
        private static extern bool PeekMessage(ref SharedProductIDControl.NativeMessage message, int hwnd, int filterMin, int filterMax, int removeFlags);
        [DllImport("user32.dll", EntryPoint = "TranslateMessage")]
        private static extern bool TranslateMessage(ref SharedProductIDControl.NativeMessage message);
        [DllImport("user32.dll", EntryPoint = "DispatchMessage")]
        private static extern bool DispatchMessage(ref SharedProductIDControl.NativeMessage message);

        /// <summary>
        /// The fields below are created in InitializeComponent. m_Components owns the timer, so
        /// disposing the form disposes the timer too.
        /// </summary>
        private Label m_LicenseIdLabel;
        private Label m_VersionLabel;
        private PictureBox m_ProductLogo;
        private System.Windows.Forms.Timer m_EasterEggTimer;
        private ContextMenu m_LoadedModulesContextMenu;
        private MenuItem m_ModulesMenuItem;
        private ContextMenu m_SerialNumberContextMenu;
        private System.ComponentModel.IContainer m_Components;
        private StandardEditionCommonControl m_EditionControl;
        private bool m_CopyEnabled = false;
        private string m_ClipboardText = "";
        private AboutBoxLayout m_Edition;
        private MenuItem m_CopyMenuItem;
        private EventHandler m_LicenseCodeEntered;
        private readonly string m_ProductName = "ZALRILIO PRODUCT";
        private readonly System.Drawing.Icon m_Icon;
        private string m_EditionName;
        private System.Windows.Forms.Panel m_HideCopyrightOnImagePanel;
        private Label m_CopyRightLabel;
        /// <summary>
        /// Invoked once when m_EasterEggTimer first ticks.
        /// </summary>
        private AboutBoxLauncher.AboutBoxCallback m_TimeoutHandler;
        private readonly bool m_IsSplashScreen;

        /// <summary>
        /// InitializeComponent must run first because both setup methods write to the labels it
        /// creates. The mode cannot change after construction.
        /// </summary>
        internal SharedProductIDControl(string assemblyName, string assemblyCopyright, System.Version assemblyVersion, System.Drawing.Icon icon, bool isSplashScreen)
        {
            m_IsSplashScreen = isSplashScreen;
            m_Icon = icon;
            m_ProductName = assemblyName;
            InitializeComponent();
            if (m_IsSplashScreen)
            {
                SetupSplashScreen(assemblyVersion);
            }
            else
            {
                SetupAboutBox(assemblyVersion);
            }
            this.Icon = m_Icon;
            m_CopyRightLabel.Text = assemblyCopyright;

            // The form is not rescaled by font or DPI. Only the logo is scaled, in the LogoImage
            // setter.
            AutoScaleMode = AutoScaleMode.None;
            // KeyPreview, set in InitializeComponent, routes key presses to the form before its
            // children. This means Escape closes the about box whichever control has focus. The
            // splash screen ignores keys.
            if (!m_IsSplashScreen)
                KeyPress += new KeyPressEventHandler(HandleKeyPress);
        }

        private void HandleKeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 27 is Escape.
            if (e.KeyChar == (Char)27)
            {
                Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reads the first AssemblyProductAttribute declared directly on the assembly. If none is
        /// found, it returns the fixed fallback title.
        /// </summary>
        internal static string GetProductTitle(System.Reflection.Assembly assembly)
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
            if (attributes.Length == 0 || !(attributes[0] is AssemblyProductAttribute))
            {
                return "ZalriLio Generic Product Title";
            }
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)attributes[0];
            return productAttribute.Product;
        }

        /// <summary>
        /// Works like GetProductTitle but reads AssemblyCopyrightAttribute and falls back to a
        /// fixed notice.
        /// </summary>
        internal static string GetCopyright(System.Reflection.Assembly assembly)
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
            if (attributes.Length == 0 || !(attributes[0] is AssemblyCopyrightAttribute))
            {
                return "© ZalriLio Software Ltd";
            }
            AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute)attributes[0];
            return copyrightAttribute.Copyright;
        }

        internal static Version GetAssemblyVersion(System.Reflection.Assembly assembly)
        {
            return assembly.GetName().Version;
        }

        /// <summary>
        /// Measures the desktop DPI. The method returns true only when either axis differs from 96,
        /// with the scale as DPI / 96. For example, 144 DPI gives 1.5 and 96 DPI returns false with
        /// both scales at 1.
        /// </summary>
        private static bool GetDpiScale(out float scaleX, out float scaleY)
        {
            scaleX = 1;
            scaleY = 1;

            Graphics screen = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);

            if (screen.DpiX != 96 || screen.DpiY != 96)
            {
                scaleX = screen.DpiX / 96;
                scaleY = screen.DpiY / 96;
                return true;
            }
            return false;
        }

        internal System.Drawing.Image LogoImage
        {
            get
            {
                return m_ProductLogo.Image;
            }
            set
            {
                float scaleX;
                float scaleY;
                bool scaled = GetDpiScale(out scaleX, out scaleY);

                if (scaled)
                {
                    System.Drawing.Image source = value;

                    // The logo is redrawn at the scaled size into a new 24-bit bitmap. For
                    // example, a 502x297 logo at scale 1.5 becomes 753x445, because the fractional
                    // part is truncated.
                    Bitmap bitmap = new Bitmap((int)(scaleX * source.Width), (int)(scaleY * source.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    Graphics graphics = Graphics.FromImage(bitmap);

                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(source, new Rectangle(0, 0, bitmap.Width, bitmap.Height), new Rectangle(0, 0, source.Width, source.Height), GraphicsUnit.Pixel);
                    graphics.Dispose();
                    m_ProductLogo.Image = bitmap;
                }
                else
                {
                    m_ProductLogo.Image = value;
                }

                // The form's client area is resized to exactly fit the logo, whether or not it was
                // scaled, so the logo determines the window size.
                ClientSize = m_ProductLogo.Size = new System.Drawing.Size(m_ProductLogo.Image.Size.Width, m_ProductLogo.Image.Size.Height);
            }
        }

        internal AboutBoxLauncher.AboutBoxCallback TimeoutHandler
        {
            get
            {
                return m_TimeoutHandler;
            }
            set
            {
                m_TimeoutHandler = value;
            }
        }

        private void SetupAboutBox(Version version)
        {
            Text = string.Format("About {0}", m_ProductName);
            m_VersionLabel.Text = string.Format("{0} {1}", m_ProductName, version.ToString(4));
        }

        /// <summary>
        /// The splash screen shows only major and minor, for example "Name 1.2".
        /// </summary>
        private void SetupSplashScreen(Version version)
        {
            // On the splash screen the edition badge takes the licence label's position and is
            // placed in front of it.
            m_EditionControl.Location = m_LicenseIdLabel.Location;
            m_EditionControl.BringToFront();
            m_VersionLabel.Text = string.Format("{0} {1}", m_ProductName, version.ToString(2));

            // These need to match the ZalriLio splash screen so that the BCL doesn't obscure it when loading
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SplashScreenControl";
            RightToLeftLayout = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            // The form is centred using the working area's size, offset from the screen's
            // top-left. For example, a working width of 1920 and a form width of 508 give Left +
            // 706. The size used is the one in effect at this moment, before any LogoImage resize.
            Location = new Point(Screen.PrimaryScreen.Bounds.Left + (Screen.PrimaryScreen.WorkingArea.Width - this.Size.Width) / 2, Screen.PrimaryScreen.Bounds.Top + (Screen.PrimaryScreen.WorkingArea.Height - this.Size.Height) / 2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Components != null)
            {
                m_Components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_Components = new System.ComponentModel.Container();
            this.m_LicenseIdLabel = new System.Windows.Forms.Label();
            this.m_SerialNumberContextMenu = new System.Windows.Forms.ContextMenu();
            this.m_CopyMenuItem = new System.Windows.Forms.MenuItem();
            this.m_VersionLabel = new System.Windows.Forms.Label();
            this.m_LoadedModulesContextMenu = new System.Windows.Forms.ContextMenu();
            this.m_ModulesMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ProductLogo = new System.Windows.Forms.PictureBox();
            this.m_EasterEggTimer = new System.Windows.Forms.Timer(m_Components);
            this.m_HideCopyrightOnImagePanel = new System.Windows.Forms.Panel();
            this.m_CopyRightLabel = new System.Windows.Forms.Label();
            this.m_EditionControl = new StandardEditionCommonControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_ProductLogo)).BeginInit();
            this.m_HideCopyrightOnImagePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LicenseIdLabel
            // 
            this.m_LicenseIdLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right));
            this.m_LicenseIdLabel.BackColor = System.Drawing.Color.White;
            this.m_LicenseIdLabel.ContextMenu = this.m_SerialNumberContextMenu;
            this.m_LicenseIdLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_LicenseIdLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LicenseIdLabel.Location = new System.Drawing.Point(259, 197);
            this.m_LicenseIdLabel.Margin = new System.Windows.Forms.Padding(0);
            this.m_LicenseIdLabel.Name = "m_LicenseIdLabel";
            this.m_LicenseIdLabel.Size = new System.Drawing.Size(223, 16);
            this.m_LicenseIdLabel.TabIndex = 3;
            this.m_LicenseIdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_SerialNumberContextMenu
            // 
            this.m_SerialNumberContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.m_CopyMenuItem });
            // 
            // m_CopyMenuItem
            // 
            this.m_CopyMenuItem.Index = 0;
            this.m_CopyMenuItem.Text = "Copy";
            this.m_CopyMenuItem.Click += new System.EventHandler(this.CopyMenuItemClick);
            // 
            // m_VersionLabel
            // 
            this.m_VersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right));
            this.m_VersionLabel.BackColor = System.Drawing.Color.White;
            this.m_VersionLabel.ContextMenu = this.m_LoadedModulesContextMenu;
            this.m_VersionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_VersionLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_VersionLabel.ForeColor = System.Drawing.Color.Black;
            this.m_VersionLabel.Location = new System.Drawing.Point(259, 181);
            this.m_VersionLabel.Margin = new System.Windows.Forms.Padding(0);
            this.m_VersionLabel.Name = "m_VersionLabel";
            this.m_VersionLabel.Size = new System.Drawing.Size(223, 16);
            this.m_VersionLabel.TabIndex = 4;
            this.m_VersionLabel.Text = "Product version Unknown";
            this.m_VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_LoadedModulesContextMenu
            // 
            this.m_LoadedModulesContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.m_ModulesMenuItem });
            // 
            // m_ModulesMenuItem
            // 
            this.m_ModulesMenuItem.Index = 0;
            this.m_ModulesMenuItem.Text = "Show details";
            this.m_ModulesMenuItem.Click += new System.EventHandler(this.ModulesMenuItemClick);
            // 
            // m_ProductLogo
            // 
            this.m_ProductLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ProductLogo.Location = new System.Drawing.Point(0, 0);
            this.m_ProductLogo.Name = "m_ProductLogo";
            this.m_ProductLogo.Size = new System.Drawing.Size(502, 297);
            this.m_ProductLogo.TabIndex = 0;
            this.m_ProductLogo.TabStop = false;
            this.m_ProductLogo.Click += new System.EventHandler(this.ProductLogoClick);
            // 
            // m_EasterEggTimer
            // 
            this.m_EasterEggTimer.Enabled = true;
            this.m_EasterEggTimer.Interval = 30000;
            this.m_EasterEggTimer.Tick += new System.EventHandler(this.EasterEggTimerTick);
            // 
            // m_HideCopyrightOnImagePanel
            // 
            this.m_HideCopyrightOnImagePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_HideCopyrightOnImagePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.m_HideCopyrightOnImagePanel.Controls.Add(this.m_CopyRightLabel);
            this.m_HideCopyrightOnImagePanel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_HideCopyrightOnImagePanel.ForeColor = System.Drawing.Color.White;
            this.m_HideCopyrightOnImagePanel.Location = new System.Drawing.Point(6, 271);
            this.m_HideCopyrightOnImagePanel.Name = "m_HideCopyrightOnImagePanel";
            this.m_HideCopyrightOnImagePanel.Size = new System.Drawing.Size(298, 27);
            this.m_HideCopyrightOnImagePanel.TabIndex = 6;
            // 
            // m_CopyRightLabel
            // 
            this.m_CopyRightLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_CopyRightLabel.Location = new System.Drawing.Point(3, 0);
            this.m_CopyRightLabel.Name = "m_CopyRightLabel";
            this.m_CopyRightLabel.Size = new System.Drawing.Size(306, 16);
            this.m_CopyRightLabel.TabIndex = 0;
            this.m_CopyRightLabel.Text = "label1";
            this.m_CopyRightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_EditionControl
            // 
            this.m_EditionControl.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right));
            this.m_EditionControl.AutoSize = true;
            this.m_EditionControl.BackColor = System.Drawing.Color.White;
            this.m_EditionControl.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_EditionControl.ForeColor = System.Drawing.Color.Black;
            this.m_EditionControl.SetText("Professional Edition");
            this.m_EditionControl.Location = new System.Drawing.Point(258, 212);
            this.m_EditionControl.Margin = new System.Windows.Forms.Padding(0);
            this.m_EditionControl.Name = "m_EditionControl";
            this.m_EditionControl.Size = new System.Drawing.Size(224, 16);
            this.m_EditionControl.TabIndex = 5;
            // 
            // SharedProductIDControl
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(502, 297);
            this.Controls.Add(this.m_HideCopyrightOnImagePanel);
            this.Controls.Add(this.m_VersionLabel);
            this.Controls.Add(this.m_LicenseIdLabel);
            this.Controls.Add(this.m_EditionControl);
            this.Controls.Add(this.m_ProductLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SharedProductIDControl";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Generic About Form";
            ((System.ComponentModel.ISupportInitialize)(this.m_ProductLogo)).EndInit();
            this.m_HideCopyrightOnImagePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void EasterEggTimerTick(object sender, EventArgs e)
        {
            // The timer disables itself before calling the handler, so the handler runs once per
            // countdown even if it blocks or shows UI.
            m_EasterEggTimer.Enabled = false;
            if (m_TimeoutHandler != null)
                m_TimeoutHandler();
        }

        private void ModulesMenuItemClick(object sender, EventArgs e)
        {
            // The timer is paused while the modal modules dialog is open. Re-enabling it
            // afterwards starts a new 30-second countdown, even if the handler had already run.
            using (LoadedModulesForm modulesForm = new LoadedModulesForm(Icon))
            {
                m_EasterEggTimer.Enabled = false;
                modulesForm.ShowDialog(this);
                m_EasterEggTimer.Enabled = true;
            }
        }

        internal string ClipboardText
        {
            get
            {
                return m_ClipboardText;
            }
            set
            {
                m_ClipboardText = value;
            }
        }

        /// <summary>
        /// Shows or hides the licence label's Copy menu item. The Edition setter also reads this
        /// value in Automatic mode, where false means a trial, so set it before Edition.
        /// </summary>
        internal bool CopyEnabled
        {
            get
            {
                return m_CopyEnabled;
            }
            set
            {
                m_CopyEnabled = value;
                if (m_CopyEnabled)
                {
                    m_CopyMenuItem.Enabled = true;
                    m_CopyMenuItem.Visible = true;
                }
                else
                {
                    m_CopyMenuItem.Enabled = false;
                    m_CopyMenuItem.Visible = false;
                }
            }
        }

        internal string LicenseId
        {
            get
            {
                return m_LicenseIdLabel.Text;
            }
            set
            {
                m_LicenseIdLabel.Text = value;
            }
        }

        /// <summary>
        /// Handlers are kept in m_LicenseCodeEntered, the same delegate that the Edition setter
        /// uses for OnLicenseCodeEntered.
        /// </summary>
        public event EventHandler LicenseCodeEntered
        {
            add
            {
                m_LicenseCodeEntered = (EventHandler)System.Delegate.Combine(m_LicenseCodeEntered, value);
            }
            remove
            {
                m_LicenseCodeEntered = (EventHandler)System.Delegate.Remove(m_LicenseCodeEntered, value);
            }
        }

        internal string EditionName
        {
            get
            {
                return m_EditionName;
            }
            set
            {
                m_EditionName = value;
            }
        }

        /// <summary>
        /// The getter returns the value as assigned, so it can be Automatic even though a concrete
        /// layout is shown. The private handler is removed before being re-added, so repeated
        /// assignments attach at most one copy.
        /// </summary>
        internal AboutBoxLayout Edition
        {
            get
            {
                return m_Edition;
            }
            set
            {
                m_Edition = value;
                AboutBoxLayout layout = m_Edition;

                m_LicenseCodeEntered -= new EventHandler(OnLicenseCodeEntered);

                // Automatic resolves to Trial when CopyEnabled is false. Otherwise EditionName is
                // matched case-insensitively: "standard", "professional" or "lite" pick that
                // layout, and any other name stays Licensed and is shown as text by the default
                // branch. In this path EditionName must not be null, because ToLower is called on
                // it.
                if (layout == AboutBoxLayout.Automatic)
                {
                    m_LicenseCodeEntered += new EventHandler(OnLicenseCodeEntered);
                    layout = AboutBoxLayout.Licensed;

                    if (this.CopyEnabled)
                    {
                        if (this.EditionName.ToLower() == "standard")
                        {
                            layout = AboutBoxLayout.Standard;
                        }
                        else if (this.EditionName.ToLower() == "professional")
                        {
                            layout = AboutBoxLayout.Professional;
                        }
                        else if (this.EditionName.ToLower() == "lite")
                        {
                            layout = AboutBoxLayout.Lite;
                        }
                    }
                    else
                    {
                        layout = AboutBoxLayout.Trial;
                    }
                }

                AboutBoxLayout shownLayout = layout;
                switch (shownLayout)
                {
                    // Only None and Trial hide the badge, and only Professional makes it visible
                    // and shows the rosette. The Standard, Lite and default branches leave Visible
                    // as it was.
                    case AboutBoxLayout.None:
                        m_EditionControl.SetShowRosette(false);
                        m_EditionControl.Visible = false;
                        break;
                    case AboutBoxLayout.Professional:
                        m_EditionControl.SetShowRosette(true);
                        m_EditionControl.Visible = true;
                        m_EditionControl.SetText("Professional Edition");
                        break;
                    case AboutBoxLayout.Standard:
                        m_EditionControl.SetShowRosette(false);
                        m_EditionControl.SetText("Standard Edition");
                        break;
                    case AboutBoxLayout.Lite:
                        m_EditionControl.SetShowRosette(false);
                        m_EditionControl.SetText("Lite Edition");
                        break;
                    case AboutBoxLayout.Trial:
                        m_EditionControl.SetShowRosette(false);
                        if (layout == AboutBoxLayout.Trial)
                        {
                            m_EditionControl.Visible = false;
                        }
                        m_EditionControl.SetText("Trial version");
                        break;
                    default:
                        m_EditionControl.SetShowRosette(false);
                        m_EditionControl.SetText(this.EditionName);
                        break;
                }
            }
        }

        private void OnLicenseCodeEntered(object sender, EventArgs e)
        {
            // Re-runs the Automatic resolution, so a newly entered licence updates the badge from
            // the current CopyEnabled and EditionName.
            this.Edition = AboutBoxLayout.Automatic;
        }

        private void CopyMenuItemClick(object sender, EventArgs e)
        {
            // The copied text is ClipboardText, not the licence label's text. Clipboard.SetText
            // throws on a null or empty string, so ClipboardText needs a value before Copy is
            // used.
            Clipboard.SetText(this.ClipboardText);
        }

        // this must be called instead of ShowDialog
        internal void ShowWithMessagePump()
        {
            // Show returns immediately without a modal loop. The pump then dispatches the paint
            // messages already queued for the form, so it is drawn even if the caller's thread
            // stays busy afterwards.
            Show();
            this.PumpMessages();
        }

        private void PumpMessages()
        {
            NativeMessage message = new SharedProductIDControl.NativeMessage();
            try
            {
                // The filter range 15 to 15 limits the pump to WM_PAINT for this window's handle,
                // and flag 1 removes each message. The loop ends as soon as none is left.
                while (PeekMessage(ref message, Handle.ToInt32(), 15, 15, 1)) { TranslateMessage(ref message); DispatchMessage(ref message); }
            }
            catch (TypeLoadException)
            {
                // No user32 (Mono off Windows): WinForms' own queue maps and paints the window.
                Application.DoEvents();
            }
        }

        private void ProductLogoClick(object sender, EventArgs e)
        {
        }

        private static global::System.Resources.ResourceManager s_ResourceManager;

        private static global::System.Globalization.CultureInfo s_ResourceCulture;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal static global::System.Resources.ResourceManager Resources
        {
            get
            {
                // The manager is created on first access and then reused for every lookup.
                if ((object.ReferenceEquals(s_ResourceManager, null)))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.Shared.Controls.Controls.SharedProductIDControl", typeof(SharedProductIDControl).Assembly);
                    s_ResourceManager = temp;
                }
                return s_ResourceManager;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal static global::System.Globalization.CultureInfo ResourceCulture
        {
            get
            {
                // A null culture makes ResourceManager.GetObject use the current UI culture.
                return s_ResourceCulture;
            }
            set
            {
                s_ResourceCulture = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal static global::System.Drawing.Point EasterEggTrayLocation
        {
            get
            {
                // The resource must exist and hold a Point. Casting a null or any other object
                // throws.
                object location = Resources.GetObject("m_EasterEggTimer.TrayLocation", s_ResourceCulture);
                return ((global::System.Drawing.Point)(location));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal static global::System.Drawing.Point LoadedModulesTrayLocation
        {
            get
            {
                object location = Resources.GetObject("m_LoadedModulesContextMenu.TrayLocation", s_ResourceCulture);
                return ((global::System.Drawing.Point)(location));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal static global::System.Drawing.Point SerialNumberTrayLocation
        {
            get
            {
                object location = Resources.GetObject("m_SerialNumberContextMenu.TrayLocation", s_ResourceCulture);
                return ((global::System.Drawing.Point)(location));
            }
        }
    }
}
