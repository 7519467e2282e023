using System;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// ColumnValue on stored bytes (FixedVar format) of the common column types.
    /// </summary>
    public class ColumnValueTests
    {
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
            ColumnValue minusTwo = new ColumnValue(BitConverter.GetBytes(-2), 56, 10, 0, false, 0, 0, 4);
            ColumnValue three = new ColumnValue(BitConverter.GetBytes(3), 56, 10, 0, false, 0, 0, 4);
            Assert.True(minusTwo.CompareTo(three) < 0);
            ColumnValue upper = new ColumnValue(new byte[] { 65, 66, 32 }, 175, 0, 0, false, 0, 0, 3);
            ColumnValue lower = new ColumnValue(new byte[] { 97, 98 }, 167, 0, 0, false, 0, 0, 2);
            Assert.Equal(0, upper.CompareTo(lower));
        }
    }
}
