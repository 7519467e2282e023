/// <summary>
/// Immutable TableName holding a schema and a table name, both fixed by the constructor and
/// returned as given.
/// </summary>
internal sealed class TableName2 : TableName
{
	private readonly string schema;

	private readonly string name;

	public string Schema
	{
		get
		{
			return this.schema;
		}
	}

	public string Name
	{
		get
		{
			return this.name;
		}
	}

	internal TableName2(string schema, string tableName)
	{
		this.schema = schema;
		this.name = tableName;
	}
}
