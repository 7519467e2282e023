/// <summary>
/// Turns CLR and System.Data.SqlTypes values into T-SQL literal text for generated scripts.
/// FormatSqlValue unwraps SqlTypes values, mapping SQL nulls to NULL, and hands the plain value to
/// FormatValue. FormatValue picks a layout by runtime type: N-quoted strings, quoted dates and
/// times, 0x hex for binary, 0 or 1 for bool and en-US numbers. Hex output goes through the shared
/// lowercase digit table, and every culture-sensitive format uses the fixed en-US culture.
/// </summary>
internal static class SqlLiteralFormatter
{
	private static readonly char[] hexDigits = new char[]
	{
		'0',
		'1',
		'2',
		'3',
		'4',
		'5',
		'6',
		'7',
		'8',
		'9',
		'a',
		'b',
		'c',
		'd',
		'e',
		'f'
	};
	/// <summary>
	/// Passing false for useUserOverride keeps the machine's regional customizations out of the
	/// en-US formats.
	/// </summary>
	private static readonly System.Globalization.CultureInfo usCulture = new System.Globalization.CultureInfo("en-US", false);
	internal static string FormatSqlValue(object value)
	{
		System.Data.SqlTypes.INullable inullable = value as System.Data.SqlTypes.INullable;
		// Checked first because reading Value on a null SqlTypes value throws; every SQL null
		// becomes NULL here.
		if (inullable != null && inullable.IsNull)
		{
			return "NULL";
		}
		if (value is System.Data.SqlTypes.SqlBinary)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlBinary)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlBoolean)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlBoolean)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlByte)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlByte)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlDateTime)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlDateTime)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlDecimal)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlDecimal)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlDouble)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlDouble)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlGuid)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlGuid)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlInt16)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlInt16)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlInt32)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlInt32)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlInt64)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlInt64)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlMoney)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlMoney)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlSingle)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlSingle)value).Value);
		}
		if (value is System.Data.SqlTypes.SqlString)
		{
			return FormatQuoted(((System.Data.SqlTypes.SqlString)value).Value);
		}
		// Anything that is not SqlXml, including plain CLR values, goes to FormatQuoted unchanged;
		// SqlXml is unwrapped to its XML string.
		if (!(value is System.Data.SqlTypes.SqlXml))
		{
			return FormatQuoted(value);
		}
		return FormatQuoted(((System.Data.SqlTypes.SqlXml)value).Value);
	}

	internal static string FormatQuoted(object value)
	{
		return FormatValue(value, true);
	}

	internal static string FormatValue(object value, bool quoteStrings)
	{
		if (value == null)
		{
			return "NULL";
		}
		if (value is string)
		{
			// With quoteStrings false the string comes back exactly as given, with no quoting or
			// escaping.
			if (!quoteStrings)
			{
				return value as string;
			}
			return FormatString(value as string);
		}
		else
		{
			if (value is System.DateTime)
			{
				return FormatDateTime((System.DateTime)value);
			}
			if (value is System.TimeSpan)
			{
				// time and datetimeoffset are quoted in layouts SQL Server reads whatever the culture.
				return string.Format("'{0}'", ((System.TimeSpan)value).ToString("hh\\:mm\\:ss\\.fffffff", usCulture));
			}
			if (value is System.DateTimeOffset)
			{
				return string.Format("'{0}'", ((System.DateTimeOffset)value).ToString("o", usCulture));
			}
			if (value is byte[])
			{
				return FormatBinary((byte[])value);
			}
			if (value is bool)
			{
				if (!(bool)value)
				{
					return "0";
				}
				return "1";
			}
			else
			{
				if (value is double)
				{
					// Numbers are written with en-US formatting so the decimal separator is always
					// '.', whatever the machine culture; floats in the round-trip format, so every
					// digit comes back.
					return ((double)value).ToString("R", usCulture.NumberFormat);
				}
				if (value is float)
				{
					return ((float)value).ToString("R", usCulture.NumberFormat);
				}
				if (value is decimal)
				{
					return ((decimal)value).ToString(usCulture.NumberFormat);
				}
				if (value is System.Guid)
				{
					// The doubled braces are format escapes, so the result is the Guid's default
					// hyphenated text wrapped in braces and then in single quotes.
					return string.Format("'{{{0}}}'", value);
				}
				if (value is ColumnMetadataBase)
				{
					// A ColumnMetadataBase is unwrapped to its Value and formatted as a SqlTypes
					// value, so a SQL null held there also prints NULL.
					return FormatSqlValue(((ColumnMetadataBase)value).Value);
				}
				if (value is System.Data.SqlTypes.SqlXml)
				{
					string sqlString = ((System.Data.SqlTypes.SqlXml)value).Value;
					if (!quoteStrings)
					{
						return sqlString;
					}
					return FormatString(sqlString);
				}
				else
				{
					// Other types, such as int or long, fall back to their own ToString().
					return value.ToString();
				}
			}
		}
	}

	internal static string FormatBinary(byte[] data)
	{
		return FormatBinaryLength(data, data.Length);
	}

	internal static string FormatBinaryLength(byte[] data, int length)
	{
		// Sized for two hex digits per byte plus the 0x prefix.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(length * 2 + 2);
		stringBuilder.Append("0x");
		if (data.Length != 0)
		{
			// Only the first length bytes are written; an empty array gives just 0x. Example: byte
			// 171 splits into nibbles 10 and 11, written as ab.
			for (int i = 0; i < length; i++)
			{
				stringBuilder.Append(hexDigits[(data[i] & 240) >> 4]);
				stringBuilder.Append(hexDigits[data[i] & 15]);
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Same hex layout, but appended to the caller's builder and broken after every 128th byte with
	/// a backslash and CRLF, giving lines of 256 hex digits.
	/// </summary>
	internal static void AppendBinary(byte[] data, System.Text.StringBuilder builder)
	{
		int length = data.Length;
		builder.Append("0x");
		if (data.Length != 0)
		{
			for (int i = 0; i < length; i++)
			{
				builder.Append(hexDigits[(data[i] & 240) >> 4]);
				builder.Append(hexDigits[data[i] & 15]);
				if (i % 128 == 127)
				{
					builder.Append("\\\r\n");
				}
			}
			// When the count is an exact multiple of 128, the last byte already got a
			// continuation, so backslash, CR and LF are cut and a plain CRLF ends the text. For
			// 256 bytes that happens after byte 256; 130 bytes end with no line break.
			if (length % 128 == 0)
			{
				builder.Length -= 3;
				builder.Append("\r\n");
			}
		}
	}

	/// <summary>
	/// The fff pattern keeps milliseconds and drops any finer part of the value.
	/// </summary>
	internal static string FormatDateTime(System.DateTime value)
	{
		return string.Format("'{0}'", value.ToString("yyyy-MM-dd HH:mm:ss.fff", usCulture));
	}

	/// <summary>
	/// Single quotes are doubled, so it's becomes N'it''s'; a null string gives the NULL keyword.
	/// </summary>
	internal static string FormatString(string value)
	{
		if (value == null)
		{
			return "NULL";
		}
		return string.Format("N'{0}'", value.Replace("'", "''"));
	}
}
