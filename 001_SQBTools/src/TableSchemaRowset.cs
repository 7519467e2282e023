using System.Collections.Generic;

/// <summary>
/// A table whose columns are those of one rowset, in column number order.
/// </summary>
internal sealed partial class TableSchema
{
	public TableSchema(RowsetSchemaBase hobt)
		: this(new RowsetSchemaBase[] { hobt }, ToTableColumns(hobt), IdentityMap(hobt), hobt.MaxColumn)
	{
	}

	/// <summary>
	/// The table as TableDefinitionBase, the form the data readers take.
	/// </summary>
	public TableDefinitionBase GetDefinition()
	{
		return this;
	}

	private static ColumnBase2[] ToTableColumns(RowsetSchemaBase hobt)
	{
		List<ColumnBase2> columns = new List<ColumnBase2>();
		foreach (IColumn column in hobt.AllColumns)
		{
			if (column.ColNum > 0)
			{
				columns.Add(new ColumnDescriptor2(column.Xtype, column.Name, column.ColNum));
			}
		}
		columns.Sort(delegate(ColumnBase2 a, ColumnBase2 b) { return a.ColNum.CompareTo(b.ColNum); });
		return columns.ToArray();
	}

	private static Dictionary<int, int> IdentityMap(RowsetSchemaBase hobt)
	{
		Dictionary<int, int> map = new Dictionary<int, int>();
		foreach (IColumn column in hobt.AllColumns)
		{
			if (column.ColNum > 0 && !map.ContainsKey(column.ColNum - 1))
			{
				map.Add(column.ColNum - 1, column.ColNum - 1);
			}
		}
		return map;
	}
}
