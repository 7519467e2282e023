using System.Collections.Generic;

/// <summary>
/// Key columns of an index rowset, built from its column records.
/// </summary>
internal abstract partial class IndexReaderBase
{
    /// <summary>
    /// The full keys of a nonclustered index rowset: every column the rowset stores.
    /// </summary>
    protected ColumnBase[] GetRowsetKeyColumns(uint objectID, ushort indexID, ulong rowsetID)
    {
        return ToKeyColumns(GetColumnsForIndex(rowsetID, false));
    }

    /// <summary>
    /// One stored column per record: status 8 is a descending key, 16 the uniquifier; a key
    /// ordinal above 0 marks a key column.
    /// </summary>
    protected static ColumnBase[] ToKeyColumns(IndexRecord[] records)
    {
        List<ColumnBase> columns = new List<ColumnBase>(records.Length);
        foreach (IndexRecord record in records)
        {
            columns.Add(new StoredColumnDescriptor(
                record.objectId, record.objectId, record.objectId,
                record.dataSpace, record.lobDataSpace, record.indexType,
                record.rootPage > 0, (record.status & 8) > 0, (record.status & 16) > 0,
                (ColumnType)record.fillFactor,
                record.refCount, record.columnCount,
                record.keyFlag, record.uniqueFlag,
                record.flagsA, record.flagsB,
                record.keyId,
                record.rootPage, record.sortOrder));
        }
        return columns.ToArray();
    }
}
