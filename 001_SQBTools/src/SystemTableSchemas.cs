#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;

#endregion

/// <summary>
/// Loads the system catalog tables of a backup into the local store, bootstrapping from
/// sysallocunits and then using the loaded catalog to find the remaining tables.
/// </summary>
internal class SystemCatalogLoader2 : DataStoreBase
{
    private int _indexCounter = 0;

    public SystemCatalogLoader2()
    {
        OpenConnection();
    }

    protected override AllocationRowProvider GetRowProvider(IPageProvider pageProvider)
    {
        // The true argument is passed for every catalog table this loader reads.
        return new AllocationRowProvider(pageProvider, true);
    }

    /// <summary>
    /// Lighter path: only the database properties table is built, yet both flags are set, so
    /// callers treat the store as ready without the catalog tables.
    /// </summary>
    public override void InitialiseMetaInformation(IPageProvider pageProvider, IProgressTracker tracker)
    {
        tracker.SetStatus(0);

        Populate_DbConfigurationFromPage(pageProvider);

        tracker.SetStatus(100);

        isBootstrapped = true;
        isInitialised = true;
    }

    public override void Initialise(IPageProvider pageProvider, IProgressTracker tracker)
    {
        ISchemaProvider schemaProvider = new SchemaProvider(pageProvider, this);
        AllocationRowProvider rowProvider = GetRowProvider(pageProvider);

        tracker.SetStatus(0);
        int progress = 0;

        // sysallocunits has to come first because every later first IAM is looked up in it through
        // FirstIAM_For_Owner.
        PageId allocUnitsFirstIam = AllocUnitsSchema.FindFirstIam(pageProvider);
        AllocUnitsSchema allocUnitsStore = new AllocUnitsSchema(allocUnitsFirstIam);
        CreateSysTable("sysallocunits", (IEnumerable<IColumnInfo>)allocUnitsStore.Columns, rowProvider.GetTableRowsFromIAM(allocUnitsStore.RowsetId, new TableSchema(allocUnitsStore), null));
        // The ownerid index serves the FirstIAM_For_Owner lookups that follow.
        PopulateTable_Index("sysallocunits", "ownerid");

        // There are 19 progress steps in all, six bootstrap tables and thirteen map-driven ones;
        // the percentage uses integer division, so after step 1 it reads 5.
        tracker.SetStatus((++progress * 100) / 19);

        // The first IAM comes from the sysallocunits rows loaded above; if no row matches,
        // PageId.Empty is passed on.
        RowsetsSchema rowsetsStore = new RowsetsSchema(FirstIAM_For_Owner(RowsetsSchema.RowsetsAllocUnitId));
        CreateSysTable("sysrowsets", (IEnumerable<IColumnInfo>)rowsetsStore.Columns, rowProvider.GetTableRowsFromIAM(rowsetsStore.RowsetId, new TableSchema(rowsetsStore), null));
        PopulateTable_Index("sysrowsets", "rowsetid");
        PopulateTable_Index("sysrowsets", "idmajor");

        tracker.SetStatus((++progress * 100) / 19);

        RowsetColumnsSchema rowsetColumnsStore = new RowsetColumnsSchema(FirstIAM_For_Owner(RowsetColumnsSchema.RowsetColumnsAllocUnitId));
        CreateSysTable("sysrowsetcolumns", (IEnumerable<IColumnInfo>)rowsetColumnsStore.Columns, rowProvider.GetTableRowsFromIAM(rowsetColumnsStore.RowsetId, new TableSchema(rowsetColumnsStore), null));
        PopulateTable_Index("sysrowsetcolumns", "rowsetid");

        tracker.SetStatus((++progress * 100) / 19);

        HobtColumnsSchema hobtColumnsStore = new HobtColumnsSchema(FirstIAM_For_Owner(HobtColumnsSchema.HobtColumnsAllocUnitId));
        CreateSysTable("syshobtcolumns", (IEnumerable<IColumnInfo>)hobtColumnsStore.Columns, rowProvider.GetTableRowsFromIAM(hobtColumnsStore.RowsetId, new TableSchema(hobtColumnsStore), null));
        PopulateTable_Index("syshobtcolumns", "hobtid");

        tracker.SetStatus((++progress * 100) / 19);

        // sysschobjs and syscolpars have to be loaded before the map-driven tables, because
        // SchemaProvider resolves names and columns from them.
        SchemaObjectsSchema sysschobjsStore = new SchemaObjectsSchema(FirstIAM_For_Owner(SchemaObjectsSchema.SchemaObjectsAllocUnitId));
        CreateSysTable("sysschobjs", (IEnumerable<IColumnInfo>)sysschobjsStore.Columns, rowProvider.GetTableRowsFromIAM(sysschobjsStore.RowsetId, new TableSchema(sysschobjsStore), null));
        PopulateTable_Index("sysschobjs", "id");

        tracker.SetStatus((++progress * 100) / 19);

        ColumnParamsSchema syscolparsStore = new ColumnParamsSchema(FirstIAM_For_Owner(ColumnParamsSchema.ColumnParamsAllocUnitId));
        CreateSysTable("syscolpars", (IEnumerable<IColumnInfo>)syscolparsStore.Columns, rowProvider.GetTableRowsFromIAM(syscolparsStore.RowsetId, new TableSchema(syscolparsStore), null));
        PopulateTable_Index("syscolpars", "id");

        tracker.SetStatus((++progress * 100) / 19);

        // Set before the map-driven loads, since schema lookups need a bootstrapped store.
        isBootstrapped = true;

        // use the sysschobjs ID's to populate
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysclsobjs", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysscalartypes", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysfiles1", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("syshobts", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysserefs", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysnsobjs", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("systypedsubobjs", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysidxstats", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysiscols", schemaProvider, rowProvider);
        PopulateTable_Index("sysiscols", "idmajor");
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysowners", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysprivs", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("syssingleobjrefs", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);
        PopulateTable_HardcodedSchema_FromSystableSchemaMap("sysxprops", schemaProvider, rowProvider);
        tracker.SetStatus((++progress * 100) / 19);

        //sort out sysdbcfg
        Populate_DbConfigurationFromPage(pageProvider);

        //done with the system tables
        isInitialised = true;
    }

