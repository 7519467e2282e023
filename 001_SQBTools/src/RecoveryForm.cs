/*
 * Drives a step-by-step recovery window: the user picks a destination database (a step shown only
 * in the restricted product), then a backup set, then checks in a tree the objects to recover.
 * Choosing a backup reads its restorable objects on a pool thread, holding a lock on the
 * BackupRestorer, and passes the tree fill back to the UI thread with BeginInvoke. Highlighting a
 * node reads its script, and for a table its first 100 rows, off the UI thread in the same way.
 * _sourceServer, _backupInfo and _backupFile are the shared state that EnableShowOptions reads to
 * decide which steps and arrows are live. The checked nodes, gathered by GetObjectsToRestore, feed
 * the script viewer and the recovery dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using ZalriLio.ObjectLevelRecovery.Properties;

internal partial class RecoveryForm : Form
{
    /// <summary>
    /// Destination chosen in the instance dialog; null until then. In the restricted product the
    /// backup step stays disabled while this is null. The recovery dialogs are seeded with it and
    /// write their final target back into it.
    /// </summary>
    private ConnectionInfo _sourceServer;
    /// <summary>
    /// Backup reader returned by the backup dialog; null until a backup is chosen. It is also the
    /// lock object for the pool-thread reads of the object list and of object scripts.
    /// </summary>
    private BackupRestorer _backupInfo;
    /// <summary>
    /// Backup set chosen together with _backupInfo; both must be non-null before EnableShowOptions
    /// treats the backup step as done.
    /// </summary>
    private BackupSet _backupFile;
    /// <summary>
    /// Flag for the data read of the table highlighted last; it is set when the selection moves and
    /// then dropped, so each table preview starts a fresh one.
    /// </summary>
    private CancellationFlag _previewCancellation;
    private int _schemaRequestId;
    /// <summary>
    /// Incremented for each data request. A finished read reaches the grid only if its captured id
    /// still equals this field: with requests 3 and 4 in flight, only the result of 4 is shown.
    /// </summary>
    private int _dataRequestId;

    private IContainer components;
    private Label m_labelServer;
    private LinkLabel m_linkServer;
    private Label m_labelSource;
    private Label m_labelSelectObject;
    private LinkLabel m_linkBackupSource;
    private Label m_labelObjects;
    private Label m_labelPreview;
    private SplitContainer m_splitContainer;
    private ObjectTreeView m_objectsCheckTreeView;
    private TabControl m_tabs;
    private TabPage m_tabSchema;
    private TabPage m_tabData;
    private ImageGroupBox m_objectsGroupBox;
    private Label m_selectObjectLabel;
    private PictureBox m_chooseServerArrow;
    private PictureBox m_chooseBackupSetArrow;
    private PictureBox m_chooseObjectArrow;
    private MenuStrip m_menu;
    private Button m_restoreButton;
    private ToolStripMenuItem m_menuFile;
    private ToolStripMenuItem m_menuFileExit;
    private ToolStripMenuItem m_menuHelp;
    private ToolStripMenuItem m_menuHelpContents;
    private ToolStripMenuItem m_menuHelpSupport;
    private ToolStripMenuItem m_menuHelpCheckForUpdates;
    private ToolStripMenuItem m_menuHelpEnterLicense;
    private ToolStripMenuItem m_menuHelpDeactivateLicense;
    private ToolStripMenuItem m_menuHelpAbout;
    private SpinnerControl m_spinny;
    private AnimatedSpinner m_spinner;
    private SchemaTextBox m_textPreview;
    private Button m_viewSqlBtn;
    private DataGridView m_tableDataGrid;
    private SpinnerControl m_dataTableSpinny;
    private Panel m_panelServer;
    private Panel m_panelSource;
    private Panel m_panelSelectObject;
    private Panel m_panelHeader;
    private Label m_lblNoSource;
    private Label m_lblNoObjects;
    private Label m_labelSelectSourceDisabled;
    private TableLayoutPanel m_dataTableLayout;
    private Label m_label100Rows;
    private SpinnerControl m_schemaSpinny;
    private ImageMessageLabel m_dataErrorLabel;
    private TableLayoutPanel m_schemaTableLayout;
    private LinkLabel m_labelSchemaWarning;
    private ToolStripMenuItem m_menuHelpFeedback;

#region Initialization
    public RecoveryForm()
    {
        InitializeComponent();

        Icon = Launcher.IsRestrictedProduct ? Resources.SQLRecoveryIcon : Resources.sqlServerData;

        m_objectsCheckTreeView.AfterSelect += new TreeViewEventHandler(m_objectsCheckTreeView_AfterSelect);
        m_objectsCheckTreeView.AfterCheck  += new TreeViewEventHandler(m_objectsCheckTreeView_AfterCheck);

        // The Data tab starts detached and is added back only while a table is highlighted.
        m_tabs.TabPages.Remove(m_tabData);

        // Nothing is checked yet, so both action buttons stay off until AfterCheck finds checked
        // objects.
        m_restoreButton.Enabled = false;
        m_viewSqlBtn.Enabled = false;
        m_lblNoObjects.Visible = false;
        m_textPreview.Enabled = false;
        m_lblNoSource.Visible = true;
        m_selectObjectLabel.Text = Resources.MainFormSelectObjects;

        HelpRequested += new HelpEventHandler(MainForm_HelpRequested);
        m_tableDataGrid.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(m_dataGrid_DataBindingComplete);
    }

    void MainForm_Load(object sender, EventArgs e)
    {
        Text = Launcher.Name;

        // The backup step starts disabled; EnableShowOptions turns it on once the destination rule
        // is met.
        SetBackupGroupBoxEnabled(false);

        // Without the destination step, the source panel takes the server panel's place and the
        // step numbers are shifted down, so '2. Backup source' becomes '1. Backup source'.
        if (!Launcher.IsRestrictedProduct)
        {
            m_panelSelectObject.Location = m_panelSource.Location;
            m_panelSelectObject.Location.Offset(100, 0);
            m_panelSource.Location = m_panelServer.Location;
            m_panelServer.Visible = false;
            m_labelSource.Text = m_labelSource.Text.Replace('2', '1');
            m_labelSelectObject.Text = m_labelSelectObject.Text.Replace('3', '2');

            // BeginInvoke defers the dialogs until Load has returned. Without an existing
            // Launcher.Version the startup dialog comes first (ReadVersion); either way the first
            // step gets focus.
            if (!Launcher.Version.Exists())
            {
                BeginInvoke((MethodInvoker) ReadVersion);
            }
            else
            {
                BeginInvoke((MethodInvoker) SelectDestination);
            }

            Thread.Sleep(1000);
        }
        else
        {
            // Removing the menu frees its height; the deferred delegate moves the three step
            // panels up by half of it.
            int adjust = m_menu.Height / 2;

            Controls.Remove(m_menu);

            m_menuHelpEnterLicense.Visible = false;
            m_menuHelpDeactivateLicense.Visible = false;
            m_menuHelpCheckForUpdates.Visible = false;
            m_menuHelpAbout.Visible = false;

            BeginInvoke((MethodInvoker) delegate
                                        {
                                            m_panelSource.Location = new Point(m_panelSource.Location.X, m_panelSource.Location.Y - adjust);
                                            m_panelServer.Location = new Point(m_panelServer.Location.X, m_panelServer.Location.Y - adjust);
                                            m_panelSelectObject.Location = new Point(m_panelSelectObject.Location.X, m_panelSelectObject.Location.Y - adjust);
                                        });
            // The trial dialog comes first. Given a startup instance name, the destination dialog
            // then opens and is pre-filled from the startup arguments.
            BeginInvoke((MethodInvoker) delegate
                                        {
                                            if (!Launcher.Version.Exists())
                                            {
                                                ShowStartupDialog();
                                            }
                                            // IsDisposed skips the destination dialog if the form
                                            // has already been torn down, as can happen after the
                                            // startup dialog's Application.Exit.
                                            if (!IsDisposed && !String.IsNullOrEmpty(Launcher.InstanceName))
                                            {
                                                SelectSourceNoSQLInstance();
                                            }
                                        });
        }
        // Hooks the Tag-based command dispatcher to the menus that remain.
        SetupMenu();
        Launcher.CloseSplash();
    }

    /// <summary>
    /// Queued from Load only when Launcher.Version does not exist: it shows the startup dialog,
    /// then focuses the first step.
    /// </summary>
    private void ReadVersion()
    {
        ShowStartupDialog();
        SelectDestination();
    }

    /// <summary>
    /// Takes the user to the first step: the destination where it is shown (restricted product),
    /// otherwise the backup source.
    /// </summary>
    private void SelectDestination()
    {
        EnableShowOptions();
        // m_panelServer is hidden in the non-restricted layout, so focus goes to the backup link
        // there.
        if (m_panelServer.Visible)
        {
            m_linkServer.Focus();
        }
        else
        {
            m_linkBackupSource.Focus();
        }
    }

    /// <summary>
    /// Enables the steps that can be taken now and points the arrow at the next one: the
    /// destination (restricted product only), then the backup source, then the objects. Nothing
    /// changes while the backup's objects are being read.
    /// </summary>
    private void EnableShowOptions()
    {
        if (m_spinny.Active)
        {
            return;
        }
        // Outside the restricted product there is no destination step, so it always counts as
        // chosen.
        bool destinationChosen = !Launcher.IsRestrictedProduct || _sourceServer != null;
        bool backupChosen = _backupInfo != null && _backupFile != null;

        m_chooseServerArrow.Visible = !destinationChosen;
        SetBackupGroupBoxEnabled(destinationChosen);
        m_chooseBackupSetArrow.Visible = destinationChosen && !backupChosen;
        // The object arrow needs both a backup and a loaded tree; a failed object read leaves the
        // tree empty and the arrow hidden.
        m_chooseObjectArrow.Visible = backupChosen && m_objectsCheckTreeView.Nodes.Count > 0;
    }

    /// <summary>
    /// Highlighting an object previews its schema: the script is read on a pool thread and shown
    /// by UpdateObjectSchema; an object without a schema shows the warning text and link at once.
    /// A table also shows its first rows in the Data tab; rows still being read for the object
    /// highlighted before are cancelled.
    /// </summary>
    void m_objectsCheckTreeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
        DependencyReference selected = e.Node == null ? null : e.Node.Tag as DependencyReference;
        // Setting the old flag makes a data read still running for the previous table report
        // itself as canceled rather than show its rows.
        if (_previewCancellation != null)
        {
            _previewCancellation.Cancel();
            _previewCancellation = null;
        }
        // Disposes the previous preview script and resets the preview before anything new is
        // shown.
        DisableViewSQLBox();
        m_labelSchemaWarning.Visible = false;
        // Folder and database nodes carry no DependencyReference in Tag, so selecting one only
        // hides the Data tab.
        if (selected == null || _backupInfo == null)
        {
            m_tabs.TabPages.Remove(m_tabData);
            return;
        }
        m_lblNoObjects.Visible = false;
        m_textPreview.Enabled = true;
        if (selected.TypeInDatabase == ObjectGroupKey.Table)
        {
            if (!m_tabs.TabPages.Contains(m_tabData))
            {
                m_tabs.TabPages.Add(m_tabData);
            }
            UpdateTableData(selected);
        }
        else
        {
            m_tabs.TabPages.Remove(m_tabData);
        }
        // No script is read for such objects; the warning link under the text opens help.
        if (!selected.IsSchemaAvailable)
        {
            m_textPreview.SQLTextBoxContent = WarningSQLText();
            m_labelSchemaWarning.Visible = true;
            return;
        }
        // The delegate that UpdateObjectSchema queues from its finally block hides this spinner
        // again, whether the read succeeds or throws.
        m_schemaSpinny.Visible = true;
        m_schemaSpinny.Active = true;
        ThreadPool.QueueUserWorkItem(delegate
                                     {
                                         try
                                         {
                                             UpdateObjectSchema(selected);
                                         }
                                         catch (Exception ex)
                                         {
                                             // UpdateObjectSchema has already queued the spinner's reset.
                                             Log.Info(ex, "Error reading the object's schema");
                                         }
                                     });
    }

    /// <summary>
    /// Reads the table's first 100 rows on a pool thread. Only the latest request fills the grid;
    /// a read cancelled by another selection shows that it was cancelled.
    /// </summary>
    private void UpdateTableData(DependencyReference table)
    {
        // The flag, the id and the reader are copied to locals so the worker keeps using them
        // after a later selection replaces the fields.
        CancellationFlag cancellation = new CancellationFlag();
        _previewCancellation = cancellation;
        int requestId = ++_dataRequestId;
        BackupRestorer restorer = _backupInfo;
        m_dataErrorLabel.Visible = false;
        m_tableDataGrid.Visible = false;
        m_dataTableSpinny.Visible = true;
        m_dataTableSpinny.Active = true;
        ThreadPool.QueueUserWorkItem(delegate
                                     {
                                         DataTable data = null;
                                         try
                                         {
                                             // Reads at most 100 rows. If the read throws, data
                                             // stays null and the grid shows the
                                             // unable-to-retrieve message.
                                             data = restorer.GetTableData(table, 100, cancellation);
                                             // A binary value shows as the script writes it, 0x and its hex digits.
                                             foreach (DataRow row in data.Rows)
                                             {
                                                 for (int i = 0; i < data.Columns.Count; i++)
                                                 {
                                                     if (row[i] is byte[])
                                                     {
                                                         row[i] = SqlLiteralFormatter.FormatBinary((byte[])row[i]);
                                                     }
                                                 }
                                             }
                                         }
                                         catch (Exception ex)
                                         {
                                             Log.Info(ex, "Error reading the table's data");
                                         }
                                         BeginInvoke((MethodInvoker) delegate
                                                                     {
                                                                         // Only the newest table request reaches the grid. If
                                                                         // a later non-table selection set its flag, the grid
                                                                         // gets null and shows the canceled message.
                                                                         if (requestId == _dataRequestId)
                                                                         {
                                                                             m_tableDataGrid_SetDataTable(cancellation.Cancelled ? null : data, cancellation.Cancelled);
                                                                         }
                                                                     });
                                     });
    }

    /// <summary>
    /// Opens the destination dialog as if its link had been clicked; the handler ignores its
    /// arguments.
    /// </summary>
    private void SelectSourceNoSQLInstance()
    {
        m_linkServer_LinkClicked(null, null);
    }

    /// <summary>
    /// Opens the instance dialog pre-filled with the current destination. Failing that, in the
    /// restricted product it uses the startup arguments, which ClearStartupArgs then makes a
    /// one-time default.
    /// </summary>
    void m_linkServer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        using (SQLInstanceSelectionForm form = new SQLInstanceSelectionForm())
        {
            if (_sourceServer != null)
            {
                form.RestoreTarget(_sourceServer);
            }
            else if (Launcher.IsRestrictedProduct && !String.IsNullOrEmpty(Launcher.InstanceName))
            {
                form.RestoreTarget(Launcher.InstanceName, Launcher.StartupArgTwo, Launcher.StartupArgThree);
                Launcher.ClearStartupArgs();
            }

            if (form.ShowDialog() == DialogResult.OK)
            {
                _sourceServer = form.GetTargetInstance();
                // The old size is saved and put back after AutoSize is switched on and off, so the
                // header keeps its layout while the link area covers the whole new 'database on
                // server' text.
                Size sz = m_linkServer.Size;
                m_linkServer.AutoSize = true;
                m_linkServer.Text = _sourceServer.DatabaseName + " on " + _sourceServer.ServerName;
                m_linkServer.LinkArea = new LinkArea(0, m_linkServer.Text.Length);
                m_linkServer.Links[0].LinkData = m_linkServer.Text;
                m_linkServer.AutoSize = false;
                m_linkServer.Size = sz;
            }
        }
        // Runs on Cancel too, so the arrows match whatever destination is now set.
        EnableShowOptions();
    }

    /// <summary>
    /// On OK with both a reader and a set, resets the tree, buttons and preview, disables the
    /// header steps and shows the progress spinner, then reads the objects on a pool thread.
    /// BackupTableGetComplete undoes the disabling when that read ends.
    /// </summary>
    void m_backupSetLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        BackupSelectionForm form = new BackupSelectionForm();
        if (_backupInfo != null)
        {
            form.RestoreSource(_backupInfo, _backupFile);
        }

        if (form.ShowDialog() == DialogResult.OK)
        {
            _backupInfo = form.BackupInfo;
            _backupFile = form.SelectedBackupSet;

            if (_backupInfo != null && _backupFile != null)
            {
                m_lblNoSource.Visible = false;
                // Runs before m_spinny is activated below; once the spinner is active,
                // EnableShowOptions returns without changes.
                EnableShowOptions();

                _backupInfo.SelectBackupSet(_backupFile);

                if (_backupFile.DatabaseName.Length > 30)
                {
                    // Names over 30 characters are cut to 29 plus '...', e.g. a 40-character name
                    // shows as 32 characters.
                    m_linkBackupSource.Text = _backupFile.DatabaseName.Substring(0, 29) + "...";
                }
                else
                {
                    m_linkBackupSource.Text = _backupFile.DatabaseName;
                }
                // Progress can be raised off the UI thread; OnSelectionStatus re-posts itself when
                // needed.
                _backupInfo.Status += OnSelectionStatus;

                m_spinny.Visible = true;
                m_spinny.Active = true;

                m_labelServer.Enabled = m_linkServer.Enabled = false;
                SetBackupGroupBoxEnabled(false);
                SetObjGrpBoxEnabled(false);

                m_restoreButton.Enabled = false;
                m_viewSqlBtn.Enabled = false;

                m_objectsCheckTreeView.Nodes.Clear();
                // Called directly after the clear so the buttons and selection label reflect zero
                // checked objects.
                m_objectsCheckTreeView_AfterCheck(null, null);

                m_tabs.TabPages.Remove(m_tabData);

                DisableViewSQLBox();

                ThreadPool.QueueUserWorkItem(delegate(object owner) { GetBackupObjects(); });
            }
        }
    }

    /// <summary>
    /// The restore dialog runs only when the script-generation dialog returns OK, using the target
    /// that dialog returned. The target is copied back to _sourceServer either way, so the next
    /// dialog opens with it.
    /// </summary>
    void m_restoreButton_Click(object sender, EventArgs e)
    {
        IList<DependencyReference> objects = GetObjectsToRestore();
        using (RecoverObjectForm restoreGenTrSqlDlg = new RecoverObjectForm(_backupInfo, objects))
        {
            restoreGenTrSqlDlg.SetTarget(_sourceServer);
            if (restoreGenTrSqlDlg.ShowDialog(this) == DialogResult.OK)
            {
                using (RestoreObjectsDlg restoreTrSqlDlg =
                    new RestoreObjectsDlg(_backupInfo, objects, restoreGenTrSqlDlg.GetTarget()))
                {
                    restoreTrSqlDlg.ShowDialog(this);
                }
            }

            _sourceServer = restoreGenTrSqlDlg.GetTarget();
        }
    }

    /// <summary>
    /// Collects, through ObjectTreeView.Traverse from the single database root, the checked nodes
    /// that carry a DependencyReference; checked folder nodes have none and add nothing. With no
    /// tree loaded it returns an empty list.
    /// </summary>
    private IList<DependencyReference> GetObjectsToRestore()
    {
        var objects = new List<DependencyReference>();
        if (m_objectsCheckTreeView.Nodes.Count == 0)
        {
            return objects;
        }
        ObjectTreeView.Traverse(m_objectsCheckTreeView.Nodes[0],
                            delegate(TreeNode n)
                            {
                                if (n.Checked)
                                {
                                    DependencyReference restorableObject = n.Tag as DependencyReference;
                                    if (restorableObject != null)
                                    {
                                        objects.Add(restorableObject);
                                    }
                                }
                            });

        // Groups the objects by their numeric ObjectGroupKey value.
        objects.Sort(SortOnDataType);

        return objects;
    }

    /// <summary>
    /// Compares two objects by their numeric type; a null on either side counts as equal. For types
    /// valued 1 and 3 it returns -2, so the first sorts earlier.
    /// </summary>
    private static int SortOnDataType(DependencyReference x, DependencyReference y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        return (int) x.TypeInDatabase - (int) y.TypeInDatabase;
    }

    /// <summary>
    /// Runs on a pool thread. It reads the script while holding the _backupInfo lock, the same lock
    /// GetBackupObjects holds. The finally block queues the UI update even when the read throws;
    /// schemaText is then null and the exception still reaches the caller.
    /// </summary>
    private void UpdateObjectSchema(DependencyReference obj)
    {
        DependencyReference localObj = obj;
        if (localObj.IsSchemaAvailable)
        {
            ExecutionBlock schemaText = null;
            try
            {
                ExecutionBlock block = new ExecutionBlock();
                lock (_backupInfo)
                {
                    block.AddBatch(_backupInfo.GetObjectScript(localObj));
                }
                schemaText = block;
            }
            finally
            {
                MethodInvoker action = delegate()
                {
                    m_schemaSpinny.Visible = false;
                    m_schemaSpinny.Active = false;

                    if (m_objectsCheckTreeView.SelectedNode != null)
                    {
                        DependencyReference selectedObject = m_objectsCheckTreeView.SelectedNode.Tag as DependencyReference;
                        try
                        {
                            // Reference comparison: a result for an object highlighted earlier is
                            // not shown.
                            if (selectedObject != null && selectedObject == localObj)
                            {
                                m_textPreview.SQLTextBoxContent = schemaText;
                            }
                        }
                        catch (Exception e)
                        {
                            // If the text box rejects the script, the warning text is shown in its
                            // place.
                            Log.Info(e);
                            m_textPreview.SQLTextBoxContent = WarningSQLText();
                        }
                    }
                };

                BeginInvoke(action);
            }
        }
    }

    /// <summary>
    /// Builds a one-batch script holding only a comment. A new block is made each time because
    /// DisableViewSQLBox disposes whatever block the preview holds.
    /// </summary>
    private ExecutionBlock WarningSQLText()
    {
        ExecutionBlock enhancedSQLText = new ExecutionBlock();
        enhancedSQLText.AddBatch("-- The schema of this object cannot be previewed\n");
        return enhancedSQLText;
    }

    void m_objectsCheckTreeView_AfterCheck(object sender, TreeViewEventArgs e)
    {
        // Recomputed on every check change; both buttons need at least one checked object.
        IList<DependencyReference> objects = GetObjectsToRestore();

        m_restoreButton.Enabled = objects.Count > 0;
        m_viewSqlBtn.Enabled = objects.Count > 0;

        // The label shows the default prompt, the one object's qualified name, or a count: three
        // checked objects fill the N-objects format with 3.
        switch (objects.Count)
        {
            case 0:
                m_selectObjectLabel.Text = Resources.MainFormSelectObjects;
                break;
            case 1:
                m_selectObjectLabel.Text = objects[0].QualifiedName;
                break;
            default:
                m_selectObjectLabel.Text = String.Format(Resources.MainFormNObjectsSelected, objects.Count);
                break;
        }
    }

    private void m_tableDataGrid_SetDataTable(DataTable dataTable, bool dataCanceled)
    {
        m_dataTableSpinny.Visible = false;
        m_dataTableSpinny.Active = false;

        // A null table means either cancellation or a failed read; dataCanceled tells which
        // message to show.
        if (dataTable == null)
        {
            m_dataErrorLabel.Text = (dataCanceled ? Resources.DataRetrievalCanceled : Resources.UnableRetrieveData);
            m_dataErrorLabel.Visible = true;
            m_tableDataGrid.Visible = false;
            return;
        }

        m_dataErrorLabel.Visible = false;
        m_tableDataGrid.Visible = true;

        m_tableDataGrid.Columns.Clear();
        // Above 100 columns, automatic column generation and header autosizing are switched off,
        // and plain text columns with FillWeight 1 are built by hand, bound by column name. The
        // grid caps the sum of FillWeight at 65535, which the default of 100 per column passes
        // beyond 655 columns.
        if (dataTable.Columns.Count > 100)
        {
            m_tableDataGrid.AutoGenerateColumns = false;
            m_tableDataGrid.ColumnHeadersHeightSizeMode =
                DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            // Set the data source
            m_tableDataGrid.DataSource = dataTable;

            // Now make grid-columns 
            DataGridViewColumn[] simpleColumns = new DataGridViewColumn[dataTable.Columns.Count];
            for (int i = 0; i < simpleColumns.Length; i++)
            {
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.FillWeight = 1;
                DataGridViewColumn simpleColumn = col;
                simpleColumn.Name = dataTable.Columns[i].ColumnName;
                simpleColumn.DataPropertyName = dataTable.Columns[i].ColumnName;
                simpleColumns[i] = simpleColumn;
            }

            // Add the grid-columns to the grid - this provides the databinding
            m_tableDataGrid.Columns.AddRange(simpleColumns);
        }
        else
        {
            m_tableDataGrid.AutoGenerateColumns = true;
            m_tableDataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            m_tableDataGrid.DataSource = dataTable;
        }
    }

    /// <summary>
    /// After binding, sets each column to its preferred width over all cells, capped at 400, then
    /// turns auto-sizing off so the user can drag it; a column that would measure 650 pixels gets
    /// 400.
    /// </summary>
    private void m_dataGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
    {
        foreach (DataGridViewColumn dgvc in m_tableDataGrid.Columns)
        {
            int width = dgvc.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true);
            if (width <= dgvc.MinimumWidth)
            {
                // Mono does not measure the cells here (it gives the minimum); the grid's own
                // sizing does.
                m_tableDataGrid.AutoResizeColumn(dgvc.Index, DataGridViewAutoSizeColumnMode.AllCells);
                width = dgvc.Width;
            }

            if (width > 400) width = 400;
            dgvc.Width = width;
            dgvc.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgvc.Resizable = DataGridViewTriState.True;
        }
    }
#endregion

#region Back Panel
    /// <summary>
    /// Runs on a pool thread while holding the _backupInfo lock, so a schema read queued meanwhile
    /// waits for the list. Success and failure are both passed to the UI thread, and both paths end
    /// in BackupTableGetComplete.
    /// </summary>
    private void GetBackupObjects()
    {
        try
        {
            lock (_backupInfo)
            {
                Log.Error("Reading object schema start");
                IList<DependencyReference> objects = _backupInfo.GetRestorableObjects();
                Log.Error("Reading object schema end");

                BeginInvoke((MethodInvoker) delegate
                                            {
                                                FillBackupObjectsIntree(objects);
                                            });
            }
        }
        catch (Exception e)
        {
            Log.Info(e, "Error getting restorable objects from backup.");

            BeginInvoke((MethodInvoker) delegate
                                        { 
                                            BackupObjectListFailed(e);
                                        });
        }
    }

    /// <summary>
    /// Builds one database root with a folder node per object type, each created the first time its
    /// type appears. Objects named dtproperties, or whose qualified name starts with [dbo].[sys,
    /// are left out. The whole tree is then replaced and sorted.
    /// </summary>
    private void FillBackupObjectsIntree(IList<DependencyReference> sqlBackupTables)
    {
        TreeNode databaseNode = new TreeNode(_backupFile.DatabaseName);

        m_objectsCheckTreeView.SetImages(ImageCatalog.GetImageList());

        // First collect the containing folders
        Dictionary<ObjectGroupKey, TreeNode> folderNodes = new Dictionary<ObjectGroupKey, TreeNode>();

        foreach (DependencyReference restorableObject in sqlBackupTables)
        {
            if (restorableObject.Name == "dtproperties" ||
                restorableObject.QualifiedName.StartsWith("[dbo].[sys"))
            {
                continue;
            }

            TreeNode folderNode;
            if (!folderNodes.TryGetValue(restorableObject.TypeInDatabase, out folderNode))
            {
                folderNode = new TreeNode(ImageCatalog.GetFolderName(restorableObject.TypeInDatabase));
                folderNode.ImageIndex = ImageCatalog.GetImageIndex(restorableObject.TypeInDatabase);
                folderNode.SelectedImageIndex = folderNode.ImageIndex;
                databaseNode.Nodes.Add(folderNode);
                folderNodes[restorableObject.TypeInDatabase] = folderNode;
            }

            TreeNode tableNode = new TreeNode(restorableObject.QualifiedName);
            tableNode.ImageIndex = folderNode.ImageIndex;
            tableNode.SelectedImageIndex = folderNode.ImageIndex;
            // Selection, checking and GetObjectsToRestore read this DependencyReference back from
            // Tag.
            tableNode.Tag = restorableObject;

            folderNode.Nodes.Add(tableNode);
        }

        m_objectsCheckTreeView.Nodes.Clear();
        m_objectsCheckTreeView.Nodes.Add(databaseNode);

        databaseNode.Expand();
        m_objectsCheckTreeView.Sort();
        m_objectsCheckTreeView.Sorted = true;

        BackupTableGetComplete();
    }

    /// <summary>
    /// Reports the error, then restores the header as on success; the tree stays empty because it
    /// was cleared before the read.
    /// </summary>
    private void BackupObjectListFailed(Exception ex)
    {
        Log.Info(ex, "Error reading backup objects:");

        MessageBox.Show(string.Format(Resources.ErrorReadingBackupObjects, ex.Message),
                        "Error reading backup", MessageBoxButtons.OK, MessageBoxIcon.Error);
        BackupTableGetComplete();
    }

    /// <summary>
    /// Toggles the backup step together: the label and the link's first Link follow the flag, and
    /// the disabled placeholder text shows only when the step is off.
    /// </summary>
    private void SetBackupGroupBoxEnabled(bool enabled)
    {
        m_labelSource.Enabled = m_linkBackupSource.Links[0].Enabled = enabled;

        m_labelSelectSourceDisabled.Visible = !enabled;
        m_chooseBackupSetArrow.Enabled = enabled;
    }

    /// <summary>
    /// Disabling also hides the object arrow; when enabling, EnableShowOptions decides whether it
    /// shows.
    /// </summary>
    private void SetObjGrpBoxEnabled(bool enabled)
    {
        m_labelSelectObject.Enabled = m_selectObjectLabel.Enabled = enabled;
        if (!enabled) m_chooseObjectArrow.Visible = false;
    }

    /// <summary>
    /// Runs on the UI thread after the object read ends, whether it succeeded or failed. The
    /// spinner is made inactive before EnableShowOptions, which does nothing while the spinner is
    /// active.
    /// </summary>
    private void BackupTableGetComplete()
    {
        m_labelServer.Enabled = m_linkServer.Enabled = true;
        SetBackupGroupBoxEnabled(true);
        SetObjGrpBoxEnabled(true);
        m_spinny.Active = false;
        m_spinny.Visible = false;
        EnableShowOptions();
        DisableViewSQLBox();
    }
#endregion

#region Menu
    /// <summary>
    /// Hooks the dispatcher to each top-level menu and to its direct submenus only; items nested
    /// deeper are not hooked.
    /// </summary>
    private void SetupMenu()
    {
        foreach (ToolStripMenuItem menuItem in m_menu.Items)
        {
            menuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(Menu_DropDownItemClicked);
            if (menuItem.DropDownItems.Count > 0)
            {
                foreach (ToolStripItem item in menuItem.DropDownItems)
                {
                    ToolStripMenuItem subMenuItem = item as ToolStripMenuItem;
                    if (subMenuItem != null)
                    {
                        subMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(Menu_DropDownItemClicked);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Menu items carry a command string in Tag, such as EXIT; an item without one does nothing.
    /// </summary>
    private void Menu_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
        string command = e.ClickedItem.Tag as string;
        if (command == null)
        {
            return;
        }
        MenuCommands.Execute(command);
    }

    /// <summary>
    /// Shows the trial dialog modally, owned by this form; Cancel ends the application.
    /// </summary>
    internal void ShowStartupDialog()
    {
        TrialForm trialForm = new TrialForm();
        trialForm.Owner = this;
        trialForm.WindowTitle = Resources.TrialWindowTitle;
        trialForm.Slogan = Launcher.IsRestrictedProduct ? Resources.OlrSqbProductSlogan : Resources.OlrNativeProductSlogan;
        trialForm.FindOutMoreUrl = Resources.TrialFindOutMoreUrl;
        trialForm.Licence = Launcher.Version;
        if (trialForm.ShowDialog() == DialogResult.Cancel)
        {
            Application.Exit();
        }
    }
#endregion

#region View SQL Panel
    /// <summary>
    /// Passes the reader and the objects currently checked to the script form.
    /// </summary>
    void m_viewSqlBtn_Click(object sender, EventArgs e)
    {
        using (RecoveryScriptForm scriptForm = new RecoveryScriptForm())
        {
            scriptForm.ShowScript(_backupInfo, GetObjectsToRestore());
        }
    }

    /// <summary>
    /// Detaches the preview script before disposing it, so the text box never holds a disposed
    /// block. The hint to highlight an object shows only while the object step is enabled, which it
    /// is not during an object read.
    /// </summary>
    private void DisableViewSQLBox()
    {
        ExecutionBlock enhancedSQLText = m_textPreview.SQLTextBoxContent;
        m_textPreview.SQLTextBoxContent = null;

        if (enhancedSQLText != null)
        {
            enhancedSQLText.Dispose();
        }

        m_lblNoObjects.Visible = m_labelSelectObject.Enabled;
        m_textPreview.Enabled = false;
    }

    void m_labelSchemaWarning_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        HelpSystem.ShowHelp(this, 2850);
    }
#endregion    

#region Progress bar methods
    /// <summary>
    /// Disposes the designer's component container along with the form when managed state is
    /// released.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Handles backup-reader progress, re-posting to the UI thread when raised elsewhere. A
    /// non-empty message replaces the spinner text. The caption joins that text with the percentage
    /// floored at zero, so -5 shows as 'text: 0%'.
    /// </summary>
    void OnSelectionStatus(object sender, ProgressEventArgs e)
    {
        if (InvokeRequired)
        {
            MethodInvoker updateSelectionStatus = delegate { OnSelectionStatus(sender, e); };
            BeginInvoke(updateSelectionStatus);
            return;
        }

        if (!String.IsNullOrEmpty(e.Message))
        {
            m_spinny.Text = e.Message;
        }

        int percentage = Math.Max(0, e.Percentage);
        m_spinny.Caption = String.Format("{0}: {1}%", m_spinny.Text, percentage);
        Log.Error("Progress: {0}", m_spinny.Caption);
    }

    /// <summary>
    /// Marks F1 as handled and opens this form's help topic.
    /// </summary>
    private void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
        hlpevent.Handled = true;
        HelpSystem.ShowHelp(this, 2800);
    }
#endregion

    /// <summary>
    /// Creates the controls and their layout. The constructor and MainForm_Load later move the
    /// header panels, detach the Data tab and remove the menu, so position changes here must stay
    /// in step with those moves. The three SpinnerControls share one AnimatedSpinner.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(RecoveryForm));
        this.m_labelServer = new Label();
        this.m_linkServer = new LinkLabel();
        this.m_labelSource = new Label();
        this.m_labelSelectObject = new Label();
        this.m_linkBackupSource = new LinkLabel();
        this.m_spinner = new AnimatedSpinner(this.components);
        this.m_objectsGroupBox = new ImageGroupBox();
        this.m_splitContainer = new SplitContainer();
        this.m_lblNoSource = new Label();
        this.m_spinny = new SpinnerControl();
        this.m_objectsCheckTreeView = new ObjectTreeView();
        this.m_labelObjects = new Label();
        this.m_tabs = new TabControl();
        this.m_tabSchema = new TabPage();
        this.m_lblNoObjects = new Label();
        this.m_schemaSpinny = new SpinnerControl();
        this.m_schemaTableLayout = new TableLayoutPanel();
        this.m_textPreview = new SchemaTextBox();
        this.m_labelSchemaWarning = new LinkLabel();
        this.m_tabData = new TabPage();
        this.m_dataErrorLabel = new ImageMessageLabel();
        this.m_dataTableSpinny = new SpinnerControl();
        this.m_dataTableLayout = new TableLayoutPanel();
        this.m_tableDataGrid = new DataGridView();
        this.m_label100Rows = new Label();
        this.m_labelPreview = new Label();
        this.m_selectObjectLabel = new Label();
        this.m_chooseServerArrow = new PictureBox();
        this.m_chooseBackupSetArrow = new PictureBox();
        this.m_chooseObjectArrow = new PictureBox();
        this.m_menu = new MenuStrip();
        this.m_menuFile = new ToolStripMenuItem();
        this.m_menuFileExit = new ToolStripMenuItem();
        this.m_menuHelp = new ToolStripMenuItem();
        this.m_menuHelpContents = new ToolStripMenuItem();
        this.m_menuHelpSupport = new ToolStripMenuItem();
        this.m_menuHelpFeedback = new ToolStripMenuItem();
        this.m_menuHelpCheckForUpdates = new ToolStripMenuItem();
        this.m_menuHelpEnterLicense = new ToolStripMenuItem();
        this.m_menuHelpDeactivateLicense = new ToolStripMenuItem();
        this.m_menuHelpAbout = new ToolStripMenuItem();
        this.m_restoreButton = new Button();
        this.m_viewSqlBtn = new Button();
        this.m_panelServer = new Panel();
        this.m_panelSource = new Panel();
        this.m_labelSelectSourceDisabled = new Label();
        this.m_panelSelectObject = new Panel();
        this.m_panelHeader = new Panel();
        this.m_objectsGroupBox.SuspendLayout();
        this.m_splitContainer.Panel1.SuspendLayout();
        this.m_splitContainer.Panel2.SuspendLayout();
        this.m_splitContainer.SuspendLayout();
        this.m_tabs.SuspendLayout();
        this.m_tabSchema.SuspendLayout();
        this.m_schemaTableLayout.SuspendLayout();
        this.m_tabData.SuspendLayout();
        this.m_dataTableLayout.SuspendLayout();
        ((ISupportInitialize)(this.m_tableDataGrid)).BeginInit();
        ((ISupportInitialize)(this.m_chooseServerArrow)).BeginInit();
        ((ISupportInitialize)(this.m_chooseBackupSetArrow)).BeginInit();
        ((ISupportInitialize)(this.m_chooseObjectArrow)).BeginInit();
        this.m_menu.SuspendLayout();
        this.m_panelServer.SuspendLayout();
        this.m_panelSource.SuspendLayout();
        this.m_panelSelectObject.SuspendLayout();
        this.m_panelHeader.SuspendLayout();
        this.SuspendLayout();
        // 
        // m_labelServer
        // 
        this.m_labelServer.AutoSize = true;
        this.m_labelServer.Font = new Font("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.m_labelServer.Location = new Point(3, 5);
        this.m_labelServer.Name = "m_lableSelectDestination";
        this.m_labelServer.Size = new Size(163, 16);
        this.m_labelServer.TabIndex = 0;
        this.m_labelServer.Text = "1. Destination database";
        // 
        // m_linkServer
        // 
        this.m_linkServer.ActiveLinkColor = Color.Blue;
        this.m_linkServer.AutoEllipsis = true;
        this.m_linkServer.AutoSize = true;
        this.m_linkServer.BackColor = Color.Transparent;
        this.m_linkServer.DisabledLinkColor = SystemColors.InactiveCaption;
        this.m_linkServer.Location = new Point(29, 29);
        this.m_linkServer.Name = "m_linkServer";
        this.m_linkServer.Size = new Size(152, 13);
        this.m_linkServer.TabIndex = 1;
        this.m_linkServer.TabStop = true;
        this.m_linkServer.Text = "Select destination database...";
        this.m_linkServer.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_linkServer_LinkClicked);
        // 
        // m_labelSource
        // 
        this.m_labelSource.AutoSize = true;
        this.m_labelSource.Enabled = false;
        this.m_labelSource.Font = new Font("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.m_labelSource.Location = new Point(3, 5);
        this.m_labelSource.Name = "m_labelSource";
        this.m_labelSource.Size = new Size(118, 16);
        this.m_labelSource.TabIndex = 2;
        this.m_labelSource.Text = "2. Backup source";
        // 
        // m_labelSelectObject
        // 
        this.m_labelSelectObject.AutoSize = true;
        this.m_labelSelectObject.Enabled = false;
        this.m_labelSelectObject.Font = new Font("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.m_labelSelectObject.Location = new Point(3, 4);
        this.m_labelSelectObject.Name = "m_labelSelectObject";
        this.m_labelSelectObject.Size = new Size(146, 16);
        this.m_labelSelectObject.TabIndex = 3;
        this.m_labelSelectObject.Text = "3. Objects to recover";
        // 
        // m_linkBackupSource
        // 
        this.m_linkBackupSource.ActiveLinkColor = Color.Blue;
        this.m_linkBackupSource.AutoEllipsis = true;
        this.m_linkBackupSource.DisabledLinkColor = SystemColors.Control;
        this.m_linkBackupSource.Location = new Point(29, 29);
        this.m_linkBackupSource.Name = "m_linkBackupSource";
        this.m_linkBackupSource.Size = new Size(130, 21);
        this.m_linkBackupSource.TabIndex = 4;
        this.m_linkBackupSource.TabStop = true;
        this.m_linkBackupSource.Text = "Select backup source...";
        this.m_linkBackupSource.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_backupSetLinkLabel_LinkClicked);
        // 
        // m_objectsGroupBox
        // 
        this.m_objectsGroupBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_objectsGroupBox.Controls.Add(this.m_splitContainer);
        this.m_objectsGroupBox.Location = new Point(1, 79);
        this.m_objectsGroupBox.Name = "panel1";
        this.m_objectsGroupBox.Padding = new Padding(12, 9, 12, 12);
        this.m_objectsGroupBox.Size = new Size(733, 403);
        this.m_objectsGroupBox.TabIndex = 8;
        this.m_objectsGroupBox.TabStop = false;
        this.m_objectsGroupBox.TextColor = Color.Black;
        // 
        // m_splitContainer
        // 
        this.m_splitContainer.Dock = DockStyle.Fill;
        this.m_splitContainer.Location = new Point(12, 23);
        this.m_splitContainer.Name = "splitContainer1";
        // 
        // m_splitContainer.Panel1
        // 
        this.m_splitContainer.Panel1.Controls.Add(this.m_lblNoSource);
        this.m_splitContainer.Panel1.Controls.Add(this.m_spinny);
        this.m_splitContainer.Panel1.Controls.Add(this.m_objectsCheckTreeView);
        this.m_splitContainer.Panel1.Controls.Add(this.m_labelObjects);
        // 
        // m_splitContainer.Panel2
        // 
        this.m_splitContainer.Panel2.Controls.Add(this.m_tabs);
        this.m_splitContainer.Panel2.Controls.Add(this.m_labelPreview);
        this.m_splitContainer.Size = new Size(709, 368);
        this.m_splitContainer.SplitterDistance = 272;
        this.m_splitContainer.TabIndex = 7;
        // 
        // m_lblNoSource
        // 
        this.m_lblNoSource.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_lblNoSource.BackColor = SystemColors.Window;
        this.m_lblNoSource.Enabled = false;
        this.m_lblNoSource.Location = new Point(4, 44);
        this.m_lblNoSource.Name = "m_lblNoSource";
        this.m_lblNoSource.Size = new Size(261, 271);
        this.m_lblNoSource.TabIndex = 9;
        this.m_lblNoSource.Text = "No backup source selected.";
        this.m_lblNoSource.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // m_spinny
        // 
        this.m_spinny.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_spinny.BackColor = Color.White;
        this.m_spinny.Location = new Point(3, 44);
        this.m_spinny.Name = "m_spinny";
        this.m_spinny.Size = new Size(264, 256);
        this.m_spinny.Active = false;
        this.m_spinny.Spinner = this.m_spinner;
        this.m_spinny.Caption = "Reading backup objects";
        this.m_spinny.TabIndex = 8;
        this.m_spinny.Visible = false;
        // 
        // m_objectsCheckTreeView
        // 
        this.m_objectsCheckTreeView.BorderStyle = BorderStyle.FixedSingle;
        this.m_objectsCheckTreeView.Dock = DockStyle.Fill;
        this.m_objectsCheckTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
        this.m_objectsCheckTreeView.Location = new Point(0, 22);
        this.m_objectsCheckTreeView.Name = "m_objectsCheckTreeView";
        this.m_objectsCheckTreeView.Size = new Size(272, 346);
        this.m_objectsCheckTreeView.TabIndex = 7;
        // 
        // m_labelObjects
        // 
        this.m_labelObjects.AutoSize = true;
        this.m_labelObjects.Dock = DockStyle.Top;
        this.m_labelObjects.Location = new Point(0, 0);
        this.m_labelObjects.Margin = new Padding(1, 3, 3, 3);
        this.m_labelObjects.Name = "label4";
        this.m_labelObjects.Padding = new Padding(1, 3, 3, 6);
        this.m_labelObjects.Size = new Size(52, 22);
        this.m_labelObjects.TabIndex = 5;
        this.m_labelObjects.Text = "Objects:";
        // 
        // m_tabs
        // 
        this.m_tabs.Controls.Add(this.m_tabSchema);
        this.m_tabs.Controls.Add(this.m_tabData);
        this.m_tabs.Dock = DockStyle.Fill;
        this.m_tabs.Location = new Point(0, 22);
        this.m_tabs.Name = "m_tabs";
        this.m_tabs.SelectedIndex = 0;
        this.m_tabs.Size = new Size(433, 346);
        this.m_tabs.TabIndex = 7;
        // 
        // m_tabSchema
        // 
        this.m_tabSchema.Controls.Add(this.m_lblNoObjects);
        this.m_tabSchema.Controls.Add(this.m_schemaSpinny);
        this.m_tabSchema.Controls.Add(this.m_schemaTableLayout);
        this.m_tabSchema.Location = new Point(4, 22);
        this.m_tabSchema.Name = "m_tabSchema";
        this.m_tabSchema.Size = new Size(425, 320);
        this.m_tabSchema.TabIndex = 0;
        this.m_tabSchema.Text = "Schema";
        this.m_tabSchema.UseVisualStyleBackColor = true;
        // 
        // m_lblNoObjects
        // 
        this.m_lblNoObjects.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_lblNoObjects.Enabled = false;
        this.m_lblNoObjects.Location = new Point(5, 29);
        this.m_lblNoObjects.Name = "m_lblNoObjects";
        this.m_lblNoObjects.Size = new Size(401, 201);
        this.m_lblNoObjects.TabIndex = 2;
        this.m_lblNoObjects.Text = "Highlight an object to preview its schema or data.";
        this.m_lblNoObjects.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // m_schemaSpinny
        // 
        this.m_schemaSpinny.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_schemaSpinny.BackColor = Color.White;
        this.m_schemaSpinny.Location = new Point(7, 29);
        this.m_schemaSpinny.Name = "m_schemaSpinny";
        this.m_schemaSpinny.Size = new Size(397, 256);
        this.m_schemaSpinny.Active = false;
        this.m_schemaSpinny.Spinner = this.m_spinner;
        this.m_schemaSpinny.Caption = "Reading schema";
        this.m_schemaSpinny.TabIndex = 10;
        this.m_schemaSpinny.Visible = false;
        // 
        // m_schemaTableLayout
        // 
        this.m_schemaTableLayout.ColumnCount = 1;
        this.m_schemaTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.m_schemaTableLayout.Controls.Add(this.m_textPreview, 0, 1);
        this.m_schemaTableLayout.Controls.Add(this.m_labelSchemaWarning, 0, 1);
        this.m_schemaTableLayout.Dock = DockStyle.Fill;
        this.m_schemaTableLayout.Location = new Point(0, 0);
        this.m_schemaTableLayout.Margin = new Padding(0);
        this.m_schemaTableLayout.Name = "m_schemaTableLayout";
        this.m_schemaTableLayout.RowCount = 1;
        this.m_schemaTableLayout.RowStyles.Add(new RowStyle());
        this.m_schemaTableLayout.RowStyles.Add(new RowStyle());
        this.m_schemaTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        this.m_schemaTableLayout.Size = new Size(425, 320);
        this.m_schemaTableLayout.TabIndex = 12;
        // 
        // m_textPreview
        // 
        this.m_textPreview.ShowLineNumbers = false;
        this.m_textPreview.Dock = DockStyle.Fill;
        this.m_textPreview.SQLTextBoxContent = null;
        this.m_textPreview.ShowToolbar = false;
        this.m_textPreview.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.m_textPreview.Editable = false;
        this.m_textPreview.Location = new Point(0, 26);
        this.m_textPreview.Margin = new Padding(0);
        this.m_textPreview.Name = "m_schemaTextBox";
        this.m_textPreview.Size = new Size(425, 294);
        this.m_textPreview.TabIndex = 1;
        // 
        // m_labelSchemaWarning
        // 
        this.m_labelSchemaWarning.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_labelSchemaWarning.AutoEllipsis = true;
        this.m_labelSchemaWarning.BackColor = SystemColors.Info;
        this.m_labelSchemaWarning.BorderStyle = BorderStyle.FixedSingle;
        this.m_labelSchemaWarning.LinkArea = new LinkArea(58, 70);
        this.m_labelSchemaWarning.Location = new Point(0, 0);
        this.m_labelSchemaWarning.Margin = new Padding(0, 0, 0, 3);
        this.m_labelSchemaWarning.Name = "m_labelSchemaWarning";
        this.m_labelSchemaWarning.Size = new Size(425, 23);
        this.m_labelSchemaWarning.TabIndex = 21;
        this.m_labelSchemaWarning.TabStop = true;
        this.m_labelSchemaWarning.Text = " Warning: CREATE TABLE statement may omit some arguments. Read more...";
        this.m_labelSchemaWarning.TextAlign = ContentAlignment.MiddleLeft;
        this.m_labelSchemaWarning.UseCompatibleTextRendering = true;
        this.m_labelSchemaWarning.Visible = false;
        this.m_labelSchemaWarning.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_labelSchemaWarning_LinkClicked);
        // 
        // m_tabData
        // 
        this.m_tabData.Controls.Add(this.m_dataErrorLabel);
        this.m_tabData.Controls.Add(this.m_dataTableSpinny);
        this.m_tabData.Controls.Add(this.m_dataTableLayout);
        this.m_tabData.Location = new Point(4, 22);
        this.m_tabData.Name = "m_tabData";
        this.m_tabData.Size = new Size(425, 321);
        this.m_tabData.TabIndex = 1;
        this.m_tabData.Text = "Data";
        this.m_tabData.UseVisualStyleBackColor = true;
        // 
        // m_dataErrorLabel
        // 
        this.m_dataErrorLabel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_dataErrorLabel.BackColor = SystemColors.Window;
        this.m_dataErrorLabel.Image = Resources.DataErrorImage;
        this.m_dataErrorLabel.Location = new Point(-1, 42);
        this.m_dataErrorLabel.Name = "m_dataErrorLabel";
        this.m_dataErrorLabel.Size = new Size(426, 276);
        this.m_dataErrorLabel.TabIndex = 13;
        this.m_dataErrorLabel.Text = "Data retrieval was canceled by another operation";
        // 
        // m_dataTableSpinny
        // 
        this.m_dataTableSpinny.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_dataTableSpinny.BackColor = Color.White;
        this.m_dataTableSpinny.Location = new Point(3, 42);
        this.m_dataTableSpinny.Name = "m_dataTableSpinny";
        this.m_dataTableSpinny.Size = new Size(419, 259);
        this.m_dataTableSpinny.Active = false;
        this.m_dataTableSpinny.Spinner = this.m_spinner;
        this.m_dataTableSpinny.Caption = "Reading data";
        this.m_dataTableSpinny.TabIndex = 9;
        this.m_dataTableSpinny.Visible = false;
        // 
        // m_dataTableLayout
        // 
        this.m_dataTableLayout.ColumnCount = 1;
        this.m_dataTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.m_dataTableLayout.Controls.Add(this.m_tableDataGrid, 0, 1);
        this.m_dataTableLayout.Controls.Add(this.m_label100Rows, 0, 0);
        this.m_dataTableLayout.Dock = DockStyle.Fill;
        this.m_dataTableLayout.Location = new Point(0, 0);
        this.m_dataTableLayout.Margin = new Padding(0);
        this.m_dataTableLayout.Name = "m_dataTableLayout";
        this.m_dataTableLayout.RowCount = 2;
        this.m_dataTableLayout.RowStyles.Add(new RowStyle());
        this.m_dataTableLayout.RowStyles.Add(new RowStyle());
        this.m_dataTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        this.m_dataTableLayout.Size = new Size(425, 321);
        this.m_dataTableLayout.TabIndex = 11;
        // 
        // m_tableDataGrid
        // 
        this.m_tableDataGrid.AllowUserToAddRows = false;
        this.m_tableDataGrid.AllowUserToDeleteRows = false;
        this.m_tableDataGrid.AllowUserToResizeRows = false;
        this.m_tableDataGrid.BackgroundColor = Color.White;
        this.m_tableDataGrid.BorderStyle = BorderStyle.None;
        this.m_tableDataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.m_tableDataGrid.Dock = DockStyle.Fill;
        this.m_tableDataGrid.Location = new Point(0, 26);
        this.m_tableDataGrid.Margin = new Padding(0);
        this.m_tableDataGrid.Name = "m_tableDataGrid";
        this.m_tableDataGrid.ReadOnly = true;
        this.m_tableDataGrid.RowHeadersVisible = false;
        this.m_tableDataGrid.Size = new Size(425, 297);
        this.m_tableDataGrid.TabIndex = 6;
        // 
        // m_label100Rows
        // 
        this.m_label100Rows.BackColor = SystemColors.Info;
        this.m_label100Rows.BorderStyle = BorderStyle.FixedSingle;
        this.m_label100Rows.Dock = DockStyle.Fill;
        this.m_label100Rows.Location = new Point(0, 0);
        this.m_label100Rows.Margin = new Padding(0, 0, 0, 3);
        this.m_label100Rows.Name = "m_label100Rows";
        this.m_label100Rows.Size = new Size(425, 23);
        this.m_label100Rows.TabIndex = 21;
        this.m_label100Rows.Text = "Only the first 100 rows of data are shown.";
        this.m_label100Rows.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // m_labelPreview
        // 
        this.m_labelPreview.AutoSize = true;
        this.m_labelPreview.Dock = DockStyle.Top;
        this.m_labelPreview.Location = new Point(0, 0);
        this.m_labelPreview.Margin = new Padding(1, 3, 3, 3);
        this.m_labelPreview.Name = "label5";
        this.m_labelPreview.Padding = new Padding(1, 3, 3, 6);
        this.m_labelPreview.Size = new Size(88, 22);
        this.m_labelPreview.TabIndex = 6;
        this.m_labelPreview.Text = "Object preview:";
        // 
        // m_selectObjectLabel
        // 
        this.m_selectObjectLabel.AutoSize = true;
        this.m_selectObjectLabel.Enabled = false;
        this.m_selectObjectLabel.ForeColor = SystemColors.ControlText;
        this.m_selectObjectLabel.Location = new Point(29, 28);
        this.m_selectObjectLabel.Name = "m_selectObjectLabel";
        this.m_selectObjectLabel.Size = new Size(263, 13);
        this.m_selectObjectLabel.TabIndex = 9;
        this.m_selectObjectLabel.Text = "Select one or more objects in the Objects pane below";
        // 
        // m_chooseServerArrow
        // 
        this.m_chooseServerArrow.Image = Resources.ChooseArrowImage;
        this.m_chooseServerArrow.Location = new Point(6, 24);
        this.m_chooseServerArrow.Name = "m_chooseServerArrow";
        this.m_chooseServerArrow.Size = new Size(24, 24);
        this.m_chooseServerArrow.SizeMode = PictureBoxSizeMode.AutoSize;
        this.m_chooseServerArrow.TabIndex = 10;
        this.m_chooseServerArrow.TabStop = false;
        // 
        // m_chooseBackupSetArrow
        // 
        this.m_chooseBackupSetArrow.Image = Resources.ChooseArrowImage;
        this.m_chooseBackupSetArrow.Location = new Point(6, 24);
        this.m_chooseBackupSetArrow.Name = "m_chooseBackupSetArrow";
        this.m_chooseBackupSetArrow.Size = new Size(24, 24);
        this.m_chooseBackupSetArrow.SizeMode = PictureBoxSizeMode.AutoSize;
        this.m_chooseBackupSetArrow.TabIndex = 11;
        this.m_chooseBackupSetArrow.TabStop = false;
        this.m_chooseBackupSetArrow.Visible = false;
        // 
        // m_chooseObjectArrow
        // 
        this.m_chooseObjectArrow.Image = Resources.ChooseObjectArrowImage;
        this.m_chooseObjectArrow.Location = new Point(6, 23);
        this.m_chooseObjectArrow.Name = "m_chooseObjectArrow";
        this.m_chooseObjectArrow.Size = new Size(24, 24);
        this.m_chooseObjectArrow.SizeMode = PictureBoxSizeMode.AutoSize;
        this.m_chooseObjectArrow.TabIndex = 12;
        this.m_chooseObjectArrow.TabStop = false;
        this.m_chooseObjectArrow.Visible = false;
        // 
        // m_menu
        // 
        this.m_menu.BackColor = SystemColors.Control;
        this.m_menu.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.m_menu.Items.AddRange(new ToolStripItem[] {
            this.m_menuFile,
            this.m_menuHelp});
        this.m_menu.Location = new Point(0, 0);
        this.m_menu.Name = "m_menu";
        this.m_menu.RenderMode = ToolStripRenderMode.System;
        this.m_menu.Size = new Size(734, 24);
        this.m_menu.TabIndex = 13;
        this.m_menu.Text = "menuStrip1";
        // 
        // m_menuFile
        // 
        this.m_menuFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.m_menuFileExit});
        this.m_menuFile.Name = "fileToolStripMenuItem";
        this.m_menuFile.Size = new Size(35, 20);
        this.m_menuFile.Text = "&File";
        // 
        // m_menuFileExit
        // 
        this.m_menuFileExit.Name = "exitToolStripMenuItem";
        this.m_menuFileExit.Size = new Size(92, 22);
        this.m_menuFileExit.Tag = "EXIT";
        this.m_menuFileExit.Text = "E&xit";
        // 
        // m_menuHelp
        // 
        this.m_menuHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.m_menuHelpContents,
            this.m_menuHelpSupport,
            this.m_menuHelpFeedback,
            this.m_menuHelpCheckForUpdates,
            this.m_menuHelpEnterLicense,
            this.m_menuHelpDeactivateLicense,
            this.m_menuHelpAbout});
        this.m_menuHelp.Name = "helpToolStripMenuItem";
        this.m_menuHelp.Size = new Size(40, 20);
        this.m_menuHelp.Text = "&Help";
        // 
        // m_menuHelpContents
        // 
        this.m_menuHelpContents.Image = Resources.HelpContentsImage;
        this.m_menuHelpContents.Name = "m_contentsToolStripMenuItem";
        this.m_menuHelpContents.Size = new Size(240, 22);
        this.m_menuHelpContents.Tag = "HELPCONTENTS";
        this.m_menuHelpContents.Text = "&Contents";
        // 
        // m_menuHelpSupport
        // 
        this.m_menuHelpSupport.Name = "m_supportToolStripMenuItem";
        this.m_menuHelpSupport.Size = new Size(240, 22);
        this.m_menuHelpSupport.Tag = "SUPPORTFORUM";
        this.m_menuHelpSupport.Text = "&ZalriLio Software Support Forum";
        // 
        // m_menuHelpFeedback
        // 
        this.m_menuHelpFeedback.Name = "sendfToolStripMenuItem";
        this.m_menuHelpFeedback.Size = new Size(240, 22);
        this.m_menuHelpFeedback.Tag = "SENDFEEDBACK";
        this.m_menuHelpFeedback.Text = "&Provide Feedback...";
        // 
        // m_menuHelpCheckForUpdates
        // 
        this.m_menuHelpCheckForUpdates.Name = "m_checkForUpdatesToolStripMenuItem";
        this.m_menuHelpCheckForUpdates.Size = new Size(240, 22);
        this.m_menuHelpCheckForUpdates.Tag = "CHECKFORUPDATES";
        this.m_menuHelpCheckForUpdates.Text = "Chec&k for Updates...";
        // 
        // m_menuHelpEnterLicense
        // 
        this.m_menuHelpEnterLicense.Name = "m_enterSerialNumberToolStripMenuItem";
        this.m_menuHelpEnterLicense.Size = new Size(240, 22);
        this.m_menuHelpEnterLicense.Tag = "ENTERSERIALNUMBER";
        this.m_menuHelpEnterLicense.Text = "&Enter Serial Number...";
        // 
        // m_menuHelpDeactivateLicense
        // 
        this.m_menuHelpDeactivateLicense.Name = "m_deactivateSerialNumberToolStripMenuItem";
        this.m_menuHelpDeactivateLicense.Size = new Size(240, 22);
        this.m_menuHelpDeactivateLicense.Tag = "DEACTIVATESERIALNUMBER";
        this.m_menuHelpDeactivateLicense.Text = "&Deactivate Serial Number...";
        // 
        // m_menuHelpAbout
        // 
        this.m_menuHelpAbout.Name = "m_aboutSQLObjectLevelRecoveryToolStripMenuItem";
        this.m_menuHelpAbout.Size = new Size(240, 22);
        this.m_menuHelpAbout.Tag = "ABOUTBOX";
        this.m_menuHelpAbout.Text = "&About SQL Object Level Recovery";
        // 
        // m_restoreButton
        // 
        this.m_restoreButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.m_restoreButton.BackColor = SystemColors.Control;
        this.m_restoreButton.Image = Resources.RecoverObjectsImage;
        this.m_restoreButton.ImageAlign = ContentAlignment.MiddleLeft;
        this.m_restoreButton.Location = new Point(592, 482);
        this.m_restoreButton.Name = "m_restoreButton";
        this.m_restoreButton.Size = new Size(130, 24);
        this.m_restoreButton.TabIndex = 16;
        this.m_restoreButton.Text = "&Recover Objects...";
        this.m_restoreButton.TextAlign = ContentAlignment.MiddleRight;
        this.m_restoreButton.UseVisualStyleBackColor = true;
        this.m_restoreButton.Click += new EventHandler(this.m_restoreButton_Click);
        // 
        // m_viewSqlBtn
        // 
        this.m_viewSqlBtn.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.m_viewSqlBtn.BackColor = SystemColors.Control;
        this.m_viewSqlBtn.Image = Resources.ViewScriptImage;
        this.m_viewSqlBtn.ImageAlign = ContentAlignment.MiddleLeft;
        this.m_viewSqlBtn.Location = new Point(434, 482);
        this.m_viewSqlBtn.Name = "m_viewSqlBtn";
        this.m_viewSqlBtn.Size = new Size(152, 24);
        this.m_viewSqlBtn.TabIndex = 15;
        this.m_viewSqlBtn.Text = "&View Recovery Script...";
        this.m_viewSqlBtn.TextAlign = ContentAlignment.MiddleRight;
        this.m_viewSqlBtn.UseVisualStyleBackColor = true;
        this.m_viewSqlBtn.Click += new EventHandler(this.m_viewSqlBtn_Click);
        // 
        // m_panelServer
        // 
        this.m_panelServer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.m_panelServer.BackColor = SystemColors.Window;
        this.m_panelServer.Controls.Add(this.m_labelServer);
        this.m_panelServer.Controls.Add(this.m_linkServer);
        this.m_panelServer.Controls.Add(this.m_chooseServerArrow);
        this.m_panelServer.Location = new Point(12, 27);
        this.m_panelServer.Name = "m_panelServer";
        this.m_panelServer.Size = new Size(189, 51);
        this.m_panelServer.TabIndex = 17;
        // 
        // m_panelSource
        // 
        this.m_panelSource.AutoSize = true;
        this.m_panelSource.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.m_panelSource.BackColor = SystemColors.Window;
        this.m_panelSource.Controls.Add(this.m_labelSelectSourceDisabled);
        this.m_panelSource.Controls.Add(this.m_labelSource);
        this.m_panelSource.Controls.Add(this.m_linkBackupSource);
        this.m_panelSource.Controls.Add(this.m_chooseBackupSetArrow);
        this.m_panelSource.Location = new Point(207, 27);
        this.m_panelSource.Name = "m_panelSource";
        this.m_panelSource.Size = new Size(162, 51);
        this.m_panelSource.TabIndex = 18;
        // 
        // m_labelSelectSourceDisabled
        // 
        this.m_labelSelectSourceDisabled.AutoSize = true;
        this.m_labelSelectSourceDisabled.Enabled = false;
        this.m_labelSelectSourceDisabled.ForeColor = SystemColors.ControlText;
        this.m_labelSelectSourceDisabled.Location = new Point(29, 29);
        this.m_labelSelectSourceDisabled.Name = "m_labelSelectSourceDisabled";
        this.m_labelSelectSourceDisabled.Size = new Size(120, 13);
        this.m_labelSelectSourceDisabled.TabIndex = 13;
        this.m_labelSelectSourceDisabled.Text = "Select backup source...";
        // 
        // m_panelSelectObject
        // 
        this.m_panelSelectObject.AutoSize = true;
        this.m_panelSelectObject.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.m_panelSelectObject.BackColor = SystemColors.Window;
        this.m_panelSelectObject.Controls.Add(this.m_labelSelectObject);
        this.m_panelSelectObject.Controls.Add(this.m_selectObjectLabel);
        this.m_panelSelectObject.Controls.Add(this.m_chooseObjectArrow);
        this.m_panelSelectObject.Location = new Point(378, 28);
        this.m_panelSelectObject.Name = "m_panelSelectObject";
        this.m_panelSelectObject.Size = new Size(295, 50);
        this.m_panelSelectObject.TabIndex = 19;
        // 
        // m_panelHeader
        // 
        this.m_panelHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_panelHeader.BackColor = SystemColors.Window;
        this.m_panelHeader.Controls.Add(this.m_panelSelectObject);
        this.m_panelHeader.Controls.Add(this.m_panelSource);
        this.m_panelHeader.Location = new Point(0, 0);
        this.m_panelHeader.Name = "panel2";
        this.m_panelHeader.Size = new Size(734, 86);
        this.m_panelHeader.TabIndex = 20;
        // 
        // RecoveryForm
        // 
        this.AcceptButton = this.m_restoreButton;
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(734, 514);
        this.Controls.Add(this.m_panelServer);
        this.Controls.Add(this.m_viewSqlBtn);
        this.Controls.Add(this.m_restoreButton);
        this.Controls.Add(this.m_menu);
        this.Controls.Add(this.m_panelHeader);
        this.Controls.Add(this.m_objectsGroupBox);
        this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
        this.MainMenuStrip = this.m_menu;
        this.MinimumSize = new Size(629, 416);
        this.Name = "MainForm";
        this.SizeGripStyle = SizeGripStyle.Show;
        this.Text = "SQL Object Level Recovery";
        this.Load += new EventHandler(this.MainForm_Load);
        this.m_objectsGroupBox.ResumeLayout(false);
        this.m_splitContainer.Panel1.ResumeLayout(false);
        this.m_splitContainer.Panel1.PerformLayout();
        this.m_splitContainer.Panel2.ResumeLayout(false);
        this.m_splitContainer.Panel2.PerformLayout();
        this.m_splitContainer.ResumeLayout(false);
        this.m_tabs.ResumeLayout(false);
        this.m_tabSchema.ResumeLayout(false);
        this.m_schemaTableLayout.ResumeLayout(false);
        this.m_tabData.ResumeLayout(false);
        this.m_dataTableLayout.ResumeLayout(false);
        ((ISupportInitialize)(this.m_tableDataGrid)).EndInit();
        ((ISupportInitialize)(this.m_chooseServerArrow)).EndInit();
        ((ISupportInitialize)(this.m_chooseBackupSetArrow)).EndInit();
        ((ISupportInitialize)(this.m_chooseObjectArrow)).EndInit();
        this.m_menu.ResumeLayout(false);
        this.m_menu.PerformLayout();
        this.m_panelServer.ResumeLayout(false);
        this.m_panelServer.PerformLayout();
        this.m_panelSource.ResumeLayout(false);
        this.m_panelSource.PerformLayout();
        this.m_panelSelectObject.ResumeLayout(false);
        this.m_panelSelectObject.PerformLayout();
        this.m_panelHeader.ResumeLayout(false);
        this.m_panelHeader.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
