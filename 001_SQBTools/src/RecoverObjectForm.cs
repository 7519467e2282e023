internal class RecoverObjectForm : System.Windows.Forms.Form {
    private readonly BackupRestorer m_restorer;
    private readonly System.Collections.Generic.IList<DependencyReference> m_objects;
    private ObjectGridModel m_gridModel;
    private System.ComponentModel.IContainer components;
    private SelectDatabaseControlFromLive m_selectDatabaseControl;
    private ImageGroupBox m_objDiv;
    private ImageGroupBox m_destDiv;
    private ImageGroupBox m_buttonDiv;
    private System.Windows.Forms.Button m_btnCancel;
    private System.Windows.Forms.Button m_btnRecover;
    private ObjectsGrid m_objectsGrid;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.Panel panel4;
    private System.Windows.Forms.Label m_lblObjCount;
    private ImageGroupBox m_serverPanel;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label m_labelDatabase;
    private System.Windows.Forms.Label m_labelSqlServer;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Panel panel5;
    private System.Windows.Forms.Panel m_panelWarn;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.LinkLabel m_linkLimits;
    private System.Windows.Forms.PictureBox m_iconBox;
    public RecoverObjectForm() {
        m_gridModel = new ObjectGridModel();
        InitializeComponent();
        m_btnRecover.Enabled = false;
        m_selectDatabaseControl.AddDatabaseChanged(UpdateRecoverEnabled);
        // Cell selection with the selection colours set to the normal window colours keeps
        // selected rows from looking highlighted in a grid that is read-only.
        m_objectsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
        m_objectsGrid.DefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
        m_objectsGrid.DefaultCellStyle.SelectionForeColor = ForeColor;
        // A fixed target hides the database picker and shows the read-only server and database
        // labels instead; otherwise the picker is shown and the labels are hidden.
        if (Launcher.IsTargetFixed()) {
            m_selectDatabaseControl.SetShowDatabases(false);
            m_destDiv.Visible = false;
            // Only one destination section is shown, so the form shrinks by the height of the one
            // it hides; the other branch does the same for the server panel.
            Height -= m_destDiv.Height;
        }
        else {
            m_serverPanel.Visible = false;
            Height -= m_serverPanel.Height;
        }
        // This runs after the layout choice above, so the picker is loaded even when it is hidden,
        // and the Recover state can still be worked out from it.
        m_selectDatabaseControl.LoadConnectionInfo(Launcher.GetStartupConnection());
    }
    public RecoverObjectForm(BackupRestorer restorer, System.Collections.Generic.IList<DependencyReference> objects) : this() {
        m_restorer = restorer;
        m_objects = objects;
    }
 
    protected override void OnLoad(System.EventArgs e) {
        // The weights only apply once the grid has at least three columns; 33, 20 and 47 add up to
        // 100, so each is a percentage of the grid width.
        if (m_objectsGrid.Columns.Count >= 3) {
            m_objectsGrid.Columns[0].FillWeight = 33f;
            m_objectsGrid.Columns[0].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            m_objectsGrid.Columns[1].FillWeight = 20f;
            m_objectsGrid.Columns[1].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            m_objectsGrid.Columns[2].FillWeight = 47f;
            m_objectsGrid.Columns[2].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        }
        base.OnLoad(e);
    }
    public ConnectionInfo GetTarget() {
        // Returns whatever the picker's Validate gives back, so the caller gets the picker's
        // checked connection rather than the labels' text.
        return m_selectDatabaseControl.Validate();
    }
    public void SetTarget(ConnectionInfo value) {
        // A null value leaves the picker and labels as they are, but the Recover button state is
        // still recomputed.
        if (value != null) {
            m_selectDatabaseControl.LoadConnectionInfo(value);
            m_labelSqlServer.Text = value.ServerName;
            m_labelDatabase.Text = value.DatabaseName;
        }
        //Update the enabled state.
        UpdateRecoverEnabled(null, null);
    }
    //---------------------------------------------
    private void UpdateRecoverEnabled(object sender, System.EventArgs e) {
        // Recover is only enabled when GetCaption is true and a database name is filled in; an
        // empty or null name always disables it.
        if (m_selectDatabaseControl.GetCaption() && !string.IsNullOrEmpty(m_selectDatabaseControl.GetDatabaseName())) {
            m_btnRecover.Enabled = true;
        }
        else {
            m_btnRecover.Enabled = false;
        }
        // The database list is hidden again after every change because the picker may show it
        // anew.
        if (Launcher.IsTargetFixed()) {
            m_selectDatabaseControl.SetShowDatabases(false);
        }
    }
    //---------------------------------------------
    private void RecoverClicked(object sender, System.EventArgs e) {
        // Setting DialogResult closes a modal form, so Recover just hands the result back to
        // whoever called ShowDialog.
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }
    //---------------------------------------------
    private void FormHelpRequested(object sender, System.Windows.Forms.HelpEventArgs e) {
        // Marking the event handled stops help from being passed on to the parent.
        e.Handled = true;
        HelpSystem.ShowHelp(this, 2840);
    }
    //---------------------------------------------
    private void CancelClicked(object sender, System.EventArgs e) {
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }
    //---------------------------------------------
    private void LinkLimitsClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
        HelpSystem.ShowHelp(this, 2860);
    }
    //---------------------------------------------
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    //---------------------------------------------
    private void InitializeComponent() {
        m_objDiv = new ImageGroupBox();
        m_panelWarn = new System.Windows.Forms.Panel();
        label4 = new System.Windows.Forms.Label();
        m_linkLimits = new System.Windows.Forms.LinkLabel();
        m_iconBox = new System.Windows.Forms.PictureBox();
        panel3 = new System.Windows.Forms.Panel();
        m_lblObjCount = new System.Windows.Forms.Label();
        m_objectsGrid = new ObjectsGrid();
        m_destDiv = new ImageGroupBox();
        panel4 = new System.Windows.Forms.Panel();
        m_selectDatabaseControl = new SelectDatabaseControlFromLive();
        m_buttonDiv = new ImageGroupBox();
        panel2 = new System.Windows.Forms.Panel();
        m_btnRecover = new System.Windows.Forms.Button();
        m_btnCancel = new System.Windows.Forms.Button();
        panel1 = new System.Windows.Forms.Panel();
        m_serverPanel = new ImageGroupBox();
        panel5 = new System.Windows.Forms.Panel();
        m_labelDatabase = new System.Windows.Forms.Label();
        m_labelSqlServer = new System.Windows.Forms.Label();
        label3 = new System.Windows.Forms.Label();
        label2 = new System.Windows.Forms.Label();
        label1 = new System.Windows.Forms.Label();
        m_objDiv.SuspendLayout();
        m_panelWarn.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)m_iconBox).BeginInit();
        ((System.ComponentModel.ISupportInitialize)m_objectsGrid).BeginInit();
        m_destDiv.SuspendLayout();
        m_buttonDiv.SuspendLayout();
        panel2.SuspendLayout();
        m_serverPanel.SuspendLayout();
        SuspendLayout();
        // m_objDiv
        m_objDiv.BackColor = System.Drawing.SystemColors.ControlLightLight;
        m_objDiv.Controls.Add(m_panelWarn);
        m_objDiv.Controls.Add(panel3);
        m_objDiv.Controls.Add(m_lblObjCount);
        m_objDiv.Controls.Add(m_objectsGrid);
        m_objDiv.Dock = System.Windows.Forms.DockStyle.Top;
        m_objDiv.ForeColor = System.Drawing.SystemColors.ControlText;
        m_objDiv.Location = new System.Drawing.Point(0, 139);
        m_objDiv.Name = "m_objDiv";
        m_objDiv.Padding = new System.Windows.Forms.Padding(12, 9, 12, 12);
        m_objDiv.Size = new System.Drawing.Size(483, 193);
        m_objDiv.TabIndex = 0;
        m_objDiv.TabStop = false;
        m_objDiv.Text = "    &Objects";
        m_objDiv.TextColor = System.Drawing.SystemColors.Highlight;
        // m_panelWarn
        m_panelWarn.Controls.Add(label4);
        m_panelWarn.Controls.Add(m_linkLimits);
        m_panelWarn.Controls.Add(m_iconBox);
        m_panelWarn.Location = new System.Drawing.Point(36, 17);
        m_panelWarn.Name = "m_panelWarn";
        m_panelWarn.Size = new System.Drawing.Size(417, 39);
        m_panelWarn.TabIndex = 14;
        // label4
        label4.AutoSize = true;
        label4.Location = new System.Drawing.Point(32, 7);
        label4.Name = "label4";
        label4.Size = new System.Drawing.Size(320, 13);
        label4.TabIndex = 18;
        label4.Text = "Recovered tables may omit some features of the original tables.  ";
        // m_linkLimits
        m_linkLimits.AutoSize = true;
        m_linkLimits.Location = new System.Drawing.Point(32, 20);
        m_linkLimits.Name = "m_linkLimits";
        m_linkLimits.Size = new System.Drawing.Size(175, 13);
        m_linkLimits.TabIndex = 17;
        m_linkLimits.TabStop = true;
        m_linkLimits.Text = "Read more about OLR limitations...";
        m_linkLimits.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(LinkLimitsClicked);
        // m_iconBox
        m_iconBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        m_iconBox.Image = ZalriLio.ObjectLevelRecovery.Properties.Resources.NetworkServersImage;
        m_iconBox.Location = new System.Drawing.Point(3, 7);
        m_iconBox.Name = "m_iconBox";
        m_iconBox.Size = new System.Drawing.Size(23, 27);
        m_iconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        m_iconBox.TabIndex = 16;
        m_iconBox.TabStop = false;
        // panel3
        panel3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        panel3.BackColor = System.Drawing.SystemColors.ControlLightLight;
        panel3.Location = new System.Drawing.Point(462, 3);
        panel3.Name = "panel3";
        panel3.Size = new System.Drawing.Size(21, 25);
        panel3.TabIndex = 13;
        // m_lblObjCount
        m_lblObjCount.AutoSize = true;
        m_lblObjCount.Location = new System.Drawing.Point(36, 59);
        m_lblObjCount.Name = "m_lblObjCount";
        m_lblObjCount.Size = new System.Drawing.Size(149, 13);
        m_lblObjCount.TabIndex = 1;
        m_lblObjCount.Text = "n objects selected for restore";
        // m_objectsGrid
        m_objectsGrid.AllowUserToAddRows = false;
        m_objectsGrid.AllowUserToDeleteRows = false;
        m_objectsGrid.AllowUserToResizeRows = false;
        m_objectsGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        m_objectsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
        m_objectsGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        m_objectsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        m_objectsGrid.Location = new System.Drawing.Point(39, 81);
        m_objectsGrid.SetDataSource(null);
        m_objectsGrid.Name = "m_objectsGrid";
        m_objectsGrid.ReadOnly = true;
        m_objectsGrid.RowHeadersVisible = false;
        m_objectsGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        m_objectsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        m_objectsGrid.Size = new System.Drawing.Size(417, 96);
        m_objectsGrid.TabIndex = 0;
        m_objectsGrid.VirtualMode = true;
        // m_destDiv
        m_destDiv.BackColor = System.Drawing.SystemColors.ControlLightLight;
        m_destDiv.Controls.Add(panel4);
        m_destDiv.Controls.Add(m_selectDatabaseControl);
        m_destDiv.Dock = System.Windows.Forms.DockStyle.Top;
        m_destDiv.ForeColor = System.Drawing.SystemColors.ControlText;
        m_destDiv.Location = new System.Drawing.Point(0, 332);
        m_destDiv.Name = "m_destDiv";
        m_destDiv.Padding = new System.Windows.Forms.Padding(12, 9, 12, 12);
        m_destDiv.Size = new System.Drawing.Size(483, 204);
        m_destDiv.TabIndex = 1;
        m_destDiv.TabStop = false;
        m_destDiv.Text = "    D&estination database";
        m_destDiv.TextColor = System.Drawing.SystemColors.Highlight;
        // panel4
        panel4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        panel4.BackColor = System.Drawing.SystemColors.ControlLightLight;
        panel4.Location = new System.Drawing.Point(462, 3);
        panel4.Name = "panel4";
        panel4.Size = new System.Drawing.Size(21, 25);
        panel4.TabIndex = 14;
        // m_selectDatabaseControl
        ((SelectDatabaseControlBase)m_selectDatabaseControl).SetShowDatabases(true);
        m_selectDatabaseControl.SetDatabaseName("");
        m_selectDatabaseControl.Location = new System.Drawing.Point(39, 16);
        m_selectDatabaseControl.Name = "m_selectDatabaseControl";
        m_selectDatabaseControl.Size = new System.Drawing.Size(335, 204);
        m_selectDatabaseControl.SetCaption("Unknown");
        m_selectDatabaseControl.TabIndex = 0;
        // m_buttonDiv
        m_buttonDiv.BackColor = System.Drawing.SystemColors.ControlLightLight;
        m_buttonDiv.Controls.Add(panel2);
        m_buttonDiv.Dock = System.Windows.Forms.DockStyle.Bottom;
        m_buttonDiv.ForeColor = System.Drawing.SystemColors.ControlText;
        m_buttonDiv.Location = new System.Drawing.Point(0, 532);
        m_buttonDiv.Name = "m_buttonDiv";
        m_buttonDiv.Padding = new System.Windows.Forms.Padding(12, 9, 12, 12);
        m_buttonDiv.Size = new System.Drawing.Size(483, 53);
        m_buttonDiv.TabIndex = 11;
        m_buttonDiv.TabStop = false;
        m_buttonDiv.TextColor = System.Drawing.SystemColors.Highlight;
        // panel2
        panel2.BackColor = System.Drawing.SystemColors.Control;
        panel2.Controls.Add(m_btnRecover);
        panel2.Controls.Add(m_btnCancel);
        panel2.Location = new System.Drawing.Point(0, 7);
        panel2.Margin = new System.Windows.Forms.Padding(0);
        panel2.Name = "panel2";
        panel2.Size = new System.Drawing.Size(509, 47);
        panel2.TabIndex = 2;
        // m_btnRecover
        m_btnRecover.Location = new System.Drawing.Point(315, 11);
        m_btnRecover.Name = "m_btnRecover";
        m_btnRecover.Size = new System.Drawing.Size(75, 23);
        m_btnRecover.TabIndex = 0;
        m_btnRecover.Text = "&Recover";
        m_btnRecover.UseVisualStyleBackColor = true;
        m_btnRecover.Click += new System.EventHandler(RecoverClicked);
        // m_btnCancel
        m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        m_btnCancel.Location = new System.Drawing.Point(396, 11);
        m_btnCancel.Name = "m_btnCancel";
        m_btnCancel.Size = new System.Drawing.Size(75, 23);
        m_btnCancel.TabIndex = 1;
        m_btnCancel.Text = "&Cancel";
        m_btnCancel.UseVisualStyleBackColor = true;
        m_btnCancel.Click += new System.EventHandler(CancelClicked);
        // panel1
        panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
        panel1.Dock = System.Windows.Forms.DockStyle.Top;
        panel1.Location = new System.Drawing.Point(0, 0);
        panel1.Name = "panel1";
        panel1.Size = new System.Drawing.Size(483, 25);
        panel1.TabIndex = 12;
        // m_serverPanel
        m_serverPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
        m_serverPanel.Controls.Add(panel5);
        m_serverPanel.Controls.Add(m_labelDatabase);
        m_serverPanel.Controls.Add(m_labelSqlServer);
        m_serverPanel.Controls.Add(label3);
        m_serverPanel.Controls.Add(label2);
        m_serverPanel.Controls.Add(label1);
        m_serverPanel.Dock = System.Windows.Forms.DockStyle.Top;
        m_serverPanel.Location = new System.Drawing.Point(0, 25);
        m_serverPanel.Name = "m_serverPanel";
        m_serverPanel.Padding = new System.Windows.Forms.Padding(12, 9, 12, 12);
        m_serverPanel.Size = new System.Drawing.Size(483, 114);
        m_serverPanel.TabIndex = 0;
        m_serverPanel.TabStop = false;
        m_serverPanel.Text = "    D&estination database";
        m_serverPanel.TextColor = System.Drawing.SystemColors.Highlight;
        // panel5
        panel5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        panel5.BackColor = System.Drawing.SystemColors.ControlLightLight;
        panel5.Location = new System.Drawing.Point(462, 3);
        panel5.Name = "panel5";
        panel5.Size = new System.Drawing.Size(21, 25);
        panel5.TabIndex = 15;
        // m_labelDatabase
        m_labelDatabase.AutoSize = true;
        m_labelDatabase.Location = new System.Drawing.Point(137, 79);
        m_labelDatabase.Name = "m_labelDatabase";
        m_labelDatabase.Size = new System.Drawing.Size(68, 13);
        m_labelDatabase.TabIndex = 6;
        m_labelDatabase.Text = "<database>";
        // m_labelSqlServer
        m_labelSqlServer.AutoSize = true;
        m_labelSqlServer.Location = new System.Drawing.Point(137, 57);
        m_labelSqlServer.Name = "m_labelSqlServer";
        m_labelSqlServer.Size = new System.Drawing.Size(80, 13);
        m_labelSqlServer.TabIndex = 5;
        m_labelSqlServer.Text = "<servername>";
        // label3
        label3.AutoSize = true;
        label3.Location = new System.Drawing.Point(66, 57);
        label3.Name = "label3";
        label3.Size = new System.Drawing.Size(65, 13);
        label3.TabIndex = 4;
        label3.Text = "SQL Server:";
        // label2
        label2.AutoSize = true;
        label2.Location = new System.Drawing.Point(75, 79);
        label2.Name = "label2";
        label2.Size = new System.Drawing.Size(57, 13);
        label2.TabIndex = 3;
        label2.Text = "Database:";
        // label1
        label1.AutoSize = true;
        label1.Location = new System.Drawing.Point(36, 33);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(145, 13);
        label1.TabIndex = 2;
        label1.Text = "Objects will be recovered to:";
        // RecoverObjectForm
        AcceptButton = m_btnRecover;
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = m_btnCancel;
        ClientSize = new System.Drawing.Size(483, 585);
        Controls.Add(m_destDiv);
        Controls.Add(m_objDiv);
        Controls.Add(m_serverPanel);
        Controls.Add(m_buttonDiv);
        Controls.Add(panel1);
        Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        Name = "RecoverObjectForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Recover Objects";
        HelpRequested += new System.Windows.Forms.HelpEventHandler(FormHelpRequested);
        m_objDiv.ResumeLayout(false);
        m_objDiv.PerformLayout();
        m_panelWarn.ResumeLayout(false);
        m_panelWarn.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)m_iconBox).EndInit();
        ((System.ComponentModel.ISupportInitialize)m_objectsGrid).EndInit();
        m_destDiv.ResumeLayout(false);
        m_buttonDiv.ResumeLayout(false);
        panel2.ResumeLayout(false);
        m_serverPanel.ResumeLayout(false);
        m_serverPanel.PerformLayout();
        ResumeLayout(false);
    }
    //---------------------------------------------
}
