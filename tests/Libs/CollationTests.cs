using System;
using Xunit;

namespace Tests.Libs
{
    /// <summary>
    /// CollationLookup.CompareStrings: the comparison rule a collation id picks.
    /// </summary>
    public class CollationTests
    {
        [Theory]
        [InlineData(872468488, "abc", "ABC", false, 0)]     // SQL_Latin1_General_CP1_CI_AS: case-insensitive
        [InlineData(855687176, "abc", "ABC", false, -1)]    // SQL_Latin1_General_CP1_CS_AS: lower case first
        [InlineData(906031112, "r\u00e9sum\u00e9", "resume", false, 0)] // SQL_Latin1_General_CP1_CI_AI: accent-insensitive
        [InlineData(503382024, "ab", "a\u0100", false, 1)]  // SQL_Latin1_General_CP437_BIN: after the first character, bytes as stored
        [InlineData(503318536, "ab", "a\u0100", false, -1)] // SQL_Latin1_General_CP437_BIN2: code points
        [InlineData(503318536, "\u20ac", "\u00e9", true, -1)] // BIN2 on non-Unicode text: code page 1252 bytes (euro 0x80)
        [InlineData(0, "a", "B", false, 1)]                 // no collation: ordinal
        public void TheCollationIdPicksTheComparisonRule(int collationId, string left, string right, bool nonUnicode, int expectedSign)
        {
            Assert.Equal(expectedSign, Math.Sign(CollationLookup.CompareStrings(left, right, collationId, nonUnicode)));
        }
    }
}
