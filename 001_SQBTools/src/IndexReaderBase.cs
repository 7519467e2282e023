/*
 * Reads index definitions from catalog queries supplied by an IIndexSqlProvider and turns them
 * into index objects over pages fetched from the page provider. GetIndex is the main path. It
 * reads the index's flags and rowset count, collects each allocation unit and its root page, and
 * gets the key columns through GetKeysForIndex. It then wraps each loaded root page in a page
 * object and builds a ClusteredIndex, or a HeapTableIndex when there are two rowsets. The abstract
 * methods let a derived class supply its own column and key lookups. The other helpers each drain
 * one reader into a list, array or dictionary.
 */
using System.Collections.Generic;
using System.Data;

internal abstract partial class IndexReaderBase : IndexFinder {
    protected IIndexSqlProvider sqlProvider;

    protected abstract ColumnBase[] GetFullKeysForClusteredIndex(uint objectID, ulong rowsetID);
    protected abstract BiDictionary<int, int> GetRowsetColumnsMap(ulong rowsetID);
    protected abstract int GetBaseMaxOrdKey(BiDictionary<int, int> baseOrdKeyToHobtColID, ulong baseRowsetID);
    protected abstract IndexRecord[] GetColumnsForIndex(ulong rowsetID, bool clusteredIndex);

    protected IndexReaderBase(IIndexSqlProvider provider) {
        sqlProvider = provider;
    }

    protected override ColumnBase[] GetKeys(uint objectID, ushort indexID) {
        System.Collections.Generic.List<ColumnBase> keys = new System.Collections.Generic.List<ColumnBase>();
        using (System.Data.IDataReader reader = sqlProvider.GetKeysReader(objectID, indexID))
        {
            while (reader.Read())
            {
                int colID = reader.GetInt32(0);
                int column = reader.GetInt32(1);
                int keyFlags = reader.GetInt32(2);

                // Each row gives colID, column and key flags. The 4 bit of the flags becomes the
                // descriptor's first argument: flags 5 pass true and flags 1 pass false.
                keys.Add(new KeyOrderDescriptor((keyFlags & 4) > 0, column, colID));
            }
        }
        return keys.ToArray();
    }

    protected ColumnBase[] GetKeysForIndex(uint objectID, ushort indexID, ulong rowsetID) {
        // Index IDs 2 and up take their keys from GetRowsetKeyColumns. IDs 0 and 1 use the full
        // clustered-index key list for the rowset.
        if (indexID >= 2) {
            return this.GetRowsetKeyColumns(objectID, indexID, rowsetID);
        }
        return this.GetFullKeysForClusteredIndex(objectID, rowsetID);
    }

    protected override ushort[] GetIndexIDs(uint objectID) {
        System.Collections.Generic.List<ushort> indexIDs = new System.Collections.Generic.List<ushort>();
        using (System.Data.IDataReader reader = sqlProvider.GetIndexIDsReader(objectID))
        {
            while (reader.Read())
            {
                // The ID is read as an int and narrowed to ushort.
                indexIDs.Add((ushort)reader.GetInt32(0));
            }
        }
        return indexIDs.ToArray();
    }

    protected override void PopulateColumnIDs(uint objectID, KeyColumn[] keyCols) {
        System.Collections.Generic.Dictionary<string, int> columnIDs = new System.Collections.Generic.Dictionary<string, int>();
        using (System.Data.IDataReader reader = sqlProvider.GetColumnIDsReader(objectID))
        {
            while (reader.Read())
            {
                // Dictionary.Add throws ArgumentException if the reader returns the same column
                // name twice.
                columnIDs.Add(reader.GetString(0), reader.GetInt32(1));
            }
        }
        for (int i = 0; i < keyCols.Length; i++)
        {
            // A key column whose name has no exact, case-sensitive match keeps the ColumnId it
            // already had.
            if (columnIDs.ContainsKey(keyCols[i].Name))
            {
                keyCols[i].ColumnId = columnIDs[keyCols[i].Name];
            }
        }
    }

    protected System.Collections.Generic.Dictionary<int, ulong> GetRowsetIdMap(uint objectID, ushort indexID) {
        System.Collections.Generic.Dictionary<int, ulong> rowsetIDs = new System.Collections.Generic.Dictionary<int, ulong>();

        using (System.Data.IDataReader reader = sqlProvider.GetRowsetIDsReader(objectID, indexID))
        {
            while (reader.Read())
            {
                // Maps the first column to the rowset ID. A repeated first-column value makes Add
                // throw.
                rowsetIDs.Add(reader.GetInt32(0), (ulong)reader.GetInt64(1));
            }
        }
        return rowsetIDs;
    }

    protected bool HasClusteredIndex(uint objectID) {
        return sqlProvider.GetHasClusteredIndex(objectID);
    }

