using System.Collections.Generic;
using System.Text;

/// <summary>
/// Splits a connection string such as AttachFilename="c:\a.bak";AllowNoIndex;Password="x" into its
/// keys and values. Values may be double-quoted (a doubled quote stands for one quote), so they can
/// hold ';'. A key may be repeated; its values are kept in order under the key's first place.
/// </summary>
internal sealed class ConnectionStringParser
{
	private readonly List<ConnectionStringPair> pairs = new List<ConnectionStringPair>();

	public ConnectionStringParser(string connectionString)
	{
		Dictionary<string, ConnectionStringPair> byKey = new Dictionary<string, ConnectionStringPair>();
		int pos = 0;
		string text = connectionString ?? "";
		while (pos < text.Length)
		{
			int end = pos;
			while (end < text.Length && text[end] != '=' && text[end] != ';')
			{
				end++;
			}
			string key = text.Substring(pos, end - pos).Trim();
			string value = null;
			pos = end;
			if (pos < text.Length && text[pos] == '=')
			{
				pos++;
				while (pos < text.Length && text[pos] == ' ')
				{
					pos++;
				}
				StringBuilder builder = new StringBuilder();
				if (pos < text.Length && text[pos] == '"')
				{
					pos++;
					while (pos < text.Length)
					{
						if (text[pos] == '"')
						{
							if (pos + 1 < text.Length && text[pos + 1] == '"')
							{
								builder.Append('"');
								pos += 2;
								continue;
							}
							pos++;
							break;
						}
						builder.Append(text[pos++]);
					}
					while (pos < text.Length && text[pos] != ';')
					{
						pos++;
					}
				}
				else
				{
					while (pos < text.Length && text[pos] != ';')
					{
						builder.Append(text[pos++]);
					}
					builder = new StringBuilder(builder.ToString().Trim());
				}
				value = builder.ToString();
			}
			pos++;
			if (key.Length == 0)
			{
				continue;
			}
			ConnectionStringPair pair;
			if (!byKey.TryGetValue(key, out pair))
			{
				pair = new ConnectionStringPair(key);
				byKey.Add(key, pair);
				pairs.Add(pair);
			}
			if (value != null)
			{
				pair.Values().Add(value);
			}
		}
	}

	public List<ConnectionStringPair> GetPairs()
	{
		return pairs;
	}
}
