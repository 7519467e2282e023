using System.Collections.Generic;

/// <summary>
/// Schema of an index descriptor row.
/// </summary>
internal sealed class RootIndex : RowsetSchemaBase {
	///<summary>Instantiates a new instance of the RootIndex class</summary>
	///<param name="auID">constructor param</param>
	///<param name="unique">constructor param</param>
	///<param name="fixedColumns">constructor param</param>
	///<param name="variableColumns">constructor param</param>
	///<param name="downPagePointerColumnNumber">constructor param</param>
	public RootIndex
	(AllocationUnitId auID
	, bool unique
	, IColumn[] fixedColumns
	, IColumn[] variableColumns
	, int downPagePointerColumnNumber
	) {
		auId = auID;
		mUnique = unique;
		mFixedColumns = fixedColumns;
		mVariableColumns = variableColumns;
		downPointerColumnNumber = downPagePointerColumnNumber;
	}

	/// <summary>
	/// Constructor for index descriptor schema objects
	/// </summary>
	/// <param name="auID">Allocation unit of this index</param>
	/// <param name="unique">Indicates whether the index signifies the primary key of the tables</param>
	/// <param name="keys">The columns which make up the index</param>
	/// <param name="leafLevel">Whether this is for a leaf level index descriptor or not</param>
	public RootIndex(AllocationUnitId auID, bool unique, ColumnBase[] keys, bool leafLevel) {
		this.mUnique = unique;

		List<IColumn> fixedColumnsList = new List<IColumn>();
		List<IColumn> variableColumnsList = new List<IColumn>();

		auId = auID;
		//separate and clean the column metadata, so that only valid columns and copies of are used
		foreach( ColumnBase ic in keys ) {
			// The keys are cloned so that setting Xoffset and NullBitPosition does not change the
			// caller's column objects.
			ColumnBase column = ic.Clone();
			int offset = leafLevel ? column.OffsetLeaf : column.OffsetInt;
			column.Xoffset = offset;
			int xnullbit = leafLevel ? column.NullBitPosLeaf : column.NullBitPosInt;
			column.NullBitPosition = xnullbit;
			// columns may be ordered in any way in the row
			if ( offset > 0 ) {
				fixedColumnsList.Add(column);
			}
			else if ( offset < 0 ) {
				// A variable column with ColNum 0 marks the index as having a hidden column.
				if ( column.ColNum == 0 ) {
					hasHiddenColumn = true;
				}
				variableColumnsList.Add(column);
			}
		}

		mFixedColumns = fixedColumnsList.ToArray();
		mVariableColumns = variableColumnsList.ToArray();
		// The pointer column is 1-based and follows all kept columns. For example, 2 fixed and 1
		// variable column give 4.
		downPointerColumnNumber = mFixedColumns.Length + mVariableColumns.Length + 1;
	}

	/// <summary>
	/// Whether this index represents a primary key or not
	/// </summary>
	public bool Unique {
		get { return mUnique; }
	}

	/// <summary>
	/// The column definition for all fixed size columns
	/// </summary>
	public override IColumn[] FixedColumns {
		get { return mFixedColumns; }
	}

	/// <summary>
	/// The column definition for all variable size columns
	/// </summary>
	public override IColumn[] VariableColumns {
		get { return mVariableColumns; }
	}

	/// <summary>
	/// Sparse columns: none in an index descriptor
	/// </summary>
	public override IColumn[] SparseColumns {
		// A new empty array is returned on every call.
		get { return new IColumn[0]; }
	}

	/// <summary>
	/// The number of columns in the index
	/// </summary>
	public int ColumnCount {
		// This count includes the down page pointer column.
		get { return downPointerColumnNumber; }
	}

	/// <summary>
	/// All columns in the order they are stored: fixed, then variable.
	/// </summary>
	private IColumn[] ColumnsByPhysicalOffset {
		get { return AllColumns; }
	}

	/// <summary>
	/// The column holding the child page pointer (1-based).
	/// </summary>
	public int PointerColumn {
		get { return downPointerColumnNumber; }
	}

	/// <summary>
	/// The table the index belongs to, when known.
	/// </summary>
	public TableSchema TableSchema { get; set; }

	/// <summary>
	/// The sort direction of each key column by base column number (the key builders' name for
	/// IsDescendingColumn).
	/// </summary>
	public bool[] GetNullableFlags() {
		return IsDescendingColumn;
	}

	/// <summary>
	/// The table column of each index column (the key builders' name for MapIndexColumnToTableColumn).
	/// </summary>
	public int[] GetKeyOffsets() {
		return MapIndexColumnToTableColumn;
	}

	private Dictionary<int, bool> columnIdToIsDescending;

