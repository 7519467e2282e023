using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using ZalriLio.Shared.Controls.UI;

/// <summary>
/// A helper class for launching the puzzle.
/// </summary>
internal static class ProductFormFactory 
{
	/// <summary>
	/// A helper function to launch the puzzle game.
	/// </summary>
    [Obsolete("Please specify an icon for alt-tab usage")]
	public static Form CreateProductForm(Image puzzleImage, bool SoftwareIsPresent, string sPayload)
	{
		return CreateProductForm(puzzleImage, (Icon)null, SoftwareIsPresent, sPayload);
    }

    [Obsolete("Please specify an icon for alt-tab usage")]
    public static Form CreateProductForm(Image puzzleImage, System.Reflection.Assembly payloadSourceAssembly, bool SoftwareIsPresent, string sPayload)
    {
        return CreateProductForm(puzzleImage, (Icon)null, payloadSourceAssembly, SoftwareIsPresent, sPayload);
    }

    [Obsolete("Please specify an icon for alt-tab usage")]
    public static Form CreateProductForm(Image puzzleImage, string unlockedProductName, string lockedProductName, Version productVersion, bool softwareIsPresent, string sPayload)
    {
        return CreateProductForm(puzzleImage, (Icon)null, unlockedProductName, lockedProductName, productVersion, softwareIsPresent, sPayload);
    }

    public static Form CreateProductForm(Image puzzleImage, Icon alrWindowIcon, bool SoftwareIsPresent, string sPayload)
	{
		return CreateProductForm(puzzleImage, alrWindowIcon, Assembly.GetEntryAssembly(), SoftwareIsPresent, sPayload);
	}

    public static Form CreateProductForm(Image puzzleImage, Icon alrWindowIcon, System.Reflection.Assembly payloadSourceAssembly, bool SoftwareIsPresent, string sPayload)
    {
        return CreateProductForm(puzzleImage, alrWindowIcon, SharedProductIDControl.GetProductTitle(payloadSourceAssembly), SharedProductIDControl.GetCopyright(payloadSourceAssembly), SharedProductIDControl.GetAssemblyVersion(payloadSourceAssembly), SoftwareIsPresent, sPayload);
    }

    public static Form CreateProductForm(Image puzzleImage, Icon alrWindowIcon, string unlockedProductName, string lockedProductName, Version productVersion, bool softwareIsPresent, string sPayload)
    {
        SharedProductIDControl activationControl = new SharedProductIDControl(
            unlockedProductName, 
            lockedProductName, 
            productVersion,
            alrWindowIcon, 
            true);

        // The puzzle image serves as the logo, the license id is empty, copying is enabled only
        // when softwareIsPresent is true, and sPayload becomes the edition name.
        activationControl.LogoImage = puzzleImage;
        activationControl.LicenseId = "";
        activationControl.CopyEnabled = softwareIsPresent;
        activationControl.EditionName = sPayload;
        activationControl.Edition = AboutBoxLayout.All;
        // The control is shown before it is returned, so the caller receives an already-displayed
        // form.
        activationControl.ShowWithMessagePump();
        return activationControl;
    }
}
