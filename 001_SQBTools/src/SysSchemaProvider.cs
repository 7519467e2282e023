/// <summary>
/// Answers schema questions from catalog queries on an ISysTableStore. Names resolve to IDs through
/// sysclsobjs and sysschobjs. A null schema uses ID 4 without a query, an empty schema becomes dbo,
/// and an unknown schema or object throws. GetTableSchema builds a CatalogRowsetSchema for each
/// base rowset and reads the columns from syscolpars. It maps rscolid-1 to hbcolid-1 from the first
/// rowset's sysrscols, skipping rscolid 0 and repeats. IndexProvider creates one SysIndexProvider
/// on first use and returns it afterwards.
/// </summary>
internal sealed class SysSchemaProvider : ISchemaProvider {
    private readonly IPageProvider pageProvider;

    private readonly ISysTableStore sysTableStore;

    private IndexFinder indexProvider;

    public SysSchemaProvider(IPageProvider pageProvider, ISysTableStore sysTableStore) {
        this.pageProvider = pageProvider;
        this.sysTableStore = sysTableStore;
    }

    public RowsetSchemaBase GetHobtSchema(AllocationUnitId rowsetID) {
        return new CatalogRowsetSchema(rowsetID, sysTableStore, this.pageProvider.DefaultCollationID);
    }

    public uint GetObjectID(string schema, string name) {
        int schemaId;
        if (schema == null)
        {
            schemaId = 4;
        }
        else
        {
            if (schema.Length == 0)
            {
                schema = "dbo";
            }
            using (System.Data.IDbCommand dbCommand = sysTableStore.CreateCommand())
            {
                dbCommand.CommandText = "SELECT id FROM sysclsobjs WHERE name=@name AND class=50;";
                DataStoreBase.AddParameter(dbCommand, "@name", schema);

                using (System.Data.IDataReader dataReader = dbCommand.ExecuteReader())
                {
                    if (!dataReader.Read())
                    {
                        throw new System.ApplicationException(string.Format("Couldn't locate schema with name '{0}'", schema));
                    }
                    schemaId = dataReader.GetInt32(0);
                }
            }
        }
        int result;
        using (System.Data.IDbCommand dbCommand2 = sysTableStore.CreateCommand())
        {
            dbCommand2.CommandText = "SELECT id FROM sysschobjs WHERE name=@name AND nsid=@schemaID;";
            DataStoreBase.AddParameter(dbCommand2, "@name", name);
            DataStoreBase.AddParameter(dbCommand2, "@schemaID", schemaId);
            using (System.Data.IDataReader dataReader2 = dbCommand2.ExecuteReader())
            {
                if (!dataReader2.Read())
                {
                    throw new System.ApplicationException(string.Format("Couldn't locate object with name '{0}' in schema '{1}' (ID {2})", name, schema, schemaId));
                }
                result = dataReader2.GetInt32(0);
            }
        }
        return (uint)result;
    }

    /// <summary>
    /// The table's columns come from syscolpars; its rowsets are the base rowsets (heap or
    /// clustered index, one per partition) in sysrowsets; sysrscols maps each column to its place
    /// in the rowset's records.
    /// </summary>
    public TableSchema GetTableSchema(uint objectID) {
        System.Collections.Generic.List<RowsetSchemaBase> hobts = new System.Collections.Generic.List<RowsetSchemaBase>();
        long firstRowsetId = 0;
        using (System.Data.IDbCommand dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT rowsetid FROM sysrowsets WHERE idmajor=@idmajor AND idminor<=1 ORDER BY rowsetid;";
            DataStoreBase.AddParameter(dbCommand, "@idmajor", objectID);
            using (System.Data.IDataReader dataReader = dbCommand.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    if (hobts.Count == 0)
                    {
                        firstRowsetId = dataReader.GetInt64(0);
                    }
                    hobts.Add(GetHobtSchema(new AllocationUnitId((ulong)dataReader.GetInt64(0))));
                }
            }
        }
        if (hobts.Count == 0)
        {
            throw new System.ArgumentException(string.Format("Couldn't locate object with ID {0}: it has no rowset", objectID));
        }
        System.Collections.Generic.List<ColumnBase2> columns = new System.Collections.Generic.List<ColumnBase2>();
        int maxColumn = 0;
        using (System.Data.IDbCommand dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT colid, name, xtype FROM syscolpars WHERE id=@id AND number=0 ORDER BY colid;";
            DataStoreBase.AddParameter(dbCommand, "@id", objectID);
            using (System.Data.IDataReader dataReader = dbCommand.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    int colId = dataReader.GetInt32(0);
                    columns.Add(new ColumnDescriptor2((ColumnType)dataReader.GetInt32(2), dataReader.GetString(1), colId));
                    maxColumn = System.Math.Max(maxColumn, colId);
                }
            }
        }
        System.Collections.Generic.Dictionary<int, int> columnToHobt = new System.Collections.Generic.Dictionary<int, int>();
        using (System.Data.IDbCommand dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT rscolid, hbcolid FROM sysrscols WHERE rsid=@rsid;";
            DataStoreBase.AddParameter(dbCommand, "@rsid", firstRowsetId);
            using (System.Data.IDataReader dataReader = dbCommand.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    int rsColId = dataReader.GetInt32(0);
                    if (rsColId > 0 && !columnToHobt.ContainsKey(rsColId - 1))
                    {
                        columnToHobt.Add(rsColId - 1, dataReader.GetInt32(1) - 1);
                    }
                }
            }
        }
        return new TableSchema(hobts.ToArray(), columns.ToArray(), columnToHobt, maxColumn);
    }

    public AllocationUnitId GetAllocUnitID(uint objectID) {
        AllocationUnitId result;
        using (System.Data.IDbCommand dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT auid FROM sysallocunits INNER JOIN sysrowsets ON sysrowsets.rowsetid = sysallocunits.ownerid WHERE idmajor=@idmajor AND idminor<=1 AND type=1;";
            DataStoreBase.AddParameter(dbCommand, "@idmajor", objectID);

            using (System.Data.IDataReader dataReader = dbCommand.ExecuteReader())
            {
                if (!dataReader.Read())
                {
                    throw new System.ArgumentException(string.Format("Cannot populate system table: no rowset matching ID {0}", objectID));
                }
                result = new AllocationUnitId((ulong)dataReader.GetInt64(0));
            }
        }
        return result;
    }

    public IndexFinder IndexProvider {
        get {
            if (indexProvider == null)
            {
                indexProvider = new SysIndexProvider(this.pageProvider, this, sysTableStore as SysTableStore);
            }

            return indexProvider;
        }
    }
}