    public override IndexBase2 GetIndex(uint objectID, ushort indexID) {
        int flags;
        int numRowsets;
        using (System.Data.IDataReader reader = sqlProvider.GetIndexReader1(objectID, indexID))
        {
            // No row for this index means there is no index, so null is returned.
            if (!reader.Read())
            {
                return null;
            }
            flags = reader.GetInt32(0);
            numRowsets = reader.GetInt32(1);
        }
        // The 8 bit of the flags marks the index unique.
        bool isUnique = (flags & 8) > 0;
        bool singleRowset;
        // Only one or two rowsets are handled. One yields a ClusteredIndex and two a
        // HeapTableIndex; any other count returns null.
        switch (numRowsets)
        {
            case 1:
                singleRowset = true;
                break;

            case 2:
                singleRowset = false;
                break;

            default:
                return null;
        }
        // The 128 flag stops the read with a disabled-index error before any page is loaded.
        if ((flags & 128) > 0)
        {
            throw new BackupReaderException(ZalriLio.BackupReader.Strings.ErrorIndexDisabled());
        }
        System.Collections.Generic.List<AllocationUnitId> allocUnits = new System.Collections.Generic.List<AllocationUnitId>();
        System.Collections.Generic.List<PageId> rootPages = new System.Collections.Generic.List<PageId>();
        byte[] rootBytes;
        using (System.Data.IDataReader dataReader = sqlProvider.GetIndexReader2(objectID, indexID))
        {
            // Each row adds its allocation unit from column 0 and its root page from the first 6
            // bytes of column 2. This keeps the two lists matched by position.
            while (dataReader.Read())
            {
                allocUnits.Add(new AllocationUnitId((ulong)dataReader.GetInt64(0)));
                rootBytes = new byte[6];
                dataReader.GetBytes(2, 0L, rootBytes, 0, rootBytes.Length);
                rootPages.Add(new PageId(rootBytes, 0));
            }
        }
        // The keys and both RootIndex objects are built from the first allocation unit only, so at
        // least one row must have come back. The two RootIndex objects differ only in their final
        // flag.
        ColumnBase[] keysForIndex = this.GetKeysForIndex(objectID, indexID, allocUnits[0].RawValue);
        RootIndex rootIndex = new RootIndex(allocUnits[0], isUnique, keysForIndex, true);
        RootIndex altRootIndex = new RootIndex(allocUnits[0], isUnique, keysForIndex, false);
        IndexBase[] pages = new IndexBase[allocUnits.Count];
        for (int i = 0; i < allocUnits.Count; i++)
        {
            // An entry whose root page is empty is left null in pages.
            if (!PageId.IsEqual(rootPages[i], PageId.Empty))
            {
                // A new 8192-byte buffer is made for each root page, so no two entries share one.
                byte[] buffer = new byte[8192];
                context.GetPage(rootPages[i], buffer);
                if (singleRowset)
                {
                    // With one rowset, the root page's header type picks the wrapper. An index
                    // page becomes an IndexPage2 with the alternate root index in both slots. A
                    // data page becomes an IndexPage using that allocation unit's schema. Any
                    // other type is logged and makes the whole call return null.
                    DataPageHeader header = PageReaderBase.ReadHeader(buffer);
                    switch (header.GetPageType())
                    {
                        case PageType.Index:
                            pages[i] = new IndexPage2(allocUnits[i], buffer, altRootIndex, altRootIndex, context);
                            break;

                        case PageType.Data:
                            pages[i] = new IndexPage(buffer, doc.GetHobtSchema(allocUnits[i]), null, context);
                            break;

                        default:
                            Logger2.Instance.Log("Unexpected page type ({0}) returned for index root ({1})", new object[]
					{
						header.GetPageType(),
						header.PageIdC
					});
                            return null;
                    }
                }
                else
                {
                    // With two rowsets, every root becomes a HeapPage tied to the first allocation
                    // unit. Its last argument is true when the object has no clustered index.
                    pages[i] = new HeapPage(allocUnits[0], buffer, rootIndex, altRootIndex, context, !this.HasClusteredIndex(objectID));
                }
            }
        }
        if (singleRowset)
        {
            // pages may hold null entries for allocation units whose root page was empty.
            return new ClusteredIndex(pages, doc.GetTableSchema(objectID), altRootIndex);
        }

        // The two-rowset case also loads index 1 of the same object. The result is null unless
        // that call returns a ClusteredIndex.
        ClusteredIndex clusteredIndex = GetIndex(objectID, 1) as ClusteredIndex;
        IndexPage2[] indexPages = new IndexPage2[pages.Length];
        for (int j = 0; j < indexPages.Length; j++)
        {
            // The as cast leaves an entry null when pages holds null or an object that is not an
            // IndexPage2.
            indexPages[j] = (pages[j] as IndexPage2);
        }
        return new HeapTableIndex(indexPages, doc.GetTableSchema(objectID), clusteredIndex);
    }
}
