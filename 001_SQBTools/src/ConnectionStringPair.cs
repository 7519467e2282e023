using System.Collections.Generic;

/// <summary>
/// One key of a connection string with every value given for it, in order.
/// </summary>
internal sealed class ConnectionStringPair
{
	private readonly string key;
	private readonly List<string> values = new List<string>();

	public ConnectionStringPair(string key)
	{
		this.key = key;
	}

	public string Key()
	{
		return key;
	}

	public List<string> Values()
	{
		return values;
	}
}
