/*
 * Reads one page of an index tree whose records carry a child page pointer, and walks the tree
 * beneath it. The constructor parses the header and picks the leaf or internal schema by page
 * level. It then builds a page schema that appends a 6-byte pointer column, a step that also sets
 * pointerColumnIndex and, for heap-based indexes, rowIdColumn. The enumerators recurse through
 * child pages loaded from the page provider down to level 0. At the leaves they yield clustered
 * keys, row identifiers or the records themselves.
 */
using System;
using System.Collections.Generic;

internal sealed class HeapPage : IndexPage2
{
    /// <summary>
    /// When true, EnumerateRowIds is allowed and EnumerateClusteredKeys throws; when false, the
    /// reverse holds.
    /// </summary>
    private readonly bool heapBased;
    /// <summary>
    /// ColNum of the column that holds the row identifier, set by CreatePageSchema; it stays 0 when
    /// no column is found, and then EnumerateRowIds yields nothing at the leaf.
    /// </summary>
    private int rowIdColumn;

    /// <summary>
    /// Uses the same schema for both the leaf and the internal levels.
    /// </summary>
    public HeapPage(AllocationUnitId auID, byte[] bytes, RootIndex schema, IPageProvider pageProvider, bool basedOnHeap)
        : this(auID, bytes, schema, schema, pageProvider, basedOnHeap)
    {
    }

    public HeapPage(AllocationUnitId auID, byte[] bytes, RootIndex leafSchema, RootIndex intSchema, IPageProvider pageProvider, bool basedOnHeap)
    {
        // The header must be parsed first, because the level it sets chooses the schema below.
        ParseHeader(bytes);

        layout = auID;
        this.leafSchema = leafSchema;
        this.intSchema = intSchema;
        heapBased = basedOnHeap;

        var pageSchema = header.Level == 0 ? leafSchema : intSchema;
        this.pageProvider = pageProvider;

        // CreatePageSchema runs before records are loaded, because it sets pointerColumnIndex and
        // rowIdColumn.
        LoadLeafPages(bytes, CreatePageSchema(pageSchema, (int) header.Level));
    }

    public IEnumerable<IndexKey> EnumerateClusteredKeys(RootIndex clusteredIndexSchema)
    {
        if (IsRoot)
            throw new ApplicationException("Can't get clustered index keys on a clustered index!");

        if (heapBased)
            throw new ApplicationException("Can't get clustered index keys when non-clustered index is based on a heap");

        // Internal pages are not read for keys; the method recurses through each child down to
        // level 0 and yields leaf keys in record order.
        if (Level > 0)
        {
            foreach (var child in EnumerateChildPages())
            {
                foreach (var key in child.EnumerateClusteredKeys(clusteredIndexSchema))
                {
                    yield return key;
                }
            }
        }
        else
        {
            var keyOffsets = leafSchema.GetKeyOffsets();
            var keyColumns = leafSchema.GetKeyColumns(true);
            // Nullable flags come from the clustered index schema, while key offsets and columns
            // come from this index's leaf schema.
            var nullableFlags = clusteredIndexSchema.GetNullableFlags();

            foreach (var record in leafPages)
            {
                if (record == null)
                    continue;
                yield return new IndexKey(nullableFlags, keyOffsets, keyColumns, record);
            }
        }
    }

    private IEnumerable<HeapPage> EnumerateChildPages()
    {
        // One 8 KB buffer is refilled for each child, and each child is built from it before the
        // next GetPage call.
        var pageBuffer = new byte[8192];
        foreach (var record in leafPages)
        {
            if (record == null)
                continue;
            // The pointer column is the last appended column and is numbered from 1, hence the -1.
            var childPageId = new PageId(record.Values[pointerColumnIndex - 1].GetBytes(), 0);
            // Records whose pointer equals PageId.Empty are skipped rather than loaded.
            if (!PageId.NotEqual(childPageId, PageId.Empty))
                continue;
            pageProvider.GetPage(childPageId, pageBuffer);
            // Children receive both schemas and the heap flag, so each child chooses its own
            // schema by its own level.
            yield return new HeapPage(layout, pageBuffer, leafSchema, intSchema, pageProvider, heapBased);
        }
    }

