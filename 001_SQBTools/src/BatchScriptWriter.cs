using System.Text;

/// <summary>
/// Collects the batches of a script in memory; ToString gives the script, batches separated by GO.
/// </summary>
internal sealed class BatchScriptWriter : IExecutionBlock
{
	private readonly StringBuilder script = new StringBuilder();

	public void AddBatch(string batch)
	{
		script.Append(batch);
		if (batch.Length > 0 && !batch.EndsWith("\n"))
		{
			script.Append("\r\n");
		}
	}

	public void AddBatchMarker()
	{
		script.Append("GO\r\n");
	}

	public override string ToString()
	{
		return script.ToString();
	}
}
