using System;

/// <summary>
/// Whether an argument may be given once or several times.
/// </summary>
internal enum ArgOccurrence
{
    Single,
    Multi
}
