using System.Collections.Generic;

/// <summary>
/// Index over the partitions of a heap table.
/// </summary>
internal sealed class HeapTableIndex : IndexBase2 {
	private readonly ClusteredIndex clusteredIndex;
	private readonly TableSchema schemaWithoutDroppedColumns;

	public HeapTableIndex(IndexPage2[] partitionRoots, TableSchema tableSchema, ClusteredIndex clusteredIndex)
		: base(partitionRoots, tableSchema) {
		this.clusteredIndex = clusteredIndex;
		// Rows are exposed through a schema with the dropped columns removed.
		schemaWithoutDroppedColumns = tableSchema.WithoutDroppedColumn();
	}

	public override bool Clustered {
		get { return false; }
	}

	/// <summary>
	/// The table's rows in the order of this index: through the clustered index by key when the
	/// table has one, else from the heap by row id.
	/// </summary>
	public override IEnumerable<TableRow> GetRows(IEnumerable<string> columns, IPageProvider pageProvider, IamRowReader rowProvider) {
		// One cache serves every partition and every clustered key lookup of this enumeration.
		PageCache cache = new PageCache();
		foreach (IndexBase root in partitions) {
			// Partitions that are not heap pages yield no rows.
			HeapPage partition = root as HeapPage;
			if (partition == null) {
				continue;
			}
			if (clusteredIndex != null) {
				// Each heap entry yields a clustered key, and the row itself is read from the
				// clustered index.
				foreach (IndexKey key in partition.EnumerateClusteredKeys(clusteredIndex.Root)) {
					yield return new TableRow2(schemaWithoutDroppedColumns, clusteredIndex.FindIndexKeyRow(key, cache));
				}
			}
			else {
				foreach (RecordId rid in partition.EnumerateRowIds()) {
					Record row = rowProvider.ReadRecord(rid, hobtSchema, null);
					// A row id whose record reads as null produces no row.
					if (row != null) {
						yield return new TableRow2(schemaWithoutDroppedColumns, row);
					}
				}
			}
		}
	}

	/// <summary>
	/// Enumerates the records of all partitions merged into one ordered sequence
	/// </summary>
	private IEnumerable<DataRecord> EnumerateLeafRecords(RootIndex rootIndex) {
		List<IEnumerator<DataRecord>> enumerators = new List<IEnumerator<DataRecord>>(partitions.Length);
		foreach (HeapPage partition in partitions) {
			// Null partitions contribute no enumerator, so the merge only sees the partitions that
			// are present.
			if (partition != null) {
				enumerators.Add(partition.EnumerateRecords().GetEnumerator());
			}
		}
		IEnumerator<DataRecord> merged = new MergeEnumerator<DataRecord>(enumerators);
		while (merged.MoveNext()) {
			yield return merged.Current;
		}
	}
}
