using System;
using System.Text;
/// <summary>
/// The decrypted header of a .sqb file (TvdiHeader: 512-byte 3.x header, TvdiHeader4: 1024-byte
/// header) with the key and encryption mode that opened it, which BackupFileReader uses for the extents.
/// </summary>
internal abstract class HeaderBase {
    protected readonly Byte[] decryptedBytes;
    private readonly Byte[] key;
    private readonly EncryptionMode encryptionMode;
    protected HeaderBase(Byte[] decryptedBytes, Byte[] key, EncryptionMode encryptionMode) {
        this.decryptedBytes = decryptedBytes;
        this.key = key;
        this.encryptionMode = encryptionMode;
    }
    /// <summary>
    /// Reads a length-prefixed string: a byte holding the length in characters, then the text.
    /// </summary>
    public static String ReadString(Encoding encoding, Byte[] bytes, Int32 offset) {
        return ReadString(encoding, bytes, offset, bytes.Length - offset);
    }
    /// <summary>
    /// Reads a length-prefixed string from a field of maxBytes bytes (length byte included).
    /// </summary>
    public static String ReadString(Encoding encoding, Byte[] bytes, Int32 offset, Int32 maxBytes) {
        Int32 byteCount = bytes[offset] * (encoding.IsSingleByte ? 1 : 2);
        byteCount = Math.Min(byteCount, Math.Min(maxBytes, bytes.Length - offset) - 1);
        return encoding.GetString(bytes, offset + 1, byteCount);
    }
    public Byte[] Key {
        get {
            return this.key;
        }
    }
    public EncryptionMode EncryptionMode {
        get {
            return this.encryptionMode;
        }
    }
    public abstract Int32 HeaderLength { get; }
    public abstract String Server { get; }
    public abstract String Database { get; }
    public abstract Boolean IsMultiThreadSingleFile { get; }
    public abstract Byte VDIDeviceCount { get; }
    public abstract Version ProductLevel { get; }
    public abstract Version RequiredProductLevel { get; }
    public abstract Boolean IsV6File { get; }
    public abstract Byte[] GetCounterForExtent(BlockExtent extent);
}
