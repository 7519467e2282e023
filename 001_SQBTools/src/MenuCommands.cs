using System;
using System.Windows.Forms;

using ZalriLio.ObjectLevelRecovery.Properties;

/// <summary>
/// Carries out the main window's menu commands, named by the menu items' tags.
/// </summary>
internal static class MenuCommands
{
    private const string SupportForumUrl = "http://www.vendor.example/support/forums/object-level-recovery/";
    private const string FeedbackUrl = "http://www.vendor.example/support/feedback/?product={0}&version={1}";
    private const string UpdatesUrl = "http://www.vendor.example/updates/?product={0}&version={1}";

    public static void Execute(string command)
    {
        // Under a window manager that gives no focus the active form can be null; the main window
        // (opened first) then owns the dialogs.
        Form owner = Form.ActiveForm;
        if (owner == null && Application.OpenForms.Count > 0)
        {
            owner = Application.OpenForms[0];
        }
        switch (command)
        {
            case "EXIT":
                Application.Exit();
                break;
            case "HELPCONTENTS":
                HelpSystem.ShowHelp(owner, 0);
                break;
            case "SUPPORTFORUM":
                OpenWebPage(owner, SupportForumUrl);
                break;
            case "SENDFEEDBACK":
                OpenWebPage(owner, string.Format(FeedbackUrl, Uri.EscapeDataString(Launcher.Name), Application.ProductVersion));
                break;
            case "CHECKFORUPDATES":
                OpenWebPage(owner, string.Format(UpdatesUrl, Uri.EscapeDataString(Launcher.Name), Application.ProductVersion));
                break;
            case "ENTERSERIALNUMBER":
                EnterSerialNumber(owner);
                break;
            case "DEACTIVATESERIALNUMBER":
                DeactivateSerialNumber(owner);
                break;
            case "ABOUTBOX":
                AboutBoxLauncher.ShowAboutBox(owner, Launcher.Version.Exists(), Launcher.Version.SerialNumber, "", Resources.ZalriLioLogoDull, delegate { HelpSystem.ShowHelp(owner, 0); }, null);
                break;
            default:
                throw new ArgumentException(string.Format("Unknown menu command '{0}'", command), "command");
        }
    }

    private static void OpenWebPage(IWin32Window owner, string url)
    {
        try
        {
            BrowserLauncher.Open(url);
        }
        catch (ArgumentOutOfRangeException ex)
        {
            MessageBox.Show(owner, string.Format("The web page {0} could not be opened.\n\n{1}", url, ex.Message), Launcher.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Asks for a serial number. Activating it needs the vendor's licensing service, which this
    /// program does not contain, so the number is refused and the product stays a trial.
    /// </summary>
    internal static bool EnterSerialNumber(IWin32Window owner)
    {
        using (SerialNumberForm form = new SerialNumberForm())
        {
            if (form.ShowDialog(owner) != DialogResult.OK)
            {
                return false;
            }
            MessageBox.Show(owner, string.Format("The serial number '{0}' could not be activated: activation is not available in this version.", form.SerialNumber), Launcher.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }

    private static void DeactivateSerialNumber(IWin32Window owner)
    {
        if (!Launcher.Version.Exists())
        {
            MessageBox.Show(owner, "This product has no serial number to deactivate.", Launcher.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        MessageBox.Show(owner, "Deactivation is not available in this version.", Launcher.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }
}
