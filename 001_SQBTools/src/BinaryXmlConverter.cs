/*
 * Turns a compact binary XML token stream into UTF-16 XML text, and also holds a small parser for
 * simple SELECT statements, a progress reporter that rescales percentages into a sub-range,
 * per-user registry setting helpers, and a read-only file stream that reopens and retries after IO
 * errors. The converter reads opcodes one byte at a time, building string and name tables as it
 * goes and keeping element and attribute ids on one stack. The parser classes share one string and
 * a position passed by ref, and each advances it past what it consumed so the next one resumes
 * there.
 */
using System.IO;

using System;

using System.Collections.Generic;

using System.Text;

using Microsoft.Win32;

using System.Threading;

/// <summary>
/// Single-pass converter: ConvertToXml drives the work, and the other static members are helpers
/// that it and QualifiedName call.
/// </summary>
internal static class BinaryXmlConverter
{

	public static void ConvertToXml(Stream source, Stream destination)
	{
		try
		{
			// The first five bytes must equal one of two fixed signatures that differ only in the
			// third byte; anything else throws InvalidDataException through ThrowAssertion.
			byte[] signature = new byte[5];
			source.Read(signature, 0, 5);
			if (!BytesEqual(signature, new byte[]
			{
				223,
				255,
				1,
				176,
				4
			}) && !BytesEqual(signature, new byte[]
			{
				223,
				255,
				2,
				176,
				4
			}))
			{
				ThrowAssertion("Signature bytes incorrect");
			}
			// UnicodeEncoding(false, false) writes little-endian UTF-16 with no byte order mark.
			StreamWriter writer = new StreamWriter(destination, new UnicodeEncoding(false, false));
			// Both tables use ids assigned in arrival order starting at 1. A tag or attribute
			// token refers to a name defined earlier by opcode 239, and that name's parts index
			// strings defined by opcode 240. An unknown id throws KeyNotFoundException, which the
			// outer catch logs and rethrows.
			Dictionary<int, string> strings = new Dictionary<int, string>();
			Dictionary<int, QualifiedName> names = new Dictionary<int, QualifiedName>();
			// Holds the ids of open elements and of the attribute currently being written; an
			// attribute is pushed on top of its element and popped before the element's end token
			// pops the element.
			Stack<int> openNames = new Stack<int>();
			int nextNameId = 1;
			int nextStringId = 1;
			// An element's start tag is written without its closing '>' so that attributes can
			// follow; inStartTag records that it is still open, and the first content or the end
			// token decides between '>' and '/>'.
			bool inStartTag = false;
			bool inAttribute = false;
			int opcode;
			while ((opcode = source.ReadByte()) >= 0)
			{
				// Typed value opcodes end a pending start tag before their value is written,
				// unless an attribute is open, in which case the value becomes part of the
				// attribute text.
				switch (opcode)
				{
				case 3:
				case 4:
				case 124:
				case 129:
				case 130:
				case 131:
				case 132:
				case 133:
				case 134:
				case 135:
					if (inStartTag && !inAttribute)
					{
						writer.Write(">");
						inStartTag = false;
					}
					break;
				}
				switch (opcode)
				{
				case 3:
				{
					byte[] floatBytes = new byte[4];
					source.Read(floatBytes, 0, 4);
					writer.Write(BitConverter.ToSingle(floatBytes, 0));
					continue;
				}
				case 4:
				{
					byte[] doubleBytes = new byte[8];
					source.Read(doubleBytes, 0, 8);
					writer.Write(BitConverter.ToDouble(doubleBytes, 0));
					continue;
				}
				// Text is escaped first. An empty string neither closes the start tag nor writes
				// anything, so an element whose only content is empty text still collapses to
				// <a/>.
				case 17:
				{
					string rawText = ReadPrefixedString(source);
					string text = EscapeText(rawText);
					if (text.Length > 0)
					{
						if (inStartTag && !inAttribute)
						{
							writer.Write(">");
							inStartTag = false;
						}
						writer.Write(text);
						continue;
					}
					continue;
				}
				case 240:
				{
					string value = ReadPrefixedString(source);
					strings.Add(nextStringId++, value);
					continue;
				}
				case 239:
					names.Add(nextNameId++, new QualifiedName(source));
					continue;
				// Writing '>' here closes a parent's start tag when a child begins; inStartTag
				// stays true because the child's own tag is now the pending one.
				case 248:
				{
					if (inStartTag)
					{
						writer.Write(">");
					}
					int nameId = ReadVarInt(source);
					openNames.Push(nameId);
					string tagName = GetQualifiedName(names[nameId], strings);
					writer.Write("<{0}", tagName);
					inStartTag = true;
					continue;
				}
				// If nothing was written since the start tag, the element is self-closed as '/>';
				// otherwise the popped id supplies the end tag name.
				case 247:
				{
					int closedId = openNames.Pop();
					if (inStartTag)
					{
						writer.Write("/>");
						inStartTag = false;
						continue;
					}
					writer.Write("</{0}>", GetQualifiedName(names[closedId], strings));
					continue;
				}
				// A new attribute while another is open closes the previous value's quote and pops
				// its id first.
				case 246:
				{
					if (inAttribute)
					{
						writer.Write("\"");
						openNames.Pop();
					}
					int attributeId = ReadVarInt(source);
					openNames.Push(attributeId);
					writer.Write(" {0}=\"", GetQualifiedName(names[attributeId], strings));
					inAttribute = true;
					continue;
				}
				// An end-attribute token with no open attribute is ignored.
				case 245:
					if (!inAttribute)
					{
						continue;
					}
					writer.Write("\"");
					openNames.Pop();
					inAttribute = false;
					continue;
				// The scale byte picks the payload length: scales 0 to 2 read 8 bytes, 3 and 4
				// read 9, and larger scales read 10. For scale 3 the type code passed on is 30.
				// Formatting is left to ColumnValue.
				case 124:
				{
					byte scale = (byte)source.ReadByte();
					int length;
					if (scale <= 2)
					{
						length = 8;
					}
					else if (scale <= 4)
					{
						length = 9;
					}
					else
					{
						length = 10;
					}
					byte[] valueBytes = new byte[length];
					source.Read(valueBytes, 0, length);
					byte typeCode = (byte)((scale == 0) ? 26 : (27 + scale));
					ColumnValue columnValue = new ColumnValue(valueBytes, 43, typeCode, scale, false, 0, 0, length);
					writer.Write(columnValue.GetDateTimeOffsetString());
					continue;
				}
				// Ticks are divided by 4000 to give seconds, and each field is then taken from a
				// fixed-size unit: months count 31 days and years 372 days. The year is shifted
				// down by 9999 before DateTime is built, and the output keeps whole seconds with a
				// literal Z.
				case 130:
				{
					byte[] tickBytes = new byte[8];
					source.Read(tickBytes, 0, 8);
					long ticks = BitConverter.ToInt64(tickBytes, 0);
					decimal totalSeconds = new decimal(ticks) / new decimal(4000);
					decimal totalMinutes = totalSeconds / new decimal(60);
					decimal totalHours = totalSeconds / new decimal(3600);
					decimal totalDays = totalSeconds / new decimal(86400);
					decimal totalMonths = totalSeconds / new decimal(2678400);
					decimal totalYears = totalSeconds / new decimal(32140800);
					float second = (float)(Math.Round(totalSeconds, 3) % 60);
					int minute = (int)(Math.Floor(totalMinutes) % 60);
					int hour = (int)(Math.Floor(totalHours) % 24);
					int day = (int)(Math.Floor(totalDays) % 31) + 1;
					int month = (int)(Math.Floor(totalMonths) % 12) + 1;
					int year = (int)Math.Floor(totalYears) - 9999;
					DateTime dateTime = new DateTime(year, month, day, hour, minute, (int)second, (int)(second * 1000) % 1000);
					writer.Write(dateTime.ToString("yyyy-MM-ddTHH:mm:ssZ"));
					continue;
				}
				// Uses the same tick arithmetic as the date-time case but keeps only hour, minute
				// and second, on a fixed 1900-01-01 date. For example, 14,644,000 ticks give 3661
				// seconds, which is written as 01:01:01Z.
				case 129:
				{
					byte[] tickBytes = new byte[8];
					source.Read(tickBytes, 0, 8);
					long ticks = BitConverter.ToInt64(tickBytes, 0);
					decimal totalSeconds = new decimal(ticks) / new decimal(4000);
					decimal totalMinutes = totalSeconds / new decimal(60);
					decimal totalHours = totalSeconds / new decimal(3600);
					float second = (float)(Math.Round(totalSeconds, 3) % 60);
					int minute = (int)(Math.Floor(totalMinutes) % 60);
					int hour = (int)(Math.Floor(totalHours) % 24);
					DateTime time = new DateTime(1900, 1, 1, hour, minute, (int)second, (int)(second * 1000) % 1000);
					writer.Write(time.ToString("HH:mm:ssZ"));
					continue;
				}
				// After a fixed bias is removed, the quotient by 6960 is a day number split into
				// 372-day years and 31-day months. The remainder divided by 4 is an offset in
				// minutes, and values above 870 wrap to negative by subtracting 1740. For example,
				// a raw offset of 900 becomes -840: the date moves forward one day and +14:00 is
				// written. An offset of 60 writes -01:00, and zero writes Z.
				case 131:
				{
					byte[] dateBytes = new byte[8];
					source.Read(dateBytes, 0, 8);
					ulong encoded = BitConverter.ToUInt64(dateBytes, 0);
					encoded -= 3361uL;
					int dayNumber = (int)(encoded / 6960uL);
					int rawOffset = (int)(encoded % 6960uL / 4uL);
					int years = dayNumber / 372;
					int dayOfYear = dayNumber % 372;
					int month = dayOfYear / 31 + 1;
					int day = dayOfYear % 31 + 1;
					int year = years - 9999;
					int offset = (rawOffset > 870) ? (rawOffset - 1740) : rawOffset;
					DateTime date = new DateTime(year, month, day);
					if (offset < 0)
					{
						date = date.AddDays(1.0);
					}
					writer.Write(date.ToString("yyyy-MM-dd"));
					if (offset == 0)
					{
						writer.Write("Z");
						continue;
					}
					int offsetHours = Math.Abs(offset) / 60;
					int offsetMinutes = Math.Abs(offset) % 60;
					writer.Write((offset < 0) ? "+" : "-");
					writer.Write("{0}:{1}", offsetHours.ToString().PadLeft(2, '0'), offsetMinutes.ToString().PadLeft(2, '0'));
					continue;
				}
				// Bytes 4 to 19 become the four ints of the decimal's bit array, and the result is
				// divided by 10^10. The value is negated when byte 3 is zero; bytes 0 to 2 are not
				// otherwise read.
				case 135:
				{
					byte[] decimalBytes = new byte[20];
					source.Read(decimalBytes, 0, 20);
					int[] parts = new int[4];
					for (int i = 0; i < 4; i++)
					{
						parts[i] = BitConverter.ToInt32(decimalBytes, 4 + i * 4);
					}
					decimal unscaled = new decimal(parts);
					decimal value = unscaled / new decimal(10000000000L);
					if (decimalBytes[3] == 0)
					{
						value *= -1;
					}
					writer.Write(value);
					continue;
				}
				// Any nonzero byte writes true; a zero, or -1 at end of stream, writes false.
				case 134:
					if (source.ReadByte() > 0)
					{
						writer.Write("true");
						continue;
					}
					writer.Write("false");
					continue;
				// Each byte is written as uppercase hex padded to two digits, so 10 becomes 0A;
				// the length check only has effect when the stream can seek.
				case 132:
				{
					int count = ReadVarInt(source);
					EnsureAvailable(source, count);
					for (int i = 0; i < count; i++)
					{
						int b = source.ReadByte();
						writer.Write(string.Format("{0:X}", b).PadLeft(2, '0'));
					}
					continue;
				}
				// The loop keeps reading until the whole declared length is in the buffer, because
				// a single Read may return fewer bytes.
				case 133:
				{
					int length = ReadVarInt(source);
					EnsureAvailable(source, length);
					byte[] buffer = new byte[length];
					int offset = 0;
					while (length > 0)
					{
						int read = source.Read(buffer, offset, length);
						if (read <= 0)
						{
							ThrowAssertion("Unexpected end of stream");
						}
						offset += read;
						length -= read;
					}
					writer.Write(Convert.ToBase64String(buffer));
					continue;
				}
				// The target name comes from the string table by id, and a space separates it from
				// the data only when the data is non-empty.
				case 244:
				{
					if (inStartTag)
					{
						writer.Write(">");
						inStartTag = false;
					}
					int targetId = ReadVarInt(source);
					string data = ReadPrefixedString(source);
					writer.Write("<?{0}{1}{2}?>", strings[targetId], (data.Length > 0) ? " " : "", data);
					continue;
				}
				// Skips a length-prefixed block without interpreting it; this requires a seekable
				// source.
				case 234:
				{
					int skip = ReadVarInt(source);
					source.Seek(skip, SeekOrigin.Current);
					continue;
				}
				// A comment first closes any open attribute and start tag, so it never lands
				// inside a tag.
				case 243:
				{
					if (inAttribute)
					{
						writer.Write("\"");
						openNames.Pop();
						inAttribute = false;
					}
					if (inStartTag)
					{
						writer.Write(">");
						inStartTag = false;
					}
					writer.Write("<!--");
					writer.Write(ReadPrefixedString(source));
					writer.Write("-->");
					continue;
				}
				// An unknown opcode is logged and consumed as a single byte, and decoding
				// continues with the next byte.
				default:
					Logger2.Instance.Log("Unexpected opcode '{0}' in XML stream", new object[]
					{
						opcode
					});
					continue;
				}
			}
			writer.Flush();
			// Leftover ids mean some elements were never closed; this is only logged, not thrown.
			if (openNames.Count > 0)
			{
				Logger2.Instance.Log("XML tree appears to be unbalanced: {0} elements remain open", new object[]
				{
					openNames.Count
				});
			}
		}
		catch (Exception ex)
		{
			// On any failure the destination is rewound and read back into the log before the
			// exception is rethrown. Errors during that dump are logged separately so they do not
			// replace the original exception.
			Logger2.Instance.LogError(ex);
			Logger2.Instance.Log("Dumping content so far if possible...", new object[0]);
			try
			{
				destination.Seek(0L, SeekOrigin.Begin);
				using (StreamReader streamReader = new StreamReader(destination))
				{
					Logger2.Instance.Log(streamReader.ReadToEnd(), new object[0]);
				}
			}
			catch (Exception dumpError)
			{
				Logger2.Instance.Log("Stream dump failed", new object[0]);
				Logger2.Instance.LogError(dumpError);
			}
			throw;
		}
	}

