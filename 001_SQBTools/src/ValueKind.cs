using System;

/// <summary>
/// How a rule entry is compared with a name: as the exact text, or as a pattern where '*' stands
/// for any run of characters and '?' for one character.
/// </summary>
internal enum ValueKind
{
    Literal,
    Wildcard
}
