/*
 * Builds index objects for a table from sysindexes, syscolumns and the page provider. GetIndex
 * reads an index's keys and root page through ReadKeys, loads the root page if there is one, and
 * wraps it. Ids of 1 and below become a ClusteredIndex over IndexPage2, and higher ids become a
 * HeapTableIndex over HeapPage. For secondary indexes it first builds index 1, and ReadKeys
 * likewise reads index 1's keys to map each key to its clustered key ordinal. The remaining
 * overrides list usable index ids and resolve key column names to column ids.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal sealed class IndexProvider : IndexFinder
{
    private readonly ISysTableStore sysTableStore;

    public IndexProvider(IPageProvider pageProvider, ISchemaProvider schemaProvider, ISysTableStore sysTableStore)
    {
        context = pageProvider;
        this.sysTableStore = sysTableStore;
        this.schemaProvider = schemaProvider;
    }

    public override IndexBase2 GetIndex(uint objectID, ushort indexID)
    {
        var rowsetId = new AllocationUnitId(indexID, objectID);

        PageId rootPage;
        bool isUnique;
        // Null means sysindexes has no row for this index, so no index is returned.
        var keys = ReadKeys(objectID, indexID, out rootPage, out isUnique);
        if (keys == null)
        {
            return null;
        }
        var schema = new RootIndex(rowsetId, isUnique, keys, true);
        var pageBuffer = new byte[8192];
        // An empty root leaves the buffer unread and produces an index with no pages.
        if (PageId.NotEqual(rootPage, PageId.Empty))
        {
            context.GetPage(rootPage, pageBuffer);
        }
        if (indexID > 1)
        {
            // Index 1 is fetched recursively; if it is missing or is not a ClusteredIndex, the
            // pages are treated as heap-based.
            var clusteredIndex = GetIndex(objectID, 1) as ClusteredIndex;
            if (PageId.NotEqual(rootPage, PageId.Empty))
            {
                var heapRoot = new HeapPage(rowsetId, pageBuffer, schema, context, clusteredIndex==null);
                return new HeapTableIndex(new IndexPage2[] {heapRoot}, schemaProvider.GetTableSchema(objectID), clusteredIndex);
            }
            return new HeapTableIndex(new IndexPage2[0], schemaProvider.GetTableSchema(objectID), clusteredIndex);
        }
        if (PageId.NotEqual(rootPage, PageId.Empty))
        {
            var indexRoot = new IndexPage2(rowsetId, pageBuffer, schema, context);
            return new ClusteredIndex(new IndexPage2[] {indexRoot}, schemaProvider.GetTableSchema(objectID), schema);
        }
        return new ClusteredIndex(new IndexPage2[0], schemaProvider.GetTableSchema(objectID), schema);
    }

    protected override ColumnBase[] GetKeys(uint objectID, ushort indexID)
    {
        PageId rootPage;
        bool isUnique;
        return ReadKeys(objectID, indexID, out rootPage, out isUnique);
    }

    private ColumnBase[] ReadKeys(uint objectID, ushort indexID, out PageId root, out bool isUnique)
    {
        // Ids 0 and 1 number their keys directly, while other indexes map their keys to clustered
        // key ordinals.
        var isBaseIndex = indexID <= 1;
        int keyCount;
        byte[] keyBytes;
        byte[] rootBytes;
        int status;
        using (var dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT keycnt, keys, root, status FROM sysindexes WHERE id=@objectID AND indid=@indexID";
            DataStoreBase.AddParameter(dbCommand, "@objectID", objectID);
            DataStoreBase.AddParameter(dbCommand, "@indexID", indexID);
            using (var dataReader = dbCommand.ExecuteReader())
            {
                if (!dataReader.Read())
                {
                    root = PageId.Empty;
                    isUnique = false;
                    return null;
                }
                keyCount = dataReader.GetInt32(0);
                // Each key descriptor takes 32 bytes in the keys column; for example, 3 keys read
                // 96 bytes.
                keyBytes = new byte[keyCount*32];
                dataReader.GetBytes(1, 0L, keyBytes, 0, keyBytes.Length);
                rootBytes = new byte[6];
                dataReader.GetBytes(2, 0L, rootBytes, 0, rootBytes.Length);
                root = new PageId(rootBytes, 0);
                status = dataReader.GetInt32(3);
            }
        }
        Dictionary<int, int> dictionary;
        if (!isBaseIndex)
        {
            dictionary = new Dictionary<int, int>();
            // Maps each clustered key's BaseColNum to its ordinal; Dictionary.Add throws if two
            // clustered keys share a BaseColNum.
            var baseKeys = GetKeys(objectID, 1);
            if (baseKeys != null)
            {
                foreach (var current in baseKeys)
                {
                    dictionary.Add(current.BaseColNum, current.BaseOrdKey);
                }
            }
            else
            {
                dictionary = null;
            }
        }
        else
        {
            dictionary = null;
        }
        var list = new List<ColumnBase>(keyCount);
        for (var i = 0; i < keyCount; i++)
        {
            var column = new SqlColumn(keyBytes, 32*i);
            int ordKey;
            // Base index keys get ordinals 1, 2, 3 in order. Secondary keys get the matching
            // clustered ordinal, or 0 when the column is not a clustered key, and with no
            // clustered keys they get their 0-based position. For example, clustered keys on
            // columns 7 and 3 give 7→1 and 3→2, so a secondary key on column 3 gets 2.
            if (isBaseIndex)
            {
                ordKey = i + 1;
            }
            else if (dictionary != null)
            {
                if (!dictionary.TryGetValue(column.BaseColNum, out ordKey))
                {
                    ordKey = 0;
                }
            }
            else
            {
                ordKey = i;
            }
            column.SetBaseOrdKey(ordKey);
            // ColNum is the 1-based position among all keys and is set before de-duplication, so
            // removals can leave gaps.
            column.ColNum = i + 1;
            list.Add(column);
        }

        // De-duplication runs unless the NoKeyDeDuplication setting reads "1".
        if (RegistrySettings2.ReadSetting("NoKeyDeDuplication", "0") != "1")
        {
            var toRemove = new List<ColumnBase>();
            for (var i = 0; i < keyCount; i++)
            {
                var outer = list[i];
                // Only variable-offset keys are compared; any later key with the same BaseColNum
                // is removed, and its DuplicateKey flag is ORed into the earlier key.
                if (outer.Xoffset < 0)
                {
                    for (var k = i + 1; k < keyCount; k++)
                    {
                        if (list[k].BaseColNum == outer.BaseColNum)
                        {
                            ((SqlColumn)outer).SetDuplicateKey(list[k].DuplicateKey || outer.DuplicateKey);
                            toRemove.Add(list[k]);
                        }
                    }
                }
                
            }
            if (toRemove.Count > 0)
            {
                Logger2.Instance.Log("Performing key de-duplication on index {0}:{1} - removing {2} keys", new object[] { objectID, indexID, toRemove.Count });
            }
            foreach (var key in toRemove)
            {
                list.Remove(key);
            }
        }

        // Status bit 2 marks the index as unique.
        isUnique = (status & 2) > 0;
        return list.ToArray();
    }

    protected override ushort[] GetIndexIDs(uint objectID)
    {
        var list = new List<ushort>();
        using (var dbCommand = sysTableStore.CreateCommand())
        {
            // Returns ids 1 to 250 in ascending order, skipping entries that are used only for
            // statistics.
            dbCommand.CommandText =
@"
SELECT  indid
FROM    sysindexes
WHERE   id = @objectID
        AND indid > 0
        AND indid <= 250
        AND ( status & ( 8192 * 1024 ) ) = 0 --ignore indexes that are exclusively used for statistics
ORDER BY indid
";
            DataStoreBase.AddParameter(dbCommand, "@objectID", objectID);
            using (var dataReader = dbCommand.ExecuteReader())
            {
                while (dataReader.Read())
                {

                    // indid is read as a 16-bit value and cast to ushort.
                    list.Add((ushort) dataReader.GetInt16(0));
                }
            }
        }
        return list.ToArray();
    }

    protected override void PopulateColumnIDs(uint objectID, KeyColumn[] keyCols)
    {
        // The lookup uses the default string comparer, so matching is case-sensitive, and a
        // repeated name in syscolumns makes Add throw.
        var dictionary = new Dictionary<string, int>(255);
        using (var dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT name, colid FROM syscolumns WHERE id=@objectID";
            DataStoreBase.AddParameter(dbCommand, "@objectID", objectID);
            using (var dataReader = dbCommand.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    dictionary.Add(dataReader.GetString(0), dataReader.GetInt32(1));
                }
            }
        }
        for (var i = 0; i < keyCols.Length; i++)
        {
            // Any key name that is not found aborts the call with an exception, while ids already
            // set on earlier keys stay in the array.
            if (dictionary.ContainsKey(keyCols[i].Name))
            {
                keyCols[i].ColumnId = dictionary[keyCols[i].Name];
            }
            else
            {
                throw new ApplicationException(string.Format("Unknown column name '{0}'", keyCols[i].Name));
            }
        }
    }
}