    /// <summary>
    /// Builds the single-row database properties table from the page at file 1, page 9.
    /// </summary>
    private void Populate_DbConfigurationFromPage(IPageProvider pageProvider)
    {
        // CollationID int
        // FullTextEnabled bool

        using (IDbCommand cmd = sqLiteConnection.CreateCommand())
        {
            cmd.CommandText = "CREATE TABLE " + PropertyKeys.DbPropertiesKey() + "(CollationID int, FullTextEnabled boolean)";
            cmd.ExecuteNonQuery();
        }

        byte[] buffer = new byte[8192];
        pageProvider.GetPage(new PageId(9, 1), buffer);

        AllocationUnitId allocUnitId;
        PageReaderBase.ReadHeader(buffer, out allocUnitId);

        // The flag byte lies at 403 plus the short stored in the last two bytes of the page, bit
        // 32; a set bit is stored in the FullTextEnabled column.
        const int offsetNotThere = 403;

        bool databaseEnabledForStandardCompression = (buffer[offsetNotThere + BitConverter.ToInt16(buffer, 8190)] & 32)
                                                  > 0;

        using (IDbCommand cmd = sqLiteConnection.CreateCommand())
        {
            cmd.CommandText = "INSERT INTO " + PropertyKeys.DbPropertiesKey() + " VALUES(@collationID,@fullTextEnabled)";

            AddParameter(cmd, "@collationID", pageProvider.DefaultCollationID);
            AddParameter(cmd, "@fullTextEnabled", databaseEnabledForStandardCompression);
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// The counter makes index names unique per loader, for example the first call gives
    /// sysallocunits_0 on sysallocunits(ownerid).
    /// </summary>
    private void PopulateTable_Index(string tableName, string columnToIndex)
    {
        const string insertSQL = "CREATE INDEX {1}_{0} ON {1} ({2});";
        var sql = string.Format(insertSQL, _indexCounter++, tableName, columnToIndex);
        using (IDbCommand cmd = sqLiteConnection.CreateCommand())
        {
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Only the first hobt of the resolved schema is read; a zero id from the lookup is not checked
    /// here.
    /// </summary>
    private void PopulateTable_HardcodedSchema_FromSystableSchemaMap(string tableName, ISchemaProvider schemaProvider, AllocationRowProvider rowProvider)
    {
        uint id = schemaProvider.GetObjectID(null, tableName);

        TableSchema schema = schemaProvider.GetTableSchema(id);
        CreateSysTable(tableName, (IEnumerable<IColumnInfo>)schema.Columns, rowProvider.GetTableRowsFromIAM(schema.Hobts[0].RowsetId, schema, null));
    }

    /// <summary>
    /// Gets the FirstIAM for the given owner. Uses the sysAllocUnits table.
    /// You must populate the sysallocunits table before using this method, or it will always return PageId.Empty.
    /// </summary>
    private PageId FirstIAM_For_Owner(AllocationUnitId ownerId)
    {
        PageId firstIam;
        byte[] iamBytes;
        using (IDbCommand cmd = sqLiteConnection.CreateCommand())
        {
            cmd.CommandText = "SELECT pgfirstiam FROM sysallocunits WHERE ownerid=@auID;";
            AddParameter(cmd, "@auID", ownerId.RawValue);
            using (IDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    return PageId.Empty;

                // get FirstIAM
                iamBytes = new byte[6];
                r.GetBytes(0, 0, iamBytes, 0, iamBytes.Length);
                firstIam = new PageId(iamBytes, 0);
            }
        }

        return firstIam;
    }
}

/// <summary>
/// Column description built from a type, a name and a column number.
/// </summary>
internal class ColumnDescriptor2 : ColumnBase2, IColumnInfo
{
    private readonly string _name;
    private readonly int _colNum;

    public ColumnDescriptor2(ColumnType xtype, string name, int colNum)
    {
        _xType = xtype;
        _name = name;
        _colNum = colNum;
    }

    public override ColumnType Xtype
    {
        get { return _xType; }
    }

    public override string Name
    {
        get { return _name; }
    }

    public override int ColNum
    {
        get { return _colNum; }
    }
}
