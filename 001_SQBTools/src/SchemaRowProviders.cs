/*
 * Builds a copy of the database's system catalog in a store it can query with SQL, reading each
 * table's rows straight from the data pages, and supplies the types that describe and query that
 * copy. SystemCatalogLoader.Initialise loads sysindexes first and uses it to find syscolumns'
 * first IAM page. Only after both are stored does it ask a LegacySchemaProvider for the schemas of
 * sysobjects and the remaining tables. Every table's rows come from AllocationRowProvider, which
 * walks a chain of IAM pages, reads each page listed and yields its rows. HobtSchema and
 * SystemQueriesReader then query the stored catalog to describe rowsets and columns, and
 * IndexRecord, StoredColumnDescriptor and KeyOrderDescriptor carry the resulting metadata.
 */
using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Loads the system catalog tables straight from the database pages.
/// Used when bootstrapping schema data.
/// </summary>
internal class SystemCatalogLoader : DataStoreBase
{
    /// <summary>
    /// Suffix for generated index names. It grows by one on every CreateIndex call on this
    /// instance, whatever the table, so no two names collide.
    /// </summary>
    private int indexCounter;

    /// <summary>
    /// OpenConnection runs at construction, so every command issued later in this class runs after
    /// it.
    /// </summary>
    public SystemCatalogLoader()
    {
        OpenConnection();
    }

    /// <summary>
    /// careAboutAllocation is false here, so pages listed in an IAM chain are read even when their
    /// header names a different allocation unit.
    /// </summary>
    protected override AllocationRowProvider GetRowProvider(IPageProvider pageProvider)
    {
        return new AllocationRowProvider(pageProvider, false);
    }

    /// <summary>
    /// Initialises the meta information for this schema.
    /// </summary>
    /// <param name="pageProvider"></param>
    /// <param name="tracker"></param>
    public override void InitialiseMetaInformation(IPageProvider pageProvider, IProgressTracker tracker)
    {
        // This is the lighter path: only the database-properties table is built and no system
        // tables are copied, yet both isBootstrapped and isInitialised end true.
        tracker.SetStatus(0);
        // Create the storage for the database properties.
        CreateMetaInformationStore(pageProvider);
        tracker.SetStatus(100);
        this.isBootstrapped = true;
        this.isInitialised = true;
    }

