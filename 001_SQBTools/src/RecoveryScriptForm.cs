/// <summary>
/// "View SQL" of the main window: the recovery script of the checked objects (CREATE statements,
/// then the INSERTs of the tables' rows), which can be saved to a file in a chosen encoding.
/// </summary>
internal class RecoveryScriptForm : System.Windows.Forms.Form {
    private SchemaTextBox m_scriptBox;
    private System.Windows.Forms.Panel m_buttonPanel;
    private System.Windows.Forms.Button m_btnSave;
    private System.Windows.Forms.Button m_btnClose;
    /// <summary>
    /// Holds the script shown in the box; SaveClicked writes this object, and Dispose releases it.
    /// </summary>
    private ExecutionBlock m_script;
    public RecoveryScriptForm() {
        InitializeComponent();
    }
    /// <summary>
    /// Builds the objects' script from the restorer and shows it until the form is closed.
    /// </summary>
    public void ShowScript(BackupRestorer restorer, System.Collections.Generic.IList<DependencyReference> objects) {
        // The same lock the main window holds while it reads the restorer.
        lock (restorer) {
            // Scripting runs before the form is shown, so a long script delays the dialog's
            // appearance.
            m_script = restorer.GetRecoveryScript(objects);
        }
        m_scriptBox.SQLTextBoxContent = m_script;
        // Modal: ShowScript returns only after the user closes the form.
        ShowDialog();
    }
    private void SaveClicked(object sender, System.EventArgs e) {
        EncodingSaveDialog dialog = new EncodingSaveDialog();
        dialog.Filter = "SQL files (*.sql)|*.sql|All files (*.*)|*.*";
        dialog.DefaultExtension = "sql";
        dialog.FileName = "RecoveryScript.sql";
        dialog.SelectedEncoding = EncodingKind.UTF8;
        // The file is written in the encoding chosen in the dialog, which is UTF-8 unless the user
        // changes it.
        if (dialog.ShowSaveDialog() == System.Windows.Forms.DialogResult.OK) {
            m_script.SaveToFileLegacy(dialog.FileName, dialog.SelectedEncoding);
        }
    }
    //---------------------------------------------
    protected override void Dispose(bool disposing) {
        // m_script is null if ShowScript was never called, and it is set back to null afterwards,
        // so a second Dispose skips this block.
        if (disposing && m_script != null) {
            // The box lets go of the script before the script is disposed, so it no longer refers
            // to a disposed object.
            m_scriptBox.SQLTextBoxContent = null;
            m_script.Dispose();
            m_script = null;
        }
        base.Dispose(disposing);
    }
    //---------------------------------------------
    private void InitializeComponent() {
        m_scriptBox = new SchemaTextBox();
        m_buttonPanel = new System.Windows.Forms.Panel();
        m_btnSave = new System.Windows.Forms.Button();
        m_btnClose = new System.Windows.Forms.Button();
        m_buttonPanel.SuspendLayout();
        SuspendLayout();
        // m_scriptBox
        m_scriptBox.Dock = System.Windows.Forms.DockStyle.Fill;
        m_scriptBox.Name = "m_scriptBox";
        m_scriptBox.ShowLineNumbers = false;
        m_scriptBox.TabIndex = 0;
        // m_buttonPanel
        m_buttonPanel.Controls.Add(m_btnSave);
        m_buttonPanel.Controls.Add(m_btnClose);
        m_buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        m_buttonPanel.Name = "m_buttonPanel";
        m_buttonPanel.Size = new System.Drawing.Size(640, 41);
        m_buttonPanel.TabIndex = 1;
        // m_btnSave
        m_btnSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        m_btnSave.Location = new System.Drawing.Point(472, 9);
        m_btnSave.Name = "m_btnSave";
        m_btnSave.Size = new System.Drawing.Size(75, 23);
        m_btnSave.TabIndex = 0;
        m_btnSave.Text = "&Save As...";
        m_btnSave.UseVisualStyleBackColor = true;
        m_btnSave.Click += new System.EventHandler(SaveClicked);
        // m_btnClose
        m_btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        m_btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        m_btnClose.Location = new System.Drawing.Point(553, 9);
        m_btnClose.Name = "m_btnClose";
        m_btnClose.Size = new System.Drawing.Size(75, 23);
        m_btnClose.TabIndex = 1;
        m_btnClose.Text = "&Close";
        m_btnClose.UseVisualStyleBackColor = true;
        // RecoveryScriptForm
        CancelButton = m_btnClose;
        ClientSize = new System.Drawing.Size(640, 480);
        Controls.Add(m_scriptBox);
        Controls.Add(m_buttonPanel);
        Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        MinimizeBox = false;
        Name = "RecoveryScriptForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Recovery Script";
        m_buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
    }
}
