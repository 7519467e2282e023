/*
 * Tests the analyzer program by driving its main window and results control through reflection
 * against a local StubServer on a temp data folder. AnalyzerServer writes a 1 MiB file of
 * repetitive text and a 16 MiB file of random bytes, then starts the server for login sa with
 * password secret. xUnit builds one AnalyzerServer for the whole "Analyzer" collection and
 * disposes it after the last test. Tests set private text boxes, invoke private button handlers by
 * name and poll with the message loop running. A form timer closes each window the code opens, so
 * calls that show modal windows still return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CompressionAnalyzer;
using Xunit;

namespace Tests.Analyzer
{
    /// <summary>
    /// The SQL Server stand-in on a data folder holding Sales.mdf (compressible text) and Big.mdf
    /// (large enough for a test to be cancelled while it runs).
    /// </summary>
    public sealed class AnalyzerServer : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each fixture gets its own folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "analyzer-" + Guid.NewGuid().ToString("N"));
        public readonly long SalesLength;
        public readonly string Server;
        readonly SqlServerStub.StubServer m_stub;

        public AnalyzerServer()
        {
            Directory.CreateDirectory(Folder);
            // A fixed seed writes the same bytes on every run, so sizes and ratios can be
            // repeated.
            Random rnd = new Random(7);
            StringBuilder sb = new StringBuilder();
            // Each record such as "order 4821;customer 77;\n" can carry the builder past 1 << 20
            // (1,048,576) characters. The cut on the next line trims it back, so SalesLength is
            // exactly 1,048,576.
            while (sb.Length < 1 << 20)
                sb.Append("order ").Append(rnd.Next(100000)).Append(";customer ").Append(rnd.Next(500)).Append(";\n");
            // ASCII gives one byte per character, so the byte count equals the 1 << 20 characters
            // kept.
            byte[] sales = Encoding.ASCII.GetBytes(sb.ToString(0, 1 << 20));
            SalesLength = sales.Length;
            File.WriteAllBytes(Path.Combine(Folder, "Sales.mdf"), sales);
            // 16 << 20 is 16,777,216 random bytes, which barely compress. The cancel test requires
            // ProcessedSize to stay below this number.
            byte[] big = new byte[16 << 20];
            rnd.NextBytes(big);
            File.WriteAllBytes(Path.Combine(Folder, "Big.mdf"), big);
            // The tests expect this server to list Big and Sales next to master, model, msdb and
            // tempdb. It accepts only the sa login with the password secret.
            m_stub = new SqlServerStub.StubServer(Folder, "sa", "secret");
            m_stub.BlockDelayMs = 100;
            // Start's return value is appended after a comma, which is SQL Server's host,port form
            // for a TCP address.
            Server = "127.0.0.1," + m_stub.Start();
        }

        public void Dispose()
        {
            // The server is stopped before the folder is deleted, so nothing is reading the files
            // when they are removed.
            m_stub.Stop();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Every class marked [Collection("Analyzer")] shares one AnalyzerServer, and xUnit runs the
    /// tests of a collection one at a time. They need this because they share static Helper state
    /// and Application.OpenForms.
    /// </summary>
    [CollectionDefinition("Analyzer")]
    public class AnalyzerCollection : ICollectionFixture<AnalyzerServer> { }

    [Collection("Analyzer")]
    public class AnalyzerTests
    {
        readonly AnalyzerServer m_server;

        public AnalyzerTests(AnalyzerServer server)
        {
            m_server = server;
        }

        /// <summary>
        /// Only fields declared on the object's own type are found. A wrong name makes GetField
        /// return null, and GetValue then throws NullReferenceException.
        /// </summary>
        static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Click(object form, string handler)
        {
            // The handler gets a null sender and EventArgs.Empty. Calling it directly skips the
            // button, so the button's Enabled state does not block the call.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        static string[] Items(FrmMain form)
        {
            // Returns the items' ToString texts in list order, for comparison with expected name
            // arrays.
            return Get<ComboBox>(form, "cbDatabases").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>
        /// Runs the action while a timer closes every window it opens (message boxes, dialogs, the
        /// main window once it has listed its databases), noting each window as "type: text".
        /// </summary>
        static List<string> WithWindows(Action action)
        {
            // A Windows Forms timer ticks on the UI thread only while a message loop is running.
            // That loop can be a modal dialog's, a message box's or Application.Run's. An action
            // that blocks without pumping messages never sees a tick.
            List<string> seen = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // The visible forms are copied to an array first, because Close removes entries
                // from Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                {
                    // A private msgbox_text field marks the form as a message box; the field holds
                    // the text shown.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                        seen.Add("message: " + text.GetValue(f));
                    else if (f is FrmMain)
                        seen.Add("main: " + string.Join(",", Items((FrmMain)f)));
                    else if (f is dlgServers)
                        seen.Add("servers: " + Get<ListBox>(f, "lbServers").Items.Count);
                    else
                        continue;
                    f.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing the timer stops it, so later tests do not have their windows closed.
                timer.Dispose();
            }
            return seen;
        }

        // 001 compiles its own copy of the cipher, so the analyzer's copy is named through its assembly.
        static string Encrypt(string password)
        {
            return (string)typeof(FrmMain).Assembly.GetType("DesStringCipher")
                .GetMethod("Encrypt", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { password });
        }

        static void Main(params string[] args)
        {
            // The args array is wrapped in an object[] so it reaches Main's string[] parameter as
            // one argument, instead of being spread over several parameters.
            typeof(FrmMain).Assembly.GetType("CompressionAnalyzer.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        FrmMain Connected()
        {
            FrmMain form = new FrmMain();
            // Reading Handle forces the window handle to be created without showing the form; the
            // assert confirms that it was created.
            Assert.NotEqual(IntPtr.Zero, form.Handle);
            Get<TextBox>(form, "txtServer").Text = m_server.Server;
            Get<TextBox>(form, "txtLogin").Text = "sa";
            Get<TextBox>(form, "txtPassword").Text = "secret";
            // The connect handler fills cbDatabases before it returns, as the connect test reads
            // the items right after this call.
            Click(form, "btnConnect_Click");
            return form;
        }

        static void WaitUntil(Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Polling with DoEvents lets UI-thread updates posted by the background work run
            // between checks. The test fails after 120 seconds.
            while (!done())
            {
                Assert.True(sw.Elapsed.TotalSeconds < 120, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void StartWithLoginAndEncodedPasswordOpensWindowListingDatabases()
        {
            // The main window is recorded and closed once it has its list, which ends Main.
            // Exactly one window is expected, and its list has no tempdb.
            List<string> seen = WithWindows(() => Main(m_server.Server, "sa", Encrypt("secret")));

            Assert.Equal(new[] { "main: Big,master,model,msdb,Sales" }, seen);
            // Starting with arguments stores the server in static Helper state.
            Assert.Equal(m_server.Server, Helper.Server);
        }

        // One argument asks for Windows authentication, which Mono's client can only do with
        // Kerberos; two arguments test the login with an empty password.
        [Theory]
        [InlineData(1, "Kerberos")]
        [InlineData(2, "Login failed for user 'sa'")]
        [InlineData(3, "Login failed for user 'sa'")]
        public void StartWithFailingLoginShowsErrorAndEnds(int count, string error)
        {
            // Take(count) keeps the server only (1), the server and login (2), or all three with
            // the encoded wrong password (3).
            string[] args = new[] { m_server.Server, "sa", Encrypt("wrong") }.Take(count).ToArray();

            List<string> seen = WithWindows(() => Main(args));

            // Only the error message box appears; the main window never opens.
            Assert.Single(seen);
            Assert.StartsWith("message: ", seen[0]);
            Assert.Contains(error, seen[0]);
        }

        [Fact]
        public void ConnectFromWindowListsDatabasesWithoutTempdb()
        {
            FrmMain form = Connected();

            Assert.Equal(new[] { "Big", "master", "model", "msdb", "Sales" }, Items(form));
            Assert.True(Get<Button>(form, "btnStart").Enabled);
        }

        [Fact]
        public void ConnectFromWindowWithWrongPasswordShowsLoginError()
        {
            FrmMain form = new FrmMain();
            Get<TextBox>(form, "txtServer").Text = m_server.Server;
            Get<TextBox>(form, "txtLogin").Text = "sa";
            Get<TextBox>(form, "txtPassword").Text = "wrong";

            List<string> seen = WithWindows(() => Click(form, "btnConnect_Click"));

            Assert.Single(seen);
            Assert.Contains("Login failed for user 'sa'", seen[0]);
            // After a failed login the database list is left empty.
            Assert.Empty(Items(form));
        }

        [Fact]
        public void BrowseOpensServerDialogWithEmptyListAndKeepsTypedServer()
        {
            FrmMain form = new FrmMain();
            Get<TextBox>(form, "txtServer").Text = "typed";

            // Closing the dialog without a choice keeps the text that was typed in the box.
            List<string> seen = WithWindows(() => Click(form, "btnBrowse_Click"));

            Assert.Equal(new[] { "servers: 0" }, seen);
            Assert.Equal("typed", Get<TextBox>(form, "txtServer").Text);
        }

        [Fact]
        public void CompressionTestShowsProcessedSizeAndRatiosOfTheFile()
        {
            FrmMain form = Connected();
            Get<ComboBox>(form, "cbDatabases").SelectedItem = "Sales";
            ucCompressionResults results = Get<ucCompressionResults>(form, "ucCompressionResults1");

            // The analysis runs in the background, and the status label keeps its running text
            // until the analysis ends.
            Click(form, "btnStart_Click");
            WaitUntil(() => Get<Label>(results, "lblStatus").Text != "Running full-backup analysis...");

            CompressionDetails details = Get<CompressionDetails>(form, "m_details");
            Assert.Equal("Completed full-backup analysis", Get<Label>(results, "lblStatus").Text);
            // ProcessedSize must equal the whole file, 1,048,576 bytes.
            Assert.Equal(m_server.SalesLength, details.ProcessedSize);
            Assert.Equal(Helper.FormatBytes(m_server.SalesLength), Get<Label>(results, "lblProcessedSize").Text);
            long[] levels = { details.Level1Size, details.Level2Size, details.Level3Size, details.Level4Size };
            for (int i = 0; i < 4; i++)
            {
                // Repetitive text must compress at every level to between 1 byte and half of the
                // file.
                Assert.InRange(levels[i], 1, m_server.SalesLength / 2);
                // For example, a level size of 262,144 bytes gives 100 * (1 - 262,144 / 1,048,576)
                // = "75.00 %".
                Assert.Equal(string.Format("{0:0.00} %", 100.0 * (1.0 - levels[i] * 1.0 / m_server.SalesLength)),
                    Get<Label>(results, "lblPercentLevel" + (i + 1)).Text);
            }
            Assert.True(Get<Button>(form, "btnStart").Enabled);
        }

        // Cancelled by the window's Cancel button, or by another client of the server.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CancelStopsRunningTest(bool cancelButton)
        {
            FrmMain form = Connected();
            Get<ComboBox>(form, "cbDatabases").SelectedItem = "Big";
            ucCompressionResults results = Get<ucCompressionResults>(form, "ucCompressionResults1");

            Click(form, "btnStart_Click");
            // The test waits for the first progress, so the cancel arrives while the run is under
            // way.
            WaitUntil(() => Get<CompressionDetails>(form, "m_details").ProcessedSize > 0);
            if (cancelButton)
                Click(form, "btnCancel_Click");
            else
                Assert.True(Helper.CancelTest("Big"));
            WaitUntil(() => Get<Button>(form, "btnStart").Enabled);

            Assert.Equal(2, Get<int>(form, "m_status"));
            Assert.Equal("Cancelled full-backup analysis", Get<Label>(results, "lblStatus").Text);
            // The processed size must be between 1 and one byte short of the 16,777,216-byte file,
            // which shows the run stopped partway.
            Assert.InRange(Get<CompressionDetails>(form, "m_details").ProcessedSize, 1, (16 << 20) - 1);
        }

        // Each level's ratio is the share of the processed data saved; level 4 at -1 swaps its row
        // for the info label; a size of 0 leaves the placeholder; the processed percentage is of
        // the size given to Init and is skipped for a size of 0.
        [Theory]
        [InlineData(4000, 500, 400, 250, 200, "50.00 %|60.00 %|75.00 %|80.00 %|25.00 %", true)]
        [InlineData(4000, 500, 400, 250, -1, "50.00 %|60.00 %|75.00 %|.|25.00 %", false)]
        [InlineData(0, 500, 0, 0, 0, "50.00 %|.|.|.|0.00 %", true)]
        public void RefreshDataShowsRatiosAndProcessedPercentage(long dbSize, long l1, long l2, long l3, long l4, string expected, bool level4Row)
        {
            ucCompressionResults results = new ucCompressionResults();
            Form host = new Form();
            host.Controls.Add(results);
            // The host form is shown because a child control's Visible getter returns false
            // whenever its parent is hidden.
            host.Show();
            CompressionDetails details = new CompressionDetails();
            // Ratios are taken against ProcessedSize 1000. Level 1 at 500 gives 100 * (1 - 500 /
            // 1000) = "50.00 %", and 1000 processed of dbSize 4000 gives "25.00 %".
            details.ProcessedSize = 1000;
            details.Level1Size = l1;
            details.Level2Size = l2;
            details.Level3Size = l3;
            details.Level4Size = l4;

            results.Init(dbSize);
            results.RefreshData(details);

            string shown = string.Join("|", new[] { "lblPercentLevel1", "lblPercentLevel2", "lblPercentLevel3", "lblPercentLevel4", "lblPercentProcessed" }
                .Select(n => Get<Label>(results, n).Text));
            Assert.Equal(expected, shown);
            // Only the first case keeps the level 4 bar. With -1 the bar is hidden and the info
            // label shows instead.
            Assert.Equal(level4Row, Get<Control>(results, "barRatioLevel4").Visible);
            Assert.Equal(!level4Row, Get<Label>(results, "lblLevel4Info").Visible);
            // The host is disposed last, which also disposes the results control it holds.
            host.Dispose();
        }
    }
}
