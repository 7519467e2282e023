/*
 * Builds an in-memory .sqb image around raw backup streams. It writes a fixed header of 512 bytes
 * in Legacy mode or 1024 otherwise, holding length-prefixed names and layout fields. Each device's
 * bytes follow as records cut into extents, each extent zlib-compressed when that makes it
 * smaller. In every encrypted mode, the header regions and each record's payload are run through
 * BackupCrypto's counter-mode routine with keys derived from the password and, in salted modes,
 * the salt. Bak supplies sample streams.
 */
using System;
using System.IO;
using System.Text;

namespace Tests.Sqb
{
    /// <summary>
    /// Test helper: writes a .sqb file (TvdiHeader4 header, or the 3.x TvdiHeader for Legacy; body as
    /// documented in BackupFileReader)
    /// around the given backup streams, one per device, plain or encrypted with a password.
    /// Nothing in the programs writes .sqb files; this is the input for their readers.
    /// </summary>
    internal static class SqbFileWriter
    {
        public const string Server = "SQLHOST\\INST2";
        public const string Database = "Sales";

        public static byte[] Write(EncryptionMode mode, string password, params byte[][] devices)
        {
            return Write(mode, password, 60, 1000, devices);
        }

        public static byte[] Write(EncryptionMode mode, string password, byte level, int extentSize, params byte[][] devices)
        {
            var header = new byte[mode == EncryptionMode.Legacy ? 512 : 1024];
            // A fresh salt is made on every call. Non-Legacy headers always store it, but only the
            // salted modes use it to derive keys.
            byte[] salt = Guid.NewGuid().ToByteArray();
            if (mode == EncryptionMode.Legacy)
            {
                PutString(header, 0, "SSBE");
                header[5] = 2;
                PutString(header, 33, Server);
                PutString(header, 131, Database);
                PutString(header, 507, "SSBE");
            }
            else
            {
                PutString(header, 0, "SSBF");
                header[5] = 4;
                PutUnicode(header, 294, Server);
                PutString(header, 507, "SSBF");
                PutString(header, 512, "SQB4");
                header[517] = level;
                PutUnicode(header, 518, Database);
                header[981] = level;
                header[982] = (byte)(mode == EncryptionMode.None ? 0 : 1);
                Buffer.BlockCopy(salt, 0, header, 983, 16);
                BitConverter.GetBytes(DateTime.UtcNow.Ticks).CopyTo(header, 1000);
                // Both device fields are single bytes, so a device count above 255 would wrap.
                header[1016] = (byte)(devices.Length > 1 ? 1 : 0);
                header[1017] = (byte)devices.Length;
                PutString(header, 1019, "SQB4");
            }

            byte[] key = null, counter = null;
            bool salted = mode == EncryptionMode.SaltedPassword || mode == EncryptionMode.SaltedStrongPassword;
            if (mode != EncryptionMode.None)
            {
                // The salt is passed only in salted modes. When derivation returns a non-null
                // counter, it serves as the IV for every record below.
                BackupCrypto.DeriveKeys(password, salted ? salt : null, out key, out counter, mode);
                // Counter mode: encrypting is the same operation as decrypting.
                BackupCrypto.DecryptSegment(header, 0, 506, key, salted ? BackupCrypto.CreateSeedBlock() : new byte[16]);
                if (mode != EncryptionMode.Legacy)
                    BackupCrypto.DecryptSegment(header, 518, 258, key, salted ? BackupCrypto.CreateDefaultSeedBlock() : new byte[16]);
            }

            var file = new MemoryStream();
            file.Write(header, 0, header.Length);
            // Extents of the devices alternate, as a multi-threaded backup writes them.
            for (long start = 0; ; start += extentSize)
            {
                bool any = false;
                for (int device = 0; device < devices.Length; device++)
                {
                    // A shorter device simply drops out while longer ones continue.
                    if (start >= devices[device].Length) continue;
                    any = true;
                    // The last extent is cut short. For a 150000-byte device with 65536-byte
                    // extents, the lengths are 65536, 65536 and 18928.
                    int length = (int)Math.Min(extentSize, devices[device].Length - start);
                    byte[] exposed = new byte[length];
                    Buffer.BlockCopy(devices[device], (int)start, exposed, 0, length);
                    byte[] stored = exposed;
                    int flags = 0;
                    // compressedLength starts as the buffer's capacity, and Compress2 overwrites
                    // it with the size actually written.
                    byte[] compressed = new byte[length + length / 100 + 64];
                    UIntPtr compressedLength = new UIntPtr((uint)compressed.Length);
                    // The compressed form is kept only when zlib succeeds and the output is
                    // strictly smaller; otherwise the raw bytes are stored with flags 0.
                    if (ZlibNative.Compress2(compressed, ref compressedLength, exposed, new UIntPtr((uint)length), 6) == 0
                        && compressedLength.ToUInt64() < (ulong)length)
                    {
                        stored = new byte[compressedLength.ToUInt64()];
                        Buffer.BlockCopy(compressed, 0, stored, 0, stored.Length);
                        flags = 1;
                    }
                    if (mode != EncryptionMode.None)
                    {
                        // Without a counter from key derivation, each record's IV is built from
                        // its device, offset, both lengths and its compression flag.
                        byte[] iv = counter ?? BackupCrypto.BuildIv(new BlockExtent(device, start, length, 0, stored.Length, flags != 0));
                        BackupCrypto.DecryptSegment(stored, 0, stored.Length, key, iv);
                    }
                    // Each record is ASCII "SQBX", then int device, long start, int length, int
                    // stored length, int flags and the payload, written little-endian by
                    // BinaryWriter.
                    var record = new BinaryWriter(file);
                    record.Write(Encoding.ASCII.GetBytes("SQBX"));
                    record.Write(device);
                    record.Write(start);
                    record.Write(length);
                    record.Write(stored.Length);
                    record.Write(flags);
                    record.Write(stored);
                }
                if (!any) break;
            }
            return file.ToArray();
        }

        /// <summary>
        /// A backup stream stand-in: "TAPE", then text that compresses and random bytes that don't.
        /// </summary>
        public static byte[] Bak(int length, int seed)
        {
            var bytes = new byte[length];
            new Random(seed).NextBytes(bytes);
            // The sentence is 34 characters and repeats length/68 times, so the text covers about
            // half the buffer. For length 1000 that is 4 + 14 * 34 = 480 text bytes, followed by
            // 520 random ones.
            byte[] text = Encoding.ASCII.GetBytes("TAPE" + string.Concat(System.Linq.Enumerable.Repeat("CREATE TABLE dbo.Orders (Id int); ", length / 68)));
            // Math.Min keeps the copy inside the buffer when length is shorter than the text.
            Buffer.BlockCopy(text, 0, bytes, 0, Math.Min(text.Length, length));
            return bytes;
        }

        static void PutString(byte[] header, int offset, string text)
        {
            // The prefix is a single byte, so a string longer than 255 characters would wrap.
            header[offset] = (byte)text.Length;
            Encoding.ASCII.GetBytes(text, 0, text.Length, header, offset + 1);
        }

        static void PutUnicode(byte[] header, int offset, string text)
        {
            // The prefix counts characters, not bytes; each character takes two UTF-16
            // little-endian bytes.
            header[offset] = (byte)text.Length;
            Encoding.Unicode.GetBytes(text, 0, text.Length, header, offset + 1);
        }
    }
}
