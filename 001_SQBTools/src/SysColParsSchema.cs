/// <summary>
/// Fixed layout for the column catalog. It has fourteen fixed columns at contiguous offsets 4
/// through 41 and two variable columns, name at offset -1 and idtval at -2, which
/// VariableColumnOffsets maps to slots 0 and 1. Column number 4 is variable, so the fixed column
/// numbers skip it. The constructor sets RowsetId to SysColParsRowsetId and FirstIam from its
/// argument.
/// </summary>
internal sealed class SysColParsSchema : RowsetSchemaBase {
    public static readonly AllocationUnitId SysColParsRowsetId = new AllocationUnitId(1, 41);

    public SysColParsSchema(PageId firstIAM) {
        this.RowsetId = SysColParsRowsetId;
        this.FirstIam = firstIAM;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(1, 4, 4, 56, "id"),
				new ColumnInfo(2, 8, 2, 52, "number"),
				new ColumnInfo(3, 10, 4, 56, "colid"),
				new ColumnInfo(5, 14, 1, 48, "xtype"),
				new ColumnInfo(6, 15, 4, 56, "utype"),
				new ColumnInfo(7, 19, 2, 52, "length"),
				new ColumnInfo(8, 21, 1, 48, "prec"),
				new ColumnInfo(9, 22, 1, 48, "scale"),
				new ColumnInfo(10, 23, 4, 56, "collationid"),
				new ColumnInfo(11, 27, 4, 56, "status"),
				new ColumnInfo(12, 31, 2, 52, "maxinrow"),
				new ColumnInfo(13, 33, 4, 56, "xmlns"),
				new ColumnInfo(14, 37, 4, 56, "dflt"),
				new ColumnInfo(15, 41, 4, 56, "chk")
			};
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(4, -1, 256, 231, "name"),
				new ColumnInfo(16, -2, 64, 165, "idtval")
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
