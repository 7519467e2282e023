/*
 * Drives the recovery window against a backup written fresh for each test. The constructor writes
 * the fixture backup and a plain-text decoy into a private temp directory, builds a RecoveryForm
 * and forces its handle, and Dispose tears both down. ChooseBackup invokes step 2's link handler
 * through reflection while a Forms timer waits for the selection dialog, feeds it both files,
 * records what its lists show and confirms the only set. LoadFixture then pumps messages until the
 * object tree fills, and Select pumps until both preview spinners stop. Private controls and
 * members are reached by their field and method names, so renaming any of them breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Tests.Fixtures;
using Xunit;
using ZalriLio.ObjectLevelRecovery.Properties;

namespace Tests.Recovery
{
    /// <summary>
    /// The recovery window's jobs on the fixture backup, as RecoveryForm joins BackupSelectionForm
    /// and BackupRestorer: pick the .bak in step 2, list its objects by type, preview an object's
    /// schema and a table's rows. The window gets a handle but is not shown (no trial dialog).
    /// </summary>
    [Collection("Forms")]
    public class RecoveryTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own directory, so files from one test never meet another's.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "recovery-" + Guid.NewGuid().ToString("N"));
        readonly string bak, notBackup;
        readonly RecoveryForm form;

        public RecoveryTests()
        {
            Directory.CreateDirectory(dir);
            bak = Path.Combine(dir, "fixture.bak");
            TestBackupWriter.WriteTo(bak);
            notBackup = Path.Combine(dir, "notes.bak");
            // The name ends in .bak but the content is text, so the dialog has to judge it by
            // content; LoadFixture expects it listed as not a backup.
            File.WriteAllText(notBackup, "not a backup at all");
            // Launcher's startup arguments are set through a static call, so they are reset before
            // each form is built.
            Launcher.SetStartupArgs(new string[0]);
            form = new RecoveryForm();
            // Reading Handle creates the native window without showing the form, so messages
            // posted to it can be processed by Pump; the value itself is unused.
            IntPtr handle = form.Handle;
        }

        public void Dispose()
        {
            form.Dispose();
            // An IOException, for example from a file still held open, is swallowed so that
            // cleanup cannot fail a test that already passed.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        static T Field<T>(object o, string name)
        {
            // The field is looked up by name on the object's runtime type; if the name is wrong,
            // GetField returns null and the call throws NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Whether the control is set visible; the window itself is not shown, so Visible is false.
        /// </summary>
        static bool Shown(Control c)
        {
            // Control.Visible is also false when a parent is hidden, and the form here is never
            // shown, so the control's own flag is read instead.
            return (bool)typeof(Control).GetField("is_visible", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
        }

        static void Pump(Func<bool> done)
        {
            // The loop ends when the condition holds or after 30 seconds. The final assert checks
            // the condition again, so a condition met on the last pass still succeeds.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                // DoEvents lets timer ticks and work marshalled back to the UI thread run; without
                // it a background load could never complete. The 20 ms sleep keeps the loop from
                // spinning.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>
        /// Clicks step 2's link; the dialog it opens is answered by the given action on a timer.
        /// </summary>
        void ChooseBackup(string file, List<string> seen)
        {
            // A Forms timer ticks on the UI thread, so it keeps firing while the link handler
            // below is blocked in the dialog's modal loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                BackupSelectionForm dialog = Application.OpenForms.OfType<BackupSelectionForm>().FirstOrDefault();
                // Until the dialog exists and is visible, the tick returns and tries again 100 ms
                // later.
                if (dialog == null || !dialog.Visible)
                {
                    return;
                }
                // The timer is stopped before any work, so no later tick re-enters while the
                // dialog is being filled.
                timer.Stop();
                // The decoy is always added after the chosen file, which fixes the order of the
                // file rows that LoadFixture expects.
                dialog.AddFiles(new[] { file, notBackup });
                ListView files = Field<ListView>(dialog, "m_listFiles");
                ListView sets = Field<ListView>(dialog, "m_listSets");
                foreach (ListViewItem item in files.Items)
                {
                    // Each file row is recorded as its name, second column and image index, for
                    // example "fixture.bak: 1 backup set 7".
                    seen.Add(Path.GetFileName(item.Text) + ": " + item.SubItems[1].Text + " " + item.ImageIndex);
                }
                foreach (ListViewItem item in sets.Items)
                {
                    seen.Add(item.Text + " on " + item.SubItems[1].Text);
                }
                // Only the backup's set is listed, so it is the one picked.
                sets.Items[0].Selected = true;
                // Calling the OK handler directly closes the dialog with the selected set, and the
                // link handler then continues.
                dialog.OKClicked(null, null);
            };
            timer.Start();
            // The link is enabled before its click handler is invoked with a null sender and null
            // arguments.
            Field<LinkLabel>(form, "m_linkBackupSource").Links[0].Enabled = true;
            // This call returns only after the timer's tick has answered the dialog, so the timer
            // can be disposed right after it.
            form.GetType().GetMethod("m_backupSetLinkLabel_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
            timer.Dispose();
        }

        TreeNode LoadFixture()
        {
            List<string> seen = new List<string>();
            ChooseBackup(bak, seen);
            // The seen list must hold exactly these three entries, in this order: the chosen file,
            // the decoy, then the single set.
            Assert.Equal(new[] { "fixture.bak: 1 backup set 7", "notes.bak: Not a backup file 8", TestBackupWriter.DatabaseName + " on " + TestBackupWriter.ServerName }, seen);
            ObjectTreeView tree = Field<ObjectTreeView>(form, "m_objectsCheckTreeView");
            // The objects load after the dialog closes, so messages are pumped until the
            // database's root node appears.
            Pump(() => tree.Nodes.Count > 0);
            return tree.Nodes[0];
        }

        static TreeNode Find(TreeNode root, string name)
        {
            TreeNode found = null;
            // Traverse visits every node under root. If several nodes match, found keeps the last
            // one; if none match, the result is null.
            ObjectTreeView.Traverse(root, n => { if (n.Text == name) found = n; });
            return found;
        }

        string Select(TreeNode node)
        {
            SchemaTextBox box = Field<SchemaTextBox>(form, "m_textPreview");
            Field<ObjectTreeView>(form, "m_objectsCheckTreeView").SelectedNode = node;
            // The schema script and the table rows are read separately, so both spinners must stop
            // before the preview is read.
            Pump(() => !Field<SpinnerControl>(form, "m_schemaSpinny").Active && !Field<SpinnerControl>(form, "m_dataTableSpinny").Active);
            // Single throws unless the preview box holds exactly one TextBox.
            return box.Controls.OfType<TextBox>().Single().Text;
        }

        [Fact]
        public void Step2ListsTheBackupsObjectsInAFolderPerType()
        {
            TreeNode database = LoadFixture();
            Assert.Equal(TestBackupWriter.DatabaseName, database.Text);
            // Exactly these five folders, each with these names and in this order, must appear for
            // the fixture.
            Assert.Equal(new[] { "Schemas: [Sales]", "Stored Procedures: [Sales].[GetOrders]", "Tables: [Sales].[Customers],[Sales].[Orders]", "Views: [Sales].[BigCustomers]", "XML Schema Collections: [Sales].[OrderSchema]" },
                database.Nodes.Cast<TreeNode>().Select(f => f.Text + ": " + string.Join(",", f.Nodes.Cast<TreeNode>().Select(n => n.Text))));
            Assert.Equal(TestBackupWriter.DatabaseName, Field<LinkLabel>(form, "m_linkBackupSource").Text);
            Assert.True(Field<Label>(form, "m_labelSelectObject").Enabled);
        }

        [Fact]
        public void ABackupWhoseReadFailsShowsTheError()
        {
            byte[] bytes = File.ReadAllBytes(bak);
            // The offset is taken from the first ASCII "MQDA" in the file. From there 131072 bytes
            // are zeroed, so the fixture must extend at least that far or Array.Clear throws.
            int data = System.Text.Encoding.ASCII.GetString(bytes).IndexOf("MQDA") + 22 + 2;
            Array.Clear(bytes, data, 2 * 65536);
            string damaged = Path.Combine(dir, "damaged.bak");
            File.WriteAllBytes(damaged, bytes);
            // The message box runs its own loop; a timer answers it.
            string caption = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // The error box is taken to be any visible form other than the selection dialog.
                // The caption check makes only the first such form get recorded and closed.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !(f is BackupSelectionForm));
                if (box != null && caption == null)
                {
                    caption = box.Text;
                    box.Close();
                }
            };
            timer.Start();
            // ChooseBackup returns once the set is picked. The read error appears later, so the
            // test pumps until a caption is captured.
            ChooseBackup(damaged, new List<string>());
            Pump(() => caption != null);
            timer.Dispose();
            Assert.Equal("Error reading backup", caption);
            // The main spinner must stop before the test can check that the tree stayed empty.
            Pump(() => !Field<SpinnerControl>(form, "m_spinny").Active);
            Assert.Empty(Field<ObjectTreeView>(form, "m_objectsCheckTreeView").Nodes);
            Assert.True(Field<Label>(form, "m_labelSource").Enabled);
        }

        [Fact]
        public void SelectingAnObjectShowsItsCreateScript()
        {
            TreeNode database = LoadFixture();
            string table = Select(Find(database, "[Sales].[Orders]"));
            Assert.Contains("CREATE TABLE [Sales].[Orders]", table);
            Assert.Contains("[OrderId] [int] NOT NULL,", table);
            Assert.Contains("[Note] [nvarchar](100) NULL", table);
            Assert.Contains("ALTER TABLE [Sales].[Orders] ADD CONSTRAINT [PK_Orders] PRIMARY KEY CLUSTERED ([OrderId])", table);
            Assert.Contains("[Code] [char](4)", Select(Find(database, "[Sales].[Customers]")));
            Assert.Contains(TestBackupWriter.ViewText.Trim(), Select(Find(database, "[Sales].[BigCustomers]")));
            Assert.Contains(TestBackupWriter.ProcedureText.Trim(), Select(Find(database, "[Sales].[GetOrders]")));
            Assert.False(Shown(Field<LinkLabel>(form, "m_labelSchemaWarning")));

            // An object whose schema the backup does not give shows the warning link instead.
            TreeNode type = new TreeNode("[Sales].[Phone]");
            // The Tag carries the reference that selection reads. This node's type is one the
            // fixture gives no script for.
            type.Tag = new DependencyReference(1, "Sales", "Phone", ObjectGroupKey.UserDefinedType, false, false);
            database.Nodes.Add(type);
            Assert.Contains("cannot be previewed", Select(type));
            Assert.True(Shown(Field<LinkLabel>(form, "m_labelSchemaWarning")));
        }

        [Fact]
        public void SelectingATableShowsItsFirstRowsAndTheNextSelectionCancelsTheRead()
        {
            TreeNode database = LoadFixture();
            DataGridView grid = Field<DataGridView>(form, "m_tableDataGrid");
            ImageMessageLabel error = Field<ImageMessageLabel>(form, "m_dataErrorLabel");
            TabControl tabs = Field<TabControl>(form, "m_tabs");

            Select(Find(database, "[Sales].[Orders]"));
            // The data tab is present while a table's rows are shown; later a view's selection
            // removes it.
            Assert.Contains(Field<TabPage>(form, "m_tabData"), tabs.TabPages.Cast<TabPage>());
            // Row 11 has no note. A DBNull concatenates as an empty string, hence "11:".
            Assert.Equal("10:first order,11:,12:third",
                string.Join(",", ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => r["OrderId"] + ":" + r["Note"])));

            Select(Find(database, "[Sales].[Customers]"));
            DataTable customers = (DataTable)grid.DataSource;
            Assert.Equal(TestBackupWriter.CustomerRows.Length, customers.Rows.Count);
            Assert.Equal("Alice Smith", customers.Rows[0]["Name"]);
            Assert.Equal(DBNull.Value, customers.Rows[2]["Big"]);
            // Binary values reach the grid as a "0x"-prefixed lower-case hex string rather than as
            // bytes.
            Assert.Equal("0x010203ff", customers.Rows[0]["Data"]);

            // Another object chosen while the rows load: the first read is cancelled.
            ObjectTreeView tree = Field<ObjectTreeView>(form, "m_objectsCheckTreeView");
            // Both selections are made without pumping, so the Orders read is still running when
            // the view's selection cancels it.
            tree.SelectedNode = Find(database, "[Sales].[Orders]");
            tree.SelectedNode = Find(database, "[Sales].[BigCustomers]");
            Pump(() => Shown(error));
            Assert.Equal(Resources.DataRetrievalCanceled, error.Text);
            Assert.DoesNotContain(Field<TabPage>(form, "m_tabData"), tabs.TabPages.Cast<TabPage>());

            // A table the backup cannot give rows for.
            TreeNode missing = new TreeNode("[Sales].[Missing]");
            // The table flag makes the form try to read rows, but the backup holds no such table,
            // so the unable-to-retrieve message is expected.
            missing.Tag = new DependencyReference(2, "Sales", "Missing", ObjectGroupKey.Table, true, false);
            database.Nodes.Add(missing);
            Select(missing);
            Pump(() => Shown(error));
            Assert.Equal(Resources.UnableRetrieveData, error.Text);
        }

        [Fact]
        public void TheTreeSkipsDesignerAndSystemObjects()
        {
            IList<BackupSet> sets;
            // The set is read straight from the file, bypassing the dialog, and stored in
            // _backupFile so FillBackupObjectsIntree has a backup set to work with.
            BackupRestorer.CheckFile(bak, new string[0], out sets);
            form.GetType().GetField("_backupFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, sets[0]);
            List<DependencyReference> objects = new List<DependencyReference>
            {
                new DependencyReference(1, "dbo", "dtproperties", ObjectGroupKey.Table, true, false),
                new DependencyReference(2, "dbo", "sysdiagrams", ObjectGroupKey.Table, true, false),
                new DependencyReference(3, "dbo", "Orders", ObjectGroupKey.Table, true, false),
                new DependencyReference(4, "Sales", "sysnotes", ObjectGroupKey.Table, true, false),
                new DependencyReference(5, "dbo", "IsValid", ObjectGroupKey.Function, true, false),
            };
            // The expected result drops dtproperties and sysdiagrams but keeps [Sales].[sysnotes],
            // so a "sys" name prefix alone does not exclude an object.
            form.GetType().GetMethod("FillBackupObjectsIntree", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { objects });
            TreeNode database = Field<ObjectTreeView>(form, "m_objectsCheckTreeView").Nodes[0];
            Assert.Equal(new[] { "Functions: [dbo].[IsValid]", "Tables: [dbo].[Orders],[Sales].[sysnotes]" },
                database.Nodes.Cast<TreeNode>().Select(f => f.Text + ": " + string.Join(",", f.Nodes.Cast<TreeNode>().Select(n => n.Text))));
        }
    }
}