    /// <summary>
    /// Initialises this schema. In this case, it gets the information from the sysindexes table
    /// </summary>
    public override void Initialise(IPageProvider pageProvider, IProgressTracker tracker)
    {
        // The schema provider is handed this loader. It is first asked for a schema only in Part
        // 3, after sysindexes and syscolumns are in the store.
        ISchemaProvider schemaProvider = new LegacySchemaProvider(pageProvider, this);
        AllocationRowProvider rowProvider = GetRowProvider(pageProvider);
        tracker.SetStatus(0);
        // i counts progress steps and each status is (i * 50) / 12 in integer maths. The first
        // step reports 4 (50 / 12) and the 24th reports exactly 100 (1200 / 12). Tables that get
        // no index add an extra i += 1, so each table still uses two steps.
        int i = 0;


        #region Part 1: Get sysindexes, not compressed order, not PK-ifed
        // sysindexes can't yet be described from the catalog, so its first IAM page is found
        // directly from the pages and its rows are read with the fixed IndexesSchema.
        PageId sysindexesFirstIam = IndexesSchema.FindFirstIam(pageProvider);
        RowsetSchemaBase indexesSchema = new IndexesSchema(sysindexesFirstIam);
        // The allocation unit ID pairs 1 with the object ID, the same pattern AddTableDirect uses;
        // here the object ID is 2.
        CreateSysTable("sysindexes", indexesSchema.Columns, rowProvider.GetTableRowsFromIAM(new AllocationUnitId(1, 2), new TableSchema(indexesSchema), null));
        tracker.SetStatus((++i * 50) / 12);
        // Indexed on id because GetFirstIAMFromSysindexes, called next, filters sysindexes by id.
        CreateIndex("sysindexes", "id");
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 2: Get syscolumns, not compressed order, not PK-ifed
        // syscolumns' first IAM page is looked up in the sysindexes copy just stored, so Part 1
        // must finish first.
        RowsetSchemaBase columnsSchema = new ColumnsSchema(GetFirstIAMFromSysindexes(3));
        CreateSysTable("syscolumns", columnsSchema.Columns, rowProvider.GetTableRowsFromIAM(new AllocationUnitId(1, 3), new TableSchema(columnsSchema), null));
        tracker.SetStatus((++i * 50) / 12);
        CreateIndex("syscolumns", "id");
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 3: Get the sysobjects data

        // Raised only once sysindexes and syscolumns are in the store, and just before the schema
        // provider is first asked for a table schema.
        this.isBootstrapped = true;

        // From here on, table schemas come from the catalog copy rather than from fixed schema
        // classes; sysobjects is read as object 1.
        TableSchema sysobjectsSchema = schemaProvider.GetTableSchema(1);
        CreateSysTable("sysobjects", sysobjectsSchema.Columns, rowProvider.GetTableRowsFromIAM(new AllocationUnitId(1, 1), sysobjectsSchema, null));

        tracker.SetStatus((++i * 50) / 12);
        CreateIndex("sysobjects", "id");
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 4: Handle systypes
        AddTableDirect("systypes", schemaProvider, rowProvider);
        tracker.SetStatus((++i * 50) / 12);
        CreateIndex("systypes", "xusertype");
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 5: Handle syscomments
        AddTableDirect("syscomments", schemaProvider, rowProvider);
        // systypes was indexed but syscomments is not, so the skipped index step is counted here
        // to keep progress on the 24-step scale.
        i += 1;
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 6: Handle syspermissions
        AddTableDirect("syspermissions", schemaProvider, rowProvider);
        i += 1;
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 7: Handle sysusers
        AddTableDirect("sysusers", schemaProvider, rowProvider);
        tracker.SetStatus((++i * 50) / 12);
        CreateIndex("sysusers", "uid");
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 8: Handle the simple ones
        AddTableDirect("sysdepends", schemaProvider, rowProvider);
        i += 1;
        tracker.SetStatus((++i * 50) / 12);
        AddTableDirect("sysreferences", schemaProvider, rowProvider);
        i += 1;
        tracker.SetStatus((++i * 50) / 12);
        AddTableDirect("sysfulltextcatalogs", schemaProvider, rowProvider);
        i += 1;
        tracker.SetStatus((++i * 50) / 12);
        AddTableDirect("sysfulltextnotify", schemaProvider, rowProvider);
        i += 1;
        tracker.SetStatus((++i * 50) / 12);
        AddTableDirect("sysfilegroups", schemaProvider, rowProvider);
        i += 1;
        tracker.SetStatus((++i * 50) / 12);
        #endregion
        #region Part 9: Store the database properties
        // This runs the same CREATE TABLE as InitialiseMetaInformation. The two paths are
        // therefore alternatives for one store, not steps to run one after the other.
        CreateMetaInformationStore(pageProvider);
        #endregion
        // isInitialised is set only here, after every part has finished.
        this.isInitialised = true;

    }
    #region Helper methods
    /// <summary>
    /// Creates the properties table named by PropertyKeys.DbPropertiesKey and writes one row to it.
    /// The row holds the page provider's default collation and a full-text flag read from one fixed
    /// page.
    /// </summary>
    private void CreateMetaInformationStore(IPageProvider pageProvider)
    {
        // Make a table
        using (IDbCommand command = sqLiteConnection.CreateCommand())
        {
            command.CommandText = "CREATE TABLE " + PropertyKeys.DbPropertiesKey + "(CollationID int, FullTextEnabled boolean)";
            command.ExecuteNonQuery();
        }

        // One 8192-byte buffer holds a single page; page (9, 1) is read into it.
        byte[] pageData = new byte[8192];
        pageProvider.GetPage(new PageId(9, 1), pageData);
        AllocationUnitId pageRowsetId;

        PageReaderBase.ReadHeader(pageData, out pageRowsetId);

        // The flag is bit 0x20 of the byte found at 403 plus the 16-bit value stored in the page's
        // last two bytes (offset 8190). For example, if that value is 96, byte 499 is tested.
        bool fullTextEnabled = (pageData[403 + BitConverter.ToInt16(pageData, 8190)] & 32) > 0;

        // Put in our data
        using (IDbCommand command = sqLiteConnection.CreateCommand())
        {
            // Values go in as parameters; only the table name is concatenated into the SQL.
            command.CommandText = "INSERT INTO " + PropertyKeys.DbPropertiesKey + " VALUES(@collationID,@fullTextEnabled)";
            AddParameter(command, "@collationID", pageProvider.DefaultCollationID);
            AddParameter(command, "@fullTextEnabled", fullTextEnabled);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Looks up the table's object ID by name, fetches its schema and copies its rows from
    /// allocation unit (1, id). It adds no index; Initialise calls CreateIndex separately where one
    /// is wanted.
    /// </summary>
    private void AddTableDirect(string tableName, ISchemaProvider schemaProvider, AllocationRowProvider rowProvider)
    {
        // Get the table ID
        uint id = schemaProvider.GetObjectID(null, tableName);
        // Columns for this table
        TableSchema tableSchema = schemaProvider.GetTableSchema(id);
        // Add it
        CreateSysTable(tableName, tableSchema.Columns, rowProvider.GetTableRowsFromIAM(new AllocationUnitId(1, id), tableSchema, null));

    }

    private void CreateIndex(string tableName, string columnNames)
    {
        // {0} is the counter, {1} the table and {2} the column list. CreateIndex("sysusers",
        // "uid") is the fifth call in Initialise, so it runs CREATE INDEX sysusers_4 ON sysusers
        // (uid);.
        string commandText = "CREATE INDEX {1}_{0} ON {1} ({2});";
        // columnNames is inserted verbatim, so several columns can be passed as one
        // comma-separated string.
        string command = String.Format(commandText, indexCounter++, tableName, columnNames);
        using (IDbCommand idc = sqLiteConnection.CreateCommand())
        {
            idc.CommandText = command;
            idc.ExecuteNonQuery();
        }
    }




    /// <summary>
    /// Gets the first IAM from the sysindexes table for a particular object ID
    /// </summary>
    /// <param name="objectID"></param>
    /// <returns></returns>
    private PageId GetFirstIAMFromSysindexes(int objectID)
    {
        using (IDbCommand command = sqLiteConnection.CreateCommand())
        {
            // indid < 2 keeps the rows with indid 0 or 1. If several match, only the first row the
            // reader returns is used.
            command.CommandText = "SELECT FirstIAM FROM sysindexes WHERE id=@objectID AND indid < 2;";
            AddParameter(command, "@objectID", objectID);
            using (IDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    // No row gives PageId.Empty, the value GetHobtRowsFromIAM checks before
                    // returning no rows.
                    return PageId.Empty;
                }

                // Only the first 6 bytes of the stored FirstIAM value are copied and parsed as a
                // PageId.
                byte[] buffer = new byte[6];
                reader.GetBytes(0, 0, buffer, 0, buffer.Length);
                return new PageId(buffer, 0);
            }
        }
    }
    #endregion
}

/// <summary>
/// A row of index metadata read from the system tables.
/// </summary>
internal class IndexRecord
{
    /// <summary>
    /// The fields serve two layouts. The IDataRecord constructor fills them with index-row values,
    /// while FromRowsetColumn reuses them for column values such as type, length, precision, scale
    /// and collation, so a field's meaning depends on which path built the record.
    /// </summary>
    public ulong hobtId;
    public int objectId;
    public int status;
    public int rootPage;
    public int fillFactor;
    public int indexType;
    public byte keyFlag;
    public byte uniqueFlag;
    public int keyId;
    public int dataSpace;
    public int lobDataSpace;
    public byte flagsA;
    public byte flagsB;
    public int refCount;
    public int columnCount;
    public int sortOrder;

