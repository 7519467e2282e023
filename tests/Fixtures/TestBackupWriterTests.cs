using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests.Fixtures
{
    /// <summary>
    /// Reads the fixture back with a small independent reader: the MTF block walk, the page map of the
    /// MQDA extents, the IAM/PFS walk from the sysallocunits IAM, and FixedVar rows decoded with the
    /// layouts the catalog itself describes. Set SQB_FIXTURE_BAK to a path to also write the file there (to try the programs on it by hand).
    /// </summary>
    public class TestBackupWriterTests
    {
        sealed class ColSpec
        {
            public string Name;
            public int XType, Length, Offset, NullBit, BitPos;
        }

        readonly Dictionary<uint, byte[]> pages = new Dictionary<uint, byte[]>();

        static ushort U16(byte[] b, int at) { return BitConverter.ToUInt16(b, at); }

        static string TapeString(byte[] file, int block, int at)
        {
            return Encoding.Unicode.GetString(file, block + U16(file, block + at + 2), U16(file, block + at));
        }

        [Fact]
        public void FixtureReadsBackThroughBlocksPagesAndCatalog()
        {
            byte[] file = TestBackupWriter.Build();
            string path = Environment.GetEnvironmentVariable("SQB_FIXTURE_BAK");
            if (!string.IsNullOrEmpty(path))
            {
                TestBackupWriter.WriteTo(path);
                Assert.Equal(file, File.ReadAllBytes(path));
            }

            // MTF: blocks on 512-byte boundaries, streams 4-byte aligned, a SPAD with 256 readable bytes ends each block
            List<string> blocks = new List<string>();
            int sset = 0, volb = 0, mqci = 0, data = 0, dataLength = 0;
            long pos = 0;
            while (pos + 256 <= file.Length)
            {
                int block = (int)pos;
                string id = Encoding.ASCII.GetString(file, block, 4);
                blocks.Add(id);
                ushort sum = 0;
                for (int i = 0; i < 26; i++)
                {
                    sum ^= U16(file, block + 2 * i);
                }
                Assert.Equal(0, sum);
                Assert.Equal(0, block % 512);
                sset = id == "SSET" ? block : sset;
                volb = id == "VOLB" ? block : volb;
                long s = block + U16(file, block + 8);
                while (true)
                {
                    string sid = Encoding.ASCII.GetString(file, (int)s, 4);
                    long len = (long)BitConverter.ToUInt64(file, (int)s + 8);
                    Assert.True(s + 256 <= file.Length, "stream header without 256 readable bytes");
                    mqci = sid == "MQCI" ? (int)s + 22 : mqci;
                    if (sid == "MQDA")
                    {
                        data = (int)s + 24;
                        dataLength = (int)len - 2;
                    }
                    s = (s + 22 + len + 3) / 4 * 4;
                    if (sid == "SPAD")
                    {
                        break;
                    }
                }
                pos = s;
            }
            Assert.Equal(file.Length, pos);
            Assert.Equal(new[] { "TAPE", "SSET", "VOLB", "MSCI", "MSDA" }, blocks);
            Assert.Equal(TestBackupWriter.BackupName, TapeString(file, sset, 64));
            Assert.Equal(TestBackupWriter.BackupSetGuid, new Guid(file.Skip(sset + 100).Take(16).ToArray()));
            Assert.Equal(TestBackupWriter.ServerName, TapeString(file, volb, 64));
            Assert.Equal(0, file[mqci + 87]);
            Assert.Equal(TestBackupWriter.CollationId, BitConverter.ToInt32(file, mqci + 216));

            // pages: whole extents, the first page of each carrying its own id in file 1
            Assert.Equal(0, dataLength % 65536);
            for (int at = data; at < data + dataLength; at += 8192)
            {
                byte[] page = file.Skip(at).Take(8192).ToArray();
                uint number = BitConverter.ToUInt32(page, 32);
                if (U16(page, 36) == 0)
                {
                    Assert.NotEqual(0, (at - data) % 65536);
                    continue;
                }
                Assert.Equal((uint)(at - data) / 8192, number);
                pages[number] = page;
            }
            Assert.Equal(13, pages[9][1]);

            // catalog: sysallocunits from its IAM (object 7, index 0, type 10), the rest through it
            uint allocIam = pages.Keys.Single(p => pages[p][1] == 10 && BitConverter.ToUInt32(pages[p], 24) == 7 && U16(pages[p], 6) == 0);
            ColSpec[] allocCols = { Spec("auid", 127, 8, 4, 1), Spec("ownerid", 127, 8, 13, 3), Spec("pgfirstiam", 173, 6, 39, 8) };
            List<Dictionary<string, object>> allocUnits = ReadRows(allocIam, 7UL << 16, allocCols);
            Func<ulong, List<Dictionary<string, object>>> rowsOf = rowset =>
            {
                Dictionary<string, object> au = allocUnits.Single(r => (ulong)(long)r["ownerid"] == rowset);
                return ReadRows(BitConverter.ToUInt32((byte[])au["pgfirstiam"], 0), (ulong)(long)au["auid"], null, rowset);
            };
            rscols = ReadRows(FirstIam(allocUnits, 3UL << 16), 3UL << 16,
                new[] { Spec("rsid", 127, 8, 4, 1), Spec("rscolid", 56, 4, 12, 2), Spec("offset", 56, 4, 44, 10), Spec("nullbit", 56, 4, 48, 11), Spec("bitpos", 52, 2, 52, 12) });
            colpars = ReadRows(FirstIam(allocUnits, (1UL << 48) | (41UL << 16)), (1UL << 48) | (41UL << 16),
                new[] { Spec("id", 56, 4, 4, 1), Spec("colid", 56, 4, 10, 3), Spec("name", 231, 256, -1, 4), Spec("xtype", 48, 1, 14, 5), Spec("length", 52, 2, 19, 7) });
            rowsets = ReadRows(FirstIam(allocUnits, 5UL << 16), 5UL << 16,
                new[] { Spec("rowsetid", 127, 8, 4, 1), Spec("idmajor", 56, 4, 13, 3), Spec("idminor", 56, 4, 17, 4) });
            List<Dictionary<string, object>> objects = rowsOf((1UL << 48) | (34UL << 16));
            Func<string, int> objectId = name => (int)objects.Single(o => (string)o["name"] == name)["id"];
            Func<string, List<Dictionary<string, object>>> table = name =>
                rowsOf((ulong)(long)rowsets.Single(r => (int)r["idmajor"] == objectId(name) && (int)r["idminor"] <= 1)["rowsetid"]);

            Assert.Contains(table("sysclsobjs"), r => (string)r["name"] == TestBackupWriter.SchemaName && (int)r["id"] == TestBackupWriter.SchemaId && (byte)r["class"] == 50);
            Dictionary<string, object> view = objects.Single(o => (string)o["name"] == TestBackupWriter.ViewName);
            Assert.Equal("V ", view["type"]);
            Assert.Equal(TestBackupWriter.SchemaId, view["nsid"]);
            Assert.Equal(TestBackupWriter.ProcedureText, Encoding.Unicode.GetString((byte[])table("sysobjvalues").Single(r => (int)r["objid"] == TestBackupWriter.ProcedureId)["imageval"]));
            Assert.Null(table("sysobjvalues")[0]["value"]);

            Assert.Equal(TestBackupWriter.CustomerRows, table(TestBackupWriter.HeapTable).Select(r => TestBackupWriter.CustomerColumns.Select(c => r[c]).ToArray()).ToArray());
            Assert.Equal(TestBackupWriter.OrderRows, table(TestBackupWriter.ClusteredTable).Select(r => TestBackupWriter.OrderColumns.Select(c => r[c]).ToArray()).ToArray());
        }

        List<Dictionary<string, object>> rscols, colpars, rowsets;

        static ColSpec Spec(string name, int xtype, int length, int offset, int nullBit)
        {
            return new ColSpec { Name = name, XType = xtype, Length = length, Offset = offset, NullBit = nullBit };
        }

        static uint FirstIam(List<Dictionary<string, object>> allocUnits, ulong owner)
        {
            return BitConverter.ToUInt32((byte[])allocUnits.Single(r => (ulong)(long)r["ownerid"] == owner)["pgfirstiam"], 0);
        }

        /// <summary>Rows of the allocation unit: IAM single-page slots, PFS allocated bit, page header owner, then each slot's record.</summary>
        List<Dictionary<string, object>> ReadRows(uint iam, ulong auid, ColSpec[] cols, ulong rowset = 0)
        {
            if (cols == null)
            {
                int owner = (int)rowsets.Single(r => (ulong)(long)r["rowsetid"] == rowset)["idmajor"];
                cols = rscols.Where(r => (ulong)(long)r["rsid"] == rowset).Select(r =>
                {
                    Dictionary<string, object> cp = colpars.Single(c => (int)c["id"] == owner && (int)c["colid"] == (int)r["rscolid"]);
                    return new ColSpec { Name = (string)cp["name"], XType = (byte)cp["xtype"], Length = (short)cp["length"], Offset = (short)((int)r["offset"] & 0xFFFF),
                        NullBit = (int)r["nullbit"], BitPos = (short)r["bitpos"] };
                }).ToArray();
            }
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            if (iam == 0)
            {
                return rows;
            }
            byte[] map = pages[iam];
            Assert.Equal(10, map[1]);
            for (int slot = 0; slot < 8; slot++)
            {
                uint number = BitConverter.ToUInt32(map, 96 + 46 + 6 * slot);
                if (number == 0)
                {
                    continue;
                }
                Assert.NotEqual(0, pages[1][100 + number] & 0x40);
                byte[] page = pages[number];
                Assert.Equal(auid, ((ulong)U16(page, 6) << 48) | ((ulong)BitConverter.ToUInt32(page, 24) << 16));
                for (int i = 0; i < U16(page, 22); i++)
                {
                    rows.Add(Decode(page, U16(page, 8190 - 2 * i), cols));
                }
            }
            return rows;
        }

        static Dictionary<string, object> Decode(byte[] p, int at, ColSpec[] cols)
        {
            Assert.Equal(0, p[at + 1]);
            int fixedEnd = U16(p, at + 2);
            int count = U16(p, at + fixedEnd);
            int nullMap = at + fixedEnd + 2;
            int varAt = nullMap + (count + 7) / 8;
            int varCount = (p[at] & 0x20) != 0 ? U16(p, varAt) : 0;
            Dictionary<string, object> row = new Dictionary<string, object>();
            foreach (ColSpec c in cols)
            {
                byte[] raw;
                if ((p[nullMap + (c.NullBit - 1) / 8] & (1 << ((c.NullBit - 1) % 8))) != 0)
                {
                    raw = null;
                }
                else if (c.Offset < 0)
                {
                    int k = -c.Offset;
                    Assert.True(k <= varCount);
                    int start = k == 1 ? varAt + 2 + 2 * varCount - at : U16(p, varAt + 2 * (k - 1));
                    raw = p.Skip(at + start).Take(U16(p, varAt + 2 * k) - start).ToArray();
                }
                else
                {
                    raw = p.Skip(at + c.Offset).Take(c.XType == 104 ? 1 : c.Length).ToArray();
                }
                row[c.Name] = raw == null ? null : Value(c, raw);
            }
            return row;
        }

        static object Value(ColSpec c, byte[] b)
        {
            switch (c.XType)
            {
                case 56: return BitConverter.ToInt32(b, 0);
                case 127: return BitConverter.ToInt64(b, 0);
                case 52: return BitConverter.ToInt16(b, 0);
                case 48: return b[0];
                case 104: return ((b[0] >> c.BitPos) & 1) == 1;
                case 62: return BitConverter.ToDouble(b, 0);
                case 36: return new Guid(b);
                case 61: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 4)).AddMilliseconds(Math.Round(BitConverter.ToInt32(b, 0) / 0.3));
                case 106:
                    decimal magnitude = new decimal(BitConverter.ToInt32(b, 1), BitConverter.ToInt32(b, 5), 0, false, 0) / 100m;
                    return b[0] == 1 ? magnitude : -magnitude;
                case 175:
                case 167: return new string(b.Select(x => (char)x).ToArray());
                case 239:
                case 231: return Encoding.Unicode.GetString(b);
            }
            return b;
        }
    }
}
