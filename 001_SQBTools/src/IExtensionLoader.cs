using System;

/// <summary>
/// Picks the condition that a rule is matched with.
/// </summary>
internal interface IExtensionLoader
{
    RuleCondition CreateMatcher(TargetRule rule);
}