    /// <summary>
    /// Leaves every field at its default, including sortOrder 0; FromRowsetColumn fills the fields
    /// afterwards.
    /// </summary>
    public IndexRecord()
    {
    }

    public IndexRecord(IDataRecord record)
    {
        // Ordinals 0 to 14 are read by position, so the query feeding this constructor must return
        // its columns in exactly this order.
        hobtId = (ulong)record.GetInt64(0);
        objectId = record.GetInt32(1);
        status = record.GetInt32(2);
        rootPage = record.GetInt32(3);
        fillFactor = record.GetInt32(4);
        indexType = record.GetInt32(5);
        keyFlag = record.GetByte(6);
        uniqueFlag = record.GetByte(7);
        // A null key becomes 0. A string value is treated as a collation name and converted to an
        // ID through SqlCollationCatalog, and any other value is read as an int.
        if (record.IsDBNull(8))
        {
            keyId = 0;
        }
        else
        {
            keyId = record[8].GetType() == typeof(string)
                ? SqlCollationCatalog.GetCollationId(record.GetString(8), 9)
                : record.GetInt32(8);
        }
        dataSpace = record.GetInt32(9);
        lobDataSpace = record.GetInt32(10);
        // Ordinal 11 fills flagsB and ordinal 12 fills flagsA.
        flagsB = record.GetByte(11);
        flagsA = record.GetByte(12);
        refCount = record.GetInt32(13);
        columnCount = record.GetInt32(14);
        // -1 marks a record built from an index row, which carries no sort order; FromRowsetColumn
        // sets it from ordkey instead.
        sortOrder = -1;
    }

