/// <summary>
/// Scripts a CREATE SCHEMA batch for the bracket-quoted name; a null or empty name produces null
/// instead of a script.
/// </summary>
internal sealed class SchemaDefinition : SqlObject
{
	internal SchemaDefinition(string name)
	{
		this.Name = name;
	}

	public override string Sql(DbVersion version)
	{
		if (string.IsNullOrEmpty(this.Name))
		{
			return null;
		}
		BatchScriptWriter writer = new BatchScriptWriter();
		writer.AddBatch(string.Format("CREATE SCHEMA {0}", IdentifierCodec.BracketQuote(this.Name)));
		return writer.ToString();
	}
}
