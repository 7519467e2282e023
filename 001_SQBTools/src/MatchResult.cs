using System;

/// <summary>
/// Two values only; code that switches on it must handle both.
/// </summary>
internal enum MatchResult
{
    Match,
    NoMatch
}
