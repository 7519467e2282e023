/// <summary>
/// Exposes one fixed key string through a read-only static property.
/// </summary>
internal static class PropertyKeys
{
    public static string DbPropertiesKey { get { return "SQLServer_DBProperties"; } }
}
