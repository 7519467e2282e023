/*
 * Implements IndexReaderBase's abstract column lookups using the queries of an
 * IIndexSqlProvider2008. The base class's provider handles keys, index IDs and root pages. The
 * shorter constructor sets up both providers over one ISysTableStore. Index column lists come from
 * GetColumnsForIndex, which reads rowset columns through the provider. It resolves type defaults
 * from a 256-entry table that is loaded once and then reused.
 */
using System.Collections.Generic;
using System.Data;

internal class SysIndexProvider : IndexReaderBase {
    private DefaultTypeInfo[] defaultTypeInfos;

    private readonly IIndexSqlProvider2008 sqlProvider2008;

    public SysIndexProvider(IPageProvider pageProvider, ISchemaProvider schemaProvider, ISysTableStore sysTableStore) : this(new SystemCatalogReader(sysTableStore), new Sql2008IndexSqlProvider(sysTableStore), pageProvider, schemaProvider) {
        context = pageProvider;
        doc = schemaProvider;
    }

    public SysIndexProvider(IIndexSqlProvider indexSQLProvider, IIndexSqlProvider2008 indexSQLProvider2008, IPageProvider pageProvider, ISchemaProvider schemaProvider) : base(indexSQLProvider) {
        sqlProvider2008 = indexSQLProvider2008;
        context = pageProvider;
        doc = schemaProvider;
    }

    /// <summary>
    /// The key columns of the clustered rowset, in column order.
    /// </summary>
    protected override ColumnBase[] GetFullKeysForClusteredIndex(uint objectID, ulong rowsetID) {
        // The keys come from GetColumnsForIndex with the clustered filter, so only records with a
        // nonzero rootPage are kept.
        return ToKeyColumns(GetColumnsForIndex(rowsetID, true));
    }

    protected override BiDictionary<int, int> GetRowsetColumnsMap(ulong rowsetID) {
        BiDictionary<int, int> map = new BiDictionary<int, int>();
        using (System.Data.IDataReader dataReader = sqlProvider2008.GetRowsetColumnsReader(rowsetID))
        {
            while (dataReader.Read())
            {
                // Maps rscolid to hbcolid for every column of the rowset.
                map.Add(dataReader.GetInt32(0), dataReader.GetInt32(1));
            }
        }
        return map;
    }

    protected override int GetBaseMaxOrdKey(BiDictionary<int, int> baseOrdKeyToHobtColID, ulong baseRowsetID) {
        int maxOrdKey = 0;
        using (System.Data.IDataReader dataReader = sqlProvider2008.GetBaseMaxOrdKeyReader(baseRowsetID))
        {
            while (dataReader.Read())
            {
                int ordKey = dataReader.GetInt32(0);
                // Only positive ordkeys enter the map, but every row counts toward the maximum.
                // Ordkeys 0, 2, 1 add entries for 2 and 1 and return 2; with no positive ordkey
                // the result is 0.
                if (ordKey > 0)
                {
                    baseOrdKeyToHobtColID.Add(ordKey, dataReader.GetInt32(1));
                }
                if (ordKey > maxOrdKey)
                {
                    maxOrdKey = ordKey;
                }
            }
        }
        return maxOrdKey;
    }

    internal DefaultTypeInfo[] DefaultTypeInfos {
        get {
            if (defaultTypeInfos == null)
            {
                // The array is indexed directly by the xtype byte, and a type with no row leaves
                // its slot null. It is loaded once, on first access.
                defaultTypeInfos = new DefaultTypeInfo[256];
                using (System.Data.IDataReader dataReader = sqlProvider2008.DefaultTypeInformationReader())
                {
                    while (dataReader.Read())
                    {
                        byte typeId = dataReader.GetByte(0);
                        defaultTypeInfos[(int)typeId] = new DefaultTypeInfo();
                        defaultTypeInfos[(int)typeId].Length = dataReader.GetInt16(1);
                        defaultTypeInfos[(int)typeId].Precision = dataReader.GetByte(2);
                        defaultTypeInfos[(int)typeId].Scale = dataReader.GetByte(3);
                    }
                }
            }
            return defaultTypeInfos;
        }
    }

    protected override IndexRecord[] GetColumnsForIndex(ulong rowsetID, bool clusteredIndex) {
        List<IndexRecord> records = new List<IndexRecord>(10);
        DefaultTypeInfo[] typeInfos = DefaultTypeInfos;
        using (System.Data.IDataReader dataReader = sqlProvider2008.GetColumnsForIndexReader(rowsetID))
        {
            while (dataReader.Read())
            {
                IndexRecord hobtColumn = sqlProvider2008.GetHobtColumn(dataReader, typeInfos);
                // For a clustered index, only records with a nonzero rootPage are kept; for any
                // other index, every record is kept.
                if (hobtColumn.rootPage != 0 || !clusteredIndex)
                {
                    records.Add(hobtColumn);
                }
            }
        }
        return records.ToArray();
    }
}
