/// <summary>
/// The schema and name of a table; TableName2 holds them.
/// </summary>
internal interface TableName
{
	string Schema { get; }

	string Name { get; }
}
