using System.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;

internal abstract class MetadataProvider
{
	private static readonly MetadataProvider[] instances = new MetadataProvider[11];

	private static readonly MetadataProvider.CollationInfo[] collations = new MetadataProvider.CollationInfo[]
	{
		new MetadataProvider.CollationInfo(),
		new MetadataProvider.CollationInfo("Arabic", false),
		new MetadataProvider.CollationInfo("Dari", false),
		new MetadataProvider.CollationInfo("Chinese_Taiwan_Stroke", false),
		new MetadataProvider.CollationInfo("Czech", false),
		new MetadataProvider.CollationInfo("Danish_Norwegian", false),
		new MetadataProvider.CollationInfo("Yakut", false),
		new MetadataProvider.CollationInfo("Greek", false),
		new MetadataProvider.CollationInfo("Latin1_General", false),
		new MetadataProvider.CollationInfo("Traditional_Spanish", false),
		new MetadataProvider.CollationInfo("Finnish_Swedish", false),
		new MetadataProvider.CollationInfo("French", false),
		new MetadataProvider.CollationInfo("Hebrew", false),
		new MetadataProvider.CollationInfo("Hungarian", false),
		new MetadataProvider.CollationInfo("Icelandic", false),
		new MetadataProvider.CollationInfo("Corsican", false),
		new MetadataProvider.CollationInfo("Japanese", false),
		new MetadataProvider.CollationInfo("Korean_Wansung", false),
		new MetadataProvider.CollationInfo("Maori", false),
		new MetadataProvider.CollationInfo("Polish", false),
		new MetadataProvider.CollationInfo("Romanian", false),
		new MetadataProvider.CollationInfo("Cyrillic_General", false),
		new MetadataProvider.CollationInfo("Croatian", false),
		new MetadataProvider.CollationInfo("Slovak", false),
		new MetadataProvider.CollationInfo("Albanian", false),
		new MetadataProvider.CollationInfo("Thai", false),
		new MetadataProvider.CollationInfo("Turkish", false),
		new MetadataProvider.CollationInfo("Ukrainian", false),
		new MetadataProvider.CollationInfo("Slovenian", false),
		new MetadataProvider.CollationInfo("Estonian", false),
		new MetadataProvider.CollationInfo("Latvian", false),
		new MetadataProvider.CollationInfo("Lithuanian", false),
		new MetadataProvider.CollationInfo("Vietnamese", false),
		new MetadataProvider.CollationInfo("Macedonian", false),
		new MetadataProvider.CollationInfo("Hindi", false),
		new MetadataProvider.CollationInfo(),
		new MetadataProvider.CollationInfo("Chinese_PRC", false),
		new MetadataProvider.CollationInfo("Uighur", false),
		new MetadataProvider.CollationInfo("Breton", false),
		new MetadataProvider.CollationInfo("Lithuanian_Classic", false),
		new MetadataProvider.CollationInfo("Modern_Spanish", false),
		new MetadataProvider.CollationInfo("German_PhoneBook", false),
		new MetadataProvider.CollationInfo("Hungarian_Technical", false),
		new MetadataProvider.CollationInfo("Japanese_Unicode", false),
		new MetadataProvider.CollationInfo("Korean_Wansung_Unicode", false),
		new MetadataProvider.CollationInfo("Georgian_Modern_Sort", false),
		new MetadataProvider.CollationInfo("Chinese_PRC_Stroke", false),
		new MetadataProvider.CollationInfo("Chinese_Taiwan_Bopomofo", false),
		new MetadataProvider.CollationInfo("", true)
	};

	private static readonly MetadataProvider.CollationInfo[] collations90 = new MetadataProvider.CollationInfo[]
	{
		new MetadataProvider.CollationInfo("Japanese_90", false),
		new MetadataProvider.CollationInfo("Chinese_PRC_90", false),
		new MetadataProvider.CollationInfo("Chinese_PRC_Stroke_90", false),
		new MetadataProvider.CollationInfo("Chinese_Taiwan_Bopomofo_90", false),
		new MetadataProvider.CollationInfo("Chinese_Taiwan_Stroke_90", false),
		new MetadataProvider.CollationInfo("Indic_General_90", false),
		new MetadataProvider.CollationInfo("Azeri_Latin_90", false),
		new MetadataProvider.CollationInfo("Kazakh_90", false),
		new MetadataProvider.CollationInfo("Uzbek_Latin_90", false),
		new MetadataProvider.CollationInfo("Tatar_90", false),
		new MetadataProvider.CollationInfo("Macedonian_FYROM_90", false),
		new MetadataProvider.CollationInfo("Syriac_90", false),
		new MetadataProvider.CollationInfo("Divehi_90", false),
		new MetadataProvider.CollationInfo("Azeri_Cyrillic_90", false),
		new MetadataProvider.CollationInfo("Chinese_Hong_Kong_Stroke_90", false),
		new MetadataProvider.CollationInfo(),
		new MetadataProvider.CollationInfo("Korean_90", false)
	};

