/// <summary>
/// Writes SQL Server identifiers in bracket-quoted form.
/// </summary>
internal static class IdentifierCodec
{
	/// <summary>
	/// "[name]", with any "]" in the name doubled.
	/// </summary>
	public static string BracketQuote(string name)
	{
		return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
	}

	/// <summary>
	/// "[owner].[name]"; an empty owner (a schema has none) gives "[name]".
	/// </summary>
	public static string JoinTwoPartName(string owner, string name)
	{
		if (string.IsNullOrEmpty(owner))
		{
			return BracketQuote(name);
		}
		return BracketQuote(owner) + "." + BracketQuote(name);
	}
}
