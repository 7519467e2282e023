/*
 * Declares the fixed layout of the syshobtcolumns catalog rows: fifteen fixed columns packed back
 * to back from position 4, with no variable or sparse ones. It ties them to the
 * HobtColumnsAllocUnitId rowset, and that constant also serves as the sysallocunits ownerid that
 * SystemCatalogLoader2 looks up to find the first IAM passed to the constructor.
 */
#region Using Directives


#endregion

internal sealed class HobtColumnsSchema : RowsetSchemaBase
{
    #region Constructor

    /// <summary>
    /// The instantiator is responsible for working out the first IAM page,
    /// normally from the sysallocunits table.
    /// </summary>
    /// <param name="firstIAM">first IAM page pointer for syshobtcolumns</param>
    public HobtColumnsSchema(PageId firstIAM)
    {
        RowsetId = HobtColumnsAllocUnitId;
        FirstIam = firstIAM;
    }

    #endregion

    public override IColumn[] FixedColumns
    {
        get
        {
            // Each position follows from the previous entry: hobtid at 4 with 8 bytes puts
            // hobtcolumnid at 12, and nullbitint at 39 with 2 ends the run at 41.
            return new IColumn[]
            {
                new ColumnInfo(1,4,8,ColumnType.bigint,"hobtid"),
                new ColumnInfo(2,12,4,ColumnType.int_,"hobtcolumnid"),
                new ColumnInfo(3,16,4,ColumnType.int_,"status"),
                new ColumnInfo(4,20,2,ColumnType.smallint,"ordkey"),
                new ColumnInfo(5,22,1,ColumnType.tinyint,"xtype"),
                new ColumnInfo(6,23,2,ColumnType.smallint,"length"),
                new ColumnInfo(7,25,1,ColumnType.tinyint,"prec"),
                new ColumnInfo(8,26,1,ColumnType.tinyint,"scale"),
                new ColumnInfo(9,27,4,ColumnType.int_,"collationid"),
                new ColumnInfo(10,31,2,ColumnType.smallint,"offsetleaf"),
                new ColumnInfo(11,33,2,ColumnType.smallint,"offsetint"),
                new ColumnInfo(12,35,1,ColumnType.tinyint,"bitposleaf"),
                new ColumnInfo(13,36,1,ColumnType.tinyint,"bitposint"),
                new ColumnInfo(14,37,2,ColumnType.smallint,"nullbitleaf"),
                new ColumnInfo(15,39,2,ColumnType.smallint,"nullbitint")
            };
        }
    }

    public override IColumn[] VariableColumns
    {
        get { return new IColumn[0]; }
    }

    public override IColumn[] SparseColumns
    {
        get { return new IColumn[0]; }
    }

    public static readonly AllocationUnitId HobtColumnsAllocUnitId = new AllocationUnitId(0, 13);
}
