using System;

/// <summary>
/// Whether a rule picks the objects it matches (Include) or leaves them out (Exclude); the values
/// are the ones RuleSet reads from the "include" and "exclude" arguments.
/// </summary>
internal enum RuleKind
{
    Include,
    Exclude
}
