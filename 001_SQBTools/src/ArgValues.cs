using System;

/// <summary>
/// How many values one occurrence of an argument takes: none (a switch), one, or a delimited list.
/// </summary>
internal enum ArgValues
{
    None,
    Single,
    Multi
}
