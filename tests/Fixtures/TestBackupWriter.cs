/*
 * Produces in memory a complete SQL Server 2008 backup of a small database, so the engine tests
 * have a .bak without a server. BuildCatalog describes every table, system and user, as a Table
 * whose rows are the catalog's contents. BuildStripes encodes those rows with EncodeRecord, packs
 * them into pages, numbers the pages, fills the page columns of sysallocunits, and adds the
 * system, boot and IAM pages in file order. WriteTape then wraps each stripe's payload in MTF
 * descriptor blocks built by Block and Stream. Table and Col objects carry state between these
 * steps: Layout sets the offsets EncodeRecord relies on, and BuildStripes records the IAM and data
 * page numbers on each Table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tests.Fixtures
{
    /// <summary>
    /// Writes a small Microsoft Tape Format backup of a SQL Server 2008 database, for tests that need a
    /// .bak file and have no server to make one.
    /// <para>Blocks: TAPE, SSET, VOLB, MSCI (MQCI stream), MSDA (APAD, one MQDA stream of 64 KB extents,
    /// SPAD). Each block starts on a 512-byte boundary, its strings are TAPE_ADDRESSes into the block,
    /// its streams follow at the first-event offset, 4-byte aligned, and a SPAD stream ends each block.
    /// The MQDA payload has 2 leading bytes, then whole extents of 8 pages in file order.</para>
    /// <para>Pages of file 1: 0 file header, 1 PFS, 2 GAM, 3 SGAM, 6 DCM, 7 BCM, 9 boot page, and from 8
    /// on one IAM page and the data pages of each rowset (single-page allocations only). Rows are
    /// FixedVar records: status A (0x10 null bitmap, 0x20 variable columns), status B 0, fixed length,
    /// fixed data, column count, null bitmap, variable column count and end offsets, variable data.</para>
    /// <para>The catalog holds the system tables the 2008 catalog load reads (sysallocunits, sysrowsets,
    /// sysrscols, syscolpars, sysschobjs, sysclsobjs, sysscalartypes, sysfiles1, sysnsobjs,
    /// systypedsubobjs, sysidxstats, sysiscols, sysowners, sysprivs, syssingleobjrefs, sysobjvalues, sysmultiobjrefs,
    /// the XML schema tables sysqnames, sysxmlcomponent, sysxmlfacet, sysxmlplacement; also the empty sysxprops) with
    /// the rows that describe them and the user objects: schema Sales, the heap Sales.Customers, the
    /// clustered Sales.Orders, the view Sales.BigCustomers, the procedure Sales.GetOrders and the XML schema
    /// collection Sales.OrderSchema.</para>
    /// </summary>
    internal static class TestBackupWriter
    {
        /// <summary>
        /// These names and ids go into the catalog rows and MTF strings, and the tests read them
        /// back as expected values.
        /// </summary>
        public const string DatabaseName = "FixtureDb";
        public const string ServerName = "FIXTURESRV";
        public const string BackupName = "FixtureDb-Full Database Backup";
        public const string SchemaName = "Sales";
        public const int SchemaId = 5;
        public const string HeapTable = "Customers";
        public const string ClusteredTable = "Orders";
        public const string PrimaryKeyName = "PK_Orders";
        public const string ViewName = "BigCustomers";
        public const string ProcedureName = "GetOrders";
        public const string XmlCollectionName = "OrderSchema";
        /// <summary>
        /// Id of the collection's sysclsobjs row and the xsdid of its components; the CodeType
        /// component uses the same number as its own id.
        /// </summary>
        public const int XmlCollectionId = 65536;
        public const string XmlNamespace = "urn:fixture:orders";
        /// <summary>
        /// Object ids of the user objects, used as keys in sysschobjs, syscolpars, sysidxstats and
        /// the dependency rows.
        /// </summary>
        public const int CustomersId = 245575913, OrdersId = 261575970, ViewId = 277576027, ProcedureId = 293576084, PrimaryKeyId = 309576141;
        /// <summary>SQL_Latin1_General_CP1_CI_AS, the database default collation (MQCI offset 216).</summary>
        public const int CollationId = 872468488;
        /// <summary>
        /// Written both into the SSET block at 100 and into the MQCI stream at 124; the tests
        /// compare it with the reader's BackupFileId.
        /// </summary>
        public static readonly Guid BackupSetGuid = new Guid("6f1c2a4e-3b5d-4e7f-9a1b-2c3d4e5f6a7b");

        /// <summary>
        /// Stored as UTF-16 in sysobjvalues.imageval; the tests expect the trimmed text inside the
        /// generated script.
        /// </summary>
        public const string ViewText = "CREATE VIEW [Sales].[BigCustomers]\r\nAS\r\nSELECT [Id], [Name] FROM [Sales].[Customers] WHERE [Amount] > 100\r\n";
        public const string ProcedureText = "CREATE PROCEDURE [Sales].[GetOrders] @customerId int\r\nAS\r\nSELECT [OrderId], [Note] FROM [Sales].[Orders] WHERE [CustomerId] = @customerId ORDER BY [OrderId]\r\n";

        /// <summary>Columns of Sales.Customers, in column id order (1-based).</summary>
        public static readonly string[] CustomerColumns = { "Id", "Big", "Small", "Tiny", "Flag", "Amount", "Ratio", "Created", "Code", "Name", "NCode", "NName", "Data", "RowGuid" };
        /// <summary>SQL types of Sales.Customers' columns.</summary>
        public static readonly string[] CustomerTypes = { "int", "bigint", "smallint", "tinyint", "bit", "decimal(10,2)", "float", "datetime", "char(4)", "varchar(50)", "nchar(3)", "nvarchar(40)", "varbinary(16)", "uniqueidentifier" };

        /// <summary>Rows of Sales.Customers; null is a SQL NULL. Char columns hold their full length.</summary>
        public static readonly object[][] CustomerRows =
        {
            new object[] { 1, 9000000000L, (short)-12, (byte)200, true, 1234.56m, 3.5, new DateTime(2009, 5, 17, 14, 30, 0), "AB12", "Alice Smith", "xyz", "Zo\u00eb \u00c5ngstr\u00f6m", new byte[] { 1, 2, 3, 255 }, new Guid("0e984725-c51c-4bf4-9960-e1c80e27aba0") },
            new object[] { 2, -5L, (short)300, (byte)0, false, -0.75m, -1e10, new DateTime(1999, 12, 31, 23, 59, 59), "XY99", "Bob", "abc", null, new byte[0], Guid.Empty },
            new object[] { 3, null, null, null, null, null, null, null, null, null, null, null, null, null },
        };

        /// <summary>
        /// Orders' columns in the same order as its Table definition below, with OrderId first as
        /// the clustered key.
        /// </summary>
        public static readonly string[] OrderColumns = { "OrderId", "CustomerId", "Note" };
        /// <summary>Rows of Sales.Orders in clustered key (OrderId) order.</summary>
        public static readonly object[][] OrderRows =
        {
            new object[] { 10, 1, "first order" },
            new object[] { 11, 1, null },
            new object[] { 12, 2, "third" },
        };

        /// <summary>
        /// Data page size and header size as SQL Server lays them out, and Flb, the 512-byte MTF
        /// block size that every descriptor block is aligned to.
        /// </summary>
        const int PageSize = 8192, HeaderSize = 96, ExtentSize = 8 * PageSize, Flb = 512;
        /// <summary>
        /// Creation and modification date of every catalog row; the MTF blocks carry the day after.
        /// </summary>
        static readonly DateTime CatalogDate = new DateTime(2009, 5, 17, 12, 0, 0);

        // xtype codes (sys.types.system_type_id)
        const byte Int = 56, BigInt = 127, SmallInt = 52, TinyInt = 48, Bit = 104, Decimal = 106, Float = 62, DateTimeT = 61,
            Char = 175, VarChar = 167, NChar = 239, NVarChar = 231, Binary = 173, VarBinary = 165, UniqueId = 36, Variant = 98;

        /// <summary>
        /// A column with its syscolpars fields plus the leaf layout that Layout assigns and
        /// EncodeRecord uses.
        /// </summary>
        internal sealed class Col
        {
            /// <summary>
            /// 1-based column id, set by Layout from the column's position.
            /// </summary>
            public int Id;
            public string Name;
            public byte XType;
            /// <summary>
            /// User type id: the xtype itself except for sysname columns, which use 256.
            /// </summary>
            public int UType;
            public short Length;      // bytes; -1 for max
            /// <summary>
            /// Used by decimal encoding and written into syscolpars and the type info of sysrscols.
            /// </summary>
            public byte Prec, Scale;
            public bool Nullable;
            public int Offset;        // leaf offset: > 0 fixed, -n the n-th variable column
            /// <summary>
            /// Bit within the shared byte at Offset; meaningful only for bit columns.
            /// </summary>
            public byte BitPos;
            /// <summary>
            /// sql_variant counts as variable, so it takes a variable slot in the record and no
            /// fixed space.
            /// </summary>
            public bool IsVar { get { return XType == VarChar || XType == NVarChar || XType == VarBinary || XType == Variant; } }
            /// <summary>
            /// Character columns get the database collation in the catalog rows.
            /// </summary>
            public bool IsChar { get { return XType == Char || XType == VarChar || XType == NChar || XType == NVarChar; } }
        }

        /// <summary>
        /// One table's catalog identity, columns and rows to encode, and, once BuildStripes has
        /// run, its page numbers.
        /// </summary>
        internal sealed class Table
        {
            /// <summary>
            /// Type is the two-character sysschobjs type padded with a space: "S " for system
            /// tables and "U " for user tables.
            /// </summary>
            public string Name, Type;
            public int ObjectId, SchemaId, IndexId;
            public ulong RowsetId, AllocUnitId;
            public Col[] Cols;
            /// <summary>
            /// Offset just past the fixed part, which includes the 4-byte record header; it is also
            /// the value of the record's fixed-length field.
            /// </summary>
            public int FixedEnd;
            public readonly List<object[]> Rows = new List<object[]>();
            /// <summary>
            /// Data page numbers in allocation order, at most 8, the count of single-page slots on
            /// the IAM page.
            /// </summary>
            public readonly List<uint> DataPages = new List<uint>();
            /// <summary>
            /// Page number of the table's IAM page; it stays 0 when the table has no rows.
            /// </summary>
            public uint Iam;
        }

        /// <summary>
        /// When length is 0, the length and precision come from the type, so only character, binary
        /// and variable columns need an explicit length. For example, C("Amount", Decimal, prec:
        /// 10, scale: 2) gets the length DecimalSize(10) = 9 and keeps the given precision.
        /// </summary>
        static Col C(string name, byte xtype, int length = 0, byte prec = 0, byte scale = 0, bool nullable = false, int utype = 0)
        {
            if (length == 0)
            {
                switch (xtype)
                {
                    case Int: length = 4; prec = 10; break;
                    case BigInt: length = 8; prec = 19; break;
                    case SmallInt: length = 2; prec = 5; break;
                    case TinyInt: length = 1; prec = 3; break;
                    case Bit: length = 1; prec = 1; break;
                    case Float: length = 8; prec = 53; break;
                    case DateTimeT: length = 8; prec = 23; scale = 3; break;
                    case UniqueId: length = 16; break;
                    case Variant: length = 8016; break;
                    case Decimal: length = DecimalSize(prec); break;
                }
            }
            // UType defaults to the xtype; SysName passes 256 instead.
            return new Col { Name = name, XType = xtype, Length = (short)length, Prec = prec, Scale = scale, Nullable = nullable, UType = utype == 0 ? xtype : utype };
        }

        static Col SysName(string name, bool nullable = false)
        {
            // 256 bytes of UTF-16, matching the sysname row (id 256) of sysscalartypes.
            return C(name, NVarChar, 256, nullable: nullable, utype: 256);
        }

        static int DecimalSize(int prec)
        {
            // Storage size of a decimal including its sign byte: precision 1-9 gives 5, 10-19
            // gives 9, 20-28 gives 13, and higher gives 17.
            return prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17;
        }

        /// <summary>Gives each column its id, leaf offset, null bit and bit position, as SQL Server lays out a FixedVar row.</summary>
        static void Layout(Table t)
        {
            // Fixed data starts at 4, after status A, status B and the 2-byte fixed length. bits
            // starts at 8 so the first bit column opens a new byte. Up to 8 bit columns then share
            // that byte, even with other columns between them. Traced for Customers: Id at 4, Big
            // 8, Small 16, Tiny 18, Flag bit 0 of byte 19, Amount 20, Ratio 29, Created 37, Code
            // 45, NCode 49 and RowGuid 55, giving FixedEnd 71.
            int offset = 4, var = 0, bitByte = -1, bits = 8;
            for (int i = 0; i < t.Cols.Length; i++)
            {
                Col c = t.Cols[i];
                c.Id = i + 1;
                if (c.IsVar)
                {
                    // Variable columns take no fixed space; the n-th one gets -n, so Customers'
                    // Name, NName and Data get -1, -2 and -3.
                    c.Offset = -(++var);
                }
                else if (c.XType == Bit)
                {
                    if (bits == 8)
                    {
                        bitByte = offset++;
                        bits = 0;
                    }
                    c.Offset = bitByte;
                    c.BitPos = (byte)bits++;
                }
                else
                {
                    c.Offset = offset;
                    offset += c.Length;
                }
            }
            t.FixedEnd = offset;
        }

        #region catalog

        /// <summary>
        /// A system table in schema 4 (sys). Its rowset and allocation unit share one id: the index
        /// id shifted left 48 bits and the object id shifted left 16. For example, sysallocunits
        /// (object 7, index 0) gets 7 &lt;&lt; 16 = 458752, and NewPage takes both fields back out
        /// of that id for the page header.
        /// </summary>
        static Table Sys(string name, int objectId, int indexId, params Col[] cols)
        {
            Table t = new Table { Name = name, Type = "S ", ObjectId = objectId, SchemaId = 4, IndexId = indexId, Cols = cols };
            t.RowsetId = t.AllocUnitId = ((ulong)(uint)indexId << 48) | ((ulong)(uint)objectId << 16);
            Layout(t);
            return t;
        }

        /// <summary>Builds every table with its rows; the page columns of sysallocunits are filled in by Build.</summary>
        static List<Table> BuildCatalog()
        {
            // The created and modified columns of sysschobjs. These two Col objects belong to that
            // table only, because Layout writes their id and offset.
            Col[] created = { C("created", DateTimeT), C("modified", DateTimeT) };
            // sysallocunits must stay first in the table list, because BuildStripes takes
            // tables[0] and matches its row i to tables[i]. Its pgfirst, pgroot and pgfirstiam are
            // 6-byte page ids filled in later.
            Table allocUnits = Sys("sysallocunits", 7, 0, C("auid", BigInt), C("type", TinyInt), C("ownerid", BigInt), C("status", Int), C("fgid", SmallInt),
                C("pgfirst", Binary, 6), C("pgroot", Binary, 6), C("pgfirstiam", Binary, 6), C("pcused", BigInt), C("pcdata", BigInt), C("pcreserved", BigInt), C("dbfragid", Int));
            Table rowsets = Sys("sysrowsets", 5, 0, C("rowsetid", BigInt), C("ownertype", TinyInt), C("idmajor", Int), C("idminor", Int), C("numpart", Int), C("status", Int),
                C("fgidfs", SmallInt), C("rcrows", BigInt), C("cmprlevel", TinyInt), C("fillfact", TinyInt), C("maxnullbit", SmallInt), C("maxleaf", Int), C("maxint", SmallInt),
                C("minleaf", SmallInt), C("minint", SmallInt), C("rsguid", VarBinary, 16, nullable: true), C("lockres", VarBinary, 8, nullable: true), C("dbfragid", Int));
            Table rscols = Sys("sysrscols", 3, 0, C("rsid", BigInt), C("rscolid", Int), C("hbcolid", Int), C("rcmodified", BigInt), C("ti", Int), C("cid", Int), C("ordkey", SmallInt),
                C("maxinrowlen", SmallInt), C("status", Int), C("offset", Int), C("nullbit", Int), C("bitpos", SmallInt), C("colguid", VarBinary, 16, nullable: true), C("dbfragid", Int));
            // The third argument of Sys is the index id: 0 for a heap and 1 for a clustered index,
            // which gets a root page and chained data pages in BuildStripes.
            Table colpars = Sys("syscolpars", 41, 1, C("id", Int), C("number", SmallInt), C("colid", Int), SysName("name", true), C("xtype", TinyInt), C("utype", Int), C("length", SmallInt),
                C("prec", TinyInt), C("scale", TinyInt), C("collationid", Int), C("status", Int), C("maxinrow", SmallInt), C("xmlns", Int), C("dflt", Int), C("chk", Int), C("idtval", VarBinary, 64, nullable: true));
            Table schobjs = Sys("sysschobjs", 34, 1, C("id", Int), SysName("name"), C("nsid", Int), C("nsclass", TinyInt), C("status", Int), C("type", Char, 2), C("pid", Int), C("pclass", TinyInt),
                C("intprop", Int), created[0], created[1]);
            Table clsobjs = Sys("sysclsobjs", 64, 1, C("class", TinyInt), C("id", Int), SysName("name"), C("status", Int), C("type", Char, 2), C("intprop", Int), C("created", DateTimeT), C("modified", DateTimeT));
            Table scalarTypes = Sys("sysscalartypes", 50, 1, C("id", Int), C("schid", Int), SysName("name"), C("xtype", TinyInt), C("length", SmallInt), C("prec", TinyInt), C("scale", TinyInt),
                C("collationid", Int), C("status", Int), C("created", DateTimeT), C("modified", DateTimeT), C("dflt", Int), C("chk", Int));
            Table files = Sys("sysfiles1", 8, 0, C("status", Int), C("fileid", SmallInt), C("name", NChar, 256), C("filename", NChar, 520));
            Table nsobjs = Sys("sysnsobjs", 44, 1, C("class", TinyInt), C("id", Int), SysName("name"), C("nsid", Int), C("status", Int), C("intprop", Int), C("created", DateTimeT), C("modified", DateTimeT));
            Table typedSubobjs = Sys("systypedsubobjs", 45, 1, C("class", TinyInt), C("idmajor", Int), C("subid", Int), SysName("name", true), C("xtype", TinyInt), C("utype", Int), C("length", SmallInt),
                C("prec", TinyInt), C("scale", TinyInt), C("collationid", Int), C("status", Int), C("intprop", Int));
            Table idxstats = Sys("sysidxstats", 54, 1, C("id", Int), C("indid", Int), SysName("name", true), C("status", Int), C("intprop", Int), C("fillfact", TinyInt), C("type", TinyInt),
                C("tinyprop", TinyInt), C("dataspace", Int), C("lobds", Int), C("rowset", BigInt));
            Table iscols = Sys("sysiscols", 55, 1, C("idmajor", Int), C("idminor", Int), C("subid", Int), C("status", Int), C("intprop", Int), C("tinyprop1", TinyInt), C("tinyprop2", TinyInt),
                C("tinyprop3", TinyInt), C("tinyprop4", TinyInt));
            Table owners = Sys("sysowners", 27, 1, C("id", Int), SysName("name"), C("type", Char, 1), C("sid", VarBinary, 85, nullable: true), C("password", VarBinary, 256, nullable: true),
                SysName("dfltsch", true), C("status", Int), C("created", DateTimeT), C("modified", DateTimeT));
            Table privs = Sys("sysprivs", 29, 1, C("class", TinyInt), C("id", Int), C("subid", Int), C("grantee", Int), C("grantor", Int), C("type", Char, 4), C("state", Char, 1));
            Table singleRefs = Sys("syssingleobjrefs", 49, 1, C("class", TinyInt), C("depid", Int), C("depsubid", Int), C("indepid", Int), C("indepsubid", Int), C("status", Int));
            Table multiRefs = Sys("sysmultiobjrefs", 51, 1, C("class", TinyInt), C("depid", Int), C("depsubid", Int), C("indepid", Int), C("indepsubid", Int), C("status", Int));
            // No rows are ever added to sysxprops, so it gets catalog rows describing it but no
            // pages.
            Table xprops = Sys("sysxprops", 71, 1, C("class", TinyInt), C("id", Int), C("subid", Int), SysName("name"), C("value", Variant, nullable: true));
            // XML schema collections: names and namespace URIs (sysqnames), components, their facets, and
            // placements (ordinal 0 is a type's base type; from 1 an element's type or a component's content).
            Table qnames = Sys("sysqnames", 58, 1, C("qid", Int), C("hash", Int), C("nid", Int), C("name", NVarChar, 8000));
            Table xmlComponents = Sys("sysxmlcomponent", 65, 1, C("id", Int), C("xsdid", Int), C("uriord", Int), C("qual", TinyInt), C("nameid", Int, nullable: true),
                C("symspace", Char, 1), C("nmscope", Int), C("kind", Char, 1), C("deriv", Char, 1), C("status", Int), C("enum", Char, 1, nullable: true), C("defval", NVarChar, 8000, nullable: true));
            Table xmlFacets = Sys("sysxmlfacet", 66, 1, C("compid", Int), C("ord", Int), C("kind", Char, 2), C("status", SmallInt), C("dflt", NVarChar, 8000, nullable: true));
            Table xmlPlacements = Sys("sysxmlplacement", 67, 1, C("placingid", Int), C("ordinal", Int), C("placedid", Int), C("status", Int), C("minoccur", Int), C("maxoccur", Int),
                C("defval", NVarChar, 8000, nullable: true));
            // imageval is varbinary(max), stored as length -1.
            Table objValues = Sys("sysobjvalues", 60, 1, C("valclass", TinyInt), C("objid", Int), C("subobjid", Int), C("valnum", Int), C("value", Variant, nullable: true),
                C("imageval", VarBinary, -1, nullable: true));

            // User tables are built directly with their catalog ids: Customers as a heap (index 0)
            // and Orders as a clustered table (index 1).
            Table customers = new Table
            {
                Name = HeapTable, Type = "U ", ObjectId = CustomersId, SchemaId = SchemaId, IndexId = 0,
                RowsetId = 72057594039042048UL, AllocUnitId = 72057594043236352UL,
                Cols = new[] { C("Id", Int), C("Big", BigInt, nullable: true), C("Small", SmallInt, nullable: true), C("Tiny", TinyInt, nullable: true), C("Flag", Bit, nullable: true),
                    C("Amount", Decimal, prec: 10, scale: 2, nullable: true), C("Ratio", Float, nullable: true), C("Created", DateTimeT, nullable: true), C("Code", Char, 4, nullable: true),
                    C("Name", VarChar, 50, nullable: true), C("NCode", NChar, 6, nullable: true), C("NName", NVarChar, 80, nullable: true), C("Data", VarBinary, 16, nullable: true),
                    C("RowGuid", UniqueId, nullable: true) }
            };
            Table orders = new Table
            {
                Name = ClusteredTable, Type = "U ", ObjectId = OrdersId, SchemaId = SchemaId, IndexId = 1,
                RowsetId = 72057594039107584UL, AllocUnitId = 72057594043301888UL,
                Cols = new[] { C("OrderId", Int), C("CustomerId", Int), C("Note", NVarChar, 200, nullable: true) }
            };
            // Sys lays out the system tables itself; the user tables need it here.
            Layout(customers);
            Layout(orders);
            // The rows are the public CustomerRows and OrderRows arrays, so the tests'
            // expectations are exactly what gets encoded.
            customers.Rows.AddRange(CustomerRows);
            orders.Rows.AddRange(OrderRows);

            // This order decides both the page numbering and the order of the sysallocunits rows,
            // and BuildStripes relies on both.
            List<Table> tables = new List<Table> { allocUnits, rowsets, rscols, colpars, schobjs, clsobjs, scalarTypes, files, nsobjs, typedSubobjs, idxstats, iscols, owners, privs, singleRefs, multiRefs, xprops, objValues,
                qnames, xmlComponents, xmlFacets, xmlPlacements, customers, orders };

            // Every table, including sysrowsets, sysallocunits and the other catalog tables, gets
            // a rowset, an allocation unit, an object and one column row per column, so the
            // catalog also describes itself.
            foreach (Table t in tables)
            {
                bool user = t.Type == "U ";
                // rcrows is the row count for user tables and 0 for system ones; maxnullbit is the
                // column count, and maxleaf and minleaf are FixedEnd.
                rowsets.Rows.Add(new object[] { (long)t.RowsetId, (byte)1, t.ObjectId, t.IndexId, 1, 0, (short)0, (long)(user ? t.Rows.Count : 0), (byte)0, (byte)0,
                    (short)t.Cols.Length, t.FixedEnd, (short)0, (short)t.FixedEnd, (short)0, null, null, 1 });
                // Placeholders: the three page ids and the three page counts (indices 5 to 10) are
                // set once page numbers exist.
                allocUnits.Rows.Add(new object[] { (long)t.AllocUnitId, (byte)1, (long)t.RowsetId, 0, (short)1, new byte[6], new byte[6], new byte[6], 0L, 0L, 0L, 1 });
                // Status is 1 for system objects and 0 for user objects.
                schobjs.Rows.Add(new object[] { t.ObjectId, t.Name, t.SchemaId, (byte)0, user ? 0 : 1, t.Type, 0, (byte)1, 0, CatalogDate, CatalogDate });
                for (int i = 0; i < t.Cols.Length; i++)
                {
                    Col c = t.Cols[i];
                    // Status 1 marks NOT NULL columns; maxinrow is the length for variable columns
                    // and 0 otherwise.
                    colpars.Rows.Add(new object[] { t.ObjectId, (short)0, c.Id, c.Name, c.XType, c.UType, c.Length, c.Prec, c.Scale, c.IsChar ? CollationId : 0,
                        c.Nullable ? 0 : 1, c.IsVar ? c.Length : (short)0, 0, 0, 0, null });
                    // Type info puts the xtype in the low byte. A decimal then adds its precision
                    // at bit 8 and its scale at bit 16; a length-bearing type adds its length at
                    // bit 8. For decimal(10,2) that gives 106 | 10 << 8 | 2 << 16 = 133738, and
                    // the mask turns a max length of -1 into 0xFFFF.
                    int ti = c.XType;
                    if (c.XType == Decimal)
                    {
                        ti |= (c.Prec << 8) | (c.Scale << 16);
                    }
                    else if (c.IsVar || c.XType == Char || c.XType == NChar || c.XType == Binary)
                    {
                        ti |= (c.Length & 0xFFFF) << 8;
                    }
                    // ordkey is 1 only for the first column of the clustered user table, OrderId.
                    // Max columns report an in-row length of 8000. offset & 0xFFFF stores a
                    // variable column's -n as 16-bit two's complement, so -1 becomes 65535, and
                    // the null bit is the column id.
                    rscols.Rows.Add(new object[] { (long)t.RowsetId, c.Id, c.Id, 0L, ti, c.IsChar ? CollationId : 0, (short)(t.IndexId == 1 && user && i == 0 ? 1 : 0),
                        (short)(c.IsVar ? (c.Length < 0 ? 8000 : c.Length) : 0), 0, c.Offset & 0xFFFF, c.Id, (short)c.BitPos, null, 1 });
                }
            }

            // The view, procedure and primary key get objects but no rowsets; the key's parent
            // (pid) is Orders.
            schobjs.Rows.Add(new object[] { ViewId, ViewName, SchemaId, (byte)0, 0, "V ", 0, (byte)1, 0, CatalogDate, CatalogDate });
            schobjs.Rows.Add(new object[] { ProcedureId, ProcedureName, SchemaId, (byte)0, 0, "P ", 0, (byte)1, 0, CatalogDate, CatalogDate });
            schobjs.Rows.Add(new object[] { PrimaryKeyId, PrimaryKeyName, SchemaId, (byte)0, 0, "PK", OrdersId, (byte)1, 0, CatalogDate, CatalogDate });
            // The procedure's parameter is a syscolpars row with number 1.
            colpars.Rows.Add(new object[] { ProcedureId, (short)1, 1, "@customerId", Int, (int)Int, (short)4, (byte)10, (byte)0, 0, 0, (short)0, 0, 0, 0, null });

            // schemas (class 50) and their owners; intprop is the owning principal
            string[] schemaNames = { "dbo", "guest", "INFORMATION_SCHEMA", "sys", SchemaName, "db_owner", "db_accessadmin", "db_securityadmin", "db_ddladmin",
                "db_backupoperator", "db_datareader", "db_datawriter", "db_denydatareader", "db_denydatawriter" };
            // The ids line up with schemaNames by position; Sales is at index 4.
            int[] schemaIds = { 1, 2, 3, 4, SchemaId, 16384, 16385, 16386, 16387, 16389, 16390, 16391, 16392, 16393 };
            for (int i = 0; i < schemaNames.Length; i++)
            {
                // intprop is the owner: Sales belongs to principal 1, and every other schema to
                // the principal with its own id.
                clsobjs.Rows.Add(new object[] { (byte)50, schemaIds[i], schemaNames[i], 0, "SC", schemaIds[i] == SchemaId ? 1 : schemaIds[i], CatalogDate, CatalogDate });
                // Sales has no principal of its own, so it gets no sysowners row.
                if (i != 4)
                {
                    // Ids from 16384 up get type R and no default schema; lower ids get type S
                    // with their own name as default schema. The sid is the id's low byte.
                    owners.Rows.Add(new object[] { schemaIds[i], schemaNames[i], schemaIds[i] >= 16384 ? "R" : "S", new byte[] { (byte)schemaIds[i] }, null,
                        schemaIds[i] >= 16384 ? null : schemaNames[i], 0, CatalogDate, CatalogDate });
                }
            }
            // The public principal, with id 0.
            owners.Rows.Add(new object[] { 0, "public", "R", new byte[] { 0 }, null, null, 0, CatalogDate, CatalogDate });

            // Built-in types: name, xtype, maximum length, precision and scale.
            object[,] types =
            {
                { "int", Int, 4, 10, 0 }, { "bigint", BigInt, 8, 19, 0 }, { "smallint", SmallInt, 2, 5, 0 }, { "tinyint", TinyInt, 1, 3, 0 }, { "bit", Bit, 1, 1, 0 },
                { "decimal", Decimal, 17, 38, 38 }, { "float", Float, 8, 53, 0 }, { "datetime", DateTimeT, 8, 23, 3 }, { "char", Char, 8000, 0, 0 }, { "varchar", VarChar, 8000, 0, 0 },
                { "nchar", NChar, 8000, 0, 0 }, { "nvarchar", NVarChar, 8000, 0, 0 }, { "binary", Binary, 8000, 0, 0 }, { "varbinary", VarBinary, 8000, 0, 0 },
                { "uniqueidentifier", UniqueId, 16, 0, 0 }, { "sql_variant", Variant, 8016, 0, 0 }, { "sysname", NVarChar, 256, 0, 0 },
            };
            for (int i = 0; i < types.GetLength(0); i++)
            {
                byte xtype = (byte)types[i, 1];
                string name = (string)types[i, 0];
                bool chars = xtype == Char || xtype == VarChar || xtype == NChar || xtype == NVarChar;
                // Each type's id is its xtype except sysname, which gets 256 like the utype of
                // SysName columns; character types get the database collation.
                scalarTypes.Rows.Add(new object[] { name == "sysname" ? 256 : (int)xtype, 4, name, xtype, (short)(int)types[i, 2], (byte)(int)types[i, 3], (byte)(int)types[i, 4],
                    chars ? CollationId : 0, 0, CatalogDate, CatalogDate, 0, 0 });
            }

            // The data file (id 1) and the log file (id 2), each with its logical name and
            // physical path.
            files.Rows.Add(new object[] { 2, (short)1, DatabaseName, @"C:\Data\" + DatabaseName + ".mdf" });
            files.Rows.Add(new object[] { 0x100042, (short)2, DatabaseName + "_log", @"C:\Data\" + DatabaseName + "_log.ldf" });

            // The heap's index row has id 0 and no name. Orders' index 1 is named PK_Orders with
            // the key's object id as intprop, and each row points to its table's rowset.
            idxstats.Rows.Add(new object[] { CustomersId, 0, null, 0, 0, (byte)0, (byte)0, (byte)0, 1, 0, (long)customers.RowsetId });
            idxstats.Rows.Add(new object[] { OrdersId, 1, PrimaryKeyName, 0x28, PrimaryKeyId, (byte)0, (byte)1, (byte)0, 1, 0, (long)orders.RowsetId });
            // Column 1 is the key column of Orders' index 1.
            iscols.Rows.Add(new object[] { OrdersId, 1, 1, 2, 1, (byte)0, (byte)0, (byte)0, (byte)0 });

            // The view's reference to Customers and the procedure's to Orders (class 0, as sys.sql_dependencies shows them).
            multiRefs.Rows.Add(new object[] { (byte)0, ViewId, 0, CustomersId, 0, 0 });
            multiRefs.Rows.Add(new object[] { (byte)0, ProcedureId, 0, OrdersId, 0, 0 });

            // Definitions are valclass 1 rows with the UTF-16 text in imageval; value stays NULL.
            objValues.Rows.Add(new object[] { (byte)1, ViewId, 0, 0, null, Encoding.Unicode.GetBytes(ViewText) });
            objValues.Rows.Add(new object[] { (byte)1, ProcedureId, 0, 0, null, Encoding.Unicode.GetBytes(ProcedureText) });

            // The XML schema collection Sales.OrderSchema (class 10, intprop its schema) in namespace
            // urn:fixture:orders: the simple type CodeType (a string of at most 10 characters), the
            // complex type OrderType (a sequence of the elements Id int and an optional Code CodeType, the
            // attribute Currency string with the default EUR from its placement and Version int fixed to 1
            // by its status bit 1), and the element Order of OrderType. The built-in collection 1 holds anyType, string and int.
            // Each collection's namespace is a sysmultiobjrefs row of class 82 naming its URI.
            clsobjs.Rows.Add(new object[] { (byte)10, XmlCollectionId, XmlCollectionName, 0, "XS", SchemaId, CatalogDate, CatalogDate });
            // A name's list position fixes its ids: index i gets qid and nid i + 1. So qid 1 is
            // the XSD namespace, 4 the collection's namespace and 10 anyType, and components and
            // namespace rows refer to names by these ids.
            string[] names = { "http://www.w3.org/2001/XMLSchema", "string", "int", XmlNamespace, "CodeType", "OrderType", "Order", "Id", "Code", "anyType", "Currency", "Version" };
            for (int i = 0; i < names.Length; i++)
            {
                qnames.Rows.Add(new object[] { i + 1, names[i].GetHashCode(), i + 1, names[i] });
            }
            // Class 82 rows tie a collection (depid) to the qid of its namespace URI (indepid):
            // collection 1 to qid 1 and OrderSchema to qid 4.
            multiRefs.Rows.Add(new object[] { (byte)82, 1, 1, 1, 0, 0 });
            multiRefs.Rows.Add(new object[] { (byte)82, XmlCollectionId, 1, 4, 0, 0 });
            // Columns: id, collection, uriord, qual, nameid, symspace, nmscope, kind, deriv,
            // status, enum, defval. Components 1, 16 and 30 belong to collection 1 and are named
            // anyType, string and int (qids 10, 2 and 3). In OrderSchema, 65538 is the unnamed
            // model scoped to OrderType (65537). Id and Code are unqualified elements inside that
            // model, Order is global and qualified, and Currency and Version are attributes of
            // OrderType, Version with status 1.
            object[][] components =
            {
                new object[] { 1, 1, 1, (byte)1, 10, "T", 0, "N", "N", 0, null, null },
                new object[] { 16, 1, 1, (byte)1, 2, "T", 0, "P", "N", 0, null, null },
                new object[] { 30, 1, 1, (byte)1, 3, "T", 0, "P", "N", 0, null, null },
                new object[] { 65536, XmlCollectionId, 1, (byte)1, 5, "T", 0, "S", "R", 0, null, null },
                new object[] { 65537, XmlCollectionId, 1, (byte)1, 6, "T", 0, "K", "R", 0, null, null },
                new object[] { 65538, XmlCollectionId, 1, (byte)0, null, "M", 65537, "M", "N", 0, "S", null },
                new object[] { 65539, XmlCollectionId, 1, (byte)0, 8, "E", 65538, "E", "N", 0, null, null },
                new object[] { 65540, XmlCollectionId, 1, (byte)0, 9, "E", 65538, "E", "N", 0, null, null },
                new object[] { 65541, XmlCollectionId, 1, (byte)1, 7, "E", 0, "E", "N", 0, null, null },
                new object[] { 65542, XmlCollectionId, 1, (byte)0, 11, "A", 65537, "A", "N", 0, null, null },
                new object[] { 65543, XmlCollectionId, 1, (byte)0, 12, "A", 65537, "A", "N", 1, null, null },
            };
            xmlComponents.Rows.AddRange(components);
            // Columns: placing id, ordinal, placed id, minoccur, maxoccur. Ordinal 0 makes string
            // (16) the base of CodeType and anyType (1) the base of OrderType. Id is typed int
            // (30), Code CodeType and Order OrderType. OrderType's content is the model 65538,
            // which places Id and then Code, whose minoccur 0 makes it optional.
            int[,] placements = { { 65536, 0, 16, 1, 1 }, { 65537, 0, 1, 1, 1 }, { 65539, 1, 30, 1, 1 }, { 65540, 1, 65536, 1, 1 }, { 65541, 1, 65537, 1, 1 },
                { 65537, 1, 65538, 1, 1 }, { 65538, 1, 65539, 1, 1 }, { 65538, 2, 65540, 0, 1 } };
            for (int i = 0; i < placements.GetLength(0); i++)
            {
                xmlPlacements.Rows.Add(new object[] { placements[i, 0], placements[i, 1], placements[i, 2], 0, placements[i, 3], placements[i, 4], null });
            }
            // Attribute types: string for Currency and int for Version.
            xmlPlacements.Rows.Add(new object[] { 65542, 1, 16, 0, 1, 1, null });
            xmlPlacements.Rows.Add(new object[] { 65543, 1, 30, 0, 1, 1, null });
            // OrderType places its attributes at ordinals 2 and 3 with minoccur 0. Currency takes
            // the placement's defval EUR as its default; Version's 1 becomes a fixed value because
            // of its component status.
            xmlPlacements.Rows.Add(new object[] { 65537, 2, 65542, 0, 0, 1, "EUR" });
            xmlPlacements.Rows.Add(new object[] { 65537, 3, 65543, 0, 0, 1, "1" });
            // CodeType's single facet, which the tests read back as maxLength 10.
            xmlFacets.Rows.Add(new object[] { 65536, 1, "LX", (short)0, "10" });
            return tables;
        }

        #endregion

        #region records

        /// <summary>Encodes one row as a FixedVar record.</summary>
        internal static byte[] EncodeRecord(Table t, object[] row)
        {
            MemoryStream ms = new MemoryStream();
            // The fixed part includes the 4-byte header, so Layout's column offsets index straight
            // into it.
            byte[] fixedPart = new byte[t.FixedEnd];
            int count = t.Cols.Length;
            // One null bit per column, rounded up to whole bytes, so Customers' 14 columns need 2.
            byte[] nullBitmap = new byte[(count + 7) / 8];
            List<byte[]> vars = new List<byte[]>();
            for (int i = 0; i < count; i++)
            {
                Col c = t.Cols[i];
                object value = row[i];
                if (value == null)
                {
                    if (!c.Nullable)
                    {
                        throw new ArgumentException("NULL in NOT NULL column " + t.Name + "." + c.Name);
                    }
                    // Column i uses bit i % 8 of byte i / 8.
                    nullBitmap[i / 8] |= (byte)(1 << (i % 8));
                    if (c.IsVar)
                    {
                        // A NULL variable column keeps its place in the list so later end offsets
                        // stay in column order; it adds no bytes.
                        vars.Add(null);
                    }
                    continue;
                }
                if (c.IsVar)
                {
                    vars.Add(EncodeValue(c, value));
                }
                else if (c.XType == Bit)
                {
                    // false leaves the bit clear, as the byte starts at zero.
                    if ((bool)value)
                    {
                        fixedPart[c.Offset] |= (byte)(1 << c.BitPos);
                    }
                }
                else
                {
                    byte[] data = EncodeValue(c, value);
                    // Copies exactly c.Length bytes, so EncodeValue must return at least that
                    // many; char, nchar and binary values are padded to it.
                    Buffer.BlockCopy(data, 0, fixedPart, c.Offset, c.Length);
                }
            }
            int varCount = vars.Count;
            // Trailing NULL variable columns are left out of the variable count; NULLs before a
            // non-NULL one stay as zero-length entries.
            while (varCount > 0 && vars[varCount - 1] == null)
            {
                varCount--;
            }
            // Status A is 0x10 for the null bitmap, which is always present here, plus 0x20 when
            // any variable column is written; status B stays 0.
            fixedPart[0] = (byte)(0x10 | (varCount > 0 ? 0x20 : 0));
            fixedPart[1] = 0;
            // The fixed length at offset 2 is FixedEnd, where the column count begins.
            BitConverter.GetBytes((ushort)t.FixedEnd).CopyTo(fixedPart, 2);
            ms.Write(fixedPart, 0, fixedPart.Length);
            ms.Write(BitConverter.GetBytes((ushort)count), 0, 2);
            ms.Write(nullBitmap, 0, nullBitmap.Length);
            if (varCount > 0)
            {
                ms.Write(BitConverter.GetBytes((ushort)varCount), 0, 2);
                // End offsets count from the record start and come after the 2-byte offsets
                // themselves. For Orders row 10: a 12-byte fixed part, the count (2), the bitmap
                // (1) and the variable count (2) make 17. The one offset makes 19, and "first
                // order" in UTF-16 adds 22, so the end is 41, the record length. Row 11, whose
                // Note is NULL, has no variable section and is 15 bytes.
                int end = (int)ms.Length + 2 * varCount;
                for (int i = 0; i < varCount; i++)
                {
                    end += vars[i] == null ? 0 : vars[i].Length;
                    ms.Write(BitConverter.GetBytes((ushort)end), 0, 2);
                }
                for (int i = 0; i < varCount; i++)
                {
                    if (vars[i] != null)
                    {
                        ms.Write(vars[i], 0, vars[i].Length);
                    }
                }
            }
            return ms.ToArray();
        }

        /// <summary>The stored bytes of one non-NULL value.</summary>
        internal static byte[] EncodeValue(Col c, object value)
        {
            // Integers and floats use BitConverter's byte order, and the uniqueidentifier uses
            // Guid.ToByteArray.
            switch (c.XType)
            {
                case Int: return BitConverter.GetBytes(Convert.ToInt32(value));
                case BigInt: return BitConverter.GetBytes(Convert.ToInt64(value));
                case SmallInt: return BitConverter.GetBytes(Convert.ToInt16(value));
                case TinyInt: return new[] { Convert.ToByte(value) };
                case Float: return BitConverter.GetBytes(Convert.ToDouble(value));
                case UniqueId: return ((Guid)value).ToByteArray();
                case DateTimeT: return EncodeDateTime((DateTime)value);
                case Decimal: return EncodeDecimal((decimal)value, c.Scale, c.Length);
                // char is padded with spaces and nchar with the UTF-16 space (32, 0) up to the
                // column length; varchar and nvarchar keep their exact bytes.
                case Char: return Pad(Latin1((string)value), c.Length, 32);
                case NChar: return Pad(Encoding.Unicode.GetBytes((string)value), c.Length, 32, 0);
                case VarChar: return Latin1((string)value);
                case NVarChar: return Encoding.Unicode.GetBytes((string)value);
                case Binary: return Pad((byte[])value, c.Length, 0);
                case VarBinary: return (byte[])value;
            }
            // Bit and sql_variant have no case here: bits are set in EncodeRecord, and no row in
            // the catalog holds a non-NULL sql_variant.
            throw new NotSupportedException("No encoding for xtype " + c.XType);
        }

        /// <summary>datetime: 4 bytes of 1/300 seconds since midnight, then 4 bytes of days since 1900-01-01.</summary>
        static byte[] EncodeDateTime(DateTime value)
        {
            byte[] data = new byte[8];
            // Milliseconds times 0.3 give 1/300-second ticks: 14:30:00 is 52,200,000 ms, or
            // 15,660,000 ticks, and 2009-05-17 is 39,948 days after 1900-01-01.
            BitConverter.GetBytes((int)Math.Round(value.TimeOfDay.TotalMilliseconds * 0.3)).CopyTo(data, 0);
            BitConverter.GetBytes((value.Date - new DateTime(1900, 1, 1)).Days).CopyTo(data, 4);
            return data;
        }

        /// <summary>decimal: a sign byte (1 positive, 0 negative), then the scaled magnitude little-endian.</summary>
        static byte[] EncodeDecimal(decimal value, int scale, int size)
        {
            // The magnitude is scaled to an integer, so 1234.56 at scale 2 gives 123456; any
            // further fraction digits are cut off.
            decimal scaled = decimal.Truncate(Math.Abs(value) * (decimal)Math.Pow(10, scale));
            // GetBits returns the 96-bit integer as three ints, low word first, and the loop
            // writes them out byte by byte.
            int[] bits = decimal.GetBits(scaled);
            byte[] data = new byte[size];
            // Zero counts as positive.
            data[0] = (byte)(value < 0 ? 0 : 1);
            // Fills at most size - 1 bytes after the sign, so a 9-byte decimal takes the low 8
            // bytes of the magnitude.
            for (int i = 0; i < 12 && i + 1 < size; i++)
            {
                data[i + 1] = (byte)(bits[i / 4] >> (8 * (i % 4)));
            }
            return data;
        }

        static byte[] Latin1(string s)
        {
            // Keeps the low byte of each UTF-16 character, one byte per character.
            byte[] data = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                data[i] = (byte)s[i];
            }
            return data;
        }

        /// <summary>Fixed-length values are padded: char with spaces, nchar with UTF-16 spaces, binary with zeros.</summary>
        static byte[] Pad(byte[] data, int length, params byte[] filler)
        {
            // Data longer than length is cut off. The filler repeats from the end of the data, so
            // nchar padding alternates 32 and 0.
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = i < data.Length ? data[i] : filler[(i - data.Length) % filler.Length];
            }
            return result;
        }

        #endregion

        #region pages

        /// <summary>
        /// Writes a page header with the given type and allocation unit. Offset 6 gets the index id
        /// and 24 the object id, both taken from an id built as Sys builds it. Then come the slot
        /// count at 22, free bytes at 28, the free data offset at 30, the page number at 32 and
        /// file id 1 at 36. PutRecords later overwrites the slot and free-space fields on data
        /// pages.
        /// </summary>
        static byte[] NewPage(uint page, byte type, ulong auid, ushort slots = 0, ushort freeData = HeaderSize)
        {
            byte[] p = new byte[PageSize];
            p[0] = 1;                                           // header version
            p[1] = type;
            BitConverter.GetBytes((ushort)(auid >> 48)).CopyTo(p, 6);   // m_indexId
            BitConverter.GetBytes(slots).CopyTo(p, 22);
            BitConverter.GetBytes((uint)(auid >> 16)).CopyTo(p, 24);    // m_objId
            // Free bytes are what lies between the free data offset and the slot array.
            BitConverter.GetBytes((ushort)(PageSize - freeData - 2 * slots)).CopyTo(p, 28);
            BitConverter.GetBytes(freeData).CopyTo(p, 30);
            BitConverter.GetBytes(page).CopyTo(p, 32);               // m_pageId (file 1)
            BitConverter.GetBytes((ushort)1).CopyTo(p, 36);
            return p;
        }

        /// <summary>A 6-byte page id (page, then file 1); page 0 gives the empty id.</summary>
        static byte[] PageId(uint page)
        {
            // The all-zero id marks a missing page, such as either end of a page chain or a heap's
            // root.
            if (page == 0)
            {
                return new byte[6];
            }
            byte[] id = new byte[6];
            BitConverter.GetBytes(page).CopyTo(id, 0);
            BitConverter.GetBytes((ushort)1).CopyTo(id, 4);
            return id;
        }

        /// <summary>Puts records on a page from offset 96 with the slot array at the page end.</summary>
        static void PutRecords(byte[] page, List<byte[]> records)
        {
            // Records go back to back from 96. Slot i sits at PageSize - 2 - 2i, so slot 0 is the
            // page's last two bytes.
            int offset = HeaderSize;
            for (int i = 0; i < records.Count; i++)
            {
                Buffer.BlockCopy(records[i], 0, page, offset, records[i].Length);
                BitConverter.GetBytes((ushort)offset).CopyTo(page, PageSize - 2 - 2 * i);
                offset += records[i].Length;
            }
            // The slot count, free bytes and free data offset then match the records written.
            BitConverter.GetBytes((ushort)records.Count).CopyTo(page, 22);
            BitConverter.GetBytes((ushort)(PageSize - offset - 2 * records.Count)).CopyTo(page, 28);
            BitConverter.GetBytes((ushort)offset).CopyTo(page, 30);
        }

        /// <summary>
        /// Starts a new page when the 96-byte header, the records so far, the next record and one
        /// more 2-byte slot would exceed 8192 bytes. An empty record list gives no pages.
        /// </summary>
        static List<List<byte[]>> Pack(List<byte[]> records)
        {
            List<List<byte[]>> pages = new List<List<byte[]>>();
            List<byte[]> current = null;
            int used = 0;
            foreach (byte[] r in records)
            {
                if (current == null || HeaderSize + used + r.Length + 2 * (current.Count + 1) > PageSize)
                {
                    current = new List<byte[]>();
                    pages.Add(current);
                    used = 0;
                }
                current.Add(r);
                used += r.Length;
            }
            return pages;
        }

        /// <summary>IAM page: slot 0 the IAM header (start page at +40, 8 single-page slots from +46), slot 1 the extent bitmap.</summary>
        static byte[] IamPage(Table t)
        {
            // Two slots: the 94-byte IAM header at 96 and the 7992-byte extent bitmap at 190. The
            // bitmap stays all zero because every page is a single-page allocation.
            byte[] p = NewPage(t.Iam, 10, t.AllocUnitId, 2, HeaderSize + 94 + 7992);
            PageId(0).CopyTo(p, HeaderSize + 40);
            // The start page is (1:0): the zero page number from PageId(0), then file id 1 at +44.
            BitConverter.GetBytes((ushort)1).CopyTo(p, HeaderSize + 44);   // start_pg (1:0)
            for (int i = 0; i < t.DataPages.Count; i++)
            {
                // Up to 8 entries of 6 bytes each; BuildStripes makes sure no table needs more.
                PageId(t.DataPages[i]).CopyTo(p, HeaderSize + 46 + 6 * i);
            }
            // Offsets of slot 0 and slot 1 at the page end.
            BitConverter.GetBytes((ushort)HeaderSize).CopyTo(p, PageSize - 2);
            BitConverter.GetBytes((ushort)(HeaderSize + 94)).CopyTo(p, PageSize - 4);
            return p;
        }

        #endregion

        /// <summary>Builds the whole backup file.</summary>
        public static byte[] Build()
        {
            // A single stripe is the plain backup file.
            return BuildStripes(1)[0];
        }

        /// <summary>
        /// Builds the backup striped over the given number of media families, one file each: 64 KB
        /// extent i of the pages goes to stripe i % stripes.
        /// </summary>
        public static byte[][] BuildStripes(int stripes)
        {
            List<Table> tables = BuildCatalog();
            // sysallocunits, the first table BuildCatalog returns.
            Table allocUnits = tables[0];

            // page numbers: IAM first, then the data pages of each rowset that has rows
            uint next = 8;
            // Page numbers start at 8 and skip 9, the boot page.
            Func<uint> take = () =>
            {
                if (next == 9)
                {
                    next++;
                }
                return next++;
            };
            Dictionary<Table, List<List<byte[]>>> packed = new Dictionary<Table, List<List<byte[]>>>();
            foreach (Table t in tables)
            {
                List<byte[]> records = new List<byte[]>();
                foreach (object[] row in t.Rows)
                {
                    // Rows are encoded before packing; every table except sysallocunits already
                    // has its final rows here.
                    records.Add(EncodeRecord(t, row));
                }
                packed[t] = Pack(records);
                if (packed[t].Count > 8)
                {
                    // The IAM page can list only 8 single pages.
                    throw new InvalidOperationException(t.Name + " needs more than 8 single-page allocations");
                }
                // A table without rows gets neither an IAM page nor data pages, and its
                // sysallocunits page columns stay zero.
                if (packed[t].Count > 0)
                {
                    // The IAM page takes the first number and each data page the next one.
                    t.Iam = take();
                    foreach (List<byte[]> unused in packed[t])
                    {
                        t.DataPages.Add(take());
                    }
                }
            }
            // Row i of sysallocunits belongs to tables[i], because BuildCatalog added its rows in
            // list order.
            for (int i = 0; i < tables.Count; i++)
            {
                Table t = tables[i];
                object[] row = allocUnits.Rows[i];
                if (t.DataPages.Count > 0)
                {
                    // pgfirst is the first data page, pgroot the same page but only for a
                    // clustered table, and pgfirstiam the IAM page. pcused and pcdata count the
                    // data pages, and pcreserved adds the IAM page.
                    row[5] = PageId(t.DataPages[0]);
                    row[6] = t.IndexId == 1 ? PageId(t.DataPages[0]) : new byte[6];
                    row[7] = PageId(t.Iam);
                    row[8] = row[9] = (long)t.DataPages.Count;
                    row[10] = (long)(t.DataPages.Count + 1);
                }
            }
            // sysallocunits is encoded again now that its page columns are set. All its columns
            // are fixed-length, so the new records are as long as the placeholder ones and fit the
            // pages already numbered for them.
            List<byte[]> allocRecords = new List<byte[]>();
            foreach (object[] row in allocUnits.Rows)
            {
                allocRecords.Add(EncodeRecord(allocUnits, row));
            }
            packed[allocUnits] = Pack(allocRecords);

            // Rounds up to whole 8-page extents, so a next value of 30 gives 32 pages.
            int pageCount = (int)((next + 7) / 8 * 8);
            byte[][] pages = new byte[pageCount][];
            // PFS page: one slot at 96 whose record fills the space up to the slot array; the
            // per-page bytes start at 100, one per page number.
            byte[] pfs = NewPage(1, 11, 0, 1, HeaderSize + 4 + 8088);
            BitConverter.GetBytes((ushort)HeaderSize).CopyTo(pfs, PageSize - 2);
            pages[0] = NewPage(0, 15, 0);
            pages[1] = pfs;
            pages[2] = NewPage(2, 8, 0);
            pages[3] = NewPage(3, 9, 0);
            pages[6] = NewPage(6, 16, 0);
            pages[7] = NewPage(7, 17, 0);
            // Marks the fixed system pages in PFS; IAM and data pages get their own values below.
            foreach (uint p in new uint[] { 0, 1, 2, 3, 6, 7, 9 })
            {
                pfs[100 + p] = 0x44;
            }

            // boot page: slot 0 holds the database info; dbi_version 655 (SQL Server 2008) at 100
            byte[] boot = NewPage(9, 13, 0, 1, HeaderSize + 1024);
            BitConverter.GetBytes((ushort)HeaderSize).CopyTo(boot, PageSize - 2);
            BitConverter.GetBytes((ushort)655).CopyTo(boot, 100);
            BitConverter.GetBytes((ushort)655).CopyTo(boot, 102);
            pages[9] = boot;

            foreach (Table t in tables)
            {
                if (t.DataPages.Count == 0)
                {
                    continue;
                }
                pages[t.Iam] = IamPage(t);
                pfs[100 + t.Iam] = 0x70;
                for (int i = 0; i < t.DataPages.Count; i++)
                {
                    uint id = t.DataPages[i];
                    // Data pages are type 1 and carry their table's allocation unit in the header.
                    byte[] page = NewPage(id, 1, t.AllocUnitId);
                    PutRecords(page, packed[t][i]);
                    // FixedEnd is also written to header offset 14.
                    BitConverter.GetBytes((ushort)t.FixedEnd).CopyTo(page, 14);
                    // Pages of a clustered table are chained, previous at 8 and next at 16, with
                    // the empty id at both ends; heap pages stay unlinked.
                    if (t.IndexId == 1)
                    {
                        PageId(i > 0 ? t.DataPages[i - 1] : 0).CopyTo(page, 8);
                        PageId(i + 1 < t.DataPages.Count ? t.DataPages[i + 1] : 0).CopyTo(page, 16);
                    }
                    pages[id] = page;
                    pfs[100 + id] = 0x61;
                }
            }

            MemoryStream data = new MemoryStream();
            // The MQDA payload begins with two bytes before page 0.
            data.Write(new byte[2], 0, 2);
            foreach (byte[] page in pages)
            {
                // Pages never assigned, such as 4, 5 and any after the last used number, are
                // written as zeros.
                byte[] p = page ?? new byte[PageSize];
                data.Write(p, 0, p.Length);
            }
            byte[] all = data.ToArray();
            byte[][] result = new byte[stripes][];
            for (int stripe = 0; stripe < stripes; stripe++)
            {
                MemoryStream part = new MemoryStream();
                // Each stripe repeats the 2 leading bytes and then takes every stripes-th extent,
                // starting from its own index. With 2 stripes, stripe 0 gets extents 0, 2, 4… and
                // stripe 1 gets 1, 3, 5….
                part.Write(all, 0, 2);
                for (int at = 2 + stripe * 65536; at < all.Length; at += stripes * 65536)
                {
                    // The page count is a multiple of 8, so each piece here is a whole extent;
                    // Math.Min only limits a shorter tail.
                    part.Write(all, at, Math.Min(65536, all.Length - at));
                }
                // Media family numbers start at 1.
                result[stripe] = WriteTape(part.ToArray(), stripe + 1, stripes);
            }
            return result;
        }

        public static void WriteTo(string path)
        {
            // EngineTests calls this when SQB_FIXTURE_BAK names a path.
            File.WriteAllBytes(path, Build());
        }

        #region MTF

        /// <summary>Writes the MTF descriptor blocks around the MQDA payload.</summary>
        static byte[] WriteTape(byte[] mqda, int sequence, int families)
        {
            // a striped backup's TAPE block holds its media family: signature, image size, sequence
            // number, family count and the family's GUID
            byte[] family = new byte[32];
            BitConverter.GetBytes(0xF00000ADu).CopyTo(family, 0);
            BitConverter.GetBytes((uint)mqda.Length).CopyTo(family, 4);
            BitConverter.GetBytes((uint)sequence).CopyTo(family, 8);
            BitConverter.GetBytes((uint)families).CopyTo(family, 12);
            // Each family's GUID differs from the others only in its first field, the sequence
            // number.
            new Guid(sequence, 0, 0, new byte[8]).ToByteArray().CopyTo(family, 16);
            MemoryStream ms = new MemoryStream();
            // MTF dates are the day after the catalog dates.
            DateTime when = CatalogDate.AddDays(1);

            // TAPE: soft filemark block size (in 512-byte units) at 64, format logical block size at 84
            Block(ms, "TAPE", new[] { "Fixture media", "", "", "Microsoft SQL Server" }, new[] { 68, 72, 76, 80 }, b =>
            {
                // Only a striped backup gets an MQTF stream describing its family; otherwise the
                // TAPE block's only stream is its SPAD.
                BitConverter.GetBytes((ushort)1).CopyTo(b, 60);
                BitConverter.GetBytes((ushort)1).CopyTo(b, 64);
                BitConverter.GetBytes((ushort)Flb).CopyTo(b, 84);
                MtfDate(when).CopyTo(b, 88);
                b[93] = 1;
            }, families > 1 ? new[] { Stream("MQTF", family) } : new byte[0][]);

            // SSET: data set number at 62, name/description/password/user at 64-76, the set's GUID at 100
            Block(ms, "SSET", new[] { BackupName, "Full backup of " + DatabaseName, "", "FIXTURESRV\\tester" }, new[] { 64, 68, 72, 76 }, b =>
            {
                // Data set number 1. The GUID at 100 is what the reader reports as the set's
                // BackupFileId.
                BitConverter.GetBytes((ushort)1).CopyTo(b, 62);
                MtfDate(when).CopyTo(b, 88);
                b[93] = 10;
                BackupSetGuid.ToByteArray().CopyTo(b, 100);
            });

            // VOLB: device, volume and machine name at 56-64
            Block(ms, "VOLB", new[] { "FixtureDevice", DatabaseName, ServerName }, new[] { 56, 60, 64 }, b => MtfDate(when).CopyTo(b, 68));

            // MSCI: the MQCI stream (SqlConfigInfo); server and database name at 56 and 60
            byte[] mqci = new byte[256];
            BitConverter.GetBytes(10u).CopyTo(mqci, 8);             // server major version
            BitConverter.GetBytes(1u).CopyTo(mqci, 12);             // data files
            BitConverter.GetBytes(1u).CopyTo(mqci, 16);             // log files
            BitConverter.GetBytes(1600u).CopyTo(mqci, 24);          // server build
            Lsn(20, 100, 1).CopyTo(mqci, 32);
            Lsn(20, 200, 1).CopyTo(mqci, 42);
            Lsn(20, 150, 1).CopyTo(mqci, 52);
            mqci[87] = 0;                                           // full database backup
            mqci[91] = 100;                                         // compatibility level
            BitConverter.GetBytes((ushort)5).CopyTo(mqci, 92);
            BackupSetGuid.ToByteArray().CopyTo(mqci, 124);
            // The database collation, which the reader exposes as the set's DataSource.Extra.
            BitConverter.GetBytes(CollationId).CopyTo(mqci, 216);
            // The MSCI field at 52 holds the MQCI stream's length.
            Block(ms, "MSCI", new[] { ServerName, DatabaseName }, new[] { 56, 60 }, b => BitConverter.GetBytes((uint)mqci.Length).CopyTo(b, 52), Stream("MQCI", mqci));

            // MSDA: APAD so that the MQDA payload (past its 2 leading bytes) starts on a 512-byte boundary
            long start = ms.Length;
            // MSDA has no strings, so Block puts its first stream at 128, the value used here.
            int first = 128;
            long streamAt = start + first;
            // Pads so that page data lands on a 512-byte boundary after the APAD header (22), the
            // MQDA header (22) and the payload's 2 leading bytes. start is a multiple of 512, so
            // pad = (512 - 174 % 512) % 512 = 338, and 128 + 22 + 338 + 22 + 2 = 512. APAD then
            // ends at 488, a multiple of 4, so Block adds no padding before MQDA.
            int pad = (int)((Flb - (streamAt + 22 + 22 + 2) % Flb) % Flb);
            Block(ms, "MSDA", new string[0], new int[0], b => BitConverter.GetBytes((uint)0x10000).CopyTo(b, 56), Stream("APAD", new byte[pad]), Stream("MQDA", mqda));
            return ms.ToArray();
        }

        static byte[] Lsn(uint file, uint block, ushort slot)
        {
            // File number (4 bytes), block (4 bytes) and slot (2 bytes).
            byte[] lsn = new byte[10];
            BitConverter.GetBytes(file).CopyTo(lsn, 0);
            BitConverter.GetBytes(block).CopyTo(lsn, 4);
            BitConverter.GetBytes(slot).CopyTo(lsn, 8);
            return lsn;
        }

        /// <summary>MTF_DATE_TIME: 14-bit year, 4-bit month, 5-bit day, 5-bit hour, 6-bit minute, 6-bit second, big-endian.</summary>
        static byte[] MtfDate(DateTime d)
        {
            // 40 bits in all, with the year at bits 26-39 and the second at bits 0-5; the five low
            // bytes are written high byte first.
            ulong v = ((ulong)(uint)d.Year << 26) | ((uint)d.Month << 22) | ((uint)d.Day << 17) | ((uint)d.Hour << 12) | ((uint)d.Minute << 6) | (uint)d.Second;
            return new[] { (byte)(v >> 32), (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        static byte[] Stream(string id, byte[] payload)
        {
            // A 22-byte stream header: the 4-character id at 0, the payload length at 8, and at 20
            // the XOR checksum of the first 10 words; the payload follows.
            byte[] s = new byte[22 + payload.Length];
            Encoding.ASCII.GetBytes(id).CopyTo(s, 0);
            BitConverter.GetBytes((ulong)payload.Length).CopyTo(s, 8);
            // The checksum runs before the payload is copied and covers header bytes 0-19 only.
            BitConverter.GetBytes(Checksum(s, 10)).CopyTo(s, 20);
            Buffer.BlockCopy(payload, 0, s, 22, payload.Length);
            return s;
        }

        static ushort Checksum(byte[] b, int words)
        {
            // XOR of 16-bit words read from the start of b.
            ushort sum = 0;
            for (int i = 0; i < words; i++)
            {
                sum ^= BitConverter.ToUInt16(b, 2 * i);
            }
            return sum;
        }

        /// <summary>
        /// One descriptor block on a 512-byte boundary: the common header (type at 0, first event at 8,
        /// string type at 48, header checksum at 50), the block's own fields, its strings (UTF-16,
        /// TAPE_ADDRESS size/offset from the block start) from offset 128, the streams, and a SPAD
        /// stream up to the next boundary with at least 256 bytes from its header.
        /// </summary>
        static void Block(MemoryStream ms, string type, string[] strings, int[] addressAt, Action<byte[]> fields, params byte[][] streams)
        {
            long start = ms.Length;
            MemoryStream text = new MemoryStream();
            int[] offsets = new int[strings.Length];
            // String i is stored at 128 plus the byte length of the strings before it, with
            // offsets counted from the block start.
            for (int i = 0; i < strings.Length; i++)
            {
                offsets[i] = 128 + (int)text.Length;
                byte[] s = Encoding.Unicode.GetBytes(strings[i]);
                text.Write(s, 0, s.Length);
            }
            // The first stream starts after the strings, rounded up to 4: VOLB's 32 characters
            // take 64 bytes, so its first event is at 192.
            int firstEvent = (int)((128 + text.Length + 3) / 4 * 4);
            byte[] header = new byte[firstEvent];
            Encoding.ASCII.GetBytes(type).CopyTo(header, 0);
            BitConverter.GetBytes((ushort)firstEvent).CopyTo(header, 8);
            header[10] = 14;                                    // OS id: Windows NT
            header[48] = 2;                                     // strings are Unicode
            // The block's own fields go in after the common defaults; the string addresses and the
            // checksum are written after them.
            fields(header);
            for (int i = 0; i < strings.Length; i++)
            {
                // A TAPE_ADDRESS is a 2-byte size in bytes, then a 2-byte offset.
                BitConverter.GetBytes((ushort)Encoding.Unicode.GetByteCount(strings[i])).CopyTo(header, addressAt[i]);
                BitConverter.GetBytes((ushort)offsets[i]).CopyTo(header, addressAt[i] + 2);
            }
            text.ToArray().CopyTo(header, 128);
            // The header checksum covers the first 25 words (bytes 0-49), so every header field
            // must be set before this line.
            BitConverter.GetBytes(Checksum(header, 25)).CopyTo(header, 50);
            ms.Write(header, 0, header.Length);
            foreach (byte[] s in streams)
            {
                ms.Write(s, 0, s.Length);
                // Each stream is padded with zeros to a 4-byte boundary, and the padding is not
                // counted in the stream's length.
                while (ms.Length % 4 != 0)
                {
                    ms.WriteByte(0);
                }
            }
            // used includes the SPAD header. It is rounded up to 512, plus one more 512 if that
            // leaves under 256 bytes. A 300-byte block gives used 322 and padded 512, and since
            // 190 < 256, 1024, so SPAD carries 702 bytes.
            long used = ms.Length - start + 22;
            long padded = (used + Flb - 1) / Flb * Flb;
            if (padded - used < 256)
            {
                padded += Flb;
            }
            // The next block then starts on the 512-byte boundary.
            byte[] spad = Stream("SPAD", new byte[padded - used]);
            ms.Write(spad, 0, spad.Length);
        }

        #endregion
    }
}
