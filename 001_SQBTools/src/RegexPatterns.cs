using System;

/// <summary>
/// Converts wildcard patterns to regular expressions
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal static class RegexPatterns
{
    /// <summary>
    /// Escapes a string so it can be used in a regular expression
    /// </summary>
    /// <param name="escapedString">The string to escape</param>
    /// <param name="excludedSpecialChars">Wildcard characters that must not be escaped</param>
    /// <returns>The escaped string</returns>
    private static string EscapeRegex(string escapedString, string excludedSpecialChars)
    {
        // Backslash, brackets, braces, dot, angle brackets, plus, dollar, caret and vertical bar
        // are always escaped; other characters pass through unchanged.
        string text = "(\\\\|\\[|\\]|\\.|\\<|\\>|\\(|\\)|\\{|\\}|\\+|\\$|\\^|\\|";
        if (excludedSpecialChars != null)
        {
            // ? and * are escaped only when excludedSpecialChars is non-null and does not contain
            // them; with null, neither is escaped.
            if (excludedSpecialChars.IndexOf('?') == -1)
                text += "|\\?";
            if (excludedSpecialChars.IndexOf('*') == -1)
                text += "|\\*";
        }
        text += ")";
        // $1 puts the matched character back after a backslash, so "a.b" becomes "a\.b".
        string result = System.Text.RegularExpressions.Regex.Replace(escapedString, text, "\\$1");
        return result;
    }

    /// <summary>
    /// Converts a string to a regex
    /// </summary>
    /// <param name="wildCardString">A string that can contain the wildcards ? and *</param>
    /// <returns>The equivalent string in regex format</returns>
    private static string WildcardToRegex(string wildCardString)
    {
        string text = EscapeRegex(wildCardString, "*?");
        // Each * becomes ".*", so "ab*" ends up as "^ab.*$".
        text = System.Text.RegularExpressions.Regex.Replace(text, "(\\*)", ".$1");
        // Each ? matches exactly one character: "a?c" becomes "^a.c$".
        text = System.Text.RegularExpressions.Regex.Replace(text, "(\\?)", ".");
        // The anchors make the pattern match the whole string, never a substring.
        text = "^" + text + "$";
        return text;
    }

    /// <summary>
    /// Converts a SQL-standard pattern string to a regex
    /// </summary>
    /// <param name="sqlString">A string that can contain the wildcards % and _</param>
    /// <returns>The equivalent string in regex format</returns>
    private static string SqlPatternToRegex(string sqlString)
    {
        string text = EscapeRegex(sqlString, "%_");
        // % becomes ".*" and _ becomes ".", so "dbo_%" becomes "^dbo..*$".
        text = System.Text.RegularExpressions.Regex.Replace(text, "(%)", ".*");
        text = System.Text.RegularExpressions.Regex.Replace(text, "(_)", ".");
        text = "^" + text + "$";
        return text;
    }
}
