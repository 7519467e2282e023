/*
 * Reads a table's rows through its clustered index, walking the leaf pages of each partition and,
 * when there are several partitions, merging their rows into one stream ordered by the index key
 * columns. A single partition is streamed page by page in the order its leaf pages are yielded.
 * Several partitions each get their own page cursor and row cursor; the smallest waiting row is
 * emitted and then replaced from its own partition. A row can also be looked up by index key,
 * trying each partition in turn.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ClusteredIndex : IndexBase2 {
    private RootIndex root;

    /// <summary>
    /// Zero-based positions of the root index's key columns within a record, in the order the root
    /// returns them; FindMinRow compares rows on these.
    /// </summary>
    private List<int> keyColumns;

    /// <summary>
    /// A clustered index over the partitions' root pages; rows of several partitions are merged
    /// in the order of the index's key columns.
    /// </summary>
    public ClusteredIndex(IndexBase[] partitionRoots, TableSchema tableSchema, RootIndex root)
        : base(partitionRoots, tableSchema) {
        this.root = root;
        keyColumns = new List<int>();
        foreach (ColumnBase key in root.GetKeyColumns(true)) {
            // ColNum is one-based, so column 1 is stored as position 0.
            keyColumns.Add(key.ColNum - 1);
        }
    }

    public RootIndex Root => root;

    public override bool Clustered => true;

    public override IEnumerable<TableRow> GetRows(IEnumerable<string> columns, IPageProvider pageProvider, IamRowReader rowProvider) {
        // With one partition no merge is needed, so leaf pages are streamed as the partition
        // yields them; a null partition gives no rows.
        if (partitions.Length == 1) {
            if (partitions[0] == null) {
                yield break;
            }
            foreach (PageId pageId in partitions[0].GetClusteredLeafPages()) {
                IndexPage page = ReadPage(pageId, pageProvider);
                // Pages that don't parse as data pages are skipped after ReadPage logs them.
                if (page == null) {
                    continue;
                }
                foreach (Record row in page.EnumerateRows()) {
                    yield return new TableRow2(tableSchema, row);
                }
            }
            yield break;
        }
        int partitionCount = partitions.Length;
        // Per-partition merge state, all indexed by partition number: the leaf-page cursor, the
        // page being read, the row cursor on that page and the row waiting to be merged.
        IEnumerator<PageId>[] pageCursors = new IEnumerator<PageId>[partitionCount];
        IndexPage[] partitionPages = new IndexPage[partitionCount];
        IEnumerator<Record>[] rowCursors = new IEnumerator<Record>[partitionCount];
        Record[] currentRows = new Record[partitionCount];
        // Counts partitions that still have a waiting row; null or empty partitions are subtracted
        // up front, so the loop below ends once every partition is drained.
        int activeCount = partitionCount;
        for (int i = 0; i < partitionCount; i++) {
            if (partitions[i] != null) {
                pageCursors[i] = partitions[i].GetClusteredLeafPages().GetEnumerator();
                Record firstRow = NextRow(i, rowCursors, partitionPages, pageCursors, pageProvider);
                if (firstRow == null) {
                    activeCount--;
                }
                else {
                    currentRows[i] = firstRow;
                }
            }
            else {
                activeCount--;
            }
        }
        while (activeCount > 0) {
            // While activeCount is positive at least one entry is non-null, so FindMinRow does not
            // return -1 here.
            int minIndex = FindMinRow(currentRows);
            Record minRow = currentRows[minIndex];
            // The partition's next row is fetched before yielding so its slot is refilled, or set
            // to null and dropped from the count when that partition runs out.
            Record nextRow = NextRow(minIndex, rowCursors, partitionPages, pageCursors, pageProvider);
            if (nextRow == null) {
                activeCount--;
            }
            currentRows[minIndex] = nextRow;
            yield return new TableRow2(tableSchema, minRow);
        }
    }

    /// <summary>
    /// Returns the index of the non-null row with the smallest key, or -1 if all are null; ties go
    /// to the lowest index because only a strictly smaller key replaces the current minimum.
    /// </summary>
    private int FindMinRow(Record[] rows) {
        Record minRow = null;
        int minIndex = -1;
        for (int i = 0; i < rows.Length; i++) {
            if (rows[i] != null && (minRow == null || rows[i].CompareKeys(minRow, keyColumns) < 0)) {
                minRow = rows[i];
                minIndex = i;
            }
        }
        return minIndex;
    }

    /// <summary>
    /// Advances one partition: first on the current page's row cursor, then across following pages
    /// until one yields a row, skipping pages that don't read as data pages; returns null once the
    /// page cursor is exhausted.
    /// </summary>
    private Record NextRow(int index, IEnumerator<Record>[] rowCursors, IndexPage[] partitionPages, IEnumerator<PageId>[] pageCursors, IPageProvider pageProvider) {
        Record row = null;
        if (rowCursors[index] != null && rowCursors[index].MoveNext()) {
            row = rowCursors[index].Current;
        }
        else {
            bool found = false;
            while (!found && pageCursors[index].MoveNext()) {
                partitionPages[index] = ReadPage(pageCursors[index].Current, pageProvider);
                if (partitionPages[index] == null) {
                    continue;
                }
                rowCursors[index] = partitionPages[index].EnumerateRows().GetEnumerator();
                if (rowCursors[index].MoveNext()) {
                    found = true;
                    row = rowCursors[index].Current;
                }
            }
        }
        return row;
    }

    private IndexPage ReadPage(PageId fileId, IPageProvider pageProvider) {
        // The page buffer is a fixed 8192 bytes, and the page is parsed against the table's first
        // hobt schema.
        byte[] pageData = new byte[8192];
        bool page = pageProvider.GetPage(fileId, pageData);
        IndexPage result = new IndexPage(pageData, tableSchema.Hobts[0], pageProvider);
        if (result.IsValid) {
            return result;
        }
        // Logs the page id along with whether the provider reported the page as read, then returns
        // null so callers skip the page.
        Logger2.Instance.Log("Unexpected non-data page traversing index. Page: '{0}', was read: {1}",
            fileId, page);
        return null;
    }

    /// <summary>
    /// Returns the first row found across partitions in array order; a key found in no partition is
    /// logged and raised as an error rather than returned as null.
    /// </summary>
    public Record FindIndexKeyRow(IndexKey key, PageCache cache) {
        foreach (IndexBase page in partitions) {
            if (page == null) {
                continue;
            }
            Record row = page.FindIndexKey(key, hobtSchema, tableSchema, cache);
            if (row != null) {
                return row;
            }
        }
        Logger2.Instance.Log("Missing result from index key", key);
        throw new BackupReaderException(ZalriLio.BackupReader.Strings.IntErrMissingClusteredIndexKey());
    }
}
