/// <summary>
/// Fixed layout for the rowset-column catalog: thirteen fixed columns at contiguous offsets 4
/// through 54, with no variable or sparse columns. Column number 13 is absent, so dbfragid is 14.
/// The constructor sets RowsetId to SysRscolsRowsetId and FirstIam from its argument.
/// </summary>
internal sealed class SysRscolsSchema : RowsetSchemaBase {
    public static readonly AllocationUnitId SysRscolsRowsetId = new AllocationUnitId(0, 3);

    public SysRscolsSchema(PageId firstIAM) {
        this.RowsetId = SysRscolsRowsetId;
        this.FirstIam = firstIAM;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(1, 4, 8, 127, "rsid"),
				new ColumnInfo(2, 12, 4, 56, "rscolid"),
				new ColumnInfo(3, 16, 4, 56, "hbcolid"),
				new ColumnInfo(4, 20, 8, 127, "rcmodified"),
				new ColumnInfo(5, 28, 4, 56, "ti"),
				new ColumnInfo(6, 32, 4, 56, "cid"),
				new ColumnInfo(7, 36, 2, 52, "ordkey"),
				new ColumnInfo(8, 38, 2, 52, "maxinrowlen"),
				new ColumnInfo(9, 40, 4, 56, "status"),
				new ColumnInfo(10, 44, 4, 56, "offset"),
				new ColumnInfo(11, 48, 4, 56, "nullbit"),
				new ColumnInfo(12, 52, 2, 52, "bitpos"),
				new ColumnInfo(14, 54, 4, 56, "dbfragid")
			};
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            return new IColumn[0];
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
