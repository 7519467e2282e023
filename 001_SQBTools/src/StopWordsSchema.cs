/// <summary>
/// Fixed layout with three fixed columns and one variable column, and no sparse ones. Each property
/// builds new arrays. No constructor sets FirstIam, so it stays PageId.Empty.
/// </summary>
internal class StopWordsSchema : RowsetSchemaBase {
    public override IColumn[] FixedColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(1, 4, 4, 56, "stoplistid"),
				new ColumnInfo(3, 8, 4, 56, "lcid"),
				new ColumnInfo(4, 12, 1, 48, "status")
			};
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(2, -1, 128, 231, "stopword")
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