    private RootIndex CreatePageSchema(RootIndex schema, int level)
    {
        var fixedColumns = new List<IColumn>(schema.FixedColumns);
        var variableColumns = new List<IColumn>(schema.VariableColumns);
        var baseKeyColumns = new List<IColumn>();

        var nonLeaf = level > 0;
        // The pointer starts where the furthest fixed column ends, with a minimum of 1; for
        // example, fixed columns at offset 4 with length 4 and at offset 8 with length 2 give a
        // pointerOffset of 10.
        var pointerOffset = 1;

        foreach (var column in fixedColumns)
        {
            var baseColumn = column as ColumnBase;
            // On internal pages of a schema with a hidden column, base-key columns are dropped and
            // do not count toward the pointer offset.
            if (schema.HasHiddenColumn && level > 0 && baseColumn != null && baseColumn.BaseKey)
            {
                baseKeyColumns.Add(column);
            }
            else if (pointerOffset < column.GetOffset(nonLeaf)+column.Length)
            {
                pointerOffset = column.GetOffset(nonLeaf)+column.Length;
            }
        }
        foreach (var column in baseKeyColumns)
        {
            fixedColumns.Remove(column);
        }
        // The list is reused for the variable columns once the fixed ones have been removed.
        baseKeyColumns.Clear();
        foreach (var column in variableColumns)
        {
            if (schema.HasHiddenColumn && level > 0)
            {
                var baseColumn = column as ColumnBase;
                if (baseColumn != null && baseColumn.BaseKey)
                {
                    baseKeyColumns.Add(column);
                }
            }
        }
        foreach (var column in baseKeyColumns)
        {
            variableColumns.Remove(column);
        }

        // The pointer column number follows all kept columns; for example, two fixed columns and
        // one variable column give column 4, which is read as Values[3].
        var columnCount = fixedColumns.Count + variableColumns.Count + 1;
        if (heapBased)
        {
            if (!schema.HasHiddenColumn || Level == 0)
            {
                if (fixedColumns.Count > 0)
                {
                    // The row identifier is taken from the last fixed column, or from the last
                    // variable column when there are no fixed columns.
                    rowIdColumn = fixedColumns[fixedColumns.Count - 1].ColNum;
                }
                else if (variableColumns.Count > 0)
                {
                    rowIdColumn = variableColumns[variableColumns.Count - 1].ColNum;
                }
            }
        }
        pointerColumnIndex = columnCount;
        // Added as a 6-byte binary fixed column at pointerOffset.
        fixedColumns.Add(new ColumnInfo(pointerColumnIndex, pointerOffset, 6, ColumnType.Binary, null));

        schema = new RootIndex(schema.RowsetId, schema.HasHiddenColumn, fixedColumns.ToArray(), variableColumns.ToArray(), pointerColumnIndex);

        return schema;
    }

    internal IEnumerable<RecordId> EnumerateRowIds()
    {
        if (!heapBased)
            throw new ApplicationException("Can't get heap table RowIDs when non-clustered index is based on a B-Tree");

        if (Level > 0)
        {
            foreach (var child in EnumerateChildPages())
            {
                foreach (var rowId in child.EnumerateRowIds())
                {
                    yield return rowId;
                }
            }
        }
        else if (rowIdColumn > 0)
        {
            foreach (var record in leafPages)
            {
                if (record == null)
                    continue;
                // Row identifier bytes are read from the 1-based rowIdColumn value.
                yield return new RecordId(record.Values[rowIdColumn - 1].GetBytes(), 0);
            }
        }
    }

    internal int RowIdColumn
    {
        get { return rowIdColumn; }
    }

    internal RootIndex LeafSchema
    {
        get { return leafSchema; }
    }

    internal IEnumerable<DataRecord> EnumerateRecords()
    {
        if (Level > 0)
        {
            foreach (var child in EnumerateChildPages())
            {
                foreach (var childRecord in child.EnumerateRecords())
                {
                    yield return childRecord;
                }
            }
        }
        else
        {
            // Unlike the other enumerations, null entries in leafPages are yielded as they are.
            var records = leafPages;
            for (var recordIndex = 0; recordIndex < records.Length; recordIndex++)
            {
                var leafRecord = records[recordIndex];
                yield return leafRecord;
            }
        }
    }
}