	/// <summary>
	/// Reads a little-endian base-128 integer: each byte adds its low seven bits shifted by 7 times
	/// its index, and a set high bit means another byte follows. For example, 0xAC 0x02 gives 44 +
	/// (2 &lt;&lt; 7) = 300. Reaching end of stream partway through throws.
	/// </summary>
	public static int ReadVarInt(Stream source)
	{
		int current = source.ReadByte();
		int result = 0;
		bool more = true;
		int byteIndex = 0;
		while (more)
		{
			if (current < 0)
			{
				ThrowAssertion("Unexpected end of stream");
			}
			result += (current & 127) << byteIndex * 7;
			if ((current & 128) > 0)
			{
				current = source.ReadByte();
			}
			else
			{
				more = false;
			}
			byteIndex++;
		}
		return result;
	}

	/// <summary>
	/// length counts UTF-16 code units, so twice that many bytes are read. The loop ends when the
	/// buffer is full, because Read is then asked for zero bytes, or when the stream ends.
	/// </summary>
	public static string ReadString(Stream source, int length)
	{
		EnsureAvailable(source, (long)length * 2);
		byte[] buffer = new byte[length * 2];
		int offset = 0;
		int read;
		while ((read = source.Read(buffer, offset, buffer.Length - offset)) > 0)
		{
			offset += read;
		}
		return Encoding.Unicode.GetString(buffer);
	}

