/// <summary>
/// Matches names against rules.
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal class TextMatcher : RuleCondition
{
    // Constructors and destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TextMatcher"/> class.
    /// </summary>
    /// <param name="caseSensitive">If true matching will be done in a case sensitive
    /// manner, otherwise it will be case insentive.
    /// </param>
    public TextMatcher(bool caseSensitive)
    {
        // This value is fixed at construction and cannot be changed later because the field is
        // read-only.
        this.mCaseSensitive = caseSensitive;
    }

    /// <summary>
    /// A rule without entries matches every target; otherwise the target must equal one entry,
    /// or fit it when the entry is a wildcard ('*' any run of characters, '?' one character).
    /// </summary>
    public MatchResult Matches(TargetRule rule, string target, params object[] args)
    {
        if (rule.Count == 0)
        {
            return MatchResult.Match;
        }
        System.StringComparison comparison = this.mCaseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase;
        for (int i = 0; i < rule.Count; i++)
        {
            ArgumentValue entry = rule[i];
            if (entry.Kind == ValueKind.Wildcard)
            {
                string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(entry.Value).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                System.Text.RegularExpressions.RegexOptions options = this.mCaseSensitive ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                if (System.Text.RegularExpressions.Regex.IsMatch(target, pattern, options))
                {
                    return MatchResult.Match;
                }
            }
            else if (string.Equals(entry.Value, target, comparison))
            {
                return MatchResult.Match;
            }
        }
        return MatchResult.NoMatch;
    }

    // Fields

    private readonly bool mCaseSensitive;
}
