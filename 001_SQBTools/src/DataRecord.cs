using System;

/// <summary>
/// Orders records by comparing their column values position by position. A null value sorts before
/// any non-null value.
/// </summary>
internal sealed class DataRecord : Record, IComparable<DataRecord> {
	private readonly IColumn[] columns;

	/// <summary>
	/// GetColumn() implementation for DataRecord, reading from its own column list.
	/// </summary>
	/// <param name="idx">Index in the column list</param>
	/// <returns>Column description at that index</returns>
	protected override IColumn GetColumn( int idx ) {
		// Overriding this lookup makes the compressed-format reader walk the schema's full column
		// list, not only its variable columns.
		return columns[idx];
	}

	protected override IColumn[] GetColumns() {
		return columns;
	}

	/// <summary>
	/// Reads an index record: a status byte, the fixed columns, then (status 0x10) the column count
	/// and null bitmap and (status 0x20) the variable columns. Records of a compressed page are read
	/// in the compressed format. level is the page's level in the index.
	/// </summary>
	internal DataRecord(OverflowReader pageCompressionInfo, RowsetSchemaBase schema, byte[] bytes, int offset, int level, IPageProvider pageProvider) {
		this.schema = schema;
		this.columns = schema.AllColumns;
		byte status = bytes[offset];
		// Bits 1 to 3 of the status byte hold the record type. For example, status 0x16 gives
		// (0x16 >> 1) & 7 = 3.
		recordType = (RecordType)((status >> 1) & 7);
		if (recordType == RecordType.GhostIndex || recordType == RecordType.GhostData) {
			// Ghost records keep no column values, so Values stays null and recordSize stays 0.
			isBlobFragment = true;
			return;
		}
		if (pageCompressionInfo != null) {
			columnValues = ReadColumnValues(pageCompressionInfo, bytes, offset, pageProvider, false);
			return;
		}
		// fixedEnd is the end of the fixed data: the largest Xoffset + Length, never below the
		// 1-byte header. Columns at Xoffset 1 with length 4 and at Xoffset 5 with length 8 give
		// 13.
		int fixedEnd = RowHeaderSize;
		foreach (IColumn column in schema.FixedColumns) {
			fixedEnd = Math.Max(fixedEnd, column.Xoffset + column.Length);
		}
		columnValues = ReadFixedVarValues(bytes, offset, fixedEnd, (status & 0x10) > 0, (status & 0x20) > 0, pageProvider);
	}

	/// <summary>
	/// Column format row header (or first bytes) is 1 byte
	/// </summary>
	protected override int RowHeaderSize {
		get { return 1; }
	}

	#region Column format accessor methods

	/// <summary>
	/// Page referenced by the value in the last index column
	/// </summary>
	public PageId IndexValue {
		// ColumnCount includes the down page pointer, so ColumnCount - 1 is the pointer's
		// zero-based slot. The schema must be a RootIndex here.
		get { return new PageId(Values[(schema as RootIndex).ColumnCount - 1].RawBytes, 0); }
	}

	/// <summary>
	/// Compares the column values of two records in column order
	/// </summary>
	/// <param name="other">Record to compare against this one</param>
	/// <returns>Less than zero if this record is "less than" (comes before) the other, zero if equal, greater than zero if this record is "greater than" (comes after) the other</returns>
	public int CompareTo(DataRecord other) {
		if ( other == null ) {
			return 1;
		}
		// Only the leading columns both records share are compared, so a record that is a prefix
		// of another compares equal to it.
		for (int count = Math.Min(Values.Count, other.Values.Count), i = 0; i < count; i++) {
			ColumnValue v1 = Values[i];
			ColumnValue v2 = other.Values[i];
			int result;
			if ( v1 == null ) {
				// null is "less than" (collates before) everything else
				result = ( v2 == null ? 0 : -1 );
			}
			else {
				result = v1.CompareTo(v2);
			}
			if ( result != 0 ) {
				return ( result );
			}
		}
		return ( 0 );
	}

	#endregion
}
