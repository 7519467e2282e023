/// <summary>
/// A column of a table as the table shows it: number, name and type.
/// </summary>
internal abstract class ColumnBase2 : IColumnInfo
{
	protected ColumnType _xType;

	public abstract string Name { get; }

	public abstract int ColNum { get; }

	public abstract ColumnType Xtype { get; }
}
