using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Shows the recovery script of the chosen objects (issue 13). Only what the main window calls is
/// here; it shows nothing yet.
/// </summary>
internal class RecoveryScriptForm : Form
{
    public void ShowScript(BackupRestorer restorer, IList<DependencyReference> objects)
    {
    }
}
