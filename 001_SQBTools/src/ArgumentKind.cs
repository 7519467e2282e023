using System;

/// <summary>
/// The value type of a command-line argument, from the spec's "type" attribute.
/// </summary>
internal enum ArgumentKind
{
    String,
    File,
    Folder,
    Int,
    Long,
    Float,
    Double,
    Enum,
    Compound
}
