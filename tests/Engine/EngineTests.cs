/*
 * Runs the backup-reading engine end to end on a .bak written by TestBackupWriter. It covers the
 * MTF reader's view of the backup set, the restorer's file check, object listing, scripts and
 * table data, and SQL queries through BackupConnection2. Each test instance writes its own copy of
 * the backup into a fresh temp directory, and Dispose deletes it, so tests share no files. Two
 * tests alter the bytes first, one by appending a broken block and one by zeroing pages. They show
 * which damage ends the block walk quietly and which makes reading throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Tests.Fixtures;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// The backup-reading engine on the fixture's SQL Server 2008 .bak: MTF block walk, page map,
    /// catalog load into SQLite, catalog views and the object listing.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance gives every test its own directory.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
        readonly string bak;

        public EngineTests()
        {
            Directory.CreateDirectory(dir);
            bak = Path.Combine(dir, "fixture.bak");
            File.WriteAllBytes(bak, TestBackupWriter.Build());
            // SQB_FIXTURE_BAK=path also writes the test backup there, to try the programs on it by hand.
            string copy = Environment.GetEnvironmentVariable("SQB_FIXTURE_BAK");
            if (!string.IsNullOrEmpty(copy))
            {
                TestBackupWriter.WriteTo(copy);
            }
        }

        public void Dispose()
        {
            // An IOException during cleanup is swallowed so it cannot fail a test that passed.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void MtfReaderFindsTheBackupSetWithItsNamesAndDataStream()
        {
            using (FileStream stream = File.OpenRead(bak))
            {
                ulong total;
                MtfReader reader = new MtfReader(stream, null, out total, false);
                Assert.Single(reader.BackupSets);
                BackupSet3 set = reader.BackupSets[0];
                Assert.Equal(TestBackupWriter.BackupSetGuid, set.BackupFileId);
                Assert.Equal(TestBackupWriter.DatabaseName, set.DatabaseName);
                Assert.Equal(TestBackupWriter.ServerName, set.ServerName);
                Assert.Equal(TestBackupWriter.CollationId, set.DataSource.Extra.Value);
                Assert.Single(set.Extents);
                // The backup's payload past its two leading bytes is whole 64 KB extents, so the
                // one extent's length divides by 65536.
                Assert.Equal(0, set.Extents[0].Length % 65536);
            }
        }

        [Fact]
        public void ABlockWhoseStreamsRunPastTheEndOfTheFileEndsTheWalk()
        {
            byte[] backup = File.ReadAllBytes(bak);
            // A 512-byte FILE block whose first event offset (at 8) is 64. There a STAN stream
            // header gives a length, at stream offset 8, of 1,000,000 bytes, far past the end of
            // the data.
            byte[] block = new byte[512];
            System.Text.Encoding.ASCII.GetBytes("FILE").CopyTo(block, 0);
            BitConverter.GetBytes((ushort)64).CopyTo(block, 8);
            System.Text.Encoding.ASCII.GetBytes("STAN").CopyTo(block, 64);
            BitConverter.GetBytes(1000000UL).CopyTo(block, 72);
            byte[] bytes = new byte[backup.Length + block.Length];
            backup.CopyTo(bytes, 0);
            block.CopyTo(bytes, backup.Length);
            ulong total;
            MtfReader reader = new MtfReader(new MemoryStream(bytes), null, out total, false);
            // The walk stops at that block and still reports the one real backup set.
            Assert.Single(reader.BackupSets);
        }

        [Fact]
        public void RestorerListsTheChosenSetsObjectsAndScriptsThem()
        {
            IList<BackupSet> sets;
            // CheckFile fills the set list and reports the file state in one call.
            Assert.Equal(BackupFileState.Ok, BackupRestorer.CheckFile(bak, new string[0], out sets));
            BackupSet set = Assert.Single(sets);
            Assert.Equal(TestBackupWriter.DatabaseName, set.DatabaseName);
            Assert.Equal(TestBackupWriter.ServerName, set.ServerName);

            using (BackupRestorer restorer = new BackupRestorer(new[] { bak }, new string[0]))
            {
                restorer.SelectBackupSet(set);
                Dictionary<string, DependencyReference> objects = new Dictionary<string, DependencyReference>();
                foreach (DependencyReference o in restorer.GetRestorableObjects())
                {
                    objects[o.QualifiedName] = o;
                }
                Assert.Equal(ObjectGroupKey.Table, objects["[Sales].[Customers]"].TypeInDatabase);
                Assert.Equal(ObjectGroupKey.Table, objects["[Sales].[Orders]"].TypeInDatabase);
                Assert.Equal(ObjectGroupKey.View, objects["[Sales].[BigCustomers]"].TypeInDatabase);
                Assert.Equal(ObjectGroupKey.StoredProcedure, objects["[Sales].[GetOrders]"].TypeInDatabase);
                Assert.Contains(restorer.GetRestorableObjects(), o => o.Name == "Sales" && o.TypeInDatabase == ObjectGroupKey.Schema);
                // System tables are in the catalog but are not offered as restorable objects.
                Assert.False(objects.ContainsKey("[sys].[sysschobjs]"));
                // The view and the procedure reference a table; the tables reference nothing.
                Assert.Equal(new[] { "[Sales].[BigCustomers]", "[Sales].[GetOrders]" }, objects.Values.Where(o => o.HasDependencies).Select(o => o.QualifiedName).OrderBy(n => n));

                Assert.Contains(TestBackupWriter.ViewText.Trim(), restorer.GetObjectScript(objects["[Sales].[BigCustomers]"]));
                Assert.Contains(TestBackupWriter.ProcedureText.Trim(), restorer.GetObjectScript(objects["[Sales].[GetOrders]"]));
                // The view and procedure scripts must contain their stored definition text. The
                // table script is checked for its name and column lines: nvarchar(100) comes from
                // Note's 200-byte length in the backup.
                string table = restorer.GetObjectScript(objects["[Sales].[Orders]"]);
                Assert.Contains("CREATE TABLE [Sales].[Orders]", table);
                Assert.Contains("[OrderId] [int] NOT NULL", table);
                Assert.Contains("[Note] [nvarchar](100) NULL", table);

                // The backup holds three Customers rows, so getting two shows that the argument 2
                // caps the rows returned.
                DataTable customers = restorer.GetTableData(objects["[Sales].[Customers]"], 2, new CancellationFlag());
                Assert.Equal(2, customers.Rows.Count);
                Assert.Equal("Alice Smith", customers.Rows[0]["Name"]);
            }
        }

        [Fact]
        public void AFileThatIsNoBackupIsShownAsSuch()
        {
            string file = Path.Combine(dir, "notes.bak");
            File.WriteAllText(file, "not a backup at all");
            IList<BackupSet> sets;
            Assert.Equal(BackupFileState.NotABackup, BackupRestorer.CheckFile(file, new string[0], out sets));
            Assert.Empty(sets);
        }

        [Fact]
        public void ABackupWhosePagesCannotBeReadFailsToListItsObjects()
        {
            byte[] bytes = File.ReadAllBytes(bak);
            // ASCII decoding maps each byte to one character, so IndexOf gives a byte offset. Past
            // the 22-byte MQDA stream header and the payload's 2 leading bytes lies page 0.
            int data = System.Text.Encoding.ASCII.GetString(bytes).IndexOf("MQDA") + 22 + 2;
            // Zeroing two 64 KB extents wipes pages 0 to 15, including the boot page and the first
            // catalog pages. The MTF blocks stay intact, so CheckFile still returns Ok.
            Array.Clear(bytes, data, 2 * 65536);
            string file = Path.Combine(dir, "damaged.bak");
            File.WriteAllBytes(file, bytes);
            IList<BackupSet> sets;
            Assert.Equal(BackupFileState.Ok, BackupRestorer.CheckFile(file, new string[0], out sets));
            using (BackupRestorer restorer = new BackupRestorer(new[] { file }, new string[0]))
            {
                restorer.SelectBackupSet(sets[0]);
                // Listing objects needs the wiped pages, so it throws a BackupReaderException.
                Assert.Throws<BackupReaderException>(() => restorer.GetRestorableObjects());
            }
        }
        [Fact]
        public void HeapRowsDecodeToTheirValues()
        {
            BackupConnection2 connection = new BackupConnection2();
            // Customers is a heap (index id 0 in the writer's catalog) and is queried with
            // AllowNoIndex set; the Orders queries run without it.
            connection.ConnectionString = "AttachFilename=\"" + bak + "\";AllowNoIndex";
            connection.Open();
            try
            {
                BackupCommand command = connection.CreateBackupCommand();
                command.CommandText = "SELECT * FROM [Sales].[Customers]";
                List<object[]> rows = new List<object[]>();
                using (BackupDataReader reader = command.ExecuteBackupReader())
                {
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                }
                Assert.Equal(TestBackupWriter.CustomerRows.Length, rows.Count);
                for (int r = 0; r < rows.Count; r++)
                {
                    for (int c = 0; c < TestBackupWriter.CustomerColumns.Length; c++)
                    {
                        object expected = TestBackupWriter.CustomerRows[r][c];
                        object actual = rows[r][c];
                        // Trailing spaces are dropped from text values so that space padding
                        // cannot fail the match.
                        if (expected is string && actual is string)
                        {
                            actual = ((string)actual).TrimEnd(' ');
                        }
                        // Arrays compare by content because Equals on byte[] compares references.
                        // A NULL in the expected row needs a null back, not some other marker.
                        Assert.True(Equals(expected, actual) || (expected is byte[] && actual is byte[] && ((byte[])expected).SequenceEqual((byte[])actual)),
                            TestBackupWriter.CustomerColumns[c] + " of row " + r + ": " + expected + " <> " + actual);
                    }
                }
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Rows of the clustered table come out in OrderId order without sorting. Ordering by Note,
        /// which no index covers, must make ExecuteBackupReader throw; the null expectation selects
        /// that case.
        /// </summary>
        [Theory]
        [InlineData("SELECT OrderId, Note FROM [Sales].[Orders] ORDER BY OrderId", "10:first order,11:,12:third")]
        [InlineData("SELECT OrderId, Note FROM [Sales].[Orders] ORDER BY Note", null)]
        public void ClusteredRowsComeInKeyOrderAndOtherOrdersNeedAnIndex(string sql, string expected)
        {
            BackupConnection2 connection = new BackupConnection2();
            connection.ConnectionString = "AttachFilename=\"" + bak + "\"";
            connection.Open();
            try
            {
                BackupCommand command = connection.CreateBackupCommand();
                command.CommandText = sql;
                if (expected == null)
                {
                    Assert.Throws<BackupReaderException>(() => command.ExecuteBackupReader());
                    return;
                }
                List<string> rows = new List<string>();
                using (BackupDataReader reader = command.ExecuteBackupReader())
                {
                    while (reader.Read())
                    {
                        // A NULL Note adds nothing after the colon, so order 11 reads "11:".
                        rows.Add(reader.GetValue(0) + ":" + reader.GetValue(1));
                    }
                }
                Assert.Equal(expected, string.Join(",", rows));
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
