using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// The comparer of a legacy BIN collation: Unicode text compares its first character as a
/// UTF-16 code unit and the rest byte by byte as stored (UTF-16 little-endian); non-Unicode text
/// compares the bytes of the collation's ANSI code page.
/// </summary>
internal sealed class BinCollationComparer : IComparer<string>
{
	private readonly int codePage;

	private Encoding encoding;

	/// <summary>
	/// ansi: compare as the code page bytes of the locale (char/varchar data) instead of as
	/// Unicode (nchar/nvarchar data).
	/// </summary>
	internal BinCollationComparer(int lcid, bool ansi)
	{
		codePage = ansi ? new CultureInfo(lcid).TextInfo.ANSICodePage : 0;
	}

	public int Compare(string x, string y)
	{
		if (x == null || y == null)
		{
			return x == null ? (y == null ? 0 : -1) : 1;
		}
		if (codePage != 0)
		{
			if (encoding == null)
			{
				encoding = Encoding.GetEncoding(codePage);
			}
			return Bin2CollationComparer.CompareBytes(encoding.GetBytes(x), encoding.GetBytes(y));
		}
		if (x.Length == 0 || y.Length == 0 || x[0] != y[0])
		{
			return x.Length == 0 || y.Length == 0 ? x.Length.CompareTo(y.Length) : x[0].CompareTo(y[0]);
		}
		return Bin2CollationComparer.CompareBytes(Encoding.Unicode.GetBytes(x.Substring(1)), Encoding.Unicode.GetBytes(y.Substring(1)));
	}
}
