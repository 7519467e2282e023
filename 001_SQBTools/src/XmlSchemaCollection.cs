/// <summary>
/// Scripts a CREATE XML SCHEMA COLLECTION batch for the owner-qualified name, embedding the stored
/// schema text as an N-quoted literal with doubled quotes; null text yields null instead of a
/// script.
/// </summary>
internal sealed class XmlSchemaCollection : SqlObject
{
	private readonly string text;
	internal XmlSchemaCollection(string schema, string name, string text)
	{
		this.ObjectId = -1;
		this.Name = name;
		this.Owner = schema;
		this.text = text;
	}

	internal string Text
	{
		get
		{
			return text;
		}
	}

	public override string Sql(DbVersion version)
	{
		if (text == null)
		{
			return null;
		}
		BatchScriptWriter writer = new BatchScriptWriter();
		writer.AddBatch(string.Format("CREATE XML SCHEMA COLLECTION {0} AS {1}", this.QualifiedName, SqlLiteralFormatter.FormatString(text)));
		return writer.ToString();
	}
}
