using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// The comparer of a BIN2 collation: Unicode text in code point order, or, for non-Unicode text,
/// the bytes of the collation's ANSI code page in order.
/// </summary>
internal sealed class Bin2CollationComparer : IComparer<string>
{
	private static readonly Encoding codePoints = new UTF32Encoding(true, false);

	private readonly int codePage;

	private Encoding encoding;

	/// <summary>
	/// ansi: compare as the code page bytes of the locale (char/varchar data) instead of as
	/// Unicode (nchar/nvarchar data).
	/// </summary>
	internal Bin2CollationComparer(int lcid, bool ansi)
	{
		codePage = ansi ? new CultureInfo(lcid).TextInfo.ANSICodePage : 0;
	}

	public int Compare(string x, string y)
	{
		if (x == null || y == null)
		{
			return x == null ? (y == null ? 0 : -1) : 1;
		}
		if (codePage == 0)
		{
			// Big-endian UTF-32 bytes sort as the code points do.
			return CompareBytes(codePoints.GetBytes(x), codePoints.GetBytes(y));
		}
		if (encoding == null)
		{
			encoding = Encoding.GetEncoding(codePage);
		}
		return CompareBytes(encoding.GetBytes(x), encoding.GetBytes(y));
	}

	/// <summary>
	/// Byte by byte; a shorter array that matches the start of the longer sorts first.
	/// </summary>
	internal static int CompareBytes(byte[] left, byte[] right)
	{
		int length = left.Length < right.Length ? left.Length : right.Length;
		for (int i = 0; i < length; i++)
		{
			if (left[i] != right[i])
			{
				return left[i] < right[i] ? -1 : 1;
			}
		}
		return left.Length.CompareTo(right.Length);
	}
}
