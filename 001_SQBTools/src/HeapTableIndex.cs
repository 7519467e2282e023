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
		schemaWithoutDroppedColumns = tableSchema.WithoutDroppedColumn();
	}

	public override bool Clustered {
		get { return false; }
	}

	/// <summary>
	/// Enumerates the records of all partitions merged into one ordered sequence
	/// </summary>
	private IEnumerable<DataRecord> EnumerateLeafRecords(RootIndex rootIndex) {
		List<IEnumerator<DataRecord>> enumerators = new List<IEnumerator<DataRecord>>(partitions.Length);
		foreach (HeapPage partition in partitions) {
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
