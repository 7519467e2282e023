/*
 * Maps an encoding name, compared case-insensitively after lowering, to an EncodingKind value.
 */
using System;

internal static class EncodingParser
{
    public static EncodingKind ParseEncoding(string text)
    {
        if (text == null)
        {
            return EncodingKind.UTF8;
        }

        text = text.ToLower();
        switch (text)
        {
            case "utf8": return EncodingKind.UTF8;
            case "utf8withpreamble": return EncodingKind.UTF8WithPreamble;
            case "unicode": return EncodingKind.Unicode;
            case "ascii": return EncodingKind.ASCII;
        }
        // Null input and unrecognised names both fall back to UTF8, so this method does not throw
        // on bad input.
        return EncodingKind.UTF8;
    }

}
