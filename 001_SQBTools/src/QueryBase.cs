/// <summary>
/// A metadata query over the backup's catalog views: its SQL and the columns it returns.
/// </summary>
internal interface QueryBase
{
	string Sql { get; }

	TableDefinition2 TableDefinition { get; }
}

/// <summary>
/// A query of one object's rows: its SQL takes the object id as the parameter @objectId.
/// </summary>
internal interface IObjectIdQuery
{
	int ObjectId { get; }
}
