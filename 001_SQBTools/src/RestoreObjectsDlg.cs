using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Recovers the chosen objects into the destination database (issue 13). Only what the main
/// window calls is here; it shows nothing yet.
/// </summary>
internal class RestoreObjectsDlg : Form
{
    public RestoreObjectsDlg(BackupRestorer restorer, IList<DependencyReference> objects, ConnectionInfo target)
    {
    }

    public new DialogResult ShowDialog(IWin32Window owner)
    {
        return DialogResult.Cancel;
    }
}
