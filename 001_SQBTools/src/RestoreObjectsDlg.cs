/// <summary>
/// Recovers the objects into the target database: once shown it runs each object's recovery
/// script there through SqlScriptExecutor inside the progress dialog, and lists each object's
/// result. The run stops at the first object the server refuses, so a target that cannot be
/// reached recovers nothing.
/// </summary>
internal class RestoreObjectsDlg : System.Windows.Forms.Form {
    private readonly BackupRestorer m_restorer;
    private readonly System.Collections.Generic.IList<DependencyReference> m_objects;
    private readonly ConnectionInfo m_target;
    /// <summary>
    /// One executor serves the run of every object, and the progress dialog is given it too.
    /// </summary>
    private readonly SqlScriptExecutor m_executor = new SqlScriptExecutor();
    private ProgressDialog m_progress;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label m_lblTarget;
    private System.Windows.Forms.ListView m_listObjects;
    private System.Windows.Forms.ColumnHeader m_colObject;
    private System.Windows.Forms.ColumnHeader m_colType;
    private System.Windows.Forms.ColumnHeader m_colResult;
    private System.Windows.Forms.ImageList m_images;
    private System.Windows.Forms.Label m_lblError;
    private System.Windows.Forms.Button m_btnClose;
    public RestoreObjectsDlg(BackupRestorer restorer, System.Collections.Generic.IList<DependencyReference> objects, ConnectionInfo target) {
        m_restorer = restorer;
        // Items are added in this same order, so list row i and m_objects[i] are the same object
        // in RecoverObjects and ShowResult.
        m_objects = BackupRestorer.GetRecoveryOrder(objects);
        m_target = target;
        InitializeComponent();
        // This is the only image, at index 0, and it marks failed rows; ShowResult uses -1 for no
        // image.
        m_images.Images.Add(ZalriLio.ObjectLevelRecovery.Properties.Resources.ErrorFailedToRestoreObject);
        m_lblTarget.Text = string.Format("Objects recovered to {0} on {1}:", target.DatabaseName, target.ServerName);
        foreach (DependencyReference obj in m_objects) {
            // Each row starts as not recovered and keeps that text if the run stops before
            // reaching it.
            m_listObjects.Items.Add(new System.Windows.Forms.ListViewItem(new string[] { obj.QualifiedName, ImageCatalog.GetFolderName(obj.TypeInDatabase), "Not recovered" }));
        }
    }
    //---------------------------------------------
    protected override void OnShown(System.EventArgs e) {
        base.OnShown(e);
        // Created in OnShown, after this form is on screen, with RecoverObjects as the work the
        // dialog runs.
        m_progress = ProgressDialog.Create("Recover Objects", "", "The objects could not be recovered", "", "Recovering objects", "Recovery complete",
            "Recover objects", string.Format("Recovers {0} objects into {1}", m_objects.Count, m_target.DatabaseName), RecoverObjects, m_executor);
        try {
            // Subscribed before RunDialog so that an exception from the worker reaches
            // RecoveryFailed.
            m_progress.WorkerThreadExceptionEvent += RecoveryFailed;
            m_progress.RunDialog(this);
        }
        finally {
            // Disposed however RunDialog ends, including when it throws.
            m_progress.Dispose();
        }
    }
    //---------------------------------------------
    /// <summary>
    /// Runs on the progress dialog's worker: each object's script in its own run of the executor,
    /// in recovery order. An object that cannot be scripted is reported and passed over.
    /// </summary>
    private void RecoverObjects() {
        for (int i = 0; i < m_objects.Count; i++) {
            // Cancellation is checked only before each object starts; rows not yet reached keep
            // their first text.
            if (m_progress.StateOfTasks == TaskState.Cancelling) {
                return;
            }
            bool scripted;
            try {
                using (ExecutionBlock script = new ExecutionBlock()) {
                    // The same lock the main window holds while it reads the restorer.
                    lock (m_restorer) {
                        // The lock covers only the scripting; the executor runs the script after
                        // the lock is released.
                        scripted = m_restorer.AddRecoveryScript(script, m_objects[i]);
                    }
                    if (scripted) {
                        m_executor.ExecuteConnection(script, m_target);
                    }
                }
            }
            catch (System.Exception ex) {
                // The failing row is marked before the exception is rethrown; the rethrow ends the
                // loop and passes the error to the progress dialog's worker exception event.
                ShowResult(i, true, ex.Message);
                throw;
            }
            // Reached only without an exception. When scripted is false, the row gets the error
            // image and its own text; when it is true, the image is cleared.
            ShowResult(i, !scripted, scripted ? "Recovered" : "Cannot be scripted from the backup");
        }
    }
    //---------------------------------------------
    private void ShowResult(int index, bool failed, string text) {
        // Called from the worker thread, so the list is changed on the UI thread through
        // BeginInvoke, which does not wait for the change.
        BeginInvoke((System.Windows.Forms.MethodInvoker)delegate {
            m_listObjects.Items[index].SubItems[2].Text = text;
            m_listObjects.Items[index].ImageIndex = failed ? 0 : -1;
        });
    }
    //---------------------------------------------
    /// <summary>
    /// The server's error is shown in both dialogs instead of a message box from the worker.
    /// </summary>
    private void RecoveryFailed(object sender, WorkerThreadExceptionArgs e) {
        e.Handled = true;
        m_progress.SetAbortDetails(e.Exception.Message);
        BeginInvoke((System.Windows.Forms.MethodInvoker)delegate {
            // The exception's message stays under the list after the progress dialog closes.
            m_lblError.Text = e.Exception.Message;
        });
    }
    //---------------------------------------------
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            // components owns the image list, so disposing it disposes the list as well.
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    //---------------------------------------------
    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        m_lblTarget = new System.Windows.Forms.Label();
        m_listObjects = new System.Windows.Forms.ListView();
        m_colObject = new System.Windows.Forms.ColumnHeader();
        m_colType = new System.Windows.Forms.ColumnHeader();
        m_colResult = new System.Windows.Forms.ColumnHeader();
        m_images = new System.Windows.Forms.ImageList(components);
        m_lblError = new System.Windows.Forms.Label();
        m_btnClose = new System.Windows.Forms.Button();
        SuspendLayout();
        // m_lblTarget
        m_lblTarget.AutoSize = true;
        m_lblTarget.Location = new System.Drawing.Point(12, 12);
        m_lblTarget.Name = "m_lblTarget";
        m_lblTarget.TabIndex = 0;
        // m_listObjects
        m_listObjects.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        m_listObjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { m_colObject, m_colType, m_colResult });
        m_listObjects.FullRowSelect = true;
        m_listObjects.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        m_listObjects.Location = new System.Drawing.Point(15, 32);
        m_listObjects.MultiSelect = false;
        m_listObjects.Name = "m_listObjects";
        m_listObjects.Size = new System.Drawing.Size(453, 200);
        m_listObjects.SmallImageList = m_images;
        m_listObjects.TabIndex = 1;
        m_listObjects.View = System.Windows.Forms.View.Details;
        // m_colObject
        m_colObject.Text = "Object";
        m_colObject.Width = 160;
        // m_colType
        m_colType.Text = "Type";
        m_colType.Width = 90;
        // m_colResult
        m_colResult.Text = "Result";
        m_colResult.Width = 180;
        // m_images
        m_images.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
        m_images.ImageSize = new System.Drawing.Size(16, 16);
        // m_lblError
        m_lblError.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        m_lblError.ForeColor = System.Drawing.Color.DarkRed;
        m_lblError.Location = new System.Drawing.Point(12, 240);
        m_lblError.Name = "m_lblError";
        m_lblError.Size = new System.Drawing.Size(456, 40);
        m_lblError.TabIndex = 2;
        // m_btnClose
        m_btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        m_btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
        m_btnClose.Location = new System.Drawing.Point(393, 286);
        m_btnClose.Name = "m_btnClose";
        m_btnClose.Size = new System.Drawing.Size(75, 23);
        m_btnClose.TabIndex = 3;
        m_btnClose.Text = "&Close";
        m_btnClose.UseVisualStyleBackColor = true;
        // RestoreObjectsDlg
        AcceptButton = m_btnClose;
        CancelButton = m_btnClose;
        ClientSize = new System.Drawing.Size(483, 321);
        Controls.Add(m_lblTarget);
        Controls.Add(m_listObjects);
        Controls.Add(m_lblError);
        Controls.Add(m_btnClose);
        Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "RestoreObjectsDlg";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Recover Objects";
        ResumeLayout(false);
        PerformLayout();
    }
}