	private static readonly MetadataProvider.CollationInfo[] collations100 = new MetadataProvider.CollationInfo[]
	{
		new MetadataProvider.CollationInfo("Japanese", true),
		new MetadataProvider.CollationInfo("Chinese_PRC", true),
		new MetadataProvider.CollationInfo("Chinese_PRC_Stroke", true),
		new MetadataProvider.CollationInfo("Chinese_Taiwan_Bopomofo", true),
		new MetadataProvider.CollationInfo("Chinese_Taiwan_Stroke", true),
		new MetadataProvider.CollationInfo("Indic_General", true),
		new MetadataProvider.CollationInfo("Azeri_Latin", true),
		new MetadataProvider.CollationInfo("Kazakh", true),
		new MetadataProvider.CollationInfo("Uzbek_Latin", true),
		new MetadataProvider.CollationInfo("Tatar", true),
		new MetadataProvider.CollationInfo("Macedonian_FYROM", true),
		new MetadataProvider.CollationInfo("Syriac", true),
		new MetadataProvider.CollationInfo("Divehi", true),
		new MetadataProvider.CollationInfo("Azeri_Cyrillic", true),
		new MetadataProvider.CollationInfo("Chinese_Hong_Kong_Stroke", true),
		new MetadataProvider.CollationInfo("Mohawk", false),
		new MetadataProvider.CollationInfo("Korean", true),
		new MetadataProvider.CollationInfo("Chinese_Traditional_Stroke_Count", false),
		new MetadataProvider.CollationInfo("Chinese_Traditional_Bopomofo", false),
		new MetadataProvider.CollationInfo("Chinese_Simplified_Pinyin", false),
		new MetadataProvider.CollationInfo("Chinese_Simplified_Stroke_Order", false),
		new MetadataProvider.CollationInfo("Chinese_Traditional_Pinyin", false),
		new MetadataProvider.CollationInfo("Chinese_Traditional_Stroke_Order", false),
		new MetadataProvider.CollationInfo("Danish_Greenlandic", false),
		new MetadataProvider.CollationInfo("Japanese_XJIS", false),
		new MetadataProvider.CollationInfo("Japanese_Bushu_Kakusu", false),
		new MetadataProvider.CollationInfo("Norwegian", false),
		new MetadataProvider.CollationInfo("Romansh", false),
		new MetadataProvider.CollationInfo("Serbian_Latin", false),
		new MetadataProvider.CollationInfo("Serbian_Cyrillic", false),
		new MetadataProvider.CollationInfo("Bosnian_Latin", false),
		new MetadataProvider.CollationInfo("Bosnian_Cyrillic", false),
		new MetadataProvider.CollationInfo("Urdu", false),
		new MetadataProvider.CollationInfo("Persian", false),
		new MetadataProvider.CollationInfo("Mapudungan", false),
		new MetadataProvider.CollationInfo("Upper_Sorbian", false),
		new MetadataProvider.CollationInfo("Bashkir", false),
		new MetadataProvider.CollationInfo("Maltese", false),
		new MetadataProvider.CollationInfo("Sami_Norway", false),
		new MetadataProvider.CollationInfo("Sami_Sweden_Finland", false),
		new MetadataProvider.CollationInfo("Turkmen", false),
		new MetadataProvider.CollationInfo("Bengali", false),
		new MetadataProvider.CollationInfo("Assamese", false),
		new MetadataProvider.CollationInfo("Pashto", false),
		new MetadataProvider.CollationInfo("Tibetan", false),
		new MetadataProvider.CollationInfo("Welsh", false),
		new MetadataProvider.CollationInfo("Khmer", false),
		new MetadataProvider.CollationInfo("Lao", false),
		new MetadataProvider.CollationInfo("Frisian", false),
		new MetadataProvider.CollationInfo("Tamazight", false),
		new MetadataProvider.CollationInfo("Nepali", false),
		new MetadataProvider.CollationInfo("Azeri_Latin", false),
		new MetadataProvider.CollationInfo("Azeri_Cyrillic", false)
	};

	protected readonly DatabaseContext context;

	internal abstract TableName GetTableName(int table);

	internal abstract string GetSqlCmd(int view);

	internal abstract IList<int> GetDependentTables(string sql);

	internal abstract string GetViewName(int view);

