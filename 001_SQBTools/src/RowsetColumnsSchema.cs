#region Using Directives


#endregion

/// <summary>
/// Fixed layout of sysrowsetcolumns, read during the bootstrap before any catalog-driven schema
/// exists.
/// </summary>
internal sealed class RowsetColumnsSchema : RowsetSchemaBase
{
    /// <summary>
    /// The instantiator is responsible for working out the first IAM page,
    /// normally from the sysallocunits table.
    /// </summary>
    /// <param name="firstIAM">first IAM page pointer for sysrowsetcolumns</param>
    public RowsetColumnsSchema(PageId firstIAM)
    {
        RowsetId = RowsetColumnsAllocUnitId;
        FirstIam = firstIAM;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            // Offsets run on from the 4-byte header with no variable part, for example rowsetid at
            // 4 for 8 bytes puts rowsetcolid at 12.
            return new IColumn[]
            {
                new ColumnInfo(1,4,8,ColumnType.bigint,"rowsetid"),
                new ColumnInfo(2,12,4,ColumnType.int_,"rowsetcolid"),
                new ColumnInfo(3,16,4,ColumnType.int_,"hobtcolid"),
                new ColumnInfo(4,20,4,ColumnType.int_,"status"),
                new ColumnInfo(5,24,8,ColumnType.bigint,"rcmodified"),
                new ColumnInfo(6,32,2,ColumnType.smallint,"maxinrowlen")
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

    /// <summary>
    /// The sysallocunits row with this owner id gives the first IAM of this table.
    /// </summary>
    public static readonly AllocationUnitId RowsetColumnsAllocUnitId = new AllocationUnitId(0, 4);
}