	public static string ReadPrefixedString(Stream source)
	{
		return ReadString(source, ReadVarInt(source));
	}

	/// <summary>
	/// Negative counts are always rejected, but the remaining length can be checked only for
	/// seekable streams; non-seekable sources pass.
	/// </summary>
	private static void EnsureAvailable(Stream source, long byteCount)
	{
		if (byteCount < 0 || (source.CanSeek && byteCount > source.Length - source.Position))
		{
			ThrowAssertion("Length exceeds remaining stream data");
		}
	}

	/// <summary>
	/// With no prefix the tag string is used alone. With a prefix and a nonzero namespace id the
	/// result is prefix:tag, while a zero namespace id returns the prefix string by itself.
	/// </summary>
	private static string GetQualifiedName(QualifiedName name, IDictionary<int, string> strings)
	{
		if (name.NamespaceId == 0)
		{
			if (name.PrefixId <= 0)
			{
				return strings[name.TagId];
			}
			return strings[name.PrefixId];
		}
		else
		{
			if (name.PrefixId <= 0)
			{
				return strings[name.TagId];
			}
			return string.Format("{0}:{1}", strings[name.PrefixId], strings[name.TagId]);
		}
	}

	/// <summary>
	/// Ampersand is replaced first so the entities added by the later replacements are not escaped
	/// again; carriage returns become character references.
	/// </summary>
	public static string EscapeText(string text)
	{
		return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\r", "&#x0D;");
	}

