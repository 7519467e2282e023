/*
 * Writes a backup file into a per-test temporary directory, opens it with BackupRestorer and
 * indexes its restorable objects by qualified name. Form tests open modal dialogs for real. A
 * WinForms timer on the UI thread polls Application.OpenForms, reads or fills the dialog it finds
 * and closes it, so the blocking call that opened the dialog can return. Recovery runs against a
 * stub server on a local port, and its per-database log shows which batches arrived. The other
 * tests call the ordering, literal-formatting and script-building methods directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Tests.Fixtures;
using Xunit;

namespace Tests.Recover
{
    /// <summary>
    /// The recovery jobs of the main window on the fixture backup, driven through the calls
    /// RecoveryForm makes: View SQL (RecoveryScriptForm.ShowScript) and Recover (RecoverObjectForm,
    /// then RestoreObjectsDlg against the SQL Server stand-in); and the rules of the recovery script.
    /// </summary>
    [Collection("Forms")]
    public class RecoverTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so runs do not share the backup, the saved scripts or the
        /// server logs.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "recover-" + Guid.NewGuid().ToString("N"));
        readonly BackupRestorer restorer;
        readonly BackupSet set;
        /// <summary>
        /// Keyed by QualifiedName such as [Sales].[Customers] and filled once in the constructor.
        /// </summary>
        readonly Dictionary<string, DependencyReference> objects = new Dictionary<string, DependencyReference>();

        public RecoverTests()
        {
            Directory.CreateDirectory(dir);
            string bak = Path.Combine(dir, "fixture.bak");
            TestBackupWriter.WriteTo(bak);
            IList<BackupSet> sets;
            // CheckFile reports the backup sets found in the file, and the first one is selected,
            // so the fixture file must hold at least one.
            BackupRestorer.CheckFile(bak, new string[0], out sets);
            restorer = new BackupRestorer(new[] { bak }, new string[0]);
            restorer.SelectBackupSet(set = sets[0]);
            foreach (DependencyReference o in restorer.GetRestorableObjects())
                objects[o.QualifiedName] = o;
        }

        public void Dispose()
        {
            restorer.Dispose();
            // Delete errors are swallowed so that a file still held open does not fail a test
            // whose assertions already passed.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>The table and the view checked, as RecoveryForm hands them on: sorted by type code.</summary>
        IList<DependencyReference> Checked()
        {
            // The view comes before the table in this list, so the tests that check the table is
            // created before the view show that recovery reorders them.
            return new[] { objects["[Sales].[BigCustomers]"], objects["[Sales].[Customers]"] };
        }

        static T Get<T>(object o, string field)
        {
            // GetField returns null for an unknown name, so a misspelt field fails here with a
            // NullReferenceException.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// The column list in every INSERT the script writes for the customers table.
        /// </summary>
        const string CustomerColumns = "([Id], [Big], [Small], [Tiny], [Flag], [Amount], [Ratio], [Created], [Code], [Name], [NCode], [NName], [Data], [RowGuid])";

        static IEnumerable<Control> All(Control c)
        {
            // Depth-first, with each child yielded before its descendants; c itself is not
            // included.
            foreach (Control child in c.Controls)
                foreach (Control d in new[] { child }.Concat(All(child)))
                    yield return d;
        }

        /// <summary>Clicks Save As while a timer picks the encoding and the file in the save dialog and saves.</summary>
        static void SaveAs(Button save, string encoding, string path)
        {
            // A WinForms timer ticks through the message loop that the modal dialog runs, so it
            // can act on the dialog while the PerformClick below is still blocked.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Save As");
                // A tick that comes before the dialog is visible does nothing, and the next tick
                // tries again.
                if (dialog == null)
                    return;
                // Stopped first so that no later tick acts on the same dialog a second time.
                timer.Stop();
                ComboBox[] boxes = All(dialog).OfType<ComboBox>().ToArray();
                // The encoding box is the one listing UTF-8 with signature; each item carries the
                // suffix " (*.sql)".
                boxes.Single(c => c.Items.Contains("UTF-8 with signature (*.sql)")).SelectedItem = encoding + " (*.sql)";
                // The file-name box is found by its default name and overwritten with the full
                // path.
                boxes.Single(c => c.Text == "RecoveryScript.sql").Text = path;
                All(dialog).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
            };
            timer.Start();
            try
            {
                save.PerformClick();
            }
            finally
            {
                // Disposed even if the click throws, so no timer outlives the call.
                timer.Dispose();
            }
        }

        [Fact]
        public void ViewSqlShowsTheScriptAndSavesItAsUtf8AndUnicode()
        {
            string shown = null;
            using (RecoveryScriptForm form = new RecoveryScriptForm())
            {
                form.Shown += delegate
                {
                    // Read once the form is shown, after ShowScript has filled it; the text sits
                    // in a TextBox inside the SchemaTextBox.
                    shown = All(form).OfType<SchemaTextBox>().Single().Controls.OfType<TextBox>().Single().Text;
                    Button save = All(form).OfType<Button>().Single(b => b.Text == "&Save As...");
                    // The same button is clicked twice, and each SaveAs returns only after its
                    // dialog has closed.
                    SaveAs(save, "UTF-8", Path.Combine(dir, "utf8.sql"));
                    SaveAs(save, "Unicode", Path.Combine(dir, "unicode.sql"));
                    form.Close();
                };
                // The Shown handler does all the work and closes the form, so this call returns
                // after both saves.
                form.ShowScript(restorer, Checked());
            }
            Assert.Contains("CREATE TABLE [Sales].[Customers]", shown);
            Assert.Contains("INSERT INTO [Sales].[Customers] " + CustomerColumns + " VALUES (1, ", shown);
            // The rows are inserted before the view text appears, even though Checked lists the
            // view first.
            Assert.True(shown.IndexOf("INSERT INTO") < shown.IndexOf(TestBackupWriter.ViewText.Trim()));

            byte[] utf8 = File.ReadAllBytes(Path.Combine(dir, "utf8.sql"));
            byte[] unicode = File.ReadAllBytes(Path.Combine(dir, "unicode.sql"));
            // This UTF8Encoding throws on invalid bytes, and a byte order mark would decode as an
            // extra leading character. Exact equality therefore also shows the UTF-8 file has no
            // mark.
            Assert.Equal(shown, new UTF8Encoding(false, true).GetString(utf8));
            // Unicode here means UTF-16 little endian, which starts with the mark FF FE; the text
            // follows those two bytes.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, unicode.Take(2));
            Assert.Equal(shown, Encoding.Unicode.GetString(unicode, 2, unicode.Length - 2));
        }

        /// <summary>Calls a handler of the main window while a timer reads the modal dialog it opens, then cancels it.</summary>
        static void Click<T>(RecoveryForm main, string handler, Action<T> read) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // Takes the first visible form of the expected type and waits on later ticks until
                // one appears.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                read(dialog);
                // Setting DialogResult on a modal form closes it, which lets the handler call
                // below return.
                dialog.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            try
            {
                // The private click handler is invoked with a null sender and empty args, as a
                // button click would invoke it.
                main.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                timer.Dispose();
            }
        }

        [Fact]
        public void TheMainWindowsButtonsWaitForACheckedObjectAndHandTheCheckedOnesOn()
        {
            // No startup arguments, so the window is built without a fixed target server.
            Launcher.SetStartupArgs(new string[0]);
            using (RecoveryForm main = new RecoveryForm())
            {
                // Reading Handle creates the window handle without showing the form.
                IntPtr handle = main.Handle;
                // The opened backup is placed in the private fields by reflection, which skips the
                // open-file flow.
                main.GetType().GetField("_backupInfo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, restorer);
                main.GetType().GetField("_backupFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, set);
                main.GetType().GetMethod("FillBackupObjectsIntree", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { restorer.GetRestorableObjects() });
                Button viewSql = Get<Button>(main, "m_viewSqlBtn"), recover = Get<Button>(main, "m_restoreButton");
                // Both buttons start disabled while nothing is checked.
                Assert.False(viewSql.Enabled || recover.Enabled);

                List<TreeNode> nodes = new List<TreeNode>();
                // Collects only the two object nodes under the root, so Orders stays unchecked and
                // must not appear in the script.
                ObjectTreeView.Traverse(Get<ObjectTreeView>(main, "m_objectsCheckTreeView").Nodes[0], n => { if (n.Text == "[Sales].[Customers]" || n.Text == "[Sales].[BigCustomers]") nodes.Add(n); });
                nodes.ForEach(n => n.Checked = true);
                Assert.True(viewSql.Enabled && recover.Enabled);

                string script = null;
                Click<RecoveryScriptForm>(main, "m_viewSqlBtn_Click", f => script = All(f).OfType<SchemaTextBox>().Single().Controls.OfType<TextBox>().Single().Text);
                Assert.Contains("CREATE TABLE [Sales].[Customers]", script);
                Assert.Contains("CREATE VIEW [Sales].[BigCustomers]", script);
                Assert.DoesNotContain("[Sales].[Orders]", script);

                string[] listed = null;
                // The first cell of each row holds the object name, and the expected order is the
                // view first, as RecoveryForm hands the objects on.
                Click<RecoverObjectForm>(main, "m_restoreButton_Click", f => listed = Get<ObjectsGrid>(f, "m_objectsGrid").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()).ToArray());
                Assert.Equal(new[] { "[Sales].[BigCustomers]", "[Sales].[Customers]" }, listed);

                // Unchecking both nodes disables the buttons again, so the enabled state follows
                // the checks in both directions.
                nodes.ForEach(n => n.Checked = false);
                Assert.False(viewSql.Enabled || recover.Enabled);
            }
        }

        /// <summary>Shows the dialog; closes the progress dialog once its run has ended, then the dialog.</summary>
        static void Run(RestoreObjectsDlg dlg)
        {
            // Set once the progress dialog has appeared; the dialog under test is closed only
            // after that, or after 60 seconds.
            bool progressSeen = false;
            Stopwatch sw = Stopwatch.StartNew();
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                ProgressDialog progress = Application.OpenForms.OfType<ProgressDialog>().FirstOrDefault();
                if (progress != null)
                {
                    progressSeen = true;
                    TaskState state = progress.StateOfTasks;
                    // The progress dialog is closed when its tasks have succeeded or failed, or
                    // after 60 seconds, so a run that hangs cannot block the test indefinitely.
                    if (state == TaskState.S_OK || state == TaskState.E_FAIL || sw.Elapsed.TotalSeconds > 60)
                        progress.Close();
                }
                else if (progressSeen || sw.Elapsed.TotalSeconds > 60)
                    dlg.Close();
            };
            timer.Start();
            try
            {
                dlg.ShowDialog();
            }
            finally
            {
                timer.Dispose();
            }
            // Fails when the dialog ended on the timeout without ever showing progress.
            Assert.True(progressSeen);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RecoverRunsTheScriptInTheTargetDatabase(bool fixedTarget)
        {
            // The other test gets Cannot open database for Missing, which has no file in dir, so
            // this empty file is what lets the stub open Sales.
            File.WriteAllBytes(Path.Combine(dir, "Sales.mdf"), new byte[8192]);
            SqlServerStub.StubServer stub = new SqlServerStub.StubServer(dir, "sa", "secret");
            // Start returns the port, and the server name uses the host,port form.
            string server = "127.0.0.1," + stub.Start();
            // A server given as the startup argument makes the form show that fixed target instead
            // of the picker, as the visibility asserts below check.
            Launcher.SetStartupArgs(fixedTarget ? new[] { server } : new string[0]);
            try
            {
                ConnectionInfo target;
                using (RecoverObjectForm form = new RecoverObjectForm(restorer, Checked()))
                {
                    // The target is set before the form is shown, so a database is present in both
                    // layouts.
                    form.SetTarget(new ConnectionInfo(server, "Sales", "sa", "secret"));
                    form.Show();
                    Assert.Equal("2 objects selected for restore", Get<Label>(form, "m_lblObjCount").Text);
                    Assert.Equal(2, Get<ObjectsGrid>(form, "m_objectsGrid").RowCount);
                    // The restricted product shows the target it was started on; the other the picker.
                    Assert.Equal(fixedTarget, Get<ImageGroupBox>(form, "m_serverPanel").Visible);
                    Assert.Equal(!fixedTarget, Get<ImageGroupBox>(form, "m_destDiv").Visible);
                    // Recover closes the form with OK, and GetTarget then returns the target for
                    // the run.
                    Get<Button>(form, "m_btnRecover").PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    target = form.GetTarget();
                }
                Assert.Equal("Sales", target.DatabaseName);
                using (RestoreObjectsDlg dlg = new RestoreObjectsDlg(restorer, Checked(), target))
                {
                    Run(dlg);
                    ListView list = Get<ListView>(dlg, "m_listObjects");
                    // Column 2 holds the outcome. The table is listed first although Checked lists
                    // the view first, so the dialog runs in recovery order.
                    Assert.Equal(new[] { "[Sales].[Customers]:Recovered", "[Sales].[BigCustomers]:Recovered" },
                        list.Items.Cast<ListViewItem>().Select(i => i.Text + ":" + i.SubItems[2].Text));
                }
            }
            finally
            {
                // Restored so later tests see a form without a fixed target.
                Launcher.SetStartupArgs(new string[0]);
                stub.Stop();
            }
            // Each GO batch of the script reached the server on its own: the table, its rows, the view.
            string[] batches = File.ReadAllText(Path.Combine(dir, "Sales.log")).Replace("\r\n", "\n")
                .Split(new[] { "\nGO\n" }, StringSplitOptions.RemoveEmptyEntries).Select(b => b.Trim()).ToArray();
            // Three batches: CRLF is normalised before the split on GO lines, and empty pieces at
            // the ends are dropped.
            Assert.Equal(3, batches.Length);
            Assert.Contains("CREATE TABLE [Sales].[Customers]", batches[0]);
            // Each fixture row becomes exactly one INSERT line in the second batch.
            Assert.Equal(TestBackupWriter.CustomerRows.Length, batches[1].Split('\n').Count(l => l.StartsWith("INSERT INTO [Sales].[Customers] " + CustomerColumns)));
            Assert.Contains("N'Alice Smith'", batches[1]);
            Assert.Equal(TestBackupWriter.ViewText.Trim().Replace("\r\n", "\n"), batches[2]);
        }

        [Fact]
        public void ATargetDatabaseThatCannotBeReachedShowsTheErrorAndRecoversNothing()
        {
            SqlServerStub.StubServer stub = new SqlServerStub.StubServer(dir, "sa", "secret");
            string server = "127.0.0.1," + stub.Start();
            try
            {
                // Missing has no file in dir, so the stub cannot open it.
                using (RestoreObjectsDlg dlg = new RestoreObjectsDlg(restorer, Checked(), new ConnectionInfo(server, "Missing", "sa", "secret")))
                {
                    Run(dlg);
                    Assert.Contains("Cannot open database \"Missing\"", Get<Label>(dlg, "m_lblError").Text);
                    ListViewItem[] items = Get<ListView>(dlg, "m_listObjects").Items.Cast<ListViewItem>().ToArray();
                    // The first item carries image 0 and the error text, and the next one is
                    // marked Not recovered.
                    Assert.Equal(0, items[0].ImageIndex);
                    Assert.Contains("Cannot open database", items[0].SubItems[2].Text);
                    Assert.Equal("Not recovered", items[1].SubItems[2].Text);
                }
            }
            finally
            {
                stub.Stop();
            }
            // No Missing.log exists, so no batch reached the server for that database.
            Assert.False(File.Exists(Path.Combine(dir, "Missing.log")));
        }

        [Fact]
        public void ObjectsAreRecoveredSchemasAndTypesFirstThenTablesThenModules()
        {
            // As RecoveryForm hands them on: by type code, procedures first.
            ObjectGroupKey[] byCode = { ObjectGroupKey.StoredProcedure, ObjectGroupKey.View, ObjectGroupKey.UserDefinedType, ObjectGroupKey.Rule, ObjectGroupKey.Function,
                ObjectGroupKey.Default, ObjectGroupKey.Table, ObjectGroupKey.Table, ObjectGroupKey.XmlSchemaCollection, ObjectGroupKey.Schema };
            // Ids come from the index and names run o0 to o9, all in dbo, so the two tables can be
            // told apart by name in the result.
            List<DependencyReference> given = byCode.Select((t, i) => new DependencyReference(i, "dbo", "o" + i, t, true, false)).ToList();
            // The two tables keep their given order, o6 then o7, so objects of equal rank stay as
            // they were passed.
            Assert.Equal("Schema UserDefinedType XmlSchemaCollection Rule Default Table:o6 Table:o7 View Function StoredProcedure",
                string.Join(" ", BackupRestorer.GetRecoveryOrder(given).Select(o => o.TypeInDatabase + (o.TypeInDatabase == ObjectGroupKey.Table ? ":" + o.Name : ""))));
        }

        [Fact]
        public void AnObjectThatCannotBeScriptedLeavesOnlyAComment()
        {
            // Built by hand rather than taken from the backup's objects, so the restorer has
            // nothing to script it from.
            DependencyReference type = new DependencyReference(1, "Sales", "Phone", ObjectGroupKey.UserDefinedType, false, false);
            // The type is passed before the schema, yet the script creates the schema first, and
            // the type becomes a comment in its own GO batch.
            using (ExecutionBlock script = restorer.GetRecoveryScript(new[] { type, objects.Values.Single(o => o.TypeInDatabase == ObjectGroupKey.Schema) }))
            {
                Assert.Equal("CREATE SCHEMA [Sales]\r\nGO\r\n-- [Sales].[Phone] (User-Defined Types) cannot be scripted from the backup\r\nGO\r\n", script.ReadAllText());
            }
            using (ExecutionBlock script = new ExecutionBlock())
            {
                // AddRecoveryScript returns false for the type that cannot be scripted.
                Assert.False(restorer.AddRecoveryScript(script, type));
            }
        }

        [Fact]
        public void TimeOffsetAndFloatLiteralsComeBackAsTheyWere()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture writes a comma as the decimal separator, so these checks show the
            // literals do not follow the current culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // 1234567 ticks is 0.1234567 seconds, written with all seven fractional digits.
                Assert.Equal("'14:30:00.1234567'", SqlLiteralFormatter.FormatQuoted(new TimeSpan(0, 14, 30, 0) + TimeSpan.FromTicks(1234567)));
                Assert.Equal("'2009-05-17T14:30:00.0000000+02:00'", SqlLiteralFormatter.FormatQuoted(new DateTimeOffset(2009, 5, 17, 14, 30, 0, TimeSpan.FromHours(2))));
                // Doubles keep enough digits to round-trip, so 0.1 + 0.2 prints as
                // 0.30000000000000004 rather than 0.3.
                Assert.Equal("0.30000000000000004", SqlLiteralFormatter.FormatQuoted(0.1 + 0.2));
                Assert.Equal("123456789.12345679", SqlLiteralFormatter.FormatQuoted(123456789.123456789));
                // A float prints its own short form 0.1, not the longer digits of the widened
                // double.
                Assert.Equal("0.1", SqlLiteralFormatter.FormatQuoted(0.1f));
            }
            finally
            {
                // Restored in finally so later tests on this thread keep the original culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RowsBecomeInsertsWithALiteralPerTypeAfterTheCreateInTheirOwnGoBatch()
        {
            // Both objects are tables, and Orders, passed first, also comes out first; a comment
            // line heads its CREATE batch.
            using (ExecutionBlock script = restorer.GetRecoveryScript(new[] { objects["[Sales].[Orders]"], objects["[Sales].[Customers]"] }))
            {
                List<string> batches = new List<string>();
                StringBuilder batch = new StringBuilder();
                // Statements collect until a marker ends a GO batch, so the buffer must be empty
                // after the last one.
                for (long i = 0; i < script.StatementCount; i++)
                {
                    SqlBatch statement = script.GetStatement(i);
                    if (!statement.IsMarker)
                        batch.Append(statement.Contents);
                    else
                    {
                        batches.Add(batch.ToString().TrimEnd());
                        batch.Length = 0;
                    }
                }
                Assert.Equal(0, batch.Length);
                // Four batches: a CREATE and then an INSERT batch for each table.
                Assert.Equal(4, batches.Count);
                Assert.StartsWith("-- ", batches[0]);
                Assert.Contains("CREATE TABLE [Sales].[Orders]", batches[0]);
                Assert.Equal("INSERT INTO [Sales].[Orders] ([OrderId], [CustomerId], [Note]) VALUES (10, 1, N'first order')\r\n"
                    + "INSERT INTO [Sales].[Orders] ([OrderId], [CustomerId], [Note]) VALUES (11, 1, NULL)\r\n"
                    + "INSERT INTO [Sales].[Orders] ([OrderId], [CustomerId], [Note]) VALUES (12, 2, N'third')", batches[1]);
                Assert.Contains("CREATE TABLE [Sales].[Customers]", batches[2]);
                string prefix = "INSERT INTO [Sales].[Customers] " + CustomerColumns + " VALUES ";
                // Row 1 covers each literal kind. Row 2 shows an empty binary written as 0x and an
                // all-zero guid in braces. Row 3 is NULL everywhere except the id.
                Assert.Equal(prefix + "(1, 9000000000, -12, 200, 1, 1234.56, 3.5, '2009-05-17 14:30:00.000', N'AB12', N'Alice Smith', N'xyz', N'Zo\u00eb \u00c5ngstr\u00f6m', 0x010203ff, '{0e984725-c51c-4bf4-9960-e1c80e27aba0}')\r\n"
                    + prefix + "(2, -5, 300, 0, 0, -0.75, -10000000000, '1999-12-31 23:59:59.000', N'XY99', N'Bob', N'abc', NULL, 0x, '{00000000-0000-0000-0000-000000000000}')\r\n"
                    + prefix + "(3, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL)", batches[3]);
            }
        }
    }
}
