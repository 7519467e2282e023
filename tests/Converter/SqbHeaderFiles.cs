/*
 * Builds small backup header files in a temp folder, one per Write call, for the converter tests.
 * Dispose removes the folder.
 */
using System;
using System.IO;
using System.Text;

namespace Tests.Converter
{
    /// <summary>
    /// Writes backup header files into a temp folder: length-prefixed markers at offsets 0 and 507,
    /// the required product level at 981 and the encryption flag at 982.
    /// </summary>
    internal sealed class SqbHeaderFiles : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "conv-" + Guid.NewGuid().ToString("N"));

        public SqbHeaderFiles()
        {
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// The defaults write a 1024-byte file that the checker reports as Valid.
        /// </summary>
        public string Write(string name, string marker0, string marker507, byte level = 0, byte flag = 0, int length = 1024)
        {
            byte[] data = new byte[length];
            Put(data, 0, marker0);
            Put(data, 507, marker507);
            // Level and flag are written only when the buffer reaches index 982, so a 100-byte
            // file keeps neither.
            if (length > 982)
            {
                data[981] = level;
                data[982] = flag;
            }
            string path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        static void Put(byte[] data, int offset, string marker)
        {
            // A null marker, or one that would reach the last byte, is skipped and leaves zeros.
            // For example, "SSBF" at 507 in 100 bytes is skipped.
            if (marker == null || offset + marker.Length >= data.Length) return;
            // One length byte is followed by the characters. "SSBF" writes 4 at the offset and the
            // four letters at offset + 1 through offset + 4.
            data[offset] = (byte)marker.Length;
            Encoding.ASCII.GetBytes(marker, 0, marker.Length, data, offset + 1);
        }

        public void Dispose()
        {
            // An IOException, such as from a file still open, is ignored so Dispose does not
            // throw.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