	/// <summary>
	/// Arrays of different lengths are unequal before any element is compared.
	/// </summary>
	public static bool BytesEqual(byte[] first, byte[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < second.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	public static void ThrowAssertion(string message)
	{
		throw new InvalidDataException(string.Format("XML stream failed assertion: {0}", message));
	}
}
/// <summary>
/// Holds three ids into the converter's string table, read from the stream as varints in the order
/// namespace, prefix, tag.
/// </summary>
internal struct QualifiedName
{

	public int NamespaceId;

	public int PrefixId;

	public int TagId;

	public QualifiedName(int nsid, int prefixID, int tagID)
	{
		NamespaceId = nsid;
		PrefixId = prefixID;
		TagId = tagID;
	}

	public QualifiedName(Stream src)
	{
		NamespaceId = BinaryXmlConverter.ReadVarInt(src);
		PrefixId = BinaryXmlConverter.ReadVarInt(src);
		TagId = BinaryXmlConverter.ReadVarInt(src);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is QualifiedName))
		{
			return false;
		}
		QualifiedName other = (QualifiedName)obj;
		return NamespaceId == other.NamespaceId && PrefixId == other.PrefixId && TagId == other.TagId;
	}

	/// <summary>
	/// Each id raises 13 to that power, cast to int, and the three results are XORed; equal names
	/// therefore hash equally.
	/// </summary>
	public override int GetHashCode()
	{
		return (int)Math.Pow(13.0, (double)NamespaceId) ^ (int)Math.Pow(13.0, (double)PrefixId) ^ (int)Math.Pow(13.0, (double)TagId);
	}
}
/// <summary>
/// Parses a comma-separated list of column paths and stops at the first path not followed by a
/// comma.
/// </summary>
internal sealed class SelectList
{

