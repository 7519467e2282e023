using System;

/// <summary>
/// Output level of a command-line tool; Normal is the default.
/// </summary>
internal enum Verbosity
{
    Normal,
    Quiet,
    Verbose
}
