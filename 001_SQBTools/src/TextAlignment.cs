/*
 * Where text sits across its line: left, centred or right.
 */
using System;

internal enum TextAlignment
{
    Left,
    Center,
    Right
}
