/*
 * Holds every rule for one target type in four buckets: rules for any target and rules for one
 * named target, each split into global and non-global. Queries take the applicable rules from
 * RulesFor, keep those of the asked kind, and report true as soon as one rule's condition matches.
 * Otherwise they give false if any such rule applied, or the caller's default if none did.
 * Satisfies and Matches combine the include and exclude answers.
 */
using System.Collections.Generic;

[System.Security.Permissions.StrongNameIdentityPermission(
     System.Security.Permissions.SecurityAction.LinkDemand,
     PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9"
     )]
internal partial class TargetRules : System.ICloneable {
    private readonly string targetType;
    private readonly IList<TargetRule> rules;
    private readonly IList<TargetRule> globalRules;
    private readonly IDictionary<string, IList<TargetRule>> rulesByTarget;
    private readonly IDictionary<string, IList<TargetRule>> globalRulesByTarget;

    internal TargetRules( TargetRules original ) {
        targetType = original.targetType;
        rules = new List<TargetRule>( original.rules );
        globalRules = new List<TargetRule>( original.globalRules );
        // Copying a dictionary copies its key-to-list entries, so the per-target lists are the
        // same list objects as in the original.
        rulesByTarget = new Dictionary<string, IList<TargetRule>>( original.rulesByTarget, System.StringComparer.InvariantCultureIgnoreCase );
        globalRulesByTarget = new Dictionary<string, IList<TargetRule>>( original.globalRulesByTarget, System.StringComparer.InvariantCultureIgnoreCase );
    }

    internal TargetRules( string targetType ) {
        this.targetType = targetType;
        rules = new List<TargetRule>();
        globalRules = new List<TargetRule>();
        rulesByTarget = new Dictionary<string, IList<TargetRule>>( System.StringComparer.InvariantCultureIgnoreCase );
        globalRulesByTarget = new Dictionary<string, IList<TargetRule>>( System.StringComparer.InvariantCultureIgnoreCase );
    }

    public int Count {
        // Adds the two list lengths to the number of distinct targets in each dictionary, so two
        // rules for target "A" count once.
        get { return globalRules.Count + rules.Count + rulesByTarget.Count + globalRulesByTarget.Count; }
    }

    public bool Satisfies( bool defaultValue,
                           string target,
                           params object[] args ) {
        // With a false default the target needs a matching include rule and no matching exclude
        // rule; with no include rules it fails. With a true default only a matching exclude rule
        // makes it fail.
        if ( !defaultValue ) {
            return this.IsIncluded( false, target, args ) && !this.IsExcluded( false, target, args );
        }

        return !this.IsExcluded( false, target, args );
    }

    public bool Matches( string target,
                         params object[] args ) {
        // With no include rule, inclusion defaults to true, so the target passes unless an exclude
        // rule matches or include rules exist and none of them match.
        return this.IsIncluded( true, target, args ) && !this.IsExcluded( false, target, args );
    }

    public object Clone() {
        return new TargetRules( this );
    }

    /// <summary>
    /// Files the rule by whether it is global and whether it names one target; a rule without a
    /// target applies to every target of the type.
    /// </summary>
    internal void AddRule( TargetRule rule ) {
        if ( rule.Target == null ) {
            ( rule.IsGlobal ? globalRules : rules ).Add( rule );
            return;
        }
        IDictionary<string, IList<TargetRule>> byTarget = rule.IsGlobal ? globalRulesByTarget : rulesByTarget;
        IList<TargetRule> list;
        if ( !byTarget.TryGetValue( rule.Target, out list ) ) {
            list = new List<TargetRule>();
            byTarget[rule.Target] = list;
        }
        list.Add( rule );
    }

    /// <summary>
    /// Whether an include rule that applies to target matches it; defaultValue when no include
    /// rule applies.
    /// </summary>
    internal bool IsIncluded( bool defaultValue, string target, params object[] args ) {
        return AnyMatch( RuleKind.Include, defaultValue, target, args );
    }

    /// <summary>
    /// Whether an exclude rule that applies to target matches it; defaultValue when no exclude
    /// rule applies.
    /// </summary>
    internal bool IsExcluded( bool defaultValue, string target, params object[] args ) {
        return AnyMatch( RuleKind.Exclude, defaultValue, target, args );
    }

    private bool AnyMatch( RuleKind kind, bool defaultValue, string target, object[] args ) {
        // Records whether any rule of the kind applied, so applicable rules that don't match give
        // false rather than the default.
        bool found = false;
        foreach ( TargetRule rule in RulesFor( target ) ) {
            if ( rule.Kind != kind ) {
                continue;
            }
            found = true;
            // A null Condition would throw here; RuleSet.AddRules sets one from the matcher
            // factory before filing each rule.
            if ( rule.Condition.Matches( rule, target, args ) == MatchResult.Match ) {
                return true;
            }
        }
        return found ? false : defaultValue;
    }

    /// <summary>
    /// Yields rules in this order: non-global rules for the target, non-global rules for any
    /// target, global rules for the target, then global rules for any target. A null target sees
    /// only the untargeted rules, and target lookup ignores case.
    /// </summary>
    private IEnumerable<TargetRule> RulesFor( string target ) {
        IList<TargetRule> list;
        if ( target != null && rulesByTarget.TryGetValue( target, out list ) ) {
            foreach ( TargetRule rule in list ) yield return rule;
        }
        foreach ( TargetRule rule in rules ) yield return rule;
        if ( target != null && globalRulesByTarget.TryGetValue( target, out list ) ) {
            foreach ( TargetRule rule in list ) yield return rule;
        }
        foreach ( TargetRule rule in globalRules ) yield return rule;
    }
}
