using System;
using System.Drawing;
using System.Windows.Forms;

// Context menu class
internal class WindowMenu : ContextMenu
{
    #region Fields (1) 

    // The window that owns the menu.
    private readonly IWin32Window _win;
    #endregion Fields

    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the WindowMenu class.
    /// </summary>
    /// <param name="owner">The window owner of the context menu.</param>
    public WindowMenu(IWin32Window owner)
    {
        this._win = owner;
    }
    #endregion Constructors 

    #region Methods (2) 

    // Protected Methods (1) 

    /// <summary>
    /// Create a system menu handle.
    /// </summary>
    /// <returns>The menu handle.</returns>
    protected override IntPtr CreateMenuHandle()
    {
        // The menu handle comes from the owner window rather than a new popup menu, so the items
        // act on that window.
        return (IntPtr)NativeMethods.GetSystemMenu(this._win.Handle, false);
    }

    // Public Methods (1) 

    /// <summary>
    /// Show the context menu.
    /// </summary>
    public void ShowMenu()
    {
        // The hidden form receiving the context menu
        // command messages.
        HiddenMenuWindow menuHost = new HiddenMenuWindow();

        // Each call creates a new hidden host; it closes itself when the menu loop begins.
        this.Show(menuHost, new Point(1, 1));
    }
    #endregion Methods
}
