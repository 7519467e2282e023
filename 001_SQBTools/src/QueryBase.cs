/// <summary>
/// A metadata query over the backup's catalog views: its SQL and the columns it returns.
/// </summary>
internal interface QueryBase
{
	string Sql { get; }

	TableDefinition2 TableDefinition { get; }
}
