using System;

/// <summary>
/// Encoding of a saved script. The first four values are the indexes of the save dialog's
/// encoding list, in that order.
/// </summary>
internal enum EncodingKind
{
    UTF8,
    UTF8WithPreamble,
    Unicode,
    ASCII,
    Custom
}
