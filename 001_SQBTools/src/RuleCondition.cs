using System;

/// <summary>
/// Decides whether a rule applies to a target; args carry what the caller knows about it (for
/// example its object type).
/// </summary>
internal interface RuleCondition
{
    MatchResult Matches(TargetRule rule, string target, params object[] args);
}
