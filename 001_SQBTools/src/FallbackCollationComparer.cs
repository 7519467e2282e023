using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// The comparer of a collation found in neither table of CollationLookup: the SQL collations
/// (SQL_&lt;locale&gt;[_Pref]_CP&lt;code page&gt;_C?_A?) compare as the Windows collation of the same
/// locale and case and accent rules; a name that is no such collation compares ordinally.
/// </summary>
internal sealed class FallbackCollationComparer : IComparer<string>
{
	private readonly CompareInfo compareInfo;

	private readonly CompareOptions options;

	private FallbackCollationComparer(CompareInfo compareInfo, CompareOptions options)
	{
		this.compareInfo = compareInfo;
		this.options = options;
	}

	/// <summary>
	/// The comparer for a collation name; null gives the ordinal comparer.
	/// </summary>
	internal static FallbackCollationComparer ForCollation(string collationName)
	{
		Match match = collationName == null ? Match.Empty : Regex.Match(collationName, @"^SQL_(\w+?)(_Pref)?_CP\d+_(C[IS])_(A[IS])$");
		if (!match.Success)
		{
			return new FallbackCollationComparer(CultureInfo.InvariantCulture.CompareInfo, CompareOptions.Ordinal);
		}
		string rules = "_" + match.Groups[3].Value + "_" + match.Groups[4].Value;
		CollationLookup.CollationInfo windows = CollationLookup.FindWindowsCollation(match.Groups[1].Value + rules);
		if (windows != null)
		{
			return new FallbackCollationComparer(CompareInfo.GetCompareInfo(windows.Lcid), windows.Options);
		}
		// A locale without a Windows collation of its own compares by the invariant culture, with
		// the case and accent rules of the name; SQL collations ignore kana type and width.
		CompareOptions options = CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
		if (match.Groups[3].Value == "CI")
		{
			options |= CompareOptions.IgnoreCase;
		}
		if (match.Groups[4].Value == "AI")
		{
			options |= CompareOptions.IgnoreNonSpace;
		}
		return new FallbackCollationComparer(CultureInfo.InvariantCulture.CompareInfo, options);
	}

	public int Compare(string x, string y)
	{
		return compareInfo.Compare(x, y, options);
	}
}
