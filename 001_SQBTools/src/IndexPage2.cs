/*
 * Reads the rows of one index page and follows their child-page pointers down the tree. The
 * constructor parses the header and appends a 6-byte pointer column to the row schema. It then
 * loads the rows through the slot array, building an OverflowReader first when header flag 0x80 is
 * set. GetClusteredLeafPages recurses through child index pages and yields the ids of the data
 * pages it reaches. FindIndexKey binary-searches the entries against lazily built key templates,
 * takes the child page from the cache or the page provider, and recurses into it.
 * ChildrenAreLeaves probes the first child once to decide which schema the templates use.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A page that represents an Index B-Tree
/// </summary>
internal class IndexPage2 : IndexBase
{
    /// <summary>
    /// One entry per non-blob slot, in slot order; since blob rows are skipped without advancing
    /// the fill index, trailing elements can stay null.
    /// </summary>
    protected DataRecord[] leafPages;
    /// <summary>
    /// Parallel to leafPages and filled on demand by GetTemplate.
    /// </summary>
    private IndexKey[] rowTemplates;
    protected IPageProvider pageProvider;
    /// <summary>
    /// Set by GetSchemaWithoutStatus to ColumnCount + 1, so the matching position in a row's Values
    /// is pointerColumnIndex - 1.
    /// </summary>
    protected int pointerColumnIndex;
    protected RootIndex leafSchema;
    protected RootIndex intSchema;
    protected OverflowReader compressionInfo;
    /// <summary>
    /// Cached result of ChildrenAreLeaves: -1 not yet probed, 1 data children, 0 anything else.
    /// </summary>
    private int m_childrenAreLeaves = -1;

    protected IndexPage2()
        : base()
    {
    }

    /// <summary>
    /// Uses one schema for both leaf-level and intermediate pages.
    /// </summary>
    public IndexPage2(AllocationUnitId auID, byte[] bytes, RootIndex schema, IPageProvider pageProvider)
        : this(auID, bytes, schema, schema, pageProvider)
    {
    }
    public IndexPage2(AllocationUnitId auID, byte[] bytes, RootIndex leafSchema, RootIndex intSchema, IPageProvider pageProvider)
        : base()
    {
        ParseHeader(bytes);
        layout = auID;
        this.leafSchema = leafSchema;
        this.intSchema = intSchema;
        // A header level above zero marks a non-leaf page, so its rows are read with intSchema.
        RootIndex schema = (header.Level > 0) ? intSchema : leafSchema;
        this.pageProvider = pageProvider;

        // The reader is built from the page bytes starting at offset 96, before any row is parsed,
        // because every DataRecord receives it.
        if ((header.TypeFlagBits & 0x80) > 0) //there is a null bitmap on this page
        {
            this.compressionInfo = new OverflowReader(schema, bytes, 96, this.pageProvider);
        }

        // Must follow ParseHeader, since row loading reads RecordCount, FreeDataOffset and
        // SlotContentOffset from the header.
        LoadLeafPages(bytes, GetSchemaWithoutStatus(schema));
    }

    /// <summary>
    /// Extracts rows from this index page
    /// </summary>
    protected void LoadLeafPages(byte[] bytes, RootIndex schema)
    {
        int numRows = header.RecordCount;
        leafPages = new DataRecord[numRows];
        rowTemplates = new IndexKey[numRows];

        int ix = 0;
        // One element larger than the row count, so the last element can hold the free-data offset
        // as an end boundary.
        int[] rowOffsets = new int[numRows + 1];
        // The slot array grows backwards from the page end at two bytes per slot: in an 8192-byte
        // buffer, slot 0 is read at 8190 and slot 1 at 8188.
        int rowArrayIndex = bytes.Length - 2;
        for (int i = 0; i < numRows; i++)
        {
            int rowOffset = BitConverter.ToUInt16(bytes, rowArrayIndex - (i * 2));
            rowOffsets[i] = rowOffset;
        }
        if (numRows > 0) rowOffsets[numRows] = header.FreeDataOffset;

        for (int i = 0; i < rowOffsets.Length - 1; i++)
        {
            int rowOffset = rowOffsets[i];
            DataRecord row = new DataRecord(compressionInfo, schema, bytes, rowOffset, header.SlotContentOffset, pageProvider);
            // Blob rows are dropped, so positions in leafPages can differ from slot numbers.
            if (!row.IsBlob) leafPages[ix++] = row;
        }
    }

    /// <summary>
    /// Adds the column that holds the child page pointer behind the fixed columns
    /// </summary>
    RootIndex GetSchemaWithoutStatus(RootIndex schema)
    {
        List<IColumn> fixedColumns = new List<IColumn>(schema.FixedColumns);
        List<IColumn> varColumns = new List<IColumn>(schema.VariableColumns);
        // Starts at 1 for the status byte and grows to the largest end of any fixed column;
        // columns at offsets 1 (length 4) and 5 (length 8) give 13.
        int fixedLength = 1; //default status length
        foreach (IColumn column in fixedColumns)
        {
            if (fixedLength < column.Xoffset + column.Length)
            {
                fixedLength = column.Xoffset + column.Length;
            }
        }
        this.pointerColumnIndex = schema.ColumnCount + 1;
        // The pointer column is 6 bytes wide and sits right after the last fixed column, at offset
        // fixedLength.
        fixedColumns.Add(new ColumnInfo(this.pointerColumnIndex, fixedLength, 6, 0xAD, null));
        RootIndex decorated = new RootIndex(schema.RowsetId, schema.Unique, fixedColumns.ToArray(), varColumns.ToArray(), this.pointerColumnIndex);
        decorated.TableSchema = schema.TableSchema;
        return decorated;
    }

    #region Page processing methods

    /// <summary>
    /// Returns the leaf page of a clustered index
    /// </summary>
    public override IEnumerable<PageId> GetClusteredLeafPages()
    {
        // Reused for every entry; recursive calls allocate their own buffer, and each child is
        // parsed into an IndexPage2 before the buffer is overwritten.
        byte[] pageBuffer = new byte[8192];
        foreach (DataRecord currentEntry in leafPages)
        {
            PageId childPageId = currentEntry.IndexValue;
            pageProvider.GetPage(childPageId, pageBuffer);
            DataPageHeader pageHeader = ReadHeader(pageBuffer);
            switch (pageHeader.GetPageType())
            {
                case PageType.Index:
                    IndexPage2 childIndex = new IndexPage2(layout, pageBuffer, this.leafSchema, this.intSchema, pageProvider);
                    // The child level must be strictly lower, which keeps the recursion bounded;
                    // otherwise this entry is skipped with a warning.
                    if (childIndex.Level >= this.Level)
                    {
                        Logger2.Instance.Warn("Index page {0} at level {1} points to index page {2} at level {3}", header.PageIdC, this.Level, childPageId, childIndex.Level);
                        // Leaves only the switch, so the loop continues with the next entry.
                        break;
                    }
                    foreach (PageId childLeaf in childIndex.GetClusteredLeafPages())
                    {
                        yield return childLeaf;
                    }
                    break;
                case PageType.Data:
                    //Data pageRows
                    yield return childPageId;
                    break;
                default:
                    Logger2.Instance.Warn("Unexpected page type pointed to by index page {0}: {1} (page ID {2})", header.PageIdC, pageHeader.PageType, pageHeader.PageIdC);
                    break;
            }
        }
    }

    /// <summary>
    /// Skips pages until the desired key is found
    /// </summary>
    public override Record FindIndexKey(IndexKey key, RowsetSchemaBase hobtSchema, TableSchema tableSchema, PageCache cache)
    {
        DataRecord entry = null;
        int indexPageOffset = 0;
        int indexMax = leafPages.Length - 1;
        // A key at or above the last entry's template follows the last child without searching.
        int indexCmpResult = key.CompareTo(GetTemplate(indexMax));
        //if the key is not below the last entry, follow the last entry
        if (indexCmpResult >= 0)
        {
            entry = leafPages[indexMax];
        }
        else
        {
            // Narrows the range so that indexPageOffset is the candidate entry and the key is
            // below indexMax. With factor 1 the probe is the ceiling of the midpoint: offset 0 and
            // max 9 give 4.5, which rounds up to probe 5.
            while (indexPageOffset + 1 < indexMax)
            {
                float factor = 1.0f / 1.0f;
                float checkIndex = (factor * indexMax + indexPageOffset) / (1.0f + factor);
                int ceilingIndex = (int)(Math.Ceiling(checkIndex));
                int retVal = key.CompareTo(GetTemplate(ceilingIndex));
                if (retVal > 0)
                {
                    indexPageOffset = ceilingIndex;
                }
                else if (retVal == 0)
                {
                    // An exact match selects that entry and ends the search.
                    indexPageOffset = ceilingIndex;
                    break;
                }
                else //moving down
                {
                    // On a key below the probe, the probe becomes the new upper bound, so the
                    // range always shrinks.
                    indexMax = Math.Min(ceilingIndex, indexMax - 1);
                    indexCmpResult = retVal;
                }
            }
            // The last entry whose template does not exceed the key, or entry 0, whose child
            // covers the key's range.
            entry = leafPages[indexPageOffset];
        }
        // The child id is read from the appended pointer column of the chosen entry.
        PageId keyPFID = new PageId(entry.Values[(entry.Schema as RootIndex).PointerColumn - 1].Key, 0);
        // The cache is checked first; pages built below are added to it, so repeated lookups skip
        // the read and parse.
        IndexBase checkPage = cache.RetrievePage(keyPFID);
        if (checkPage == null)
        {
            //not in the buffer cache
            byte[] checkBytes = new byte[8192];
            bool success = pageProvider.GetPage(keyPFID, checkBytes);
            DataPageHeader checkHeader = ReadHeader(checkBytes);
            switch (checkHeader.GetPageType())
            {
                case PageType.Index:
                    checkPage = new IndexPage2(layout, checkBytes, this.leafSchema, this.intSchema, pageProvider);
                    break;
                case PageType.Data:
                    // Data pages are wrapped as IndexPage with the heap-or-b-tree schema, and
                    // their FindIndexKey ends the descent.
                    checkPage = new IndexPage(checkBytes, hobtSchema, pageProvider);
                    break;
                default:
                    Logger2.Instance.Warn("Unexpected page type pointed to by index page {0}: {1} (Target page {3}, OK: {2})", keyPFID, checkHeader.PageType, success, checkHeader.PageIdC);
                    return null;
            }
            cache.AddPage(keyPFID, checkPage);
        }
        IndexPage2 childIndexPage = checkPage as IndexPage2;
        // The same strictly-decreasing-level rule as in GetClusteredLeafPages stops lookups that
        // would not move down the tree.
        if (childIndexPage != null && childIndexPage.Level >= this.Level)
        {
            Logger2.Instance.Warn("Index page {0} at level {1} points to index page {2} at level {3}", header.PageIdC, this.Level, keyPFID, childIndexPage.Level);
            return null;
        }
        return checkPage.FindIndexKey(key, hobtSchema, tableSchema, cache);
    }
    #endregion

    #region Accessors (properties start here)

    /// <summary>
    /// The level of this page in the tree
    /// </summary>
    public int Level
    {
        get { return header.Level; }
    }

    /// <summary>
    /// true if this page is the root of the tree
    /// </summary>
    public bool IsRoot
    {
        // A depth of 0 or 1 is treated as the root.
        get { return header.Depth <= 1; }
    }

    /// <summary>
    /// The schema of the rows on the child pages
    /// </summary>
    protected RootIndex TargetSchema
    {
        get
        {
            // The templates compare against rows shaped like the child pages, so the schema
            // follows the kind of child.
            if (!this.ChildrenAreLeaves)
                return this.intSchema;
            else return this.leafSchema;
        }
    }

    /// <summary>
    /// Gets a ("row") template for the child row at index, and lazy initializes it
    /// </summary>
    IndexKey GetTemplate(int index)
    {
        IndexKey template = rowTemplates[index];
        if (template == null) //need to lazy init this template and set it
        {
            RootIndex targetSchema = this.TargetSchema;
            // Built from the stored entry using the target schema's descending flags,
            // index-to-table column mapping and key columns.
            template = new IndexKey(targetSchema.IsDescendingColumn, targetSchema.MapIndexColumnToTableColumn, targetSchema.GetKeyColumns(false), leafPages[index]);
            rowTemplates[index] = template;
        }
        return template;
    }

    /// <summary>
    /// true if the child pages of this page are data pages
    /// </summary>
    public bool ChildrenAreLeaves
    {
        get
        {
            if (this.m_childrenAreLeaves == -1)
            {
                // Only the first entry is probed, and the result then applies to every template on
                // this page.
                DataRecord row1 = leafPages[0];
                PageId childPageId = new PageId(row1.Values[this.pointerColumnIndex - 1].Key, 0);
                if (PageId.NotEqual(childPageId, PageId.Empty))
                {
                    byte[] checkBytes = new byte[8192];
                    bool success = pageProvider.GetPage(childPageId, checkBytes);
                    DataPageHeader childHeader = ReadHeader(checkBytes);
                    if (childHeader.GetPageType() == PageType.Data)
                    {
                        this.m_childrenAreLeaves = 1;
                    }
                    else if (childHeader.GetPageType() == PageType.Index)
                    {
                        this.m_childrenAreLeaves = 0;
                    }
                    else
                    {
                        Logger2.Instance.Warn("Unexpected page type below index page {0}: {1} (OK: {2})", childPageId, childHeader.PageType, success);
                        this.m_childrenAreLeaves = 0;
                    }
                }
                else
                {
                    // An empty pointer cannot be probed, so the children are treated as index
                    // pages.
                    Logger2.Instance.Warn("Null PFID for first row on index page {0}", childPageId);
                    this.m_childrenAreLeaves = 0;
                }
            }
            return (this.m_childrenAreLeaves == 1);
        }
    }
    #endregion
}
