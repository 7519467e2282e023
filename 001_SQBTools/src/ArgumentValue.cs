/*
 * Holds one typed value for a rule entry: a ValueKind, the string value, an optional sub-target
 * object and a rank. Kind and sub-target are fixed by the constructor, while Value and Rank stay
 * writable afterwards.
 */
using System.Security.Permissions;

[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal partial class ArgumentValue {
    private object subTarget;
    private string argumentValue;
    private int rank;
    private ValueKind ctx;

    /// <summary>
    /// Chains to the three-argument constructor with a null sub-target; the rank starts at zero.
    /// </summary>
    public ArgumentValue( ValueKind type, string val ) : this( null, type, val ) {
    }

    public ArgumentValue( object subTarget, ValueKind type, string val ) {
        this.subTarget = subTarget;
        ctx = type;
        argumentValue = val;
    }

    public object SubTarget {
        get { return subTarget; }
    }

    public ValueKind Kind {
        get { return ctx; }
    }

    public string Value {
        get { return argumentValue; }
        set { argumentValue = value; }
    }

    public int Rank {
        get { return rank; }
        set { rank = value; }
    }
}