	/// <summary>
	/// Returns the sort order of the index columns indexed by base column #
	/// </summary>
	public Dictionary<int, bool> ColumnSortingOrder {
		get {
			// Built once on first access, so later changes to the columns are not reflected. Add
			// throws if two columns share a BaseColNum.
			if( columnIdToIsDescending == null ) {
				columnIdToIsDescending = new Dictionary<int, bool>(ColumnCount);
				foreach( ColumnBase column in ColumnsByPhysicalOffset ) {
					if( column != null ) {
						columnIdToIsDescending.Add(column.BaseColNum, column.Descending);
					}
				}
			}
			return columnIdToIsDescending;
		}
	}

	bool[] isDescendingColumn;

	/// <summary>
	/// Returns the sort order of the columns indexed by base column #
	/// </summary>
	public bool[] IsDescendingColumn {
		get {
			if( isDescendingColumn == null ) {
				int maxCol = 0;
				foreach( int numCol in ColumnSortingOrder.Keys ) {
					if( numCol > maxCol ) {
						maxCol = numCol;
					}
				}
				// The array is sized to the largest base column number + 1 and indexed by that
				// number. Keys 2 and 5 give length 6, and numbers with no key column stay false.
				isDescendingColumn = new bool[maxCol + 1];
				foreach( KeyValuePair<int, bool> pair in ColumnSortingOrder ) {
					isDescendingColumn[pair.Key] = pair.Value;
				}
			}
			return isDescendingColumn;
		}
	}

	private List<ColumnBase> keyColumns;

	private List<ColumnBase> duplicatedKeyColumns;

	/// <summary>
	/// Gets this index descriptor's columns, sorted by key order.
	/// </summary>
	/// <param name="leafLevel">True to get only the base and duplicate key columns, false to get all columns</param>
	/// <returns>The column data</returns>
	public List<ColumnBase> GetKeyColumns(bool leafLevel) {
		// Each flag has its own cache. The cached list itself is returned, so a caller that
		// changes it changes later results.
		if( leafLevel && keyColumns != null ) {
			return keyColumns;
		}
		if( !leafLevel && duplicatedKeyColumns != null ) {
			return duplicatedKeyColumns;
		}
		List<ColumnBase> result = new List<ColumnBase>();
		foreach( IColumn col in ColumnsByPhysicalOffset ) {
			ColumnBase ic = col as ColumnBase;
			if( ic != null ) {
				if( !leafLevel || ic.BaseKey || ic.DuplicateKey ) {
					result.Add(ic);
				}
			}
		}
		if( leafLevel ) {
			// The list is cached before sorting, but it is the same instance that is sorted below.
			keyColumns = result;
		}
		else {
			duplicatedKeyColumns = result;
		}
		result.Sort(Compare);
		return result;
	}

	int[] mapIndexColumnsToTableColumns;

	/// <summary>
	/// Gets the mapping of this row descriptors' columns to the table row descriptors'
	/// Indexed by the column number (physical order)
	/// </summary>
	public int[] MapIndexColumnToTableColumn {
		get {
			if( mapIndexColumnsToTableColumns == null ) {
				// ColNum is used directly as the index, so the array has ColumnCount + 1 slots.
				// Slots with no column stay -1, and a ColNum above ColumnCount throws.
				mapIndexColumnsToTableColumns = new int[ColumnCount+1];
				for( int i = 0; i < mapIndexColumnsToTableColumns.Length; i++ ) {
					mapIndexColumnsToTableColumns[i] = -1;
				}
				foreach( IColumn c in ColumnsByPhysicalOffset ) {
					ColumnBase idx = c as ColumnBase;
					if( idx != null ) {
						mapIndexColumnsToTableColumns[idx.ColNum] = idx.BaseColNum;
					}
				}
			}
			return mapIndexColumnsToTableColumns;
		}
	}

	/// <summary>
	/// The highest base column number used by this index
	/// </summary>
	public int MaxBaseColumn {
		get {
			// Recomputed on every call. Gives 0 when there are no ColumnBase columns.
			int keyColumnCount = 0;
			foreach( IColumn col in ColumnsByPhysicalOffset ) {
				ColumnBase ic = col as ColumnBase;
				if( ic != null ) {
					if( ic.BaseColNum > keyColumnCount ) {
						keyColumnCount = ic.BaseColNum;
					}
				}
			}
			return keyColumnCount;
		}
	}

	private static int Compare(ColumnBase x, ColumnBase y) {
		// The subtraction assumes BaseOrdKey values are small enough that the difference fits in
		// an int.
		return x.BaseOrdKey - y.BaseOrdKey;
	}

	#region Member Variables

	///<summary>allocation unit of the index</summary>
	private AllocationUnitId auId;

	///<summary>fixed columns </summary> 
	private IColumn[] mFixedColumns;

	///<summary>variable columns</summary> 
	private IColumn[] mVariableColumns;

	///<summary>Uniqueness indicates whether the table has no duplicates within its index.</summary>
	private bool mUnique;

	/// <summary>
	/// The number of columns including the down page pointer
	/// </summary>
	private int downPointerColumnNumber;

	#endregion
}
