/*
 * Fills a dictionary of column names to values for one row of a TableDefinition2. Each column
 * reads its source property or properties through GetValue, the string "NULL" becomes null, and a
 * multi-source column's parts are merged by its Combine.
 */
using System.Collections.Generic;

internal abstract class ValueBinder : IRowBinder
{
	public abstract object GetValue(string propertyName, TableDefinition2 tblDefn, out bool saveMe);

	/// <summary>
	/// dict is cleared first, so earlier entries are gone even when this row is rejected. Any
	/// GetValue or Combine that reports false makes the whole row return false at once, leaving
	/// dict partly filled.
	/// </summary>
	bool IRowBinder.Bind(TableDefinition2 tblDefn, IDictionary<string, object> dict)
	{
		dict.Clear();
		// One list, reused for every multi-source column and cleared before each.
		List<object> partValues = new List<object>(10);
		foreach (ColumnDefinition2 column in tblDefn)
		{
			if (column.IsSingleSource)
			{
				bool save;
				object value = this.GetValue(column.SourceProperties[0], tblDefn, out save);
				if (!save)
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
				partValues.Clear();
				foreach (string propertyName in column.SourceProperties)
				{
					bool savePart;
					object partValue = this.GetValue(propertyName, tblDefn, out savePart);
					if (!savePart)
					{
						return false;
					}
					if (partValue is string && (string)partValue == "NULL")
					{
						partValue = null;
					}
					partValues.Add(partValue);
				}
				bool saveCombined;
				object combinedValue = column.Combine(partValues.ToArray(), out saveCombined);
				if (!saveCombined)
				{
					return false;
				}
				dict.Add(column.Name, combinedValue);
			}
		}
		return true;
	}

	protected ValueBinder()
	{
	}
}
