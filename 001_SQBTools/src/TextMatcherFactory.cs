/// <summary>
/// Determines which matcher to use for the given <see cref="TargetRule"/>
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal class TextMatcherFactory : IExtensionLoader
{
    // Fields

    private RuleCondition mDefaultMatcher;

    // Constructors and destructors

    /// <summary>
    /// Constructs a new instance of <see cref="TextMatcherFactory"/>
    /// </summary>
    public TextMatcherFactory(bool caseSensitive)
    {
        // A single matcher instance is created here and shared by every rule this factory serves.
        this.mDefaultMatcher = new TextMatcher(caseSensitive);
    }

    /// <summary>
    /// Return a matcher appropriate to the given <see cref="TargetRule"/>
    /// </summary>
    /// <param name="rule">The rule to match against</param>
    /// <returns>The matcher to use</returns>
    public virtual RuleCondition CreateMatcher(TargetRule rule)
    {
        // The base factory ignores the rule and always returns the same default matcher.
        return this.mDefaultMatcher;
    }
}
