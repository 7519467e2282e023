using System.Collections.Generic;

/// <summary>
/// The columns of a table, by position and by name.
/// </summary>
internal interface TableDefinitionBase
{
	ColumnBase2[] Columns { get; }

	Dictionary<string, ColumnBase2> ColumnNameMap { get; }
}
