using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ZalriLio.Shared.Controls.UI;

internal static class AboutBoxLauncher
{
    public delegate void AboutBoxCallback();

    public static void ShowAboutBox(Form parent, bool flag, string serialNumber, string editionName, Image logoImage, HelpEventHandler onHelpRequested, AboutBoxCallback callback)
    {
        // Falls back to the entry assembly, which can be null when the program is hosted by
        // unmanaged code; the overload below then throws.
        ShowAboutBox(parent, Assembly.GetEntryAssembly(), flag, serialNumber, editionName, logoImage, onHelpRequested, callback);
    }

    public static void ShowAboutBox(Form parent, Assembly assembly, bool flag, string serialNumber, string editionName, Image logoImage, HelpEventHandler onHelpRequested, AboutBoxCallback callback)
    {
        if (null == assembly)
        {
            throw new ArgumentNullException("assembly");
        }
        ShowAboutBox((IWin32Window) parent, SharedProductIDControl.GetProductTitle(assembly), SharedProductIDControl.GetCopyright(assembly), SharedProductIDControl.GetAssemblyVersion(assembly), flag, serialNumber, editionName, parent.Icon, logoImage, onHelpRequested, callback);
    }

    /// <summary>
    /// Shows a modal About box using the supplied parameters.
    /// </summary>
    /// <param name="parent">The parent window</param>
    /// <param name="product">The product name</param>
    /// <param name="category">The product category</param>
    /// <param name="version">The product version</param>
    /// <param name="isActivated">True: The product is activated. False: Unlicensed</param>
    /// <param name="serialNumber">Activated: the product serial number. Unlicensed: Unused (pass null)</param>
    /// <param name="editionName">The edition name</param>
    /// <param name="productIcon">The product icon to be visible in the AboutBox</param>
    /// <param name="logoImage">The image shown in the AboutBox</param>
    /// <param name="onHelpRequested">Event handler to display context-specific product help</param>
    /// <param name="callback">Callback handed to the AboutBox.</param>
    public static void ShowAboutBox(IWin32Window parent, string product, string category, Version version, bool isActivated, string serialNumber, string editionName, Icon productIcon, Image logoImage, HelpEventHandler onHelpRequested, AboutBoxCallback callback)
    {
        if (parent == null)
        {
            throw new ArgumentNullException("parent", "The AboutBox needs a parent form.");
        }
        // An activated product must have a serial number to show and copy; an unlicensed one may
        // pass null.
        if (isActivated && ((serialNumber == null) || (serialNumber.Length == 0)))
        {
            throw new ArgumentException("The value of the serialNumber parameter is null or empty but the product is activated.");
        }

        using (SharedProductIDControl productIdControl = new SharedProductIDControl(product, category, version, productIcon, false))
        {
            if (onHelpRequested != null)
            {
                productIdControl.HelpRequested += onHelpRequested;
            }
            // Copying is allowed only when activated, so the serial number on the clipboard is
            // offered only for a licensed product.
            productIdControl.CopyEnabled = isActivated;
            productIdControl.ClipboardText = serialNumber;
            if (productIdControl.CopyEnabled)
            {
                productIdControl.LicenseId = string.Format("{0}", serialNumber);
            }
            else
            {
                productIdControl.LicenseId = string.Format("Unlicensed trial");
            }
            productIdControl.EditionName = editionName;
            // Layout value 6 is passed through unchanged.
            productIdControl.Edition = (AboutBoxLayout) 6;
            productIdControl.LogoImage = logoImage;
            productIdControl.TimeoutHandler = callback;
            productIdControl.StartPosition = FormStartPosition.CenterParent;
            // Modal; the using block disposes the dialog once it is closed.
            productIdControl.ShowDialog(parent);
        }
    }
}
