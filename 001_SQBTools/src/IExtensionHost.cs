using System;
using System.Collections.Generic;

/// <summary>
/// Makes rules of the given kind from one rule definition (the parts of one argument value).
/// </summary>
internal interface IExtensionHost
{
    List<TargetRule> CreateRule(RuleKind type, IList<string> definition);
}
