using System;

/// <summary>
/// How a TextStyle draws its edge.
/// </summary>
internal enum TextDecoration
{
    Flat,
    Raised,
    Sunken,
    Etched,
    Outlined,
    Grayed
}
