/*
 * Describes one include or exclude rule for a target type, optionally tied to one named target and
 * flagged global or not, with ordered ArgumentValue entries and a matching condition. TargetRules
 * files rules by Target and IsGlobal and calls Condition.Matches to test them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;

[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal partial class TargetRule {
    private string targetType;
    private string target;
    private IList<ArgumentValue> entries;
    private bool isGlobal;
    private RuleCondition condition;
    private RuleKind cua;

    public TargetRule( RuleKind type,
                       string targetType,
                       string target,
                       bool isGlobal ) {
        cua = type;
        this.targetType = targetType;
        this.target = target;
        this.isGlobal = isGlobal;
        // Entries keep insertion order; the indexer throws for an index outside 0..Count-1.
        entries = new List<ArgumentValue>();
    }

    public void AddEntry( ArgumentValue entry ) {
        entries.Add( entry );
    }

    /// <summary>
    /// Wraps the value in an ArgumentValue with a null sub-target.
    /// </summary>
    public void AddEntry( ValueKind kind, string value ) {
        this.AddEntry( new ArgumentValue( kind, value ) );
    }

    public ArgumentValue this[int index] {
        get { return entries[index]; }
    }

    public int Count {
        get { return entries.Count; }
    }

    public RuleKind Kind {
        get { return cua; }
    }

    public string TargetType {
        get { return targetType; }
    }

    public string Target {
        get { return target; }
    }

    public bool IsGlobal {
        get { return isGlobal; }
    }

    public RuleCondition Condition {
        get { return condition; }
        // The value is stored only while the condition is still null, so the first non-null
        // condition sticks and later assignments are ignored.
        set {
            if ( condition == null ) {
                condition = value;
            }
        }
    }

    public override string ToString() {
        // A null target shows as nothing after "Target: ", because string.Concat treats null as
        // empty.
        return string.Concat( new object[]
                              {
                                  "Type: ",
                                  cua,
                                  ", TargetType: ",
                                  targetType,
                                  ", Target: ",
                                  target
                              } );
    }
}