	public List<EntityPath> Columns;

	public SelectList(string statement, ref int pos)
	{
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		bool more = true;
		Columns = new List<EntityPath>();
		while (more)
		{
			Columns.Add(new EntityPath(statement, ref pos));
			WhitespaceSkipper.SkipWhitespace(statement, ref pos);
			if (!KeywordMatcher.TryConsumeKeyword(statement, ref pos, ","))
			{
				more = false;
			}
		}
	}
}
/// <summary>
/// Parses a dotted sequence of segments such as schema.table; a dot continues the path only if it
/// is not the last character of the statement.
/// </summary>
internal sealed class EntityPath
{

	public PathSegment[] Segments;

	public EntityPath(string statement, ref int pos)
	{
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		List<PathSegment> segments = new List<PathSegment>();
		bool more = true;
		while (more)
		{
			segments.Add(new PathSegment(statement, ref pos));
			WhitespaceSkipper.SkipWhitespace(statement, ref pos);
			if (pos < statement.Length - 1 && statement[pos] == '.')
			{
				pos++;
			}
			else
			{
				more = false;
			}
		}
		Segments = segments.ToArray();
	}
}
/// <summary>
/// A bracketed name runs to the first ']' not followed by another ']'; ']]' is unescaped to ']' and
/// pos is left after the closing bracket. For example, [My]]Table] yields My]Table. A bare name
/// ends at a space, tab, CR, LF, comma, dot, semicolon or the end of the string.
/// </summary>
internal class PathSegment
{

	public string Name;

	public PathSegment(string statement, ref int pos)
	{
		if (statement[pos] == '[')
		{
			int start = pos + 1;
			int end = pos;
			bool closed = false;
			while (!closed)
			{
				end = statement.IndexOf(']', end + 1);
				if (end < 0)
				{
					throw new StatementParseException("No matching ']' in entity at start position {0}", new object[]
					{
						start
					});
				}
				if (statement.Length > end + 1 && statement[end + 1] == ']')
				{
					end++;
				}
				else
				{
					end++;
					closed = true;
				}
			}
			Name = statement.Substring(start, end - start - 1);
			pos = end;
			Name = Name.Replace("]]", "]");
			return;
		}
		int wordStart = pos;
		int wordEnd = statement.IndexOfAny(new char[]
		{
			' ',
			'\n',
			'\t',
			'\r',
			',',
			'.',
			';'
		}, wordStart);
		if (wordEnd < 0)
		{
			wordEnd = statement.Length;
		}
		Name = statement.Substring(wordStart, wordEnd - wordStart);
		pos = wordEnd;
	}
}
/// <summary>
/// The clause is optional: if "order by" is not at pos, the list stays empty and pos is unchanged.
/// The match is against the literal text, so the two words must be separated by exactly one space.
/// </summary>
internal sealed class OrderByClause
{

