/*
 * Checks how ColumnValue decodes stored column bytes and compares values, and how IndexPage reads
 * a FixedVar record from a hand-built 8 KB data page. Each decoding case gives an xtype,
 * precision, scale and bit position with the stored bytes as hex. The page test writes the header
 * fields and slot array by offset, then reads row 0 through a RootIndex schema of two fixed and
 * two variable columns.
 */
using System;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// Stored bytes of the common column types, and a FixedVar record on a data page.
    /// </summary>
    public class ColumnValueTests
    {
        /// <summary>
        /// Both bit cases read the byte 0x04, where only bit 2 is set, so position 2 gives True and
        /// position 1 gives False. A decimal starts with a sign byte, 1 positive and 0 negative:
        /// 0x01E240 is 123456, which at scale 2 is 1234.56.
        /// </summary>
        [Theory]
        [InlineData(56, 0, 0, 0, "2A000000", "42")]
        [InlineData(127, 0, 0, 0, "FBFFFFFFFFFFFFFF", "-5")]
        [InlineData(52, 0, 0, 0, "F4FF", "-12")]
        [InlineData(48, 0, 0, 0, "C8", "200")]
        [InlineData(104, 0, 0, 2, "04", "True")]
        [InlineData(104, 0, 0, 1, "04", "False")]
        [InlineData(106, 10, 2, 0, "0140E20100", "1234.56")]
        [InlineData(106, 10, 2, 0, "004B000000", "-0.75")]
        [InlineData(62, 0, 0, 0, "0000000000000C40", "3.5")]
        [InlineData(61, 23, 3, 0, "E0F3EE000C9C0000", "05/17/2009 14:30:00")]
        [InlineData(175, 0, 0, 0, "41423132", "AB12")]
        [InlineData(167, 0, 0, 0, "426F62", "Bob")]
        [InlineData(239, 0, 0, 0, "780079007A00", "xyz")]
        [InlineData(231, 0, 0, 0, "5A006F00EB00", "Zo\u00eb")]
        [InlineData(165, 0, 0, 0, "010203FF", "0x010203FF")]
        [InlineData(36, 0, 0, 0, "2547980E1CC5F44B9960E1C80E27ABA0", "0e984725-c51c-4bf4-9960-e1c80e27aba0")]
        public void StoredBytesDecodeToTheTypesValue(int xtype, int precision, int scale, int bitPos, string hex, string expected)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            ColumnValue value = new ColumnValue(data, xtype, precision, scale, false, 0, bitPos, data.Length);
            Assert.Equal(expected, value.ToString());
        }

        [Fact]
        public void ValuesOfAColumnCompareByValue()
        {
            // The ints -2 and 3 order by their value.
            ColumnValue minusTwo = new ColumnValue(BitConverter.GetBytes(-2), 56, 10, 0, false, 0, 0, 4);
            ColumnValue three = new ColumnValue(BitConverter.GetBytes(3), 56, 10, 0, false, 0, 0, 4);
            Assert.True(minusTwo.CompareTo(three) < 0);
            // A char 'AB ' and a varchar 'ab' compare equal, so trailing spaces and letter case do
            // not count.
            ColumnValue upper = new ColumnValue(new byte[] { 65, 66, 32 }, 175, 0, 0, false, 0, 0, 3);
            ColumnValue lower = new ColumnValue(new byte[] { 97, 98 }, 167, 0, 0, false, 0, 0, 2);
            Assert.Equal(0, upper.CompareTo(lower));
        }

        [Fact]
        public void DataPageRecordHasItsFixedVariableAndNullColumns()
        {
            // Status 0x30 flags a null bitmap and variable columns. A fixed length of 10 covers
            // the 4-byte header, Id 42 and Code AB. Then come 4 columns and null bitmap 0x08,
            // which marks the fourth column NULL. The 2 variable end offsets both equal the
            // record's 22 bytes, so Name spans the last three bytes and Note is empty.
            byte[] record = { 0x30, 0, 10, 0, 42, 0, 0, 0, (byte)'A', (byte)'B', 4, 0, 0x08, 2, 0, 22, 0, 22, 0, (byte)'B', (byte)'o', (byte)'b' };
            byte[] page = new byte[8192];
            // Header version 1 and page type 1; at 22 the slot count, at 30 the free data offset
            // just past the record, at 32 page number 37 and at 36 file 1.
            page[0] = 1;
            page[1] = 1;
            BitConverter.GetBytes((ushort)1).CopyTo(page, 22);
            BitConverter.GetBytes((ushort)(96 + record.Length)).CopyTo(page, 30);
            BitConverter.GetBytes(37u).CopyTo(page, 32);
            BitConverter.GetBytes((ushort)1).CopyTo(page, 36);
            record.CopyTo(page, 96);
            // Slot 0, in the page's last two bytes, points to the record at 96.
            BitConverter.GetBytes((ushort)96).CopyTo(page, 8190);

            DataPageHeader header = PageReaderBase.ReadHeader(page);
            Assert.Equal(new PageId(37, 1), header.PageIdC);
            Assert.Equal(PageType.Data, header.GetPageType());

            IColumn[] fixedColumns = { new ColumnInfo(1, 4, 4, 56, "Id"), new ColumnInfo(2, 8, 2, 175, "Code") };
            IColumn[] variableColumns = { new ColumnInfo(3, -1, 50, 167, "Name"), new ColumnInfo(4, -2, 50, 167, "Note") };
            RootIndex schema = new RootIndex(new AllocationUnitId(0, 5), false, fixedColumns, variableColumns, 5);
            IndexPage dataPage = new IndexPage(page, schema, null);
            Assert.True(dataPage.IsValid);
            Record row = dataPage.GetRow(0);
            Assert.Equal(42, row.Values[0].GetValue());
            Assert.Equal("AB", row.Values[1].GetValue());
            Assert.Equal("Bob", row.Values[2].GetValue());
            Assert.Null(row.Values[3]);
            Assert.Equal(record.Length, row.RecordSize);
        }
    }
}
