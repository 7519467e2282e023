/// <summary>
/// Keeps a view's definition text with its object id; Sql returns null when the text is null,
/// otherwise that text as a single batch from BatchScriptWriter.
/// </summary>
internal sealed class ViewDefinition : SqlObject
{
	private readonly string text;
	internal ViewDefinition(int sysobjectID, string text)
	{
		this.ObjectId = sysobjectID;
		this.text = text;
	}

	public override string Sql(DbVersion version)
	{
		if (this.text == null)
		{
			return null;
		}
		BatchScriptWriter writer = new BatchScriptWriter();
		this.Options.SetOption(writer, "QUOTED_IDENTIFIER", true);
		this.Options.SetOption(writer, "ANSI_NULLS", true);
		writer.AddBatch(this.text);
		return writer.ToString();
	}
}
