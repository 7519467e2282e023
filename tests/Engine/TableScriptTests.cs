/*
 * Checks the text the scripting code emits for table columns and whole tables:
 * Column.GetDefinition for one column under a DbVersion, and Table.BuildCreateTableScript for the
 * full statement. Each case sets only the Column properties it needs, so unset ones, such as
 * AllowNulls, show their defaults.
 */
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// The rules of a table's CREATE script: each column's type spelling per SqlDataType, lengths
    /// (max), precision and scale, the 2008-only fractional seconds, collation, identity,
    /// ROWGUIDCOL, nullability and default, computed columns, and the quoting of names.
    /// </summary>
    public class TableScriptTests
    {
        /// <summary>
        /// Length -1 is spelled (max). Only decimal shows precision and scale. datetime2 shows its
        /// scale under Sql2008 but nothing under Sql2005, and fixed-size types show no length.
        /// </summary>
        [Theory]
        [InlineData((int)SqlDataType.VarChar, 50, 0, 0, (int)DbVersion.Sql2008, "[c] [varchar](50) NULL")]
        [InlineData((int)SqlDataType.NVarChar, -1, 0, 0, (int)DbVersion.Sql2008, "[c] [nvarchar](max) NULL")]
        [InlineData((int)SqlDataType.VarBinary, -1, 0, 0, (int)DbVersion.Sql2005, "[c] [varbinary](max) NULL")]
        [InlineData((int)SqlDataType.Decimal, 9, 18, 4, (int)DbVersion.Sql2008, "[c] [decimal](18, 4) NULL")]
        [InlineData((int)SqlDataType.DateTime2, 8, 27, 7, (int)DbVersion.Sql2008, "[c] [datetime2](7) NULL")]
        [InlineData((int)SqlDataType.DateTime2, 8, 27, 7, (int)DbVersion.Sql2005, "[c] [datetime2] NULL")]
        [InlineData((int)SqlDataType.UniqueIdentifier, 16, 0, 0, (int)DbVersion.Sql2008, "[c] [uniqueidentifier] NULL")]
        [InlineData((int)SqlDataType.SqlVariant, 8016, 0, 0, (int)DbVersion.Sql2008, "[c] [sql_variant] NULL")]
        [InlineData((int)SqlDataType.Int, 4, 10, 0, (int)DbVersion.Sql2008, "[c] [int] NULL")]
        public void ColumnTypesAreSpelledWithTheirSizes(int type, int length, int precision, int scale, int version, string expected)
        {
            Column column = new Column("c") { DataType = (SqlDataType)type, Length = length, Precision = precision, Scale = scale, AllowNulls = true };
            Assert.Equal(expected, column.GetDefinition((DbVersion)version));
        }

        [Fact]
        public void CollationIdentityRowGuidNullabilityAndDefaultFollowTheType()
        {
            // A ] in a name is doubled inside the brackets. AllowNulls is not set, so the column
            // is NOT NULL, and COLLATE comes before nullability and DEFAULT after it.
            Column name = new Column("Na]me") { DataType = SqlDataType.NChar, Length = 10, Collation = "Latin1_General_CI_AS", DefaultValue = "(N'x')" };
            Assert.Equal("[Na]]me] [nchar](10) COLLATE Latin1_General_CI_AS NOT NULL DEFAULT (N'x')", name.GetDefinition(DbVersion.Sql2008));

            Column id = new Column("Id") { DataType = SqlDataType.BigInt, IdentitySeed = 100, IdentityIncrement = 5 };
            Assert.Equal("[Id] [bigint] IDENTITY(100, 5) NOT NULL", id.GetDefinition(DbVersion.Sql2008));

            Column guid = new Column("G") { DataType = SqlDataType.UniqueIdentifier, IsRowGuidCol = true, AllowNulls = true };
            Assert.Equal("[G] [uniqueidentifier] ROWGUIDCOL NULL", guid.GetDefinition(DbVersion.Sql2008));

            // A computed column shows only AS and its formula, with no type and no nullability.
            Column computed = new Column("Total") { DataType = SqlDataType.Int, Formula = "([a]+[b])" };
            Assert.Equal("[Total] AS ([a]+[b])", computed.GetDefinition(DbVersion.Sql2008));
        }

        [Fact]
        public void TheTableNameIsQuotedAndEachColumnHasItsLine()
        {
            // Schema and table names are both bracket-quoted with ] doubled. Column lines are
            // joined by a comma and CRLF, and EndsWith leaves room for text before CREATE TABLE.
            Table table = new Table("my]schema", "Order Lines", 5);
            table.Columns.Add(new Column("Id") { DataType = SqlDataType.Int });
            table.Columns.Add(new Column("Note") { DataType = SqlDataType.VarChar, Length = 20, AllowNulls = true });
            string script = table.BuildCreateTableScript(DbVersion.Sql2008);
            Assert.EndsWith("CREATE TABLE [my]]schema].[Order Lines]\r\n(\r\n[Id] [int] NOT NULL,\r\n[Note] [varchar](20) NULL\r\n)", script);
        }
    }
}
