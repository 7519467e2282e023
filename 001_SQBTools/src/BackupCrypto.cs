using System;
using System.Security.Cryptography;
using System.Text;
/// <summary>
/// The cipher of .sqb files: AES in counter mode (the 16-byte counter block is incremented as one
/// big-endian number per block; the keystream block is the AES encryption of the counter block, so
/// decrypting and encrypting are the same operation).
/// Keys come from PBKDF2 (HMAC-SHA1, 10000 iterations) over the password's UTF-16LE bytes:
/// salted modes use the 16-byte salt of the header (offset 983), the other modes 16 zero bytes.
/// Legacy, Password and SaltedPassword use AES-128, the Strong modes AES-256. The unsalted modes
/// take 16 more derived bytes as the counter every extent starts from; salted modes start each
/// extent at BuildIv(extent). The header's two encrypted segments start at a zero block (unsalted)
/// or at CreateSeedBlock / CreateDefaultSeedBlock (salted).
/// </summary>
internal static class BackupCrypto {
    private const Int32 Iterations = 10000;
    private const Int32 BlockSize = 16;
    public static void DeriveKeys(String password, Byte[] salt, out Byte[] key, out Byte[] counter, EncryptionMode mode) {
        Int32 keyLength = mode == EncryptionMode.StrongPassword || mode == EncryptionMode.SaltedStrongPassword ? 32 : 16;
        Byte[] passwordBytes = Encoding.Unicode.GetBytes(password ?? String.Empty);
        Byte[] derived;
        using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(passwordBytes, salt ?? new Byte[BlockSize], Iterations)) {
            derived = kdf.GetBytes(keyLength + BlockSize);
        }
        key = new Byte[keyLength];
        Buffer.BlockCopy(derived, 0, key, 0, keyLength);
        if (salt == null) {
            counter = new Byte[BlockSize];
            Buffer.BlockCopy(derived, keyLength, counter, 0, BlockSize);
        } else {
            counter = null;
        }
    }
    /// <summary>
    /// Decrypts (or encrypts) buffer[offset, offset + count) in place, the counter starting at iv
    /// (which is left unchanged).
    /// </summary>
    public static void DecryptSegment(Byte[] buffer, Int32 offset, Int32 count, Byte[] key, Byte[] iv) {
        Int32 blocks = (count + BlockSize - 1) / BlockSize;
        Byte[] keyStream = new Byte[blocks * BlockSize];
        Byte[] counter = (Byte[]) iv.Clone();
        for (Int32 block = 0; block < blocks; block++) {
            Buffer.BlockCopy(counter, 0, keyStream, block * BlockSize, BlockSize);
            for (Int32 i = BlockSize - 1; i >= 0 && ++counter[i] == 0; i--) {
            }
        }
        using (Aes aes = Aes.Create()) {
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, new Byte[BlockSize])) {
                encryptor.TransformBlock(keyStream, 0, keyStream.Length, keyStream, 0);
            }
        }
        for (Int32 i = 0; i < count; i++) {
            buffer[offset + i] ^= keyStream[i];
        }
    }
    /// <summary>
    /// Counter start of the header's first encrypted segment (salted modes).
    /// </summary>
    public static Byte[] CreateSeedBlock() {
        Byte[] seed = CreateDefaultSeedBlock();
        seed[1] = 1;
        return seed;
    }
    /// <summary>
    /// Counter start of the header's second encrypted segment (salted modes). The leading 0xFF keeps
    /// both seeds apart from the extents' counters (BuildIv).
    /// </summary>
    public static Byte[] CreateDefaultSeedBlock() {
        Byte[] seed = new Byte[BlockSize];
        seed[0] = 0xFF;
        return seed;
    }
    /// <summary>
    /// Counter start of an extent (salted modes): device number (4 bytes) and exposed start
    /// (8 bytes), big-endian, then a 4-byte block counter starting at zero.
    /// </summary>
    public static Byte[] BuildIv(BlockExtent extent) {
        Byte[] iv = new Byte[BlockSize];
        for (Int32 i = 0; i < 4; i++) {
            iv[i] = (Byte) (extent.Device >> (24 - 8 * i));
        }
        for (Int32 i = 0; i < 8; i++) {
            iv[4 + i] = (Byte) (extent.ExposedStart >> (56 - 8 * i));
        }
        return iv;
    }
}
