/*
 * Wraps one column value's stored bytes with the column's type, precision, scale, collation and
 * bit position, and decodes them on demand. Every getter reads through the virtual RawBytes, so a
 * subclass that supplies other bytes changes all decoding. GetValue picks a typed getter by xtype.
 * GetStringValue and GetDecimalValue handle their own types and otherwise fall back to GetValue.
 * CompareTo orders values using the same decoders.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// The stored bytes of one column value and their decoding into .NET values. Values read from a
/// FixedVar record are in the storage format; values from a compressed record have been brought
/// to that format by Record's decoders (integers widened, dates padded), except decimals, which
/// stay in the compressed (vardecimal) form.
/// </summary>
internal class ColumnValue : IComparable<ColumnValue>
{
	/// <summary>
	/// Day counts of datetime and smalldatetime start at this date.
	/// </summary>
	private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
	/// <summary>
	/// Filled on first use by AnsiEncoding and reused after that.
	/// </summary>
	private static Encoding ansiEncoding;

	protected byte[] data;
	private readonly ColumnType xtype;
	private readonly int precision;
	private readonly int scale;
	private readonly bool compressed;
	private readonly int collationId;
	/// <summary>
	/// Shift of this bit inside the first byte. The IColumn constructor passes 0 for compressed or
	/// row-compressed columns, so GetBooleanValue then reads the lowest bit.
	/// </summary>
	private readonly int bitPos;
	private readonly int length;

	public ColumnValue(byte[] data, IColumn col, bool compressed)
		: this(data, col.Xtype, col.Precision, col.Scale, compressed, col.CollationID, (compressed || col.RowCompressed) ? 0 : col.BitPos, col.Length)
	{
	}

	public ColumnValue(byte[] data, int xtype, int precision, int scale, bool compressed, int collationId, int bitPos, int length)
		: this(data, (ColumnType)xtype, precision, scale, compressed, collationId, bitPos, length)
	{
	}

	/// <summary>
	/// Stores the arguments without checking them and keeps a reference to data rather than a copy.
	/// </summary>
	public ColumnValue(byte[] data, ColumnType xtype, int precision, int scale, bool compressed, int collationId, int bitPos, int length)
	{
		this.data = data;
		this.xtype = xtype;
		this.precision = precision;
		this.scale = scale;
		this.compressed = compressed;
		this.collationId = collationId;
		this.bitPos = bitPos;
		this.length = length;
	}

	public ColumnType Xtype
	{
		get { return xtype; }
	}

	public int Precision
	{
		get { return precision; }
	}

	public int Scale
	{
		get { return scale; }
	}

	public int CollationID
	{
		get { return collationId; }
	}

	/// <summary>
	/// The bytes as stored.
	/// </summary>
	public virtual byte[] RawBytes
	{
		get { return data; }
	}

	/// <summary>
	/// The bytes of a key column, e.g. a child page pointer of an index record.
	/// </summary>
	public byte[] Key
	{
		get { return RawBytes; }
	}

	public byte[] GetBytes()
	{
		return RawBytes;
	}

	/// <summary>
	/// Copies bytes of the value from fieldOffset on, as IDataRecord.GetBytes does; with no buffer
	/// the length of the value is returned.
	/// </summary>
	public long GetBytes(long fieldOffset, byte[] buffer, int bufferOffset, int count)
	{
		byte[] bytes = GetBinaryValue();
		if (buffer == null)
		{
			return bytes.Length;
		}
		// Copies at most count bytes from fieldOffset on. For example, a 10-byte value with
		// fieldOffset 8 and count 5 copies min(5, 10 - 8) = 2 bytes and returns 2.
		int available = (int)Math.Max(0, Math.Min(count, bytes.Length - fieldOffset));
		Buffer.BlockCopy(bytes, (int)fieldOffset, buffer, bufferOffset, available);
		return available;
	}

	public long GetChars(long fieldOffset, char[] buffer, int bufferOffset, int count)
	{
		string text = GetStringValue();
		if (buffer == null)
		{
			return text.Length;
		}
		// Same clamping as GetBytes, counted in characters of the decoded string.
		int available = (int)Math.Max(0, Math.Min(count, text.Length - fieldOffset));
		text.CopyTo((int)fieldOffset, buffer, bufferOffset, available);
		return available;
	}

	public virtual Stream GetDataStream()
	{
		// The stream is read-only and wraps the value's own array.
		return new MemoryStream(RawBytes, false);
	}

	#region typed getters

	public byte GetByteValue()
	{
		return RawBytes[0];
	}

	public bool GetBooleanValue()
	{
		// For example, stored byte 0x05 with bitPos 2 gives (5 >> 2) & 1 = 1, which is true.
		return ((RawBytes[0] >> bitPos) & 1) != 0;
	}

	public short GetInt16Value()
	{
		// Widen zero-extends a shorter value. For example, bytes 34 12 read as Int32 become 34 12
		// 00 00, which is 0x1234 = 4660.
		return BitConverter.ToInt16(Widen(2), 0);
	}

	public int GetInt32Value()
	{
		return BitConverter.ToInt32(Widen(4), 0);
	}

	public long GetInt64Value()
	{
		return BitConverter.ToInt64(Widen(8), 0);
	}

	public float GetSingleValue()
	{
		return BitConverter.ToSingle(Widen(4), 0);
	}

	public double GetDoubleValue()
	{
		return BitConverter.ToDouble(Widen(8), 0);
	}

	public Guid GetGuidValue()
	{
		return new Guid(Widen(16));
	}

	public byte[] GetBinaryValue()
	{
		return RawBytes;
	}

	public char GetCharValue()
	{
		string text = GetStringValue();
		// An empty string gives '\0'.
		return text.Length > 0 ? text[0] : '\0';
	}

	public string GetStringValue()
	{
		byte[] bytes = RawBytes;
		switch (xtype)
		{
			case ColumnType.NChar:
			case ColumnType.NVarChar:
			case ColumnType.NText:
				// nchar, nvarchar and ntext bytes are decoded as UTF-16 little-endian.
				return Encoding.Unicode.GetString(bytes);
			case ColumnType.Char:
			case ColumnType.VarChar:
			case ColumnType.Text:
				// Single-byte text is decoded with the shared ANSI encoding; collationId is not
				// consulted.
				return AnsiEncoding.GetString(bytes);
			case ColumnType.Xml:
				return GetXmlValue().Value;
			default:
				// Other types are formatted from GetValue with the invariant culture. The string
				// types are handled above, so GetValue does not call back into this switch for
				// them.
				object value = GetValue();
				return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// decimal and numeric: a sign byte (1 positive) and the scaled magnitude, little-endian.
	/// money and smallmoney: the amount in ten-thousandths.
	/// </summary>
	public SqlDecimal GetDecimalValue()
	{
		switch (xtype)
		{
			case ColumnType.Money:
				// GetMoney yields the amount in ten-thousandths. For example, 12345 becomes
				// 1.2345.
				return new SqlDecimal(GetMoney() / 10000m);
			case ColumnType.SmallMoney:
				// smallmoney is a plain 4-byte integer of ten-thousandths.
				return new SqlDecimal(GetInt32Value() / 10000m);
			case ColumnType.Decimal:
			case ColumnType.Numeric:
				return GetSqlDecimal();
			default:
				return new SqlDecimal(Convert.ToDecimal(GetValue(), CultureInfo.InvariantCulture));
		}
	}

	private SqlDecimal GetSqlDecimal()
	{
		byte[] bytes = RawBytes;
		if (compressed)
		{
			// Compressed decimals are in vardecimal form, which this layout reader cannot parse.
			throw new BackupReaderException("Decimal values of compressed rows are not supported");
		}
		int[] parts = new int[4];
		// Byte i goes to part (i - 1) / 4, shifted by 8 * ((i - 1) % 4). For example, bytes 01 39
		// 30 with scale 2 give parts[0] = 0x3039 = 12345, which reads as +123.45. Missing high
		// parts stay 0.
		for (int i = 1; i < bytes.Length && i <= 16; i++)
		{
			parts[(i - 1) / 4] |= bytes[i] << (8 * ((i - 1) % 4));
		}
		// A precision of 0 falls back to 38, the widest SqlDecimal precision.
		byte valuePrecision = (byte)(precision > 0 ? precision : 38);
		return new SqlDecimal(valuePrecision, (byte)scale, bytes[0] == 1, parts[0], parts[1], parts[2], parts[3]);
	}

	private long GetMoney()
	{
		// Widen pads a shorter compressed value to 8 bytes.
		byte[] bytes = Widen(8);
		if (compressed)
		{
			return BitConverter.ToInt64(bytes, 0);
		}
		// stored as the high half, then the low half
		return ((long)BitConverter.ToInt32(bytes, 0) << 32) | BitConverter.ToUInt32(bytes, 4);
	}

	/// <summary>
	/// datetime: 1/300 seconds since midnight, then days since 1900-01-01. smalldatetime: minutes
	/// since midnight, then days. date, datetime2 and datetimeoffset as in GetDateString.
	/// </summary>
	public DateTime GetDateTimeValue()
	{
		byte[] bytes = RawBytes;
		switch (xtype)
		{
			case ColumnType.SmallDateTime:
				// For example, a day count of 1 and 90 minutes gives 1900-01-02 01:30.
				return BaseDate.AddDays(BitConverter.ToUInt16(bytes, 2)).AddMinutes(BitConverter.ToUInt16(bytes, 0));
			case ColumnType.Date:
				return ReadDate(bytes, 0);
			case ColumnType.DateTime2:
				// datetime2 stores the time bytes first and the 3 date bytes last. datetimeoffset
				// also stores a 2-byte offset after the date, so its date starts 5 bytes from the
				// end.
				return ReadDate(bytes, bytes.Length - 3).Add(ReadTime(bytes, 0, bytes.Length - 3));
			case ColumnType.DateTimeOffset:
				return ReadDate(bytes, bytes.Length - 5).Add(ReadTime(bytes, 0, bytes.Length - 5));
			default:
				// The first int counts 1/300-second units, and dividing by 0.3 turns them into
				// milliseconds. For example, 300 units is 1000 ms. The result is rounded to whole
				// milliseconds.
				int ticks = BitConverter.ToInt32(bytes, 0);
				int days = BitConverter.ToInt32(bytes, 4);
				return BaseDate.AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
		}
	}

	public TimeSpan GetTimeValue()
	{
		byte[] bytes = RawBytes;
		// A time value is all time bytes, with no date part.
		return ReadTime(bytes, 0, bytes.Length);
	}

	public string GetDateString()
	{
		return GetDateTimeValue().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	}

	public string GetTimeString()
	{
		TimeSpan time = GetTimeValue();
		// The ticks are wrapped in a DateTime only to format the time of day.
		return new DateTime(time.Ticks).ToString("HH:mm:ss", CultureInfo.InvariantCulture) + Fraction(time.Ticks);
	}

	public string GetDateTime2String()
	{
		DateTime value = GetDateTimeValue();
		return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + Fraction(value.TimeOfDay.Ticks);
	}

	public string GetDateTimeOffsetString()
	{
		byte[] bytes = RawBytes;
		// The last two bytes are the signed offset in minutes.
		short offset = BitConverter.ToInt16(bytes, bytes.Length - 2);
		// the stored date and time are UTC; the offset gives the local time
		DateTime local = GetDateTimeValue().AddMinutes(offset);
		int minutes = Math.Abs(offset);
		// For example, offset -330 gives minutes 330 and the suffix " -05:30".
		return local.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + Fraction(local.TimeOfDay.Ticks)
			+ string.Format(CultureInfo.InvariantCulture, " {0}{1:00}:{2:00}", offset < 0 ? "-" : "+", minutes / 60, minutes % 60);
	}

	public SqlXml GetXmlValue()
	{
		byte[] bytes = RawBytes;
		MemoryStream text = new MemoryStream();
		// The two-byte marker checked here selects the binary XML converter. The converted text is
		// rewound so SqlXml reads it from the start.
		if (bytes.Length >= 2 && bytes[0] == 0xDF && bytes[1] == 0xFF)
		{
			BinaryXmlConverter.ConvertToXml(new MemoryStream(bytes, false), text);
			text.Position = 0;
		}
		else
		{
			// Without the marker, the bytes are passed on as they are.
			text = new MemoryStream(bytes, false);
		}
		return new SqlXml(text);
	}

	/// <summary>
	/// sql_variant: the base type, a version byte, the type's properties, then the value.
	/// </summary>
	public ColumnMetadataBase GetVariantValue()
	{
		byte[] bytes = RawBytes;
		// The first byte is the base type code, read as a ColumnType.
		ColumnType baseType = (ColumnType)bytes[0];
		int valueStart;
		int valuePrecision = 0;
		int valueScale = 0;
		int valueCollation = collationId;
		// Each base type sets where its value starts: after the type and version bytes, then after
		// any precision, scale, length or collation fields. For strings, the collation is the 4
		// bytes at offset 2 and the value begins at 8.
		switch (baseType)
		{
			case ColumnType.Decimal:
			case ColumnType.Numeric:
				valuePrecision = bytes[2];
				valueScale = bytes[3];
				valueStart = 4;
				break;
			case ColumnType.Time:
			case ColumnType.DateTime2:
			case ColumnType.DateTimeOffset:
				valueScale = bytes[2];
				valueStart = 3;
				break;
			case ColumnType.Binary:
			case ColumnType.VarBinary:
				valueStart = 4;
				break;
			case ColumnType.Char:
			case ColumnType.VarChar:
			case ColumnType.NChar:
			case ColumnType.NVarChar:
				valueCollation = BitConverter.ToInt32(bytes, 2);
				valueStart = 8;
				break;
			default:
				valueStart = 2;
				break;
		}
		byte[] valueBytes = new byte[bytes.Length - valueStart];
		Buffer.BlockCopy(bytes, valueStart, valueBytes, 0, valueBytes.Length);
		// A nested ColumnValue decodes the extracted bytes as an uncompressed value with bit
		// position 0.
		ColumnValue value = new ColumnValue(valueBytes, baseType, valuePrecision, valueScale, false, valueCollation, 0, valueBytes.Length);
		return new ColumnMetadataBase(baseType, value.GetValue());
	}

	#endregion

	/// <summary>
	/// The value as the .NET type of its column type.
	/// </summary>
	public virtual object GetValue()
	{
		switch (xtype)
		{
			case ColumnType.TinyInt:
				return GetByteValue();
			case ColumnType.SmallInt:
				return GetInt16Value();
			case ColumnType.Int:
				return GetInt32Value();
			case ColumnType.BigInt:
				return GetInt64Value();
			case ColumnType.Bit:
				return GetBooleanValue();
			case ColumnType.Real:
				return GetSingleValue();
			case ColumnType.Float:
				return GetDoubleValue();
			case ColumnType.Decimal:
			case ColumnType.Numeric:
			case ColumnType.Money:
			case ColumnType.SmallMoney:
				return GetDecimalValue().Value;
			case ColumnType.DateTime:
			case ColumnType.SmallDateTime:
			case ColumnType.Date:
			case ColumnType.DateTime2:
				return GetDateTimeValue();
			case ColumnType.DateTimeOffset:
				// The stored time is UTC, so the offset is added to get local ticks, and the same
				// offset becomes the DateTimeOffset's offset.
				return new DateTimeOffset(GetDateTimeValue().AddMinutes(BitConverter.ToInt16(RawBytes, RawBytes.Length - 2)).Ticks,
					TimeSpan.FromMinutes(BitConverter.ToInt16(RawBytes, RawBytes.Length - 2)));
			case ColumnType.Time:
				return GetTimeValue();
			case ColumnType.UniqueIdentifier:
				return GetGuidValue();
			case ColumnType.Char:
			case ColumnType.VarChar:
			case ColumnType.Text:
			case ColumnType.NChar:
			case ColumnType.NVarChar:
			case ColumnType.NText:
				return GetStringValue();
			case ColumnType.Xml:
				return GetXmlValue().Value;
			case ColumnType.SqlVariant:
				return GetVariantValue().Value;
			default:
				// Binary, image, timestamp, udt and any type not listed above are returned as the
				// raw bytes.
				return GetBinaryValue();
		}
	}

	/// <summary>
	/// Orders two values of the same column: numbers and dates by value, strings ignoring case and
	/// trailing spaces, anything else by its bytes.
	/// </summary>
	public int CompareTo(ColumnValue other)
	{
		// A null other sorts first, so this value compares greater.
		if (other == null)
		{
			return 1;
		}
		switch (xtype)
		{
			case ColumnType.Char:
			case ColumnType.VarChar:
			case ColumnType.Text:
			case ColumnType.NChar:
			case ColumnType.NVarChar:
			case ColumnType.NText:
				// Both strings are trimmed of trailing spaces and compared case-insensitively in
				// the invariant culture. The collation is not used.
				return string.Compare(GetStringValue().TrimEnd(' '), other.GetStringValue().TrimEnd(' '), StringComparison.InvariantCultureIgnoreCase);
			case ColumnType.UniqueIdentifier:
				return GetGuidValue().CompareTo(other.GetGuidValue());
			case ColumnType.Binary:
			case ColumnType.VarBinary:
			case ColumnType.Image:
			case ColumnType.Timestamp:
			case ColumnType.Udt:
			case ColumnType.Xml:
			case ColumnType.SqlVariant:
				return CompareBytes(RawBytes, other.RawBytes);
			default:
				object left = GetValue();
				object right = other.GetValue();
				IComparable comparable = left as IComparable;
				// Decoded values are compared only when both have the same runtime type. Otherwise
				// the bytes decide.
				if (comparable != null && right != null && left.GetType() == right.GetType())
				{
					return comparable.CompareTo(right);
				}
				return CompareBytes(RawBytes, other.RawBytes);
		}
	}

	public override string ToString()
	{
		object value = GetValue();
		byte[] bytes = value as byte[];
		if (bytes != null)
		{
			// Byte arrays print as 0x followed by uppercase hex with no separators.
			return "0x" + BitConverter.ToString(bytes).Replace("-", "");
		}
		return value == null ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	#region helpers

	private static Encoding AnsiEncoding
	{
		get
		{
			if (ansiEncoding == null)
			{
				try
				{
					ansiEncoding = Encoding.GetEncoding(1252);
				}
				catch (Exception)
				{
					// code page 1252 is not installed (e.g. Mono without I18N): its Latin-1 subset
					ansiEncoding = Encoding.GetEncoding(28591);
				}
			}
			return ansiEncoding;
		}
	}

	/// <summary>
	/// The value's bytes, zero-extended to size for a shorter value.
	/// </summary>
	private byte[] Widen(int size)
	{
		byte[] bytes = RawBytes;
		// Returns the original array, not a copy, when it is already long enough. A longer array
		// is read from its start.
		if (bytes.Length >= size)
		{
			return bytes;
		}
		byte[] result = new byte[size];
		Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
		return result;
	}

	/// <summary>
	/// date: 3 bytes of days since 0001-01-01.
	/// </summary>
	private static DateTime ReadDate(byte[] bytes, int offset)
	{
		// Three little-endian bytes give a day count from 0001-01-01. For example, 0 is
		// DateTime.MinValue.
		int days = bytes[offset] | (bytes[offset + 1] << 8) | (bytes[offset + 2] << 16);
		return DateTime.MinValue.AddDays(days);
	}

	/// <summary>
	/// time: 3 to 5 bytes counting units of 10^-scale seconds since midnight.
	/// </summary>
	private TimeSpan ReadTime(byte[] bytes, int offset, int count)
	{
		long units = 0;
		// Builds the little-endian number from the highest byte down.
		for (int i = count - 1; i >= 0; i--)
		{
			units = (units << 8) | bytes[offset + i];
		}
		// A scale above 7, or scale 0 with precision 0, counts as 7 digits. Lower scales are
		// multiplied up to 100 ns ticks. For example, scale 3 with 1500 units gives 15,000,000
		// ticks = 1.5 s.
		int timeScale = scale > 7 || (scale == 0 && precision == 0) ? 7 : scale;
		for (int i = timeScale; i < 7; i++)
		{
			units *= 10;
		}
		return new TimeSpan(units);
	}

	private string Fraction(long ticks)
	{
		// Uses the same scale rule as ReadTime, so scale 0 with a nonzero precision shows no
		// fraction.
		int timeScale = scale > 7 || (scale == 0 && precision == 0) ? 7 : scale;
		if (timeScale == 0)
		{
			return "";
		}
		// The sub-second ticks are padded to 7 digits and cut to scale digits. For example,
		// 1234567 with scale 3 gives ".123".
		string digits = (ticks % TimeSpan.TicksPerSecond).ToString("0000000", CultureInfo.InvariantCulture);
		return "." + digits.Substring(0, timeScale);
	}

	private static int CompareBytes(byte[] left, byte[] right)
	{
		// Compares unsigned bytes in order. When one array is a prefix of the other, the shorter
		// sorts first.
		int count = Math.Min(left.Length, right.Length);
		for (int i = 0; i < count; i++)
		{
			if (left[i] != right[i])
			{
				return left[i].CompareTo(right[i]);
			}
		}
		return left.Length.CompareTo(right.Length);
	}

	#endregion
}