	internal abstract string USER_NAME(int uid);

	internal abstract string SCHEMA_NAME(int schemaid);

	internal abstract string DB_NAME();

	internal abstract int SCHEMA_ID(string schema);

	internal abstract object OBJECT_ID(string objectName, int schemaid);

	/// <summary>
	/// The text of a module (view, procedure, function...) by its object id.
	/// </summary>
	internal abstract string GetViewDefinition(int objectId);

	/// <summary>
	/// The provider of the catalog views of a backup's database version, one per version and
	/// context: 2008 (renamed tables), 2005, and 2000 and older.
	/// </summary>
	internal static MetadataProvider GetProvider(DatabaseContext backupViews, DbVersion version)
	{
		int slot = (int)version;
		MetadataProvider provider = MetadataProvider.instances[slot];
		if (provider == null || provider.context != backupViews)
		{
			if (version == DbVersion.Sql2008)
			{
				provider = new SqlTableNameResolver(backupViews);
			}
			else if (version == DbVersion.Sql2005)
			{
				provider = new SysCatalogBuilder(backupViews);
			}
			else
			{
				throw new BackupReaderException(string.Format("The catalog views of version {0} databases are not available", version));
			}
			MetadataProvider.instances[slot] = provider;
		}
		return provider;
	}

	private static bool IsInRange(int value, int min, int max)
	{
		return value >= min && value <= max;
	}

	private static string FormatComparisonStyle(int style)
	{
		style = (style &= -17);
		return (style / 4 > 0 ? (style / 4).ToString() + "000" : "") + (style % 4).ToString();
	}

	private static string GetComparisonStyle(int style)
	{
		switch (style)
		{
			case 0:
			case 1:
			case 32:
				return "0";
			case 2:
				return "1";
			case 4:
				return "2";
			case 6:
				return "3";
			case 8:
				return "10000";
			case 10:
				return "10001";
			case 12:
				return "10002";
			case 14:
				return "10003";
			case 16:
				return "20000";
			case 18:
				return "20001";
			case 20:
				return "20002";
			case 22:
				return "20003";
			case 24:
				return "30000";
			case 26:
				return "30001";
			case 28:
				return "30002";
			case 30:
				return "30003";
			default:
				return "";
		}
	}

	private static uint GetLocaleId(int collation, int sortId)
	{
		if (sortId % 32 == 0 && sortId > 0 || sortId == 1)
		{
			return 33280U;
		}
		switch (collation)
		{
			case 0:
				return 0U;
			case 1:
				return (uint)(1024 + collation);
			case 3:
			case 4:
			case 5:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
			case 13:
			case 14:
			case 16:
			case 17:
				return (uint)(1025 + collation);
			case 19:
				return (uint)(1026 + collation);
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
				return (uint)(1028 + collation);
			case 25:
			case 26:
				return (uint)(1029 + collation);
			case 27:
				return (uint)(1031 + collation);
			case 28:
			case 29:
			case 30:
			case 31:
				return (uint)(1032 + collation);
			case 32:
				return (uint)(1034 + collation);
			case 33:
				return (uint)(1038 + collation);
			case 34:
				return 1081U;
			case 35:
				return 2048U;
			case 36:
			case 49:
				return 2052U;
			case 39:
				return 2087U;
			case 40:
				return 3082U;
			case 41:
				return 66567U;
			case 42:
				return 66574U;
			case 43:
				return 66577U;
			case 44:
				return 66578U;
			case 45:
				return 66615U;
			case 46:
			case 50:
				return 133124U;
			case 47:
			case 51:
				return 197636U;
			case 48:
				return 1041U;
			case 52:
				return 1028U;
			case 53:
				return 1081U;
			case 54:
				return 1068U;
			case 55:
				return 1087U;
			case 56:
				return 1091U;
			case 57:
				return 1092U;
			case 58:
				return 1071U;
			case 59:
				return 1114U;
			case 60:
				return 1125U;
			case 61:
				return 2092U;
			case 62:
				return 3076U;
			case 64:
				return 1042U;
			case 65:
				return 7274571U;
			case 2:
			case 6:
			case 15:
			case 18:
			case 37:
			case 38:
			case 63:
				return uint.MaxValue;
			default:
				return 0U;
		}
	}