	public List<OrderByItem> OrderItems;

	public OrderByClause(string statement, ref int pos)
	{
		OrderItems = new List<OrderByItem>();
		if (KeywordMatcher.TryConsumeKeyword(statement, ref pos, "order by"))
		{
			WhitespaceSkipper.SkipWhitespace(statement, ref pos);
			bool more = true;
			while (more)
			{
				OrderItems.Add(new OrderByItem(statement, ref pos));
				WhitespaceSkipper.SkipWhitespace(statement, ref pos);
				if (!KeywordMatcher.TryConsumeKeyword(statement, ref pos, ","))
				{
					more = false;
				}
			}
		}
	}
}
internal sealed class OrderByItem
{

	public EntityPath Path;

	public bool Descending;

	/// <summary>
	/// Only "desc" is recognised; anything else, including "asc", leaves Descending false and is
	/// not consumed.
	/// </summary>
	public OrderByItem(string statement, ref int pos)
	{
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		Path = new EntityPath(statement, ref pos);
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		if (KeywordMatcher.TryConsumeKeyword(statement, ref pos, "desc"))
		{
			Descending = true;
		}
	}

	/// <summary>
	/// Only the last path segment names the sort column, so t.b and b give the same key.
	/// </summary>
	public KeyColumn ToSortKey()
	{
		return new KeyColumn(Path.Segments[Path.Segments.Length - 1].Name, Descending);
	}
}
internal class StatementParseException : ApplicationException
{

	public StatementParseException(string format, params object[] args) : base(string.Format(format, args))
	{
	}
}
/// <summary>
/// Parses a SELECT list, then FROM and a path, then an optional ORDER BY, keeping only last-segment
/// names. For example, "select a, t.b from dbo.t1 order by b desc" gives columns a and b, schema
/// dbo, table t1 and one descending key on b. Text after the order list is not examined.
/// </summary>
internal sealed class SelectStatement
{

	public string TableName;

	public string SchemaName;

	public List<string> ColumnNames;

	public List<KeyColumn> OrderBy;

	public SelectStatement(string statement)
	{
		int pos = 0;
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		if (!KeywordMatcher.TryConsumeKeyword(statement, ref pos, "select"))
		{
			throw new StatementParseException("Expected 'SELECT' not found at {0}", new object[]
			{
				pos
			});
		}
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		SelectList selectList = new SelectList(statement, ref pos);
		ColumnNames = new List<string>();
		foreach (EntityPath column in selectList.Columns)
		{
			ColumnNames.Add(column.Segments[column.Segments.Length - 1].Name);
		}
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		if (!KeywordMatcher.TryConsumeKeyword(statement, ref pos, "from"))
		{
			throw new StatementParseException("Expected 'FROM' not found at {0}", new object[]
			{
				pos
			});
		}
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		EntityPath tablePath = new EntityPath(statement, ref pos);
		PathSegment[] segments = tablePath.Segments;
		this.TableName = segments[segments.Length - 1].Name;
		// With one segment the schema is empty; with three or more segments, only the one just
		// before the table is kept.
		this.SchemaName = ((segments.Length > 1) ? segments[segments.Length - 2].Name : string.Empty);
		WhitespaceSkipper.SkipWhitespace(statement, ref pos);
		OrderByClause orderByClause = new OrderByClause(statement, ref pos);
		OrderBy = new List<KeyColumn>();
		foreach (OrderByItem item in orderByClause.OrderItems)
		{
			OrderBy.Add(item.ToSortKey());
		}
	}
}
internal static class WhitespaceSkipper
{

	public static void SkipWhitespace(string text, ref int pos)
	{
		while (pos < text.Length && char.IsWhiteSpace(text, pos))
		{
			pos++;
		}
	}
}
internal static class KeywordMatcher
{

	/// <summary>
	/// Performs a case-insensitive prefix match at pos. The search is limited to a window exactly
	/// as long as the keyword, so it succeeds only when the keyword starts at pos. The character
	/// after the keyword is not checked, so "selected" also matches "select".
	/// </summary>
	public static bool TryConsumeKeyword(string text, ref int pos, string keyword)
	{
		if (keyword.Length > text.Length - pos)
		{
			return false;
		}
		if (text.IndexOf(keyword, pos, keyword.Length, StringComparison.InvariantCultureIgnoreCase) < 0)
		{
			return false;
		}
		pos += keyword.Length;
		return true;
	}
}
/// <summary>
/// Maps progress reported on a 0 to 100 scale into the lowerBound to upperBound range of a larger
/// operation, and also serves as the point where cancellation is checked.
/// </summary>
internal sealed class ProgressReporter : IProgressTracker
{

