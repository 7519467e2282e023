/*
 * Groups rules by target type in a case-insensitive dictionary of TargetRules and answers yes/no
 * questions about a target by delegating to the group for its type. When the type has no group,
 * each query falls back to the caller's default, its inverse, or a fixed answer. The command-line
 * constructor loads include rules and then exclude rules, giving each rule a matcher condition
 * before filing it. Clone copies the dictionary with each group cloned through TargetRules.Clone,
 * sharing both factories.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;

[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal partial class RuleSet : ICloneable {
    private IExtensionHost ruleFactory;
    private IExtensionLoader matcherFactory;
    private IDictionary<string, TargetRules> rulesByType;

    public RuleSet( RuleSet original ) {
        ruleFactory = original.ruleFactory;
        matcherFactory = original.matcherFactory;
        rulesByType = new Dictionary<string, TargetRules>( StringComparer.InvariantCultureIgnoreCase );
        foreach ( var keyValuePair in original.rulesByType ) {
            rulesByType[keyValuePair.Key] = (TargetRules)keyValuePair.Value.Clone();
        }
    }

    public RuleSet( IExtensionHost ruleFactory, IExtensionLoader matcherFactory ) {
        this.ruleFactory = ruleFactory;
        this.matcherFactory = matcherFactory;
        rulesByType = new Dictionary<string, TargetRules>( StringComparer.InvariantCultureIgnoreCase );
    }

    internal RuleSet( ArgumentParser parms, IExtensionHost ruleFactory, IExtensionLoader matcherFactory )
        : this( ruleFactory, matcherFactory ) {
        // Kind 0 reads the include argument and kind 1 the exclude argument.
        this.AddRules( parms, 0 );
        this.AddRules( parms, 1 );
    }

    public void AddRule( TargetRule rule ) {
        TargetRules rules;
        // Groups are created on the first rule of a type; the case-insensitive key puts "Table"
        // and "table" in one group.
        if ( !rulesByType.TryGetValue( rule.TargetType, out rules ) ) {
            rules = new TargetRules( rule.TargetType );
            rulesByType[rule.TargetType] = rules;
        }

        rules.AddRule( rule );
    }

    public IExtensionHost RuleFactory {
        get { return ruleFactory; }
    }

    /// <summary>
    /// Returns null for a type with no rules, which every query below checks.
    /// </summary>
    public TargetRules GetTargetRules( string targetType ) {
        TargetRules rules;
        rulesByType.TryGetValue( targetType, out rules );
        return rules;
    }

    /// <summary>
    /// Without rules this gives defaultValue; otherwise TargetRules.Satisfies decides.
    /// </summary>
    public bool Resolve( bool defaultValue, string targetType, string target, params object[] args ) {
        TargetRules rules = this.GetTargetRules( targetType );
        if ( rules != null ) {
            return rules.Satisfies( defaultValue, target, args );
        }

        return defaultValue;
    }

    /// <summary>
    /// True when the type has no rules.
    /// </summary>
    public bool Permits( string targetType, string target, params object[] args ) {
        TargetRules rules = this.GetTargetRules( targetType );
        return rules == null || rules.Matches( target, args );
    }

    /// <summary>
    /// Unlike Enables, this returns true rather than defaultValue when the type has no rules: with
    /// defaultValue false and no rules, Allows is true and Enables is false.
    /// </summary>
    public bool Allows( bool defaultValue, string targetType, string target, params object[] args ) {
        TargetRules rules = this.GetTargetRules( targetType );
        return rules == null || rules.IsIncluded( defaultValue, target, args );
    }

    public bool Enables( bool defaultValue, string targetType, string target, params object[] args ) {
        TargetRules rules = this.GetTargetRules( targetType );
        if ( rules != null ) {
            return rules.IsIncluded( defaultValue, target, args );
        }

        return defaultValue;
    }

    /// <summary>
    /// False when the type has no rules.
    /// </summary>
    public bool Requires( bool defaultValue, string targetType, string target, params object[] args ) {
        TargetRules rules = this.GetTargetRules( targetType );
        return rules != null && rules.IsExcluded( defaultValue, target, args );
    }

    public bool Excludes( bool defaultValue, string targetType, string target, params object[] args ) {
        TargetRules rules = this.GetTargetRules( targetType );
        if ( rules != null ) {
            // Passes the inverted default, so when no exclude rule applies the result is
            // !defaultValue, the same as with no rules at all.
            return rules.IsExcluded( !defaultValue, target, args );
        }

        return !defaultValue;
    }

    public object Clone() {
        return new RuleSet( this );
    }

    /// <summary>
    /// Adds the rules of one kind from the command line: the "include" (kind 0) or "exclude"
    /// (kind 1) argument. Each value, or each part list of a compound value, is one rule
    /// definition; each rule gets its matcher from the matcher factory.
    /// </summary>
    private void AddRules( ArgumentParser parms, int kind ) {
        object value = parms.GetValue( kind == 0 ? "include" : "exclude" );
        if ( value == null ) {
            return;
        }
        // A value is either a List<object> of occurrences or a single occurrence; a compound
        // occurrence is an object[] whose parts become separate strings.
        IList<object> occurrences = value is List<object> ? (IList<object>)value : new object[] { value };
        foreach ( object occurrence in occurrences ) {
            List<string> definition = new List<string>();
            object[] parts = occurrence as object[];
            if ( parts != null ) {
                foreach ( object part in parts ) definition.Add( part.ToString() );
            } else {
                definition.Add( occurrence.ToString() );
            }
            foreach ( TargetRule rule in ruleFactory.CreateRule( (RuleKind)kind, definition ) ) {
                // The Condition setter keeps only the first non-null value, so this is ignored if
                // CreateRule already set a condition.
                rule.Condition = matcherFactory.CreateMatcher( rule );
                AddRule( rule );
            }
        }
    }
}
