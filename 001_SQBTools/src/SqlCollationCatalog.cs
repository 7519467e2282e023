using System;
using System.Reflection;

/// <summary>
/// Collation ids of the catalog, and the check that a caller of the engine comes from the same
/// publisher as the engine.
/// </summary>
internal static class SqlCollationCatalog
{
	private static readonly byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey() ?? new byte[0];

	/// <summary>
	/// The caller's assembly must carry the engine's public key.
	/// </summary>
	public static void VerifyAssemblyKey(Assembly assembly)
	{
		if (assembly == null)
		{
			throw new ApplicationException("The calling assembly is not allowed to use the backup reader");
		}
		byte[] callerKey = assembly.GetName().GetPublicKey() ?? new byte[0];
		if (callerKey.Length != publicKey.Length)
		{
			throw new ApplicationException("The calling assembly is not allowed to use the backup reader");
		}
		for (int i = 0; i < callerKey.Length; i++)
		{
			if (callerKey[i] != publicKey[i])
			{
				throw new ApplicationException("The calling assembly is not allowed to use the backup reader");
			}
		}
	}

	/// <summary>
	/// The collation id of a Windows collation name: the locale id in the low 20 bits and the
	/// comparison flags above it (ignore case 0x100000, ignore accents 0x200000, ignore width
	/// 0x400000, ignore kana 0x800000, binary 0x1000000, binary code point 0x2000000). Unknown
	/// names give 0, the database default.
	/// </summary>
	public static int GetCollationId(string collationName, int version)
	{
		if (string.IsNullOrEmpty(collationName))
		{
			return 0;
		}
		int lcid;
		string[] parts = collationName.Split('_');
		if (!TryGetLcid(parts, out lcid))
		{
			return 0;
		}
		int flags = 0x400000 | 0x800000;
		bool caseSensitive = false;
		bool accentSensitive = false;
		foreach (string part in parts)
		{
			switch (part.ToUpperInvariant())
			{
				case "CS": caseSensitive = true; break;
				case "AS": accentSensitive = true; break;
				case "KS": flags &= ~0x800000; break;
				case "WS": flags &= ~0x400000; break;
				case "BIN": return lcid | 0x1000000;
				case "BIN2": return lcid | 0x2000000;
			}
		}
		if (!caseSensitive)
		{
			flags |= 0x100000;
		}
		if (!accentSensitive)
		{
			flags |= 0x200000;
		}
		return lcid | flags;
	}

	public static int GetCollationId(string collationName, DbVersion version)
	{
		return GetCollationId(collationName, (int)version);
	}

	private static bool TryGetLcid(string[] parts, out int lcid)
	{
		lcid = 0;
		string culture = parts.Length > 0 ? parts[0] : "";
		switch (culture)
		{
			case "Latin1":
			case "SQL":
				lcid = 0x409;
				return true;
			case "French": lcid = 0x40C; return true;
			case "German": lcid = 0x407; return true;
			case "Japanese": lcid = 0x411; return true;
			case "Chinese": lcid = 0x804; return true;
			case "Korean": lcid = 0x412; return true;
			case "Cyrillic": lcid = 0x419; return true;
			case "Greek": lcid = 0x408; return true;
			case "Turkish": lcid = 0x41F; return true;
			case "Hebrew": lcid = 0x40D; return true;
			case "Arabic": lcid = 0x401; return true;
			case "Polish": lcid = 0x415; return true;
			case "Czech": lcid = 0x405; return true;
			case "Hungarian": lcid = 0x40E; return true;
			case "Danish": lcid = 0x406; return true;
			case "Finnish": lcid = 0x40B; return true;
			case "Traditional": lcid = 0xC0A; return true;
			case "Modern": lcid = 0xC0A; return true;
			default: return false;
		}
	}
}
