/// <summary>
/// Holds a function's stored definition text under its object id and scripts it by adding that text
/// as one batch to a BatchScriptWriter; null text scripts as null.
/// </summary>
internal sealed class FunctionDefinition : SqlObject
{
	private readonly string text;
	internal FunctionDefinition(int sysobjectID, string text)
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
		Options.SetOption(writer, "QUOTED_IDENTIFIER", false);
		writer.AddBatch(text);
		return writer.ToString();
	}
}
