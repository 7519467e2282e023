/// <summary>
/// Step 1 of the main window: the destination server and database, chosen in a
/// SelectDatabaseControlFromLive. OK closes the dialog only when the control's choice is complete.
/// </summary>
internal class SQLInstanceSelectionForm : System.Windows.Forms.Form {
    /// <summary>
    /// The control holds the whole server, database and login choice. The form only fills it
    /// through RestoreTarget and reads it back through GetTargetInstance.
    /// </summary>
    private SelectDatabaseControlFromLive m_selectDatabaseControl;
    private System.Windows.Forms.Button m_btnOK;
    private System.Windows.Forms.Button m_btnCancel;
    public SQLInstanceSelectionForm() {
        InitializeComponent();
        // Once registered, any failed read of the database list reaches DatabasesRefreshed and
        // appears in a message box. Without it the failure would go unseen.
        m_selectDatabaseControl.AddDatabasesRefreshed(DatabasesRefreshed);
    }
    public void RestoreTarget(ConnectionInfo target) {
        m_selectDatabaseControl.LoadConnectionInfo(target);
    }
    /// <summary>
    /// The startup arguments of the backup product: the instance, then a login and its password
    /// encoded as the Compression Analyzer takes it (DesStringCipher). Without a login, Windows
    /// authentication is used.
    /// </summary>
    public void RestoreTarget(string instance, string userName, string password) {
        if (string.IsNullOrEmpty(userName)) {
            RestoreTarget(new ConnectionInfo(instance, string.Empty));
        }
        else {
            // A null password is decrypted as an empty string rather than being passed on as null.
            RestoreTarget(new ConnectionInfo(instance, string.Empty, userName, DesStringCipher.Decrypt(password ?? string.Empty)));
        }
    }
    public ConnectionInfo GetTargetInstance() {
        // This Validate is the control's own member and returns the connection. The Validate that
        // OKClicked reaches through a cast is a different member and returns a ValidationResult.
        return m_selectDatabaseControl.Validate();
    }
    //---------------------------------------------
    private void DatabasesRefreshed(System.Exception ex) {
        // The database list could not be read, e.g. the server refused the login: its message is
        // shown as it is.
        if (ex != null) {
            System.Windows.Forms.MessageBox.Show(this, ex.Message, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
    }
    //---------------------------------------------
    private void OKClicked(object sender, System.EventArgs e) {
        string message = null;
        // The cast picks the base class's Validate, which reports what is missing. Any result
        // other than the two listed lets the dialog close.
        switch (((SelectDatabaseControlBase)m_selectDatabaseControl).Validate()) {
            case ValidationResult.MissingServerOrDatabase:
                message = "Enter the SQL Server and the database to recover the objects to.";
                break;
            case ValidationResult.MissingUserName:
                message = "Enter the user name for SQL Server authentication.";
                break;
        }
        if (message != null) {
            System.Windows.Forms.MessageBox.Show(this, message, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            return;
        }
        // Setting DialogResult closes the modal dialog; after a validation message, the return
        // above leaves it open.
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }
    //---------------------------------------------
    private void InitializeComponent() {
        m_selectDatabaseControl = new SelectDatabaseControlFromLive();
        m_btnOK = new System.Windows.Forms.Button();
        m_btnCancel = new System.Windows.Forms.Button();
        SuspendLayout();
        // m_selectDatabaseControl
        m_selectDatabaseControl.Location = new System.Drawing.Point(12, 12);
        m_selectDatabaseControl.Name = "m_selectDatabaseControl";
        m_selectDatabaseControl.Size = new System.Drawing.Size(350, 145);
        m_selectDatabaseControl.TabIndex = 0;
        // m_btnOK
        m_btnOK.Location = new System.Drawing.Point(206, 170);
        m_btnOK.Name = "m_btnOK";
        m_btnOK.Size = new System.Drawing.Size(75, 23);
        m_btnOK.TabIndex = 1;
        m_btnOK.Text = "OK";
        m_btnOK.UseVisualStyleBackColor = true;
        m_btnOK.Click += new System.EventHandler(OKClicked);
        // m_btnCancel
        m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        m_btnCancel.Location = new System.Drawing.Point(287, 170);
        m_btnCancel.Name = "m_btnCancel";
        m_btnCancel.Size = new System.Drawing.Size(75, 23);
        m_btnCancel.TabIndex = 2;
        m_btnCancel.Text = "Cancel";
        m_btnCancel.UseVisualStyleBackColor = true;
        // SQLInstanceSelectionForm
        AcceptButton = m_btnOK;
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = m_btnCancel;
        ClientSize = new System.Drawing.Size(374, 205);
        Controls.Add(m_selectDatabaseControl);
        Controls.Add(m_btnOK);
        Controls.Add(m_btnCancel);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "SQLInstanceSelectionForm";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Destination database";
        ResumeLayout(false);
    }
}
