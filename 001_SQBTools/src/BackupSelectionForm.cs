/*
 * Collects backup files, checks each through BackupRestorer.CheckFile, and lists it with a status
 * text and image beside the backup sets it holds. m_files stays in step with the rows of the files
 * list, because removal uses a row's index into it. m_passwords gathers the passwords known so far
 * and goes to every check and to the final restorer. OKClicked gathers the listed files holding a
 * set with the chosen set's BackupSetGuid and builds a BackupRestorer from them, while
 * RestoreSource refills the form from an earlier restorer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Step 2 of the main window: the backup files and the backup set the objects are read from. Each
/// file added shows what it holds (its image from ImageCatalog); only the SQL Server backup sets
/// of the files can be picked. A .sqb file that needs a password asks for it when it is added.
/// </summary>
internal class BackupSelectionForm : Form
{
    /// <summary>
    /// Same order as the rows of m_listFiles: AddFiles appends to both together, and RemoveClicked
    /// indexes this list by a row's Index.
    /// </summary>
    private readonly List<string> m_files = new List<string>();
    /// <summary>
    /// Filled from RestoreSource, or with a prompted password only once it has opened its file.
    /// </summary>
    private readonly List<string> m_passwords = new List<string>();
    private BackupRestorer m_backupInfo;
    private BackupSet m_selectedBackupSet;

    private Label m_labelFiles;
    private ListView m_listFiles;
    private ColumnHeader m_colFile;
    private ColumnHeader m_colState;
    private Button m_btnAdd;
    private Button m_btnRemove;
    private Label m_labelSets;
    private ListView m_listSets;
    private ColumnHeader m_colDatabase;
    private ColumnHeader m_colServer;
    private ColumnHeader m_colName;
    private ColumnHeader m_colSetFile;
    private Button m_btnOK;
    private Button m_btnCancel;
    private OpenFileDialog m_dlgOpen;

    public BackupSelectionForm()
    {
        InitializeComponent();
        // The indexes returned by GetStateImageIndex point into this list.
        m_listFiles.SmallImageList = ImageCatalog.GetImageList();
        m_btnOK.Enabled = false;
        m_btnRemove.Enabled = false;
    }

    /// <summary>
    /// The restorer of the files holding the chosen set, made when OK is pressed.
    /// </summary>
    public BackupRestorer BackupInfo
    {
        get { return m_backupInfo; }
    }

    public BackupSet SelectedBackupSet
    {
        get { return m_selectedBackupSet; }
    }

    /// <summary>
    /// Shows the files and passwords of an earlier choice again, with its set picked.
    /// </summary>
    public void RestoreSource(BackupRestorer restorer, BackupSet backupSet)
    {
        // Passwords go in before the files, so the checks in AddFiles can open encrypted files
        // without prompting again.
        m_passwords.AddRange(restorer.Passwords);
        AddFiles(restorer.Files);
        if (backupSet != null)
        {
            foreach (ListViewItem item in m_listSets.Items)
            {
                // Every row is set, so only rows whose set matches the earlier set's file name and
                // index stay selected.
                item.Selected = ((BackupSet)item.Tag).Matches(backupSet.FileName, backupSet.Index);
            }
        }
    }

    /// <summary>
    /// Adds the files not listed yet, each with its state, and the backup sets they hold.
    /// </summary>
    internal void AddFiles(IEnumerable<string> files)
    {
        foreach (string file in files)
        {
            // Names are compared ignoring case, and m_files grows inside the loop, so a repeat
            // within the same batch is skipped as well.
            if (m_files.Exists(delegate(string f) { return string.Equals(f, file, StringComparison.OrdinalIgnoreCase); }))
            {
                continue;
            }
            // The prompt comes before CheckFile so that a password given here is already in
            // m_passwords when the file is checked.
            if (file.EndsWith(".sqb", StringComparison.InvariantCultureIgnoreCase))
            {
                AskForPassword(file);
            }
            IList<BackupSet> sets;
            BackupFileState state = BackupRestorer.CheckFile(file, m_passwords, out sets);
            // Added after the check and before the row, keeping m_files and the rows aligned.
            m_files.Add(file);

            ListViewItem fileItem = new ListViewItem(new string[] { file, GetStateText(state, sets.Count) });
            fileItem.ImageIndex = GetStateImageIndex(state);
            fileItem.Tag = state;
            m_listFiles.Items.Add(fileItem);

            foreach (BackupSet set in sets)
            {
                ListViewItem setItem = new ListViewItem(new string[] { set.DatabaseName, set.ServerName, set.Name, Path.GetFileName(set.FileName) });
                // OKClicked, RemoveClicked and RestoreSource cast this tag back to the set.
                setItem.Tag = set;
                m_listSets.Items.Add(setItem);
            }
        }
        UpdateButtons();
    }

    /// <summary>
    /// Asks for the password of a .sqb file that neither no password nor one given before opens;
    /// a wrong password is refused and asked for again until the user gives up.
    /// </summary>
    private void AskForPassword(string file)
    {
        try
        {
            BackupConnection2 connection = new BackupConnection2();
            // The connection string comes from a restorer over just this file and the passwords
            // known so far.
            connection.ConnectionString = new BackupRestorer(new string[] { file }, m_passwords).ConnectionString;
            // Nothing is asked when the content is not SQB or no password is needed;
            // IsPasswordRequired runs only for SQB content.
            if (!SqbDatabaseReader.IsSqbFile(file) || !connection.IsPasswordRequired())
            {
                return;
            }
        }
        catch (IOException)
        {
            // CheckFile shows the file as one that cannot be opened.
            return;
        }
        string password;
        // Ends when the prompt returns null on cancel, or when a password resolves; each wrong one
        // shows its message and the prompt comes back.
        while ((password = PasswordPrompt(file)) != null)
        {
            try
            {
                SqbDatabaseReader.ResolvePassword(file, new string[] { password });
                // Only a password that opened the file is kept and reused for later files.
                m_passwords.Add(password);
                return;
            }
            catch (WrongPasswordException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }

    /// <summary>
    /// The password typed for the file, or null when the prompt is cancelled.
    /// </summary>
    private string PasswordPrompt(string file)
    {
        // The using block disposes the prompt and its controls after the typed text has been read.
        using (Form prompt = new Form())
        {
            Label label = new Label();
            label.Text = "The file " + Path.GetFileName(file) + " is encrypted. Enter its password:";
            label.SetBounds(12, 12, 300, 30);
            TextBox password = new TextBox();
            password.Name = "m_textPassword";
            password.UseSystemPasswordChar = true;
            password.SetBounds(12, 46, 300, 20);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(156, 78, 75, 23);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(237, 78, 75, 23);
            prompt.Controls.AddRange(new Control[] { label, password, ok, cancel });
            prompt.AcceptButton = ok;
            prompt.CancelButton = cancel;
            prompt.ClientSize = new Size(324, 113);
            prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
            prompt.MaximizeBox = false;
            prompt.MinimizeBox = false;
            prompt.ShowInTaskbar = false;
            prompt.StartPosition = FormStartPosition.CenterParent;
            prompt.Text = "Backup password";
            // Cancel, Escape or closing the window all give null, which ends the loop in
            // AskForPassword.
            return prompt.ShowDialog(this) == DialogResult.OK ? password.Text : null;
        }
    }

    private static string GetStateText(BackupFileState state, int setCount)
    {
        switch (state)
        {
            case BackupFileState.NotABackup:
                return "Not a backup file";
            case BackupFileState.NoSqlBackupSets:
                return "No SQL Server backup sets";
            case BackupFileState.ErrorOpening:
                return "Error opening the file";
        }
        // Any other state gets the count text: 1 gives "1 backup set", 0 gives "0 backup sets" and
        // 3 gives "3 backup sets".
        return setCount == 1 ? "1 backup set" : setCount + " backup sets";
    }

    /// <summary>
    /// The file states' images in ImageCatalog's list.
    /// </summary>
    private static int GetStateImageIndex(BackupFileState state)
    {
        switch (state)
        {
            case BackupFileState.NotABackup:
                return 8;
            case BackupFileState.NoSqlBackupSets:
                return 1;
            case BackupFileState.ErrorOpening:
                return 2;
        }
        // States other than the three above share this image.
        return 7;
    }

    private void UpdateButtons()
    {
        // OK needs exactly one selected set; Remove needs at least one selected file.
        m_btnOK.Enabled = m_listSets.SelectedItems.Count == 1;
        m_btnRemove.Enabled = m_listFiles.SelectedItems.Count > 0;
    }

    //---------------------------------------------
    private void AddClicked(object sender, EventArgs e)
    {
        if (m_dlgOpen.ShowDialog(this) == DialogResult.OK)
        {
            AddFiles(m_dlgOpen.FileNames);
        }
    }

    //---------------------------------------------
    private void RemoveClicked(object sender, EventArgs e)
    {
        // The selection is copied first, because removing rows changes SelectedItems while it is
        // being enumerated.
        foreach (ListViewItem fileItem in new List<ListViewItem>(System.Linq.Enumerable.Cast<ListViewItem>(m_listFiles.SelectedItems)))
        {
            // Each removal shifts the later rows and the later m_files entries down together, so
            // the next item's Index still points at its own file.
            string file = m_files[fileItem.Index];
            m_files.RemoveAt(fileItem.Index);
            m_listFiles.Items.Remove(fileItem);
            // Copied for the same reason, since rows are removed inside this loop.
            foreach (ListViewItem setItem in new List<ListViewItem>(System.Linq.Enumerable.Cast<ListViewItem>(m_listSets.Items)))
            {
                // Matched by file name ignoring case, as in the duplicate check in AddFiles.
                if (string.Equals(((BackupSet)setItem.Tag).FileName, file, StringComparison.OrdinalIgnoreCase))
                {
                    m_listSets.Items.Remove(setItem);
                }
            }
        }
        UpdateButtons();
    }

    //---------------------------------------------
    private void SelectionChanged(object sender, EventArgs e)
    {
        UpdateButtons();
    }

    //---------------------------------------------
    private void SetDoubleClicked(object sender, EventArgs e)
    {
        // The Enabled state already tells whether exactly one set is selected.
        if (m_btnOK.Enabled)
        {
            OKClicked(sender, e);
        }
    }

    //---------------------------------------------
    internal void OKClicked(object sender, EventArgs e)
    {
        // A guard for direct calls, since the method is internal.
        if (m_listSets.SelectedItems.Count != 1)
        {
            return;
        }
        m_selectedBackupSet = (BackupSet)m_listSets.SelectedItems[0].Tag;
        // The files holding the chosen set: one, or each stripe of a set written to several files.
        List<string> files = new List<string>();
        foreach (ListViewItem setItem in m_listSets.Items)
        {
            BackupSet set = (BackupSet)setItem.Tag;
            // For example, a set striped over a.bak and b.bak shares one guid in both files and
            // gives [a.bak, b.bak]; the Contains check keeps a file once.
            if (set.BackupSetGuid == m_selectedBackupSet.BackupSetGuid && !files.Contains(set.FileName))
            {
                files.Add(set.FileName);
            }
        }
        m_backupInfo = new BackupRestorer(files, m_passwords);
        // Setting DialogResult closes the modal form with OK.
        DialogResult = DialogResult.OK;
    }

    //---------------------------------------------
    private void InitializeComponent()
    {
        m_labelFiles = new Label();
        m_listFiles = new ListView();
        m_colFile = new ColumnHeader();
        m_colState = new ColumnHeader();
        m_btnAdd = new Button();
        m_btnRemove = new Button();
        m_labelSets = new Label();
        m_listSets = new ListView();
        m_colDatabase = new ColumnHeader();
        m_colServer = new ColumnHeader();
        m_colName = new ColumnHeader();
        m_colSetFile = new ColumnHeader();
        m_btnOK = new Button();
        m_btnCancel = new Button();
        m_dlgOpen = new OpenFileDialog();
        SuspendLayout();
        // m_labelFiles
        m_labelFiles.AutoSize = true;
        m_labelFiles.Location = new Point(12, 9);
        m_labelFiles.Name = "m_labelFiles";
        m_labelFiles.Text = "Backup files:";
        // m_listFiles
        m_colFile.Text = "File";
        m_colFile.Width = 330;
        m_colState.Text = "Status";
        m_colState.Width = 150;
        m_listFiles.Columns.AddRange(new ColumnHeader[] { m_colFile, m_colState });
        m_listFiles.FullRowSelect = true;
        m_listFiles.HideSelection = false;
        m_listFiles.Location = new Point(12, 27);
        m_listFiles.Name = "m_listFiles";
        m_listFiles.Size = new Size(489, 110);
        m_listFiles.TabIndex = 0;
        m_listFiles.View = View.Details;
        m_listFiles.SelectedIndexChanged += new EventHandler(SelectionChanged);
        // m_btnAdd
        m_btnAdd.Location = new Point(507, 27);
        m_btnAdd.Name = "m_btnAdd";
        m_btnAdd.Size = new Size(85, 23);
        m_btnAdd.TabIndex = 1;
        m_btnAdd.Text = "Add Files...";
        m_btnAdd.UseVisualStyleBackColor = true;
        m_btnAdd.Click += new EventHandler(AddClicked);
        // m_btnRemove
        m_btnRemove.Location = new Point(507, 56);
        m_btnRemove.Name = "m_btnRemove";
        m_btnRemove.Size = new Size(85, 23);
        m_btnRemove.TabIndex = 2;
        m_btnRemove.Text = "Remove";
        m_btnRemove.UseVisualStyleBackColor = true;
        m_btnRemove.Click += new EventHandler(RemoveClicked);
        // m_labelSets
        m_labelSets.AutoSize = true;
        m_labelSets.Location = new Point(12, 146);
        m_labelSets.Name = "m_labelSets";
        m_labelSets.Text = "Backup sets:";
        // m_listSets
        m_colDatabase.Text = "Database";
        m_colDatabase.Width = 130;
        m_colServer.Text = "Server";
        m_colServer.Width = 110;
        m_colName.Text = "Backup";
        m_colName.Width = 150;
        m_colSetFile.Text = "File";
        m_colSetFile.Width = 95;
        m_listSets.Columns.AddRange(new ColumnHeader[] { m_colDatabase, m_colServer, m_colName, m_colSetFile });
        m_listSets.FullRowSelect = true;
        m_listSets.HideSelection = false;
        m_listSets.MultiSelect = false;
        m_listSets.Location = new Point(12, 164);
        m_listSets.Name = "m_listSets";
        m_listSets.Size = new Size(580, 130);
        m_listSets.TabIndex = 3;
        m_listSets.View = View.Details;
        m_listSets.SelectedIndexChanged += new EventHandler(SelectionChanged);
        m_listSets.DoubleClick += new EventHandler(SetDoubleClicked);
        // m_btnOK
        m_btnOK.Location = new Point(436, 306);
        m_btnOK.Name = "m_btnOK";
        m_btnOK.Size = new Size(75, 23);
        m_btnOK.TabIndex = 4;
        m_btnOK.Text = "OK";
        m_btnOK.UseVisualStyleBackColor = true;
        m_btnOK.Click += new EventHandler(OKClicked);
        // m_btnCancel
        m_btnCancel.DialogResult = DialogResult.Cancel;
        m_btnCancel.Location = new Point(517, 306);
        m_btnCancel.Name = "m_btnCancel";
        m_btnCancel.Size = new Size(75, 23);
        m_btnCancel.TabIndex = 5;
        m_btnCancel.Text = "Cancel";
        m_btnCancel.UseVisualStyleBackColor = true;
        // m_dlgOpen
        m_dlgOpen.Filter = "Backup files (*.bak;*.sqb)|*.bak;*.sqb|All files (*.*)|*.*";
        m_dlgOpen.Multiselect = true;
        m_dlgOpen.Title = "Add backup files";
        // BackupSelectionForm
        AcceptButton = m_btnOK;
        CancelButton = m_btnCancel;
        ClientSize = new Size(604, 341);
        Controls.Add(m_labelFiles);
        Controls.Add(m_listFiles);
        Controls.Add(m_btnAdd);
        Controls.Add(m_btnRemove);
        Controls.Add(m_labelSets);
        Controls.Add(m_listSets);
        Controls.Add(m_btnOK);
        Controls.Add(m_btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "BackupSelectionForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Backup source";
        ResumeLayout(false);
        PerformLayout();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The open dialog is not in Controls, so it is disposed here; base.Dispose disposes
            // the controls that are.
            m_dlgOpen.Dispose();
        }
        base.Dispose(disposing);
    }
}