	private static uint GetLocaleId(int collation, bool binary)
	{
		if (binary)
		{
			return 33280U;
		}
		switch (collation)
		{
			case 0:
			case 48:
				return 0U;
			case 1:
				return (uint)(1024 + collation);
			case 3:
			case 4:
			case 5:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
			case 13:
			case 14:
			case 16:
			case 17:
				return (uint)(1025 + collation);
			case 19:
				return (uint)(1026 + collation);
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
				return (uint)(1028 + collation);
			case 25:
			case 26:
				return (uint)(1029 + collation);
			case 27:
				return (uint)(1031 + collation);
			case 28:
			case 29:
			case 30:
			case 31:
				return (uint)(1032 + collation);
			case 32:
				return (uint)(1034 + collation);
			case 33:
				return (uint)(1038 + collation);
			case 34:
				return 1081U;
			case 35:
				return 2048U;
			case 36:
				return 2052U;
			case 39:
				return 2087U;
			case 40:
				return 3082U;
			case 41:
				return 66567U;
			case 42:
				return 66574U;
			case 43:
				return 66577U;
			case 44:
				return 66578U;
			case 45:
				return 66615U;
			case 46:
				return 133124U;
			case 47:
				return 197636U;
			case 2:
			case 6:
			case 15:
			case 18:
			case 37:
			case 38:
				return uint.MaxValue;
			default:
				return 0U;
		}
	}

	private static string GetSqlCollationName(int collationId)
	{
		switch (collationId)
		{
			case -2130657254:
				return "SQL_Latin1_General_CP1254_CS_AS";
			case -2113875942:
				return "SQL_Latin1_General_CP1254_CI_AS";
			case -1996439544:
				return "SQL_Latin1_General_CP1255_CS_AS";
			case -1979658232:
				return "SQL_Latin1_General_CP1255_CI_AS";
			case -1862221816:
				return "SQL_Latin1_General_CP1256_CS_AS";
			case -1845440504:
				return "SQL_Latin1_General_CP1256_CI_AS";
			case -1728004088:
				return "SQL_Latin1_General_CP1257_CS_AS";
			case -1711222776:
				return "SQL_Latin1_General_CP1257_CI_AS";
			case -1694449635:
				return "SQL_Estonian_CP1257_CS_AS";
			case -1677668323:
				return "SQL_Estonian_CP1257_CI_AS";
			case -1660895202:
				return "SQL_Latvian_CP1257_CS_AS";
			case -1644113890:
				return "SQL_Latvian_CP1257_CI_AS";
			case -1627340769:
				return "SQL_Lithuanian_CP1257_CS_AS";
			case -1610559457:
				return "SQL_Lithuanian_CP1257_CI_AS";
			case -1224683515:
				return "SQL_Danish_Pref_CP1_CI_AS";
			case -1207906294:
				return "SQL_SwedishPhone_Pref_CP1_CI_AS";
			case -1191129078:
				return "SQL_SwedishStd_Pref_CP1_CI_AS";
			case -1174351858:
				return "SQL_Icelandic_Pref_CP1_CI_AS";
			case -771702776:
				return "SQL_EBCDIC037_CP1_CS_AS";
			case -754925527:
				return "SQL_EBCDIC273_CP1_CS_AS";
			case -738148347:
				return "SQL_EBCDIC277_CP1_CS_AS";
			case -721371126:
				return "SQL_EBCDIC278_CP1_CS_AS";
			case -704593912:
				return "SQL_EBCDIC280_CP1_CS_AS";
			case -687816664:
				return "SQL_EBCDIC284_CP1_CS_AS";
			case -671039480:
				return "SQL_EBCDIC285_CP1_CS_AS";
			case -654262261:
				return "SQL_EBCDIC297_CP1_CS_AS";
			case 503318536:
				return "SQL_Latin1_General_CP437_BIN2";
			case 503382024:
				return "SQL_Latin1_General_CP437_BIN";
			case 520142856:
				return "SQL_Latin1_General_CP437_CS_AS";
			case 536924168:
				return "SQL_Latin1_General_CP437_CI_AS";
			case 553701384:
				return "SQL_Latin1_General_Pref_CP437_CI_AS";
			case 570486792:
				return "SQL_Latin1_General_CP437_CI_AI";
			case 671090696:
				return "SQL_Latin1_General_CP850_BIN2";
			case 671154184:
				return "SQL_Latin1_General_CP850_BIN";
			case 687915016:
				return "SQL_Latin1_General_CP850_CS_AS";
			case 704696328:
				return "SQL_Latin1_General_CP850_CI_AS";
			case 721473544:
				return "SQL_Latin1_General_Pref_CP850_CI_AS";
			case 738258952:
				return "SQL_Latin1_General_CP850_CI_AI";
			case 822136840:
				return "SQL_1xCompat_CP850_CI_AS";
			case 855687176:
				return "SQL_Latin1_General_CP1_CS_AS";
			case 872468488:
				return "SQL_Latin1_General_CP1_CI_AS";
			case 889245704:
				return "SQL_Latin1_General_Pref_CP1_CI_AS";
			case 906031112:
				return "SQL_Latin1_General_CP1_CI_AI";
			case 922796040:
				return "SQL_AltDiction_CP850_CS_AS";
			case 939577352:
				return "SQL_AltDiction_Pref_CP850_CI_AS";
			case 956362760:
				return "SQL_AltDiction_CP850_CI_AI";
			case 973131786:
				return "SQL_Scandinavian_Pref_CP850_CI_AS";
			case 989904906:
				return "SQL_Scandinavian_CP850_CS_AS";
			case 1006686218:
				return "SQL_Scandinavian_CP850_CI_AS";
			case 1023463432:
				return "SQL_AltDiction_CP850_CI_AS";
			case 1359003656:
				return "SQL_Latin1_General_CP1250_CS_AS";
			case 1375784968:
				return "SQL_Latin1_General_CP1250_CI_AS";
			case 1392558084:
				return "SQL_Czech_CP1250_CS_AS";
			case 1409339396:
				return "SQL_Czech_CP1250_CI_AS";
			case 1426112525:
				return "SQL_Hungarian_CP1250_CS_AS";
			case 1442893837:
				return "SQL_Hungarian_CP1250_CI_AS";
			case 1459666963:
				return "SQL_Polish_CP1250_CS_AS";
			case 1476448275:
				return "SQL_Polish_CP1250_CI_AS";
			case 1493221396:
				return "SQL_Romanian_CP1250_CS_AS";
			case 1510002708:
				return "SQL_Romanian_CP1250_CI_AS";
			case 1526775830:
				return "SQL_Croatian_CP1250_CS_AS";
			case 1543557142:
				return "SQL_Croatian_CP1250_CI_AS";
			case 1560330263:
				return "SQL_Slovak_CP1250_CS_AS";
			case 1577111575:
				return "SQL_Slovak_CP1250_CI_AS";
			case 1593884700:
				return "SQL_Slovenian_CP1250_CS_AS";
			case 1610666012:
				return "SQL_Slovenian_CP1250_CI_AS";
			case 1761656840:
				return "SQL_Latin1_General_CP1251_CS_AS";
			case 1778438152:
				return "SQL_Latin1_General_CP1251_CI_AS";
			case 1795211291:
				return "SQL_Ukrainian_CP1251_CS_AS";
			case 1811992603:
				return "SQL_Ukrainian_CP1251_CI_AS";
			case 1895874568:
				return "SQL_Latin1_General_CP1253_CS_AS";
			case 1912655880:
				return "SQL_Latin1_General_CP1253_CI_AS";
			case 2013315080:
				return "SQL_MixDiction_CP1253_CS_AS";
			case 2030096392:
				return "SQL_AltDiction_CP1253_CS_AS";
			case 2046869512:
				return "SQL_AltDiction2_CP1253_CS_AS";
			case 2080436232:
				return "SQL_Latin1_General_CP1253_CI_AI";
		}
		return null;
	}

