using System.Collections.Generic;

/// <summary>
/// A row of decoded column values.
/// </summary>
internal interface TableRow
{
	IList<ColumnValue> Values { get; }
}