    /// <summary>
    /// A rowset column from the SQLite copy of sysrscols (hobtid, hobtcolumnid, status, ordkey,
    /// offset, bitpos, nullbit, maxinrowlen, typeinfo, collationid), in the fields the live query
    /// fills. Offsets, bit positions and null bits hold the leaf value in the low and the internal
    /// value in the high half; the type info holds the type and its length, precision or scale.
    /// </summary>
    internal static IndexRecord FromRowsetColumn(IDataRecord record, DefaultTypeInfo[] defaultTypeInformation)
    {
        IndexRecord column = new IndexRecord();
        column.hobtId = (ulong)record.GetInt64(0);
        column.objectId = record.GetInt32(1);
        column.status = record.GetInt32(2);
        column.rootPage = record.GetInt32(3);
        int offset = record.GetInt32(4);
        // The casts to short sign-extend each half. 0x00080004 gives dataSpace 4 and lobDataSpace
        // 8, while a low half of 0xFFFF gives -1.
        column.dataSpace = (short)(offset & 0xFFFF);
        column.lobDataSpace = (short)(offset >> 16);
        int bitPos = record.GetInt32(5);
        // Bits above the second byte of bitpos are discarded.
        column.flagsA = (byte)(bitPos & 0xFF);
        column.flagsB = (byte)((bitPos >> 8) & 0xFF);
        int nullBit = record.GetInt32(6);
        // Both null-bit halves are masked to 16 bits, so refCount and columnCount are never
        // negative, unlike the offset halves above.
        column.refCount = nullBit & 0xFFFF;
        column.columnCount = (nullBit >> 16) & 0xFFFF;
        column.sortOrder = record.GetInt32(7);
        int typeInfo = record.GetInt32(8);
        int xtype = typeInfo & 0xFF;
        // fillFactor carries the type code, which is the low byte of typeInfo.
        column.fillFactor = xtype;
        // The type code indexes defaultTypeInformation directly, so a non-null array needs an
        // entry for every code that can appear (0 to 255). A null array or a null entry leaves
        // length, precision and scale at 0 unless a case below sets them.
        DefaultTypeInfo defaults = defaultTypeInformation == null ? null : defaultTypeInformation[xtype];
        // From here, indexType holds the length, keyFlag the precision and uniqueFlag the scale.
        column.indexType = defaults == null ? 0 : defaults.Length;
        column.keyFlag = defaults == null ? (byte)0 : defaults.Precision;
        column.uniqueFlag = defaults == null ? (byte)0 : defaults.Scale;
        switch ((ColumnType)xtype)
        {
            case ColumnType.Decimal:
            case ColumnType.Numeric:
                // Precision is byte 1 and scale is byte 2 of typeInfo, and the length follows from
                // precision. Precision 5 gives 5 bytes, 18 gives 9, 28 gives 13 and 38 gives 17.
                column.keyFlag = (byte)((typeInfo >> 8) & 0xFF);
                column.uniqueFlag = (byte)((typeInfo >> 16) & 0xFF);
                column.indexType = column.keyFlag <= 9 ? 5 : column.keyFlag <= 19 ? 9 : column.keyFlag <= 28 ? 13 : 17;
                break;
            case ColumnType.Time:
            case ColumnType.DateTime2:
            case ColumnType.DateTimeOffset:
                // Only the scale is stored, in byte 1. The base length is 3 bytes for scale up to
                // 2, 4 for scale up to 4 and 5 above that, plus 3 for DateTime2 and 5 for
                // DateTimeOffset. So scale 7 gives Time 5, DateTime2 8 and DateTimeOffset 10.
                column.uniqueFlag = (byte)((typeInfo >> 8) & 0xFF);
                int timeLength = column.uniqueFlag <= 2 ? 3 : column.uniqueFlag <= 4 ? 4 : 5;
                column.indexType = timeLength + ((ColumnType)xtype == ColumnType.Time ? 0 : 3) + ((ColumnType)xtype == ColumnType.DateTimeOffset ? 2 : 0);
                break;
            case ColumnType.Char:
            case ColumnType.VarChar:
            case ColumnType.NChar:
            case ColumnType.NVarChar:
            case ColumnType.Binary:
            case ColumnType.VarBinary:
                // Bytes 1 and 2 of typeInfo hold the declared length, for example 50 for a 50-byte
                // column, and 0xFFFF becomes -1. Types not listed keep the values from the
                // defaults table.
                int length = (typeInfo >> 8) & 0xFFFF;
                column.indexType = length == 0xFFFF ? -1 : length;
                break;
        }
        // keyId carries the collation ID, or 0 when the value is null.
        column.keyId = record.IsDBNull(9) ? 0 : record.GetInt32(9);
        return column;
    }
}

/// <summary>
/// The schema of a HoBT, read from the syshobtcolumns and sysallocunits tables.
/// </summary>
internal sealed class HobtSchema : RowsetSchemaBase
{
    private readonly IColumn[] fixedColumns;
    private readonly IColumn[] variableColumns;
    private readonly int columnCount;

