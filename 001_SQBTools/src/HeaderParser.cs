using System;
using ZalriLio.BackupReader.SqbReader;
/// <summary>
/// Picks the header class by the signature of a .sqb file's first bytes and opens it with a password.
/// </summary>
internal static class HeaderParser {
    public static Int32 MaxHeaderSize() {
        return TvdiHeader4.HeaderSize;
    }
    /// <summary>
    /// Returns the decrypted header, or null when no encryption mode opens it with this password.
    /// </summary>
    public static HeaderBase OpenHeader(Byte[] header, String password) {
        if (TvdiHeader4.IsValidSignature(header)) {
            return TvdiHeader4.Open(header, password);
        }
        if (TvdiHeader.IsValidSignature(header)) {
            return TvdiHeader.Open(header, password);
        }
        throw new SqbException(SqbStrings.UnknownSqbVersionMessage);
    }
}
