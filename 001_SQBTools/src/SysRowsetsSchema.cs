/// <summary>
/// Fixed layout for the rowset catalog. It has sixteen fixed columns at contiguous offsets 4
/// through 53 and two variable columns, rsguid at -1 and lockres at -2. Column numbers 16 and 17
/// are the variable ones, so dbfragid takes number 18 while staying in the fixed list. The
/// constructor sets RowsetId to SysRowsetsRowsetId and FirstIam from its argument.
/// </summary>
internal sealed class SysRowsetsSchema : RowsetSchemaBase {
    public static readonly AllocationUnitId SysRowsetsRowsetId = new AllocationUnitId(0, 5);

    public SysRowsetsSchema(PageId firstIAM) {
        this.RowsetId = SysRowsetsRowsetId;
        this.FirstIam = firstIAM;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(1, 4, 8, 127, "rowsetid"),
				new ColumnInfo(2, 12, 1, 48, "ownertype"),
				new ColumnInfo(3, 13, 4, 56, "idmajor"),
				new ColumnInfo(4, 17, 4, 56, "idminor"),
				new ColumnInfo(5, 21, 4, 56, "numpart"),
				new ColumnInfo(6, 25, 4, 56, "status"),
				new ColumnInfo(7, 29, 2, 52, "fgidfs"),
				new ColumnInfo(8, 31, 8, 127, "rcrows"),
				new ColumnInfo(9, 39, 1, 48, "cmprlevel"),
				new ColumnInfo(10, 40, 1, 48, "fillfact"),
				new ColumnInfo(11, 41, 2, 52, "maxnullbit"),
				new ColumnInfo(12, 43, 4, 56, "maxleaf"),
				new ColumnInfo(13, 47, 2, 52, "maxint"),
				new ColumnInfo(14, 49, 2, 52, "minleaf"),
				new ColumnInfo(15, 51, 2, 52, "minint"),
				new ColumnInfo(18, 53, 4, 56, "dbfragid")
			};
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(16, -1, 16, 165, "rsguid"),
				new ColumnInfo(17, -2, 8, 165, "lockres")
			};
        }
    }

    public override IColumn[] SparseColumns
    {
        get
        {
            return new IColumn[0];
        }
    }
}
