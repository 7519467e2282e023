using System.Collections.Generic;

/// <summary>
/// The root page of one partition of an index.
/// </summary>
internal abstract class IndexBase : PageReaderBase
{
	public abstract IEnumerable<PageId> GetClusteredLeafPages();

	public abstract Record FindIndexKey(IndexKey key, RowsetSchemaBase hobtSchema, TableSchema tableSchema, PageCache cache);
}
