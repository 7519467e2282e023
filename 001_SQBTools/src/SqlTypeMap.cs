internal static partial class SqlTypeMap
{
	/// <summary>
	/// The type initializer runs once before the first FindTypeCode call; Add throws on a repeated
	/// key, so each name can be listed only once.
	/// </summary>
	static SqlTypeMap()
	{
		// The table ends up with 35 names; 40 is only the starting capacity.
		typeCodes = new System.Collections.Generic.Dictionary<string, SqlDataType>(40);
		typeCodes.Add("bigint", SqlDataType.BigInt);
		typeCodes.Add("binary", SqlDataType.Binary);
		typeCodes.Add("bit", SqlDataType.Bit);
		typeCodes.Add("char", SqlDataType.Char);
		// Synonyms share a code: character and char, dec and decimal, integer and int, rowversion
		// and timestamp all resolve alike.
		typeCodes.Add("character", SqlDataType.Char);
		typeCodes.Add("varchar", SqlDataType.VarChar);
		typeCodes.Add("nchar", SqlDataType.NChar);
		typeCodes.Add("nvarchar", SqlDataType.NVarChar);
		typeCodes.Add("datetime", SqlDataType.DateTime);
		typeCodes.Add("smalldatetime", SqlDataType.SmallDateTime);
		typeCodes.Add("dec", SqlDataType.Decimal);
		typeCodes.Add("decimal", SqlDataType.Decimal);
		typeCodes.Add("float", SqlDataType.Float);
		typeCodes.Add("real", SqlDataType.Real);
		typeCodes.Add("image", SqlDataType.Image);
		typeCodes.Add("int", SqlDataType.Int);
		typeCodes.Add("integer", SqlDataType.Int);
		typeCodes.Add("money", SqlDataType.Money);
		typeCodes.Add("smallmoney", SqlDataType.SmallMoney);
		typeCodes.Add("ntext", SqlDataType.NText);
		typeCodes.Add("text", SqlDataType.Text);
		typeCodes.Add("smallint", SqlDataType.SmallInt);
		typeCodes.Add("timestamp", SqlDataType.Timestamp);
		typeCodes.Add("rowversion", SqlDataType.Timestamp);
		typeCodes.Add("tinyint", SqlDataType.TinyInt);
		typeCodes.Add("varbinary", SqlDataType.VarBinary);
		typeCodes.Add("uniqueidentifier", SqlDataType.UniqueIdentifier);
		typeCodes.Add("numeric", SqlDataType.Numeric);
		typeCodes.Add("sql_variant", SqlDataType.SqlVariant);
		typeCodes.Add("xml", SqlDataType.Xml);
		typeCodes.Add("date", SqlDataType.Date);
		typeCodes.Add("time", SqlDataType.Time);
		typeCodes.Add("datetime2", SqlDataType.DateTime2);
		typeCodes.Add("datetimeoffset", SqlDataType.DateTimeOffset);
		typeCodes.Add("tabletype", SqlDataType.TableType);
	}

	/// <summary>
	/// Uses the dictionary's default case-sensitive comparer, so int resolves to Int, while INT or
	/// any name not listed returns Unknown rather than throwing.
	/// </summary>
	public static SqlDataType FindTypeCode(string typeName)
	{
		SqlDataType typeCode;
		if (typeCodes.TryGetValue(typeName, out typeCode))
		{
			return typeCode;
		}
		return SqlDataType.Unknown;
	}
}
