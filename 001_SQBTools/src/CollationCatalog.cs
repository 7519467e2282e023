/// <summary>
/// Collation names by collation id.
/// </summary>
internal static class CollationCatalog
{
	/// <summary>
	/// The name of a SQL collation id; null for an id the catalog does not know.
	/// </summary>
	public static string GetCollationName(int collationId)
	{
		return MetadataProvider.GetSqlCollationName(collationId);
	}
}
