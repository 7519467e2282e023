/*
 * Creates rules for object types. A single-part definition is split on commas into type names, and
 * each name becomes its own rule with target 'type' and one entry. Any other definition goes to
 * the default factory.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Contains factory methods for creating rules
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal class TypeRuleFactory : DefaultRuleFactory
{
    public override System.Collections.Generic.List<TargetRule> CreateRule(RuleKind type, System.Collections.Generic.IList<string> definition)
    {
        if (definition == null)
        {
            throw new ArgumentNullException("definition", ZalriLio.Shared.Utils.CommandLine.RulesStrings.ERR_NULLDEFINITION);
        }
        // A definition with two or more parts, or with none, is handled by the base class, which
        // throws on an empty list.
        if (definition.Count != 1)
        { return base.CreateRule(type, definition); }

        // Names are not trimmed: 'table,view' yields two rules, but 'table, view' keeps the
        // leading space in ' view'.
        string[] typesList = definition[0].Split(new char[] { ',' });

        List<TargetRule> types = new List<TargetRule>();
        foreach (string typeName in typesList)
        {
            // 'all' in any letter case is rejected with a RuleException.
            if (typeName.ToLower() == "all")
            {
                throw new RuleException(
                    string.Format(
                    ZalriLio.Shared.Utils.CommandLine.RulesStrings.ERR_ALLDISALLOWED, typeName));
            }

            TargetRule rule = new TargetRule(type, "type", "type", false);
            rule.AddEntry(new ArgumentValue(0, typeName));
            types.Add(rule);
        }

        return types;
    }
}
