using System.Collections.Generic;

internal abstract class ValueBinder : IRowBinder
{
	public abstract object GetValue(string propertyName, TableDefinition2 tblDefn, out bool saveMe);

	bool IRowBinder.Bind(TableDefinition2 tblDefn, IDictionary<string, object> dict)
	{
		dict.Clear();
		List<object> list = new List<object>(10);
		foreach (ColumnDefinition2 column in tblDefn)
		{
			if (column.IsSingleSource)
			{
				bool flag;
				object value = this.GetValue(column.SourceProperties[0], tblDefn, out flag);
				if (!flag)
				{
					return false;
				}
				if (value is string && (string)value == "NULL")
				{
					value = null;
				}
				dict.Add(column.Name, value);
			}
			else
			{
				list.Clear();
				foreach (string propertyName in column.SourceProperties)
				{
					bool flag2;
					object value2 = this.GetValue(propertyName, tblDefn, out flag2);
					if (!flag2)
					{
						return false;
					}
					if (value2 is string && (string)value2 == "NULL")
					{
						value2 = null;
					}
					list.Add(value2);
				}
				bool flag3;
				object value3 = column.Combine(list.ToArray(), out flag3);
				if (!flag3)
				{
					return false;
				}
				dict.Add(column.Name, value3);
			}
		}
		return true;
	}

	protected ValueBinder()
	{
	}
}
