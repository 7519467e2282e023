/*
 * Exercises the destination dialog against a StubServer started by the listing test on its own
 * temp folder. Get walks base types to reach private controls. WithMessages closes and records
 * message boxes from a timer while an action pumps messages. ListDatabases fills in a SQL login,
 * starts the database refresh and waits for its callback. Other tests set a target through
 * RestoreTarget, press OK or call the private status mapping directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests.Destination
{
    /// <summary>
    /// Step 1 of the recovery program: the destination dialog (SQLInstanceSelectionForm hosting
    /// SelectDatabaseControlFromLive) against the SQL Server stand-in, its validation before it
    /// closes, and the database states read from the server.
    /// </summary>
    [Collection("Forms")]
    public class DestinationTests
    {
        /// <summary>
        /// Static is included so the same flags also find static members such as Encrypt and
        /// GetCurrentStatus.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static T Get<T>(object o, string field)
        {
            // GetField does not return private fields declared on a base class, so each type up
            // the chain is tried. Controls such as ServerComboBox may live on
            // SelectDatabaseControlBase.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Private);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(field);
        }

        static void Call(object o, Type type, string method, params object[] args)
        {
            // The declaring type is passed because a private method on a base class is found only
            // through that type.
            type.GetMethod(method, Private).Invoke(o, args);
        }

        /// <summary>Runs the action while a timer closes every message box, noting its text.</summary>
        static List<string> WithMessages(Action action)
        {
            List<string> seen = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Only message boxes are closed; other windows stay open.
                    if (text != null && f.Visible)
                    {
                        seen.Add((string)text.GetValue(f));
                        f.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>Types the server and a SQL login into the dialog and opens the database list.</summary>
        static ImageComboBox ListDatabases(SQLInstanceSelectionForm form, string server, string password, List<string> messages)
        {
            SelectDatabaseControlFromLive control = Get<SelectDatabaseControlFromLive>(form, "m_selectDatabaseControl");
            Get<ImageComboBox>(control, "ServerComboBox").Text = server;
            Get<RadioButton>(control, "SqlAuthRadio").Checked = true;
            Get<TextBox>(control, "UserNameTextBox").Text = "sa";
            Get<TextBox>(control, "PasswordTextBox").Text = password;
            ImageComboBox databases = Get<ImageComboBox>(control, "DatabaseComboBox");
            bool done = false;
            // The callback sets done when the refresh ends, whether it fails or not.
            control.AddDatabasesRefreshed(ex => done = true);
            messages.AddRange(WithMessages(delegate
            {
                Call(control, typeof(SelectDatabaseControlBase), "comboDatabase_Click", null, EventArgs.Empty);
                Stopwatch sw = Stopwatch.StartNew();
                // Pumping continues for at least 300 ms, so a message box raised as the refresh
                // ends is still closed and recorded by the 100 ms timer.
                while (!done || sw.ElapsedMilliseconds < 300)
                {
                    Assert.True(sw.Elapsed.TotalSeconds < 60, "timed out");
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }));
            return databases;
        }

        [Theory]
        [InlineData("secret")]
        [InlineData("it's \"ok\"")]
        public void TypedServerAndLoginListDatabasesWithStateAndGiveTheChosenOne(string password)
        {
            string folder = Path.Combine(Path.GetTempPath(), "dest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "Sales.mdf"), new byte[8192]);
            File.WriteAllBytes(Path.Combine(folder, "Archive.mdf"), new byte[8192]);
            // The read-only file should be reported as ReadOnly once it is listed.
            File.SetAttributes(Path.Combine(folder, "Archive.mdf"), FileAttributes.ReadOnly);
            // The second password holds an apostrophe and double quotes, so listing succeeds only
            // if they reach the server unchanged.
            SqlServerStub.StubServer stub = new SqlServerStub.StubServer(folder, "sa", password);
            string server = "127.0.0.1," + stub.Start();
            try
            {
                using (SQLInstanceSelectionForm form = new SQLInstanceSelectionForm())
                {
                    form.Show();
                    // A wrong password shows the server's login error and lists no database.
                    List<string> messages = new List<string>();
                    ImageComboBox databases = ListDatabases(form, server, "wrong", messages);
                    Assert.StartsWith("Login failed for user 'sa'.", Assert.Single(messages));
                    Assert.Empty(databases.Items.OfType<ImageListItem>());

                    messages.Clear();
                    databases = ListDatabases(form, server, password, messages);
                    Assert.Empty(messages);
                    ImageListItem[] items = databases.Items.OfType<ImageListItem>().ToArray();
                    // Unlike the analyzer's list, this one includes tempdb, and each item's Tag
                    // carries its state.
                    Assert.Equal("Archive:ReadOnly master:Normal model:Normal msdb:Normal Sales:Normal tempdb:Normal",
                        string.Join(" ", items.Select(i => i.Value + ":" + ((DatabaseInfo)i.Tag).GetStatus())));

                    databases.SelectedItem = items.Single(i => (string)i.Value == "Sales");
                    // Clicking OK validates the choice first and then closes the dialog with OK.
                    Get<Button>(form, "m_btnOK").PerformClick();

                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    ConnectionInfo target = form.GetTargetInstance();
                    // What the main window's step 1 link shows.
                    Assert.Equal("Sales on " + server, target.DatabaseName + " on " + target.ServerName);
                    // All three values are compared as strings in one array.
                    Assert.Equal(new[] { false.ToString(), "sa", password }, new[] { target.UseIntegratedSecurity.ToString(), target.UserName, target.Password });
                }
            }
            finally
            {
                stub.Stop();
                // The read-only attribute is cleared so Directory.Delete can remove the file.
                File.SetAttributes(Path.Combine(folder, "Archive.mdf"), FileAttributes.Normal);
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("", "Sales", null, "MissingServerOrDatabase")]
        [InlineData("SRV", "", null, "MissingServerOrDatabase")]
        [InlineData("SRV", "Sales", "", "MissingUserName")]
        [InlineData("SRV", "Sales", "sa", "Valid")]
        [InlineData("SRV", "Sales", null, "Valid")]
        public void OkClosesOnlyAFullChoice(string server, string database, string user, string expected)
        {
            using (SQLInstanceSelectionForm form = new SQLInstanceSelectionForm())
            {
                form.Show();
                // A null user is Windows authentication.
                form.RestoreTarget(user == null ? new ConnectionInfo(server, database) : new ConnectionInfo(server, database, user, ""));
                SelectDatabaseControlBase control = Get<SelectDatabaseControlBase>(form, "m_selectDatabaseControl");
                // The validation result is compared by its enum name.
                Assert.Equal(expected, control.Validate().ToString());

                List<string> messages = WithMessages(() => Get<Button>(form, "m_btnOK").PerformClick());

                // DialogResult None leaves the dialog open, and exactly one message box explains
                // why.
                Assert.Equal(expected == "Valid" ? DialogResult.OK : DialogResult.None, form.DialogResult);
                Assert.Equal(expected == "Valid" ? 0 : 1, messages.Count);
            }
        }

        [Theory]
        [InlineData("sa", "secret", false)]
        [InlineData(null, null, true)]
        public void StartupArgumentsGiveTheLoginWithItsEncodedPassword(string user, string password, bool windows)
        {
            using (SQLInstanceSelectionForm form = new SQLInstanceSelectionForm())
            {
                // The password is encoded with the program's own cipher, while a null password
                // stays null.
                string encoded = password == null ? null : (string)typeof(SQLInstanceSelectionForm).Assembly.GetType("DesStringCipher")
                    .GetMethod("Encrypt", Private).Invoke(null, new object[] { password });
                form.RestoreTarget("SRV", user, encoded);
                ConnectionInfo target = form.GetTargetInstance();
                // A null user gives Windows authentication with empty user name and password.
                Assert.Equal(new object[] { "SRV", windows, windows ? "" : "sa", windows ? "" : "secret" },
                    new object[] { target.ServerName, target.UseIntegratedSecurity, target.UserName, target.Password });
            }
        }

        [Theory]
        [InlineData("ONLINE", false, false, "Normal")]
        [InlineData("OFFLINE", true, true, "Offline")]
        [InlineData("RESTORING", false, false, "Restoring")]
        [InlineData("RECOVERING", false, false, "Restoring")]
        [InlineData("SUSPECT", false, true, "Suspect")]
        [InlineData("EMERGENCY", false, false, "Emergency")]
        [InlineData("ONLINE", true, true, "Standby")]
        [InlineData("ONLINE", false, true, "ReadOnly")]
        public void DatabaseStatusFromStateThenStandbyThenReadOnly(string stat, bool standby, bool readOnly, string expected)
        {
            // The state is checked first, so OFFLINE stays Offline even with standby or read-only
            // set. Only ONLINE then tests standby before read-only. RECOVERING maps to Restoring,
            // and SUSPECT stays Suspect while read-only.
            MethodInfo map = typeof(ServerDiscovery).GetMethod("GetCurrentStatus", Private);
            Assert.Equal(expected, map.Invoke(null, new object[] { stat, standby, readOnly }).ToString());
        }
    }
}
