using System.Collections.Generic;

/// <summary>
/// An object that fills a row (column name to value) for a table definition; false when it has no row.
/// </summary>
internal interface IRowBinder
{
	bool Bind(TableDefinition2 tblDefn, IDictionary<string, object> dict);
}
