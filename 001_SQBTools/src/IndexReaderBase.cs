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

    /// <summary>
    /// Each reader row becomes one key descriptor, in reader order. Bit 4 of the key flags sets the
    /// first constructor argument.
    /// </summary>
    protected override ColumnBase[] GetKeys(uint objectID, ushort indexID) {
        System.Collections.Generic.List<ColumnBase> list = new System.Collections.Generic.List<ColumnBase>();
        using (System.Data.IDataReader reader = sqlProvider.GetKeysReader(objectID, indexID))
        {
            while (reader.Read())
            {
                int colID = reader.GetInt32(0);
                int column = reader.GetInt32(1);
                int keyFlags = reader.GetInt32(2);

                list.Add(new KeyOrderDescriptor((keyFlags & 4) > 0, column, colID));
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Index IDs 0 and 1 take the full clustered-key path for the rowset. IDs of 2 and above use
    /// the other lookup.
    /// </summary>
    protected ColumnBase[] GetKeysForIndex(uint objectID, ushort indexID, ulong rowsetID) {
        if (indexID >= 2) {
            return this.GetRowsetKeyColumns(objectID, indexID, rowsetID);
        }
        return this.GetFullKeysForClusteredIndex(objectID, rowsetID);
    }

    protected override ushort[] GetIndexIDs(uint objectID) {
        System.Collections.Generic.List<ushort> list = new System.Collections.Generic.List<ushort>();
        using (System.Data.IDataReader reader = sqlProvider.GetIndexIDsReader(objectID))
        {
            while (reader.Read())
            {
                list.Add((ushort)reader.GetInt32(0));
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Key columns are matched to IDs by name. A key column whose name is not returned keeps its
    /// current ID. A repeated name from the reader makes Dictionary.Add throw.
    /// </summary>
    protected override void PopulateColumnIDs(uint objectID, KeyColumn[] keyCols) {
        System.Collections.Generic.Dictionary<string, int> dictionary = new System.Collections.Generic.Dictionary<string, int>();
        using (System.Data.IDataReader reader = sqlProvider.GetColumnIDsReader(objectID))
        {
            while (reader.Read())
            {
                dictionary.Add(reader.GetString(0), reader.GetInt32(1));
            }
        }
        for (int i = 0; i < keyCols.Length; i++)
        {
            if (dictionary.ContainsKey(keyCols[i].Name))
            {
                keyCols[i].ColumnId = dictionary[keyCols[i].Name];
            }
        }
    }

    /// <summary>
    /// The map is keyed by the first reader column, so a repeated key throws ArgumentException.
    /// </summary>
    protected System.Collections.Generic.Dictionary<int, ulong> GetRowsetIdMap(uint objectID, ushort indexID) {
        System.Collections.Generic.Dictionary<int, ulong> dictionary = new System.Collections.Generic.Dictionary<int, ulong>();

        using (System.Data.IDataReader reader = sqlProvider.GetRowsetIDsReader(objectID, indexID))
        {
            while (reader.Read())
            {
                dictionary.Add(reader.GetInt32(0), (ulong)reader.GetInt64(1));
            }
        }
        return dictionary;
    }

    protected bool HasClusteredIndex(uint objectID) {
        return sqlProvider.GetHasClusteredIndex(objectID);
    }

    /// <summary>
    /// Returns null when there is no index row or the rowset count is neither 1 nor 2. Throws when
    /// the index is flagged disabled.
    /// </summary>
    public override IndexBase2 GetIndex(uint objectID, ushort indexID) {
        int iD;
        int numRowsets;
        using (System.Data.IDataReader reader = sqlProvider.GetIndexReader1(objectID, indexID))
        {
            if (!reader.Read())
            {
                return null;
            }
            iD = reader.GetInt32(0);
            numRowsets = reader.GetInt32(1);
        }
        // Bit 8 of the flags marks a unique index and bit 128 a disabled one.
        bool isUnique = (iD & 8) > 0;
        bool singleRowset;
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
        if ((iD & 128) > 0)
        {
            throw new BackupReaderException(ZalriLio.BackupReader.Strings.ErrorIndexDisabled());
        }
        // These two lists stay parallel: entry i of each comes from the same reader row.
        System.Collections.Generic.List<AllocationUnitId> list = new System.Collections.Generic.List<AllocationUnitId>();
        System.Collections.Generic.List<PageId> list2 = new System.Collections.Generic.List<PageId>();
        byte[] array;
        using (System.Data.IDataReader dataReader = sqlProvider.GetIndexReader2(objectID, indexID))
        {
            while (dataReader.Read())
            {
                list.Add(new AllocationUnitId((ulong)dataReader.GetInt64(0)));
                // The root page ID is read as 6 bytes from column 2.
                array = new byte[6];
                dataReader.GetBytes(2, 0L, array, 0, array.Length);
                list2.Add(new PageId(array, 0));
            }
        }
        // Keys and both root descriptors come from the first allocation unit only, so at least one
        // row must have been read above.
        ColumnBase[] keysForIndex = this.GetKeysForIndex(objectID, indexID, list[0].RawValue);
        RootIndex rootIndex = new RootIndex(list[0], isUnique, keysForIndex, true);
        // This descriptor differs from rootIndex only in its last flag. The single-rowset path
        // passes it for both root arguments.
        RootIndex altRootIndex = new RootIndex(list[0], isUnique, keysForIndex, false);
        IndexBase[] array2 = new IndexBase[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            // An entry whose root page is empty is left null in array2.
            if (!PageId.IsEqual(list2[i], PageId.Empty))
            {
                // One buffer per root page, sized to the 8192-byte page.
                byte[] array3 = new byte[8192];
                context.GetPage(list2[i], array3);
                if (singleRowset)
                {
                    DataPageHeader header = PageReaderBase.ReadHeader(array3);
                    switch (header.GetPageType())
                    {
                        case PageType.Index:
                            array2[i] = new IndexPage2(list[i], array3, altRootIndex, altRootIndex, context);
                            break;

                        case PageType.Data:
                            array2[i] = new IndexPage(array3, doc.GetHobtSchema(list[i]), null, context);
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
                    // In the two-rowset case every page is built on the first allocation unit and
                    // told whether the table has no clustered index.
                    array2[i] = new HeapPage(list[0], array3, rootIndex, altRootIndex, context, !this.HasClusteredIndex(objectID));
                }
            }
        }
        if (singleRowset)
        {
            return new ClusteredIndex(array2, doc.GetTableSchema(objectID), altRootIndex);
        }

        // Looks up index 1 recursively. The result is null if that lookup returns anything other
        // than a ClusteredIndex.
        ClusteredIndex clusteredIndex = GetIndex(objectID, 1) as ClusteredIndex;
        IndexPage2[] array4 = new IndexPage2[array2.Length];
        for (int j = 0; j < array4.Length; j++)
        {
            // Entries that are not IndexPage2, including empty roots, become null through the as
            // cast.
            array4[j] = (array2[j] as IndexPage2);
        }
        return new HeapTableIndex(array4, doc.GetTableSchema(objectID), clusteredIndex);
    }
}
