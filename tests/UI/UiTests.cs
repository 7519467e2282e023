/*
 * Tests shared UI components one at a time, each building its own control or helper. Results are
 * observed through public members, through reflection on private fields, or through small
 * subclasses that record calls instead of acting. The progress test runs a task on the dialog's
 * worker thread while the dialog pumps messages modally. The help test installs a recording
 * subclass as the HelpSystem instance. The log test adds its own appenders to the global log and
 * removes them again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Mono's WinForms runs every form through one X connection; test classes that pump messages on
// several threads at once (modal progress dialogs here, the converter's window) disturb each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.UI
{
    /// <summary>
    /// The rules of 001's shared UI parts that the recovery jobs rest on: the object tree, the
    /// progress dialog's task states, the help system's choice between help file and web page,
    /// and the log.
    /// </summary>
    [Collection("Forms")]
    public class UiTests
    {
        [Fact]
        public void TraverseVisitsNodeThenDescendantsAndUserCheckSpreads()
        {
            using (ObjectTreeView tree = new ObjectTreeView())
            {
                TreeNode db = new TreeNode("db");
                TreeNode tables = db.Nodes.Add("Tables");
                tables.Nodes.Add("[dbo].[a]");
                tables.Nodes.Add("[dbo].[b]");
                db.Nodes.Add("Views").Nodes.Add("[dbo].[v]");
                tree.Nodes.Add(db);

                List<string> seen = new List<string>();
                // Traverse goes depth first, each node before its children and the children in
                // order, as the expected list shows.
                ObjectTreeView.Traverse(db, n => seen.Add(n.Text));
                Assert.Equal(new[] { "db", "Tables", "[dbo].[a]", "[dbo].[b]", "Views", "[dbo].[v]" }, seen);

                // A check made in code stays on its node; one made by the user spreads down.
                tables.Checked = true;
                // Setting Checked in code raises AfterCheck without a user action, so the check is
                // not passed on to the children.
                Assert.False(tables.Nodes[0].Checked);
                // Calls the protected OnAfterCheck with a mouse action, as a user's click would,
                // to trigger the spread.
                typeof(TreeView).GetMethod("OnAfterCheck", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(tree, new object[] { new TreeViewEventArgs(tables, TreeViewAction.ByMouse) });
                Assert.True(tables.Nodes[0].Checked && tables.Nodes[1].Checked);
                // Only the checked node's subtree changes; [dbo].[v] under the sibling Views stays
                // unchecked.
                Assert.False(db.Nodes[1].Nodes[0].Checked);
            }
        }

        /// <summary>
        /// A minimal operation for the progress dialog: cancelling sets an event the task can wait
        /// on, and Report raises Status with a fixed message at the given percent.
        /// </summary>
        class Operation : OperationBase
        {
            public readonly ManualResetEvent Cancelled = new ManualResetEvent(false);
            public StatusHandler Status { get; set; }
            public void CancelOperation() { Cancelled.Set(); }
            /// <summary>
            /// Status is null until something subscribes, and Report then does nothing.
            /// </summary>
            public void Report(int percent) { if (Status != null) Status(this, new ProgressEventArgs("working", percent)); }
        }

        /// <summary>
        /// The three ways the task can end; each row of the theory below uses one of them.
        /// </summary>
        public enum Outcome { Succeeds, Throws, Cancelled }

        [Theory]
        [InlineData(Outcome.Succeeds, DialogResult.OK, "S_OK", "Succeeded")]
        [InlineData(Outcome.Throws, DialogResult.Abort, "E_FAIL", "Failed")]
        [InlineData(Outcome.Cancelled, DialogResult.Cancel, "E_ABORT", "Cancelled")]
        public void ProgressDialogEndsInTheStateItsTaskEndsIn(Outcome outcome, DialogResult expected, string state, string first)
        {
            Operation op = new Operation();
            // Runs on the dialog's worker thread: it reports 50 percent, then returns, throws, or
            // waits up to ten seconds for CancelOperation to set the event.
            TaskArgument work = delegate
            {
                op.Report(50);
                if (outcome == Outcome.Throws)
                    throw new InvalidOperationException("broken");
                if (outcome == Outcome.Cancelled)
                    op.Cancelled.WaitOne(10000);
            };
            using (ProgressDialog dlg = ProgressDialog.Create("Recover", "details", "Aborted", "", "Recovering", "Done", "Restore", "Restores the objects", work, op))
            {
                // Marks the worker's exception handled, so the Throws row ends with the dialog's
                // Abort result instead of passing the exception on.
                dlg.WorkerThreadExceptionEvent += (s, e) => e.Handled = true;
                // Closes the dialog on its UI thread once the worker finishes; the cancelled row
                // is left to close by itself.
                dlg.WorkerThreadFinishedEvent += (s, e) => { if (outcome != Outcome.Cancelled) dlg.BeginInvoke(new MethodInvoker(dlg.Close)); };
                if (outcome == Outcome.Cancelled)
                {
                    // The user cancels once the task runs; the dialog then closes by itself.
                    dlg.Shown += delegate { ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(300); dlg.CancelOperation(); }); };
                }
                // RunDialog blocks until the dialog closes and returns the result the row expects.
                Assert.Equal(expected, dlg.RunDialog(null));
                // The overall state is compared as text: S_OK, E_FAIL or E_ABORT, one per row.
                Assert.Equal(state, dlg.StateOfTasks.ToString());
                // Reads the private task array; the first entry is the given task and the second
                // is the closing step.
                ITask[] run = (ITask[])typeof(ProgressDialog).GetField("tasks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg);
                Assert.Equal(first, run[0].GetStatus().ToString());
                // The closing "Complete" step runs only after a task that succeeded.
                Assert.Equal(outcome == Outcome.Succeeds ? TaskStatusInfo.Succeeded : TaskStatusInfo.Waiting, run[1].GetStatus());
            }
        }

        /// <summary>
        /// Points HelpSystem at a chosen help file path and records what would be shown instead of
        /// opening anything.
        /// </summary>
        class RecordingHelp : HelpSystem
        {
            public readonly List<string> Calls = new List<string>();
            readonly string chm;

            public RecordingHelp(string chm)
            {
                this.chm = chm;
                // Registers this object as the instance that the static ShowHelp uses.
                Instance = this;
            }

            protected override string ChmPath { get { return chm; } }
            protected override string ProductWebPath { get { return "help/Product3/help_0.aspx"; } }
            protected override void ShowCompiledHelp(Control parent, long contextHelpId) { Calls.Add("chm " + contextHelpId); }
            protected override void StartWebPage(string webAddress) { Calls.Add(webAddress); }
        }

        [Theory]
        [InlineData(true, 2800L, "chm 2800")]
        [InlineData(false, 2800L, "http://help.vendor.example/help/Product3/help_0.aspx?lang=en&topic=2800")]
        [InlineData(false, 0L, "http://help.vendor.example/help/Product3/help_0.aspx?lang=en")]
        public void HelpUsesTheHelpFileBesideTheProgramElseTheWebPage(bool chmExists, long topic, string expected)
        {
            // GetTempFileName creates an empty file, so the path exists; deleting it gives the row
            // where the help file is missing.
            string chm = System.IO.Path.GetTempFileName();
            if (!chmExists)
                System.IO.File.Delete(chm);
            try
            {
                RecordingHelp help = new RecordingHelp(chm);
                // With the file present ShowHelp opens it at the topic; otherwise it builds a web
                // address from ProductWebPath with lang=en, adding the topic only when it is not
                // zero.
                HelpSystem.ShowHelp(null, topic);
                Assert.Equal(new[] { expected }, help.Calls);
            }
            finally
            {
                // File.Delete does nothing for a missing file, so this line works for both rows.
                System.IO.File.Delete(chm);
            }
        }

        [Fact]
        public void LogPassesMessagesAtOrAboveTheLevelToTheAppendersTakingThem()
        {
            // As LogConfiguration sets them up: the last lines of every kind in memory, errors in
            // a file.
            ListLogAppender recent = new ListLogAppender(2);
            // A unique name per run keeps this configuration apart from earlier ones; Info is the
            // lowest level passed on.
            Log2.Configure("UiTests" + Guid.NewGuid().ToString("N"), LogCategory.Info);
            FileLogAppender errors = new FileLogAppender(0x60);
            Log2.GetAppenders().Add(recent);
            Log2.GetAppenders().Add(errors);
            try
            {
                // Verbose is below Info, so no appender receives this message.
                Log.Verbose("hidden");
                Log.Info("first");
                Log.Info("shown {0}", 1);
                Log.Error(new InvalidOperationException("bad"), "failed");
                // The memory appender keeps two lines, so "first" is pushed out by "shown 1" and
                // the error; the stored text is the formatted message.
                Assert.Equal(2, recent.Lines.Count);
                Assert.Contains("shown 1", recent.Lines[0]);
                // The file holds the error message and the exception's text but none of the info
                // lines.
                string file = System.IO.File.ReadAllText(errors.FilePath);
                Assert.Contains("failed", file);
                Assert.Contains("bad", file);
                Assert.DoesNotContain("shown", file);
            }
            finally
            {
                // Clears the appenders and sets the level to None before deleting the file, so
                // later tests' messages reach none of these appenders.
                Log2.GetAppenders().Clear();
                Log2.Configure("", LogCategory.None);
                System.IO.File.Delete(errors.FilePath);
            }
        }

        [Fact]
        public void ImageComboBoxReplacesOneGroupsItemsAndSkipsItsHeadings()
        {
            using (ImageComboBox combo = new ImageComboBox())
            using (Form host = new Form())
            {
                host.Controls.Add(combo);
                // Each group adds a heading item, a DelayLoadInfo carrying the group's name.
                combo.AddGroup(new DelayLoadInfo("Local Servers", false));
                combo.AddGroup(new DelayLoadInfo("Network Servers", true));
                // Places the items after their group's heading, replacing any items the group held
                // before.
                combo.m_AddComboItem("Local Servers", new object[] { "A", "B" });
                combo.m_AddComboItem("Network Servers", new object[] { "N1" });
                combo.SelectedItem = "B";
                // Replacing N1 with N2 and N3 leaves the Local Servers items and the selected B
                // untouched.
                combo.m_AddComboItem("Network Servers", new object[] { "N2", "N3" });
                Assert.Equal(new[] { "Local Servers", "A", "B", "Network Servers", "N2", "N3" },
                    System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<object>(combo.Items), o => o is DelayLoadInfo ? ((DelayLoadInfo)o).Name : o.ToString())));
                Assert.Equal("B", combo.SelectedItem);
                // Choosing a heading moves to its first item; an empty group's heading chooses nothing.
                combo.SelectedIndex = 3;
                Assert.Equal("N2", combo.SelectedItem);
                // An empty array empties the group, leaving its heading as the last item.
                combo.m_AddComboItem("Network Servers", new object[0]);
                combo.SelectedIndex = 3;
                Assert.Equal(-1, combo.SelectedIndex);
            }
        }
    }
}
