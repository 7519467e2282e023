/// <summary>
/// Keeps a module's definition text with its object id; Sql returns null when there is no text,
/// otherwise that text written as one batch through BatchScriptWriter.
/// </summary>
internal sealed class ModuleDefinition : SqlObject
{
	private readonly string text;
	internal ModuleDefinition(int sysobjectid, string text)
	{
		this.ObjectId = sysobjectid;
		this.text = text;
	}

	public string Text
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
		Options.SetOption(writer, "QUOTED_IDENTIFIER", false);
		writer.AddBatch(text);
		return writer.ToString();
	}
}