    public HobtSchema(AllocationUnitId rowsetID, ISysTableStore sysTableStore, int defaultCollationID)
    {
        // Two queries build the schema: column metadata from syshobtcolumns for this HoBT, then
        // the first IAM page and allocation unit ID from sysallocunits. Both go through the
        // store's commands rather than the data pages.
        List<IColumn> fixedList = new List<IColumn>();
        List<IColumn> variableList = new List<IColumn>();
        using (IDbCommand command = sysTableStore.CreateCommand())
        {
            // ORDER BY keeps both column arrays in ascending column ID order.
            command.CommandText = @"SELECT hobtcolumnid, offsetleaf, length, xtype, prec, scale, bitposleaf, nullbitleaf, collationid
                                FROM syshobtcolumns 
                                WHERE hobtID=@hobtID ORDER BY hobtcolumnid;";
            DataStoreBase.AddParameter(command, "@hobtID", rowsetID.RawValue);
            using (IDataReader reader = command.ExecuteReader())
            {
                columnCount = 0;
                while (reader.Read())
                {
                    int columnId = reader.GetInt32(0);
                    int offsetLeaf = reader.GetInt32(1);
                    int length = reader.GetInt32(2);
                    int xtype = reader.GetInt32(3);
                    byte precision = reader.GetByte(4);
                    byte scale = reader.GetByte(5);
                    byte bitPosLeaf = reader.GetByte(6);
                    int nullBitLeaf = reader.GetInt32(7);
                    int collationId;
                    // A null collation falls back to the database default collation passed in.
                    if (!reader.IsDBNull(8))
                    {
                        collationId = reader.GetInt32(8);
                    }
                    else
                    {
                        collationId = defaultCollationID;
                    }
                    ColumnInfo column = new ColumnInfo(columnId, offsetLeaf, length, xtype, null, precision, scale, bitPosLeaf, nullBitLeaf, collationId, -1);
                    // columnCount tracks the highest column ID seen, not the number of rows read.
                    if (column.ColumnId > columnCount)
                    {
                        columnCount = column.ColumnId;
                    }
                    // Columns with a positive Xoffset are fixed and those with a negative one are
                    // variable. A column with Xoffset 0 goes into neither array, but its ID still
                    // counts toward columnCount.
                    if (column.Xoffset > 0)
                    {
                        fixedList.Add(column);
                    }
                    else if (column.Xoffset < 0)
                    {
                        // A variable column with ID 0 sets hasHiddenColumn. IDs then start at 0,
                        // so one is added to the count: IDs 0, 1 and 2 give a count of 3.
                        if (column.ColumnId == 0)
                        {
                            hasHiddenColumn = true;
                        }
                        variableList.Add(column);
                    }
                }
                if (hasHiddenColumn)
                {
                    columnCount = columnCount + 1;
                }
            }
        }
        fixedColumns = fixedList.ToArray();
        variableColumns = variableList.ToArray();
        using (IDbCommand command = sysTableStore.CreateCommand())
        {
            // Only rows of type 1 owned by this HoBT are considered, and the first match is used.
            command.CommandText = "SELECT pgfirstiam, auid FROM sysallocunits WHERE ownerid=@ownerID AND type=1";
            DataStoreBase.AddParameter(command, "@ownerID", rowsetID.RawValue);
            using (IDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    // A HoBT without such a row fails construction with an ApplicationException.
                    throw new ApplicationException(string.Format("Couldn't locate entry for HoBT {0} in allocations table", rowsetID));
                }
                byte[] buffer = new byte[6];
                reader.GetBytes(0, 0, buffer, 0, buffer.Length);
                FirstIam = new PageId(buffer, 0);
                // RowsetId is set from this row's auid, not from the rowsetID argument.
                RowsetId = new AllocationUnitId((ulong)reader.GetInt64(1));
            }
        }
    }

    public override IColumn[] FixedColumns
    {
        get { return fixedColumns; }
    }

    public override IColumn[] VariableColumns
    {
        get { return variableColumns; }
    }

    public override IColumn[] SparseColumns
    {
        // Returns a new empty array on each call; this schema never reports sparse columns.
        get { return new IColumn[0]; }
    }

    public override int ColumnCount
    {
        get { return columnCount; }
    }
}

/// <summary>
/// A column of a system rowset, described by its stored metadata
/// </summary>
internal sealed class StoredColumnDescriptor : ColumnBase
{
    /// <summary>
    /// _compressed, _nullBitPosition and _xOffset are set only through their property setters; the
    /// constructor leaves all three at their defaults.
    /// </summary>
    private bool _compressed;
    private Int32 _colNum;
    private Int32 _baseTableColNum;
    private Int32 _baseHobtIDColNum;
    private Int32 _offsetInt;
    private Int32 _offsetLeaf;
    private Int32 _length;
    private bool _baseKey;
    private bool _descending;
    private bool _duplicateKey;
    private ColumnType _xtype;
    private Int32 _nullBitPosInternal;
    private Int32 _nullBitPosLeaf;
    private byte _bitPosInternal;
    private byte _bitPosLeaf;
    private byte _precision;
    private byte _scale;
    private Int32 _nullBitPosition;

    Int32 _xOffset;
    Int32 _collationId;

    Int32 _baseOrdKey;
    Int32 _maxInRowLength;

	/// <summary>Creates new instance from specified arguments</summary>
    public StoredColumnDescriptor(
        Int32 colNum, Int32 baseTableColNum, Int32 baseHobtColNum,
        Int32 offsetLeaf, Int32 offsetInt, Int32 length,
        bool baseKey, bool descending, bool duplicateKey,
        ColumnType xtype, 
        Int32 nullBitLeaf, Int32 nullBitInt,
        byte precision, byte scale,
        byte bitPosLeaf, byte bitPosInt,
        Int32 collationId,
        Int32 baseOrdKey, Int32 maxInRowLength
    )
    {
        // The constructor takes leaf before internal for offsets, null bits and bit positions;
        // nullBitInt and bitPosInt fill the internal fields.
        _colNum = colNum;
        _baseTableColNum = baseTableColNum;
        _baseHobtIDColNum = baseHobtColNum;
        _offsetLeaf = offsetLeaf;
        _offsetInt = offsetInt;
        _length = length;
        _baseKey = baseKey;
        _descending = descending;
        _duplicateKey = duplicateKey;
        _xtype = xtype;
        _nullBitPosInternal = nullBitInt;
        _nullBitPosLeaf = nullBitLeaf;
        _precision = precision;
        _scale = scale;
        _bitPosInternal = bitPosInt;
        _bitPosLeaf = bitPosLeaf;
        _collationId = collationId;
        _baseOrdKey = baseOrdKey;
        _maxInRowLength = maxInRowLength;
    }
    #region Easy members
    /// <summary>
    /// Property that returns the maximum in-row length for this column, or -1 if this value is
    /// either not stored in the metadata or is not applicable
    /// </summary>
    public override int MaxInRowLength
    {
        get
        {
            return _maxInRowLength;
        }
    }