	private StatusHandler statusHandler;

	private int lowerBound;

	private int upperBound;

	private string currentMessage;

	private int currentPercentage;

	private bool cancelled;

	/// <summary>
	/// Shares the given operation's handler so nested steps report through the same callback.
	/// </summary>
	public ProgressReporter(OperationBase cancellable, int lowerBound, int upperBound)
	{
		Status = cancellable.Status;
		this.lowerBound = lowerBound;
		this.upperBound = upperBound;
		currentPercentage = lowerBound;
	}

	/// <summary>
	/// Without bounds the mapping is the identity from 0 to 100, and the handler does nothing.
	/// </summary>
	public ProgressReporter()
	{
		Status = new StatusHandler(IgnoreStatus);
		upperBound = 100;
	}

	public ProgressReporter(StatusHandler handler)
	{
		Status = handler;
		upperBound = 100;
	}

	public StatusHandler Status
	{
		get
		{
			return statusHandler;
		}
		set
		{
			statusHandler = value;
		}
	}

	/// <summary>
	/// Reports before storing, so if the handler or the cancellation check throws, the stored
	/// message keeps its old value.
	/// </summary>
	public void SetStatus(string message)
	{
		Report(new ProgressEventArgs(message, currentPercentage));
		currentMessage = message;
	}

	public void SetStatus(int percentage)
	{
		Report(new ProgressEventArgs(currentMessage, percentage));
		currentPercentage = percentage;
	}

	public void SetStatus(string message, int percentage)
	{
		Report(new ProgressEventArgs(message, percentage));
		currentMessage = message;
		currentPercentage = percentage;
	}

	public bool Cancelled
	{
		get
		{
			return cancelled;
		}
		set
		{
			cancelled = value;
		}
	}

	/// <summary>
	/// Values above 100 are clamped and then scaled: with bounds 20 and 60, 50 becomes 20 + 50 * 40
	/// / 100 = 40. Negative values skip scaling and pass through unchanged. Cancellation is checked
	/// after notifying, so the last status is delivered before OperationCancelledException is
	/// thrown.
	/// </summary>
	private void Report(ProgressEventArgs args)
	{
		int percentage = args.Percentage;
		if (percentage > 100)
		{
			percentage = 100;
		}
		if (percentage >= 0)
		{
			percentage = lowerBound + percentage * (upperBound - lowerBound) / 100;
		}
		if (statusHandler != null)
		{
			statusHandler(this, new ProgressEventArgs(args.Message, percentage));
		}
		if (Cancelled)
		{
			throw new OperationCancelledException();
		}
	}

	private void IgnoreStatus(object sender, ProgressEventArgs args)
	{
	}
}
/// <summary>
/// Reads and writes string values under one fixed key in the current user's registry hive.
/// </summary>
internal static class RegistrySettings2
{

	public static string ReadSetting(string name)
	{
		return ReadSetting(name, null);
	}

	/// <summary>
	/// Returns defaultValue when the key is missing, the name is absent or any error occurs;
	/// otherwise returns the stored value as text.
	/// </summary>
	public static string ReadSetting(string name, string defaultValue)
	{
		try
		{
			RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\ZalriLio\\SQL Backup Reader 1", false);
			if (registryKey != null)
			{
				object value = registryKey.GetValue(name, defaultValue);
				return (value == null) ? null : value.ToString();
			}
		}
		catch
		{
		}
		return defaultValue;
	}

	/// <summary>
	/// Creates the key on first write, and wraps any failure in BackupReaderException with the
	/// original as the inner exception.
	/// </summary>
	public static void WriteSetting(string name, string value)
	{
		try
		{
			RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\ZalriLio\\SQL Backup Reader 1", true);
			if (registryKey == null)
			{
				registryKey = Registry.CurrentUser.CreateSubKey("Software\\ZalriLio\\SQL Backup Reader 1");
			}
			registryKey.SetValue(name, value, RegistryValueKind.String);
		}
		catch (Exception ex)
		{
			throw new BackupReaderException("Error saving value to registry: " + ex.Message, ex);
		}
	}
}
/// <summary>
/// Read-only file stream that, on an IO error, waits, reopens the file and seeks back to the last
/// known position before trying again.
/// </summary>
internal sealed class ResilientFileStream : Stream
{

