/// <summary>
/// Default factory for rules.
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal class DefaultRuleFactory : IExtensionHost
{
    /// <summary>
    /// The first part of the definition is the target type (for example "table"); each further
    /// part is a name the rule matches, a wildcard when it holds '*' or '?'. A definition of the
    /// type alone matches every target of that type.
    /// </summary>
    public virtual System.Collections.Generic.List<TargetRule> CreateRule(RuleKind type, System.Collections.Generic.IList<string> definition)
    {
        if (definition == null || definition.Count == 0)
        {
            throw new System.ArgumentNullException("definition", ZalriLio.Shared.Utils.CommandLine.RulesStrings.ERR_NULLDEFINITION);
        }
        TargetRule rule = new TargetRule(type, definition[0], null, false);
        for (int i = 1; i < definition.Count; i++)
        {
            rule.AddEntry(definition[i].IndexOfAny(new char[] { '*', '?' }) >= 0 ? ValueKind.Wildcard : ValueKind.Literal, definition[i]);
        }
        return new System.Collections.Generic.List<TargetRule> { rule };
    }
}
