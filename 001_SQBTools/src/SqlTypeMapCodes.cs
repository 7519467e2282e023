using System.Collections.Generic;

/// <summary>
/// The type names SqlTypeMap knows, filled by its static constructor.
/// </summary>
internal static partial class SqlTypeMap
{
	private static readonly Dictionary<string, SqlDataType> typeCodes;
}