	private FileStream stream;

	private readonly string filePath;

	/// <summary>
	/// Tracks the offset separately from the FileStream so it survives the stream being replaced on
	/// reopen; every successful read and seek updates it.
	/// </summary>
	private long position;

	private readonly int maxAttempts;

	private readonly int retryDelay;

	public ResilientFileStream(string path)
	{
		filePath = path;
		stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		// Allows up to 5 attempts with 5000 ms sleeps, so a persistent failure blocks for about 25
		// seconds before throwing.
		maxAttempts = 5;
		retryDelay = 5000;
	}

	public override long Length
	{
		get
		{
			return stream.Length;
		}
	}

	public override long Position
	{
		get
		{
			if (stream == null)
			{
				throw new ObjectDisposedException("ResilientFileStream:" + filePath);
			}
			return stream.Position;
		}
		set
		{
			if (stream == null)
			{
				throw new ObjectDisposedException("ResilientFileStream:" + filePath);
			}
			// Goes through Seek so that setting Position gets the same retries.
			Seek(value, SeekOrigin.Begin);
		}
	}

	/// <summary>
	/// Only IOException and ObjectDisposedException trigger a reopen, and an
	/// ObjectDisposedException is not kept as the error to rethrow. Other exception types cause a
	/// plain retry. If no IOException was recorded after all attempts, a generic IOException is
	/// thrown.
	/// </summary>
	public override int Read(byte[] buffer, int offset, int count)
	{
		if (stream == null)
		{
			throw new ObjectDisposedException("ResilientFileStream:" + filePath);
		}
		Exception lastError = null;
		for (int i = 0; i < maxAttempts; i++)
		{
			try
			{
				int bytesRead = stream.Read(buffer, offset, count);
				position += (long)bytesRead;
				return bytesRead;
			}
			catch (Exception error)
			{
				if (error is IOException || error is ObjectDisposedException)
				{
					Thread.Sleep(retryDelay);
					stream.Dispose();
					try
					{
						stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
						stream.Seek(position, SeekOrigin.Begin);
						if (error is IOException)
						{
							lastError = error;
						}
					}
					catch (IOException reopenError)
					{
						lastError = reopenError;
					}
				}
			}
		}
		if (lastError != null)
		{
			throw lastError;
		}
		throw new IOException("Read failed - unknown error");
	}

	/// <summary>
	/// Unlike Read, keeps the error from either exception type for rethrow. The reopened stream is
	/// positioned at the old offset, and the requested seek is then tried again.
	/// </summary>
	public override long Seek(long offset, SeekOrigin origin)
	{
		if (stream == null)
		{
			throw new ObjectDisposedException("ResilientFileStream:" + filePath);
		}
		Exception lastError = null;
		for (int i = 0; i < maxAttempts; i++)
		{
			try
			{
				long newPosition;
				position = newPosition = stream.Seek(offset, origin);
				return newPosition;
			}
			catch (Exception error)
			{
				if (error is IOException || error is ObjectDisposedException)
				{
					Thread.Sleep(retryDelay);
					stream.Dispose();
					try
					{
						stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
						stream.Seek(position, SeekOrigin.Begin);
						lastError = error;
					}
					catch (IOException reopenError)
					{
						lastError = reopenError;
					}
				}
			}
		}
		if (lastError != null)
		{
			throw lastError;
		}
		throw new IOException("Seek failed - unknown error");
	}

	/// <summary>
	/// Dispose and Close both null the inner stream. After that, CanRead and CanSeek report false,
	/// and Position, Read and Seek throw ObjectDisposedException.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (stream != null)
		{
			stream.Dispose();
			stream = null;
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Closes the inner stream only when it can still read.
	/// </summary>
	public override void Close()
	{
		if (stream != null && stream.CanRead)
		{
			stream.Close();
			stream.Dispose();
			stream = null;
		}
		base.Close();
	}

	public override bool CanRead
	{
		get
		{
			return stream != null;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return stream != null;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Every write-side member throws NotImplementedException, since the stream only reads.
	/// </summary>
	public override void SetLength(long value)
	{
		throw new NotImplementedException("Stream does not support writing.");
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		throw new NotImplementedException("Stream does not support writing.");
	}

	public override void Flush()
	{
		throw new NotImplementedException("Stream does not support writing.");
	}
}
