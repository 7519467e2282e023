using System;

/// <summary>
/// What PeImageReader found in a file: not a PE image, not readable, a native PE image, or a .NET
/// assembly for the version 2 or version 4 runtime.
/// </summary>
internal enum PeImageKind
{
    Invalid,
    Unreadable,
    PortableExecutable,
    ClrV2,
    ClrV4
}
