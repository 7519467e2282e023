using System;
using System.Windows.Forms;

// Hidden window that owns the context menu while it is shown
internal class HiddenMenuWindow : Form
{
    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the hidden HiddenMenuWindow class.
    /// </summary>
    internal HiddenMenuWindow()
    {
        this.FormBorderStyle = FormBorderStyle.None;
        this.Size = new System.Drawing.Size(0, 0);
        // Shown with a zero size and no taskbar entry, so the window gets a handle to own the menu
        // without being seen.
        this.Visible = true;
        this.ShowInTaskbar = false;
    }
    #endregion Constructors 

    #region Methods (1) 

    // Protected Methods (1) 

    /// <summary>
    /// Handle window messages.
    /// </summary>
    /// <param name="m">The window message.</param>
    protected override void WndProc(ref Message m)
    {
        const int WM_ENTERMENULOOP = 0x0211;
        // As soon as the menu loop starts, the host window closes itself, so it only has to exist
        // long enough to own the menu.
        if (m.Msg == WM_ENTERMENULOOP)
        {
            // Post WM_CLOSE to this window.
            NativeMethods.PostMessage(m.HWnd, 0x10u, IntPtr.Zero, IntPtr.Zero);
            // The message is swallowed and never reaches the base form.
            return;
        }

        // Pass the message on to the base class.
        base.WndProc(ref m);
    }
    #endregion Methods
}