    public override bool RowCompressed
    {
        get
        {
            return _compressed;
        }
        set
        {
            _compressed = value;
        }
    }

    /// <summary>
    /// The copy gets every constructor value plus Xoffset. RowCompressed and NullBitPosition start
    /// at false and 0 on the copy.
    /// </summary>
    public override ColumnBase Clone()
    {
        // Make a new instance
        StoredColumnDescriptor colentry = new StoredColumnDescriptor(
            _colNum, _baseTableColNum, _baseHobtIDColNum,
            _offsetLeaf, _offsetInt, _length,
            _baseKey, _descending, _duplicateKey,
            _xtype,
            _nullBitPosLeaf, _nullBitPosInternal,
            _precision, _scale,
            _bitPosLeaf, _bitPosInternal,
            _collationId,
            _baseOrdKey, _maxInRowLength);
        colentry._xOffset = _xOffset;
        return colentry;
    }



    public override int BaseColNum
    {
        // Returns the base table column number; the base HoBT column number is a separate field.
        get { return _baseTableColNum; }
    }
    public override bool BaseKey
    {
        get { return _baseKey; }
    }

    public override bool Descending
    {
        get { return _descending; }
    }

    public override bool DuplicateKey
    {
        get { return _duplicateKey; }
    }

    #endregion

    #region Normal Column stuff

    public override int ColNum
    {
        get
        {
            return _colNum;
        }
        set
        {
            _colNum = value;
        }
    }

    public override int Xoffset
    {
        get
        {
            return _xOffset;
        }
        set
        {
            _xOffset = value;
        }
    }

    public override ColumnBase2 TableColumn
    {
        get { throw new NotSupportedException("The method or operation is not implemented."); }
    }
    #endregion

    #region Column Metadata stuff

    public override int Length
    {
        get
        {
            return _length;
        }
    }

    public override int OffsetLeaf
    {
        get
        {
            return _offsetLeaf;
        }
    }

    public override int OffsetInt
    {
        get
        {
            return _offsetInt;
        }
    }

    public override int GetOffset(bool leaf)
    {
        // false selects the internal offset and true the leaf offset.
        if (!leaf) 
             return OffsetInt;
        else
            return OffsetLeaf;
    }
    public override ColumnType Xtype
    {
        get
        {
            return _xtype;
        }
    }
    
    public override byte Precision
    {
        get
        {
            return _precision;
        }
    }

    public override byte Scale
    {
        get
        {
            return _scale;
        }
    }

    public override byte BitPos
    {
        get
        {
            // Reports the internal bit position, not the leaf one.
            return _bitPosInternal;
        }
    }

    public override int NullBitPosition
    {
        get
        {
            // Independent of NullBitPosLeaf and NullBitPosInt: it starts at 0 and changes only
            // through the setter.
            return _nullBitPosition;
        }
        set
        {
            _nullBitPosition = value;
        }
    }

    public override int NullBitPosLeaf
    {
        get
        {
            return _nullBitPosLeaf;
        }
    }
    public override int NullBitPosInt
    {
        get
        {
            return _nullBitPosInternal;
        }
    }
    public override int CollationID
    {
        get
        {
            return _collationId;
        }
    }

    public override int BaseOrdKey
    {
        get
        {
            return _baseOrdKey;
        }
    }
    public override string Name
    {
        get { throw new NotSupportedException("The method or operation is not implemented."); }
    }


    #endregion
}
/// <summary>
/// A dummy table column - one that doesn't appear in data and stands in for another column.
/// Used when returning the properly-ordered sorting fields (to avoid duplicate fields)
/// </summary>
internal sealed class KeyOrderDescriptor : ColumnBase
{
    /// <summary>
    /// Only the sort direction, the column number and the base column number are held.
    /// </summary>
    private bool _descending;
    private Int32 _colNum;

    private Int32 _baseColNum;


    #region Easy members
    /// <summary>
    /// Property that returns the maximum in-row length for this column, or -1 if this value is
    /// either not stored in the metadata or is not applicable
    /// </summary>
    public override int MaxInRowLength
    {
        get { return -1; }
    }
    public override bool RowCompressed
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
        set
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
    public override int BaseColNum
    {
        get
        {
            return _baseColNum;
        }
    }

    public override bool BaseKey
    {
        get { return false; }
    }

    public override bool Descending
    {
        get { return _descending; }
    }

    public override bool DuplicateKey
    {
        get { return false; }
    }
    #endregion

