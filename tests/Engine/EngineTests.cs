using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
        readonly string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
        readonly string bak;

        public EngineTests()
        {
            Directory.CreateDirectory(dir);
            bak = Path.Combine(dir, "fixture.bak");
            File.WriteAllBytes(bak, TestBackupWriter.Build());
        }

        public void Dispose()
        {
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
                Assert.Equal(0, set.Extents[0].Length % 65536);
            }
        }

        [Fact]
        public void BackupListsTheUserObjectsInTheirTypeFolders()
        {
            BackupReader2 reader = new BackupReader2(new TextHolder { Text = "AttachFilename=\"" + bak + "\"" });
            reader.Open();
            Dictionary<string, int> objects = new Dictionary<string, int>();
            AbstractDataReader all = reader.QueryAll();
            while (all.Read())
            {
                objects[all.GetValue("schema_name") + "." + all.GetValue("name")] = Convert.ToInt32(all.GetValue("type"));
            }
            all.Close();
            reader.CloseConnection();
            Assert.Equal(8, objects["Sales.Customers"]);
            Assert.Equal(8, objects["Sales.Orders"]);
            Assert.Equal(2, objects["Sales.BigCustomers"]);
            Assert.Equal(1, objects["Sales.GetOrders"]);
            Assert.Equal(11, objects[".Sales"]);
        }
    }
}
