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

    /// <summary>
    /// A null schema uses schema ID 4 with no lookup, and an empty string means dbo. Schemas are
    /// class 50 rows. A missing schema or object throws.
    /// </summary>
    public uint GetObjectID(string schema, string name) {
        int num;
        if (schema == null)
        {
            num = 4;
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
                    num = dataReader.GetInt32(0);
                }
            }
        }
        int result;
        using (System.Data.IDbCommand dbCommand2 = sysTableStore.CreateCommand())
        {
            dbCommand2.CommandText = "SELECT id FROM sysschobjs WHERE name=@name AND nsid=@schemaID;";
            DataStoreBase.AddParameter(dbCommand2, "@name", name);
            DataStoreBase.AddParameter(dbCommand2, "@schemaID", num);
            using (System.Data.IDataReader dataReader2 = dbCommand2.ExecuteReader())
            {
                if (!dataReader2.Read())
                {
                    throw new System.ApplicationException(string.Format("Couldn't locate object with name '{0}' in schema '{1}' (ID {2})", name, schema, num));
                }
                result = dataReader2.GetInt32(0);
            }
        }
        return (uint)result;
    }

    public AllocationUnitId GetAllocUnitID(uint objectID) {
        AllocationUnitId result;
        using (System.Data.IDbCommand dbCommand = sysTableStore.CreateCommand())
        {
            // idminor <= 1 matches either a heap or a clustered index. Only the type 1 allocation
            // unit is returned.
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

    /// <summary>
    /// Created once on first use. The store is cast with as, so a store of another type is passed
    /// as null.
    /// </summary>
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