    #region "Normal" column stuff

    public override int ColNum
    {
        get
        {
            return _colNum;
        }
        set
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override int NullBitPosition
    {
        get
        {
            // The null bit position is reported as the column number itself.
            return ColNum;
        }
        set
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override int Xoffset
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
        set
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
    public override ColumnBase2 TableColumn
    {
        get { throw new Exception("The method or operation is not implemented."); }
    }
    #endregion

    #region metadata hooks
    public override int Length
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override ColumnType Xtype
    {
        get { throw new Exception("The method or operation is not implemented."); }
    }
    public override string Name
    {
        get { throw new Exception("The method or operation is not implemented."); }
    }


    public override int OffsetLeaf
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override int OffsetInt
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override int GetOffset(bool leaf)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public KeyOrderDescriptor(bool descending, int colNum, int baseColNum)
    {
        // All three values are fixed at construction, since the ColNum setter throws.
        _descending = descending;
        _colNum = colNum;
        _baseColNum = baseColNum;
    }
    public override ColumnBase Clone()
    {
        // Copies the three held values into a new instance.
        return new KeyOrderDescriptor(Descending, ColNum, BaseColNum);
    }

    public override byte Precision
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override byte Scale
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override byte BitPos
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override int NullBitPosLeaf
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }


    public override int NullBitPosInt
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override int CollationID
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public override int BaseOrdKey
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    #endregion
}

/// <summary>
/// Runs the index metadata queries against the loaded system tables.
/// </summary>
internal sealed class SystemQueriesReader : IIndexSqlProvider2005
{
    ISysTableStore _sysTableStore;
    internal SystemQueriesReader(ISysTableStore sysTableStore)
    {
        // Every query method creates its command from this store and returns an open reader. The
        // caller owns that reader and must dispose it.
        _sysTableStore = sysTableStore;
    }

    #region sysiscols and syshobtcolumns queries
    /// <summary>
    /// Returns the rows of the sysiscols table for an object. The returned reader contains columns in
    /// the order subid, status, tinyprop1, intprop
    /// </summary>
    /// <param name="objectID">The object ID</param>
    /// <returns></returns>
    public IDataReader GetFullKeysForClusteredReader1(uint objectID)
    {
        using (IDbCommand command = _sysTableStore.CreateCommand())
        {
            // idminor is fixed at 1, so only that minor ID's rows for the object are returned.
            command.CommandText =
                "SELECT subid, status, tinyprop1, intprop " +
                "FROM sysiscols " +
                "WHERE idmajor=@idMajor AND idminor=@idMinor;";
            DataStoreBase.AddParameter(command, "@idMajor", objectID);
            DataStoreBase.AddParameter(command, "@idMinor", 1);
            return command.ExecuteReader();
        }
    }
    /// <summary>
    /// Gets the key columns of a HoBT from the syshobtcolumns table
    /// </summary>
    /// <param name="rowsetID">The HoBT ID</param>
    /// <returns></returns>
    public IDataReader GetFullKeysForClusteredReader2(ulong rowsetID)
    {
        using (IDbCommand command = _sysTableStore.CreateCommand())
        {
            // Only columns with a non-zero ordkey are returned, and with no ORDER BY their order
            // is whatever the store yields. Ordinals run from hobtid at 0 to nullbitint at 14.
            command.CommandText = @"SELECT 
                    h.hobtid, 
                    h.hobtcolumnid, 
                    h.status, 
                    h.ordkey, 
                    h.xtype, 
                    h.length, 
                    h.prec, 
	                h.scale, 
                    h.collationid, 
                    h.offsetleaf, 
                    h.offsetint, 
                    h.bitposleaf, 
	                h.bitposint, 
                    h.nullbitleaf, 
                    h.nullbitint
                  FROM syshobtcolumns h
                  WHERE h.hobtid=@hobtID AND h.ordkey!=0";
            DataStoreBase.AddParameter(command, "@hobtID", rowsetID);
            return command.ExecuteReader();
        }
    }

    /// <summary>
    /// Gets the ordkey and columnid from the syshobtcolumns table
    /// </summary>
    /// <param name="rowsetID"></param>
    public IDataReader GetBaseMaxOrdKeyReader(ulong rowsetID)
    {
        using (IDbCommand command = _sysTableStore.CreateCommand())
        {
            // Returns every column's ordkey and ID. No maximum is computed here, so the caller
            // must scan the rows for it.
            command.CommandText = @"
                        SELECT 
                            h.ordkey, 
                            h.hobtcolumnid 
                        FROM syshobtcolumns h
                        WHERE h.hobtid=@hobtid;";

            DataStoreBase.AddParameter(command, "@hobtid", rowsetID);

            return command.ExecuteReader();
        }
    }

    public IDataReader GetRowsetColumnsMap(ulong rowsetID)
    {
        using (IDbCommand command = _sysTableStore.CreateCommand())
        {
            // One row per rowset column, giving the HoBT column it maps to.
            command.CommandText =
                "SELECT rowsetcolid, hobtcolid FROM sysrowsetcolumns WHERE rowsetid=@rowsetID;";
            DataStoreBase.AddParameter(command, "@rowsetID", rowsetID);
            return command.ExecuteReader();
        }
    }
    #endregion

