using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tests.Fixtures;
using Xunit;

namespace Tests.Sqb
{
    /// <summary>
    /// The recovery program's .sqb job, through step 2's BackupSelectionForm as RecoveryForm opens
    /// it: a plain and an encrypted .sqb wrapping the fixture backup give the .bak's objects,
    /// table script and rows; the encrypted one's password is asked for and a wrong one refused. A
    /// device's stream outlives the finalizing of another device's unused MTF reader, and a set
    /// striped over the devices is read from all its stripes.
    /// </summary>
    [Collection("Forms")]
    public class SqbRecoveryTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "sqbrec-" + Guid.NewGuid().ToString("N"));

        public SqbRecoveryTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        /// <summary>The objects' names, the Customers script and its rows, read as RecoveryForm reads them.</summary>
        static string[] Read(BackupRestorer restorer, BackupSet set)
        {
            restorer.SelectBackupSet(set);
            IList<DependencyReference> objects = restorer.GetRestorableObjects();
            DependencyReference customers = objects.Single(o => o.QualifiedName == "[Sales].[Customers]");
            DataTable rows = restorer.GetTableData(customers, 100, null);
            return objects.Select(o => o.TypeInDatabase + " " + o.QualifiedName)
                .Concat(new[] { restorer.GetObjectScript(customers) })
                .Concat(rows.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => v is byte[] ? BitConverter.ToString((byte[])v) : Convert.ToString(v)))))
                .ToArray();
        }

        [Fact]
        public void SelectionFormReadsPlainAndEncryptedSqbLikeTheBak()
        {
            byte[] bak = TestBackupWriter.Build();
            string bakPath = Path.Combine(dir, "fixture.bak"), plain = Path.Combine(dir, "plain.sqb"), secret = Path.Combine(dir, "secret.sqb");
            File.WriteAllBytes(bakPath, bak);
            // Two devices each: the plain file's each hold the whole backup, the encrypted file's
            // are the two stripes of the backup striped over two media families. Each set is read
            // from the second device.
            File.WriteAllBytes(plain, SqbFileWriter.Write(EncryptionMode.None, "", 60, 65536, bak, bak));
            File.WriteAllBytes(secret, SqbFileWriter.Write(EncryptionMode.SaltedStrongPassword, "pässword", 60, 65536, TestBackupWriter.BuildStripes(2)));
            IList<BackupSet> sets;
            BackupRestorer.CheckFile(bakPath, new string[0], out sets);
            string[] expected;
            using (BackupRestorer restorer = new BackupRestorer(new[] { bakPath }, new string[0]))
                expected = Read(restorer, sets[0]);

            // The prompt is answered with a wrong password, the refusal closed, then the right one.
            List<string> shown = new List<string>();
            Queue<string> answers = new Queue<string>(new[] { "wrong", "pässword" });
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !(f is BackupSelectionForm));
                if (dialog == null)
                    return;
                TextBox password = dialog.Controls.OfType<TextBox>().FirstOrDefault();
                // Mono's message box draws its text from a field of its own.
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                shown.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
                if (password != null)
                    password.Text = answers.Dequeue();
                dialog.DialogResult = DialogResult.OK;
            };
            using (BackupSelectionForm form = new BackupSelectionForm())
            {
                form.Show();
                timer.Start();
                try
                {
                    form.AddFiles(new[] { plain, secret });
                }
                finally
                {
                    timer.Dispose();
                }
                Assert.Equal(3, shown.Count);
                Assert.Equal("Backup password", shown[0]);
                Assert.Equal(ZalriLio.BackupReader.SqbReader.SqbStrings.WrongPasswordMessage, shown[1]);
                Assert.Equal("Backup password", shown[2]);

                ListView files = (ListView)typeof(BackupSelectionForm).GetField("m_listFiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                ListView setList = (ListView)typeof(BackupSelectionForm).GetField("m_listSets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.Equal(new[] { "2 backup sets", "2 backup sets" }, files.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                Assert.Equal(4, setList.Items.Count);
                foreach (int i in new[] { 1, 3 })
                {
                    setList.Items[i].Selected = true;
                    form.OKClicked(null, EventArgs.Empty);
                    Assert.Equal(TestBackupWriter.DatabaseName, form.SelectedBackupSet.DatabaseName);
                    Assert.Equal(i == 1 ? plain : secret, form.SelectedBackupSet.FileName);
                    Assert.Equal(1, form.SelectedBackupSet.Index);
                    using (BackupRestorer restorer = form.BackupInfo)
                        Assert.Equal(expected, Read(restorer, form.SelectedBackupSet));
                }
            }
        }
    }
}
