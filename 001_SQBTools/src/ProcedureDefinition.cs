/// <summary>
/// Keeps a procedure's definition text with its object id; Sql returns null for missing text,
/// otherwise the text added as one batch to a BatchScriptWriter and returned as a string.
/// </summary>
internal sealed class ProcedureDefinition : SqlObject
{
	private readonly string text;
	internal ProcedureDefinition(int sysobjectID, string text)
	{
		this.ObjectId = sysobjectID;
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
		Options.SetOption(writer, "QUOTED_IDENTIFIER", true);
		Options.SetOption(writer, "ANSI_NULLS", true);
		writer.AddBatch(this.Text);
		return writer.ToString();
	}
}