	protected MetadataProvider(DatabaseContext backupViews)
	{
		this.context = backupViews;
	}

	internal virtual DbVersion DBVersion
	{
		get
		{
			return DbVersion.Unknown;
		}
	}

	internal static void ClearAllInstances()
	{
		for (int i = 0; i < MetadataProvider.instances.Length; i++)
		{
			if (MetadataProvider.instances[i] != null)
			{
				MetadataProvider.instances[i] = null;
			}
		}
	}

	protected void BeginTransaction()
	{
		if (this.context.InTransaction)
		{
			return;
		}
		IDbCommand sysTableCommand = this.context.CreateCommand();
		sysTableCommand.CommandText = "BEGIN TRANSACTION";
		sysTableCommand.CommandTimeout = DatabaseContext.CommandTimeoutMs;
		sysTableCommand.ExecuteNonQuery();
		this.context.InTransaction = true;
	}

	protected void CommitTransaction()
	{
		if (!this.context.InTransaction)
		{
			return;
		}
		IDbCommand sysTableCommand = this.context.CreateCommand();
		sysTableCommand.CommandText = "COMMIT TRANSACTION";
		sysTableCommand.CommandTimeout = DatabaseContext.CommandTimeoutMs;
		sysTableCommand.ExecuteNonQuery();
		this.context.InTransaction = false;
	}

	internal class CollationInfo
	{
		internal CollationInfo(string name, bool overriden)
		{
			this.Name = name;
			this.IsOverridden = overriden;
		}

		internal CollationInfo()
		{
		}

		internal string Name;

		internal bool IsOverridden;
	}
}
