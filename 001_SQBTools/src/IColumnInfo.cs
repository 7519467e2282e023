/// <summary>
/// Name, type and number of a column, enough to create it in the catalog store.
/// </summary>
internal interface IColumnInfo
{
	string Name { get; }

	ColumnType Xtype { get; }

	int ColNum { get; }
}