    public IDataReader GetColumnsForIndexReader(ulong rowsetID)
    {
        // Return the column metadata with bit positions, offsets and null bit indications.
        using (IDbCommand command = _sysTableStore.CreateCommand())
        {
            // Same column list and ordinals as GetFullKeysForClusteredReader2, but covers all
            // columns, key or not, ordered by column ID.
            command.CommandText = @"SELECT 
                        h.hobtid, 
                        h.hobtcolumnid, 
                        h.status, 
                        h.ordkey, 
                        h.xtype, 
                        h.length, 
                        h.prec, 
	                    h.scale, 
                        h.collationid, 
                        h.offsetleaf, 
                        h.offsetint, 
                        h.bitposleaf, 
	                    h.bitposint, 
                        h.nullbitleaf, 
                        h.nullbitint
				  FROM syshobtcolumns h
                  WHERE h.hobtid=@hobtID
				  ORDER BY h.hobtcolumnid;";
            DataStoreBase.AddParameter(command, "@hobtID", rowsetID);
            return command.ExecuteReader();
        }
    }
}

/// <summary>
/// Reads the rows of a HoBT by following its chain of IAM pages.
/// </summary>
internal sealed class AllocationRowProvider : IamRowReader
{
    /// <summary>
    /// When true, pages whose header names another allocation unit are skipped.
    /// </summary>
    private bool careAboutAllocation;

    public AllocationRowProvider(IPageProvider pageProvider, bool careAboutAllocation)
        : base(pageProvider)
    {
        this.careAboutAllocation = careAboutAllocation;
    }

    public override IEnumerable<Record> GetHobtRowsFromIAM(AllocationUnitId auID, RowsetSchemaBase schema, IEnumerable<IColumn> columns)
    {
        // This is an iterator: nothing runs, and neither check below throws, until the caller
        // starts enumerating.
        if (schema.IsPopulated)
        {
            throw new ApplicationException("HoBT " + auID + " is virtual - can't get rows");
        }
        // No first IAM page means an empty HoBT, so the sequence ends with no rows.
        if (schema.FirstIam == PageId.Empty)
        {
            yield break;
        }

        // One buffer is shared by every page read, IAM and data alike, so its contents change on
        // each GetPage call.
        byte[] pageBuffer = new byte[8192];
        bool pageLoaded = pageProvider.GetPage(schema.FirstIam, pageBuffer);
        PfsPageLocator pageReader = new PfsPageLocator(pageProvider);
        IamPage iamChain = new IamPage(auID, pageBuffer, pageReader);
        // Pages are read in the order the current IAM page lists them. A page is skipped without
        // error if it fails to load, belongs to another allocation unit while careAboutAllocation
        // is set, or isn't a valid IndexPage.
        while (iamChain != null)
        {
            foreach (PageId pageId in iamChain.EnumeratePages())
            {
                pageLoaded = pageProvider.GetPage(pageId, pageBuffer);
                if (!pageLoaded)
                {
                    continue;
                }
                AllocationUnitId pageRowsetId;
                PageReaderBase.ReadHeader(pageBuffer, out pageRowsetId);
                // The header's allocation unit ID matters only when careAboutAllocation is true.
                if (pageRowsetId != auID && careAboutAllocation)
                {
                    continue;
                }
                IndexPage allocPage = new IndexPage(pageBuffer, schema, pageProvider);
                if (!allocPage.IsValid)
                {
                    continue;
                }
                foreach (Record currentRow in allocPage.EnumerateRows())
                {
                    yield return currentRow;
                }
            }

            // Once the listed pages are done, the page exposed as HeaderPage is loaded as the next
            // IAM page; Empty ends the walk.
            PageId nextIamPage = iamChain.HeaderPage;
            if (nextIamPage != PageId.Empty)
            {
                pageLoaded = pageProvider.GetPage(nextIamPage, pageBuffer);
                iamChain = new IamPage(auID, pageBuffer, pageReader);
            }
            else
            {
                iamChain = null;
            }
        }
    }

    public override IEnumerable<TableRow> GetTableRowsFromIAM(AllocationUnitId auID, TableSchema schema, IEnumerable<IColumn> columns)
    {
        // Only single-HoBT schemas are read. Like the checks in GetHobtRowsFromIAM, this one runs
        // when enumeration begins, not at the call.
        if (schema.Hobts.Length > 1)
        {
            throw new ApplicationException("Multiple partitions in schema for object ID " + auID.ObjectId + " - not supported in GetTableRowsFromIAM()");
        }
        RowsetSchemaBase hobtSchema = schema.Hobts[0];
        foreach (Record currentHobt in GetHobtRowsFromIAM(auID, hobtSchema, columns))
        {
            // Each HoBT record is wrapped, together with the table schema, as a TableRow2.
            yield return new TableRow2(schema, currentHobt);
        }
    }
}
