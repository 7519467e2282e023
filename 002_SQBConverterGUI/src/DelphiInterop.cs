/*
 * Wraps a native converter entry point and checks SQB file headers. DoConvert passes its arguments
 * to DoConvertStandalone and returns that call's error text. CheckSQBFile reads the first 1024
 * bytes and sorts the file by length-prefixed ASCII markers at offsets 0 and 507 and by bytes 981
 * and 982, using CompareBytes for each marker test.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;


namespace SQBConverterGUI
{
    internal static class DelphiInterop
    {
        [DllImport("RGSqbConvHelper.dll", CharSet = CharSet.Unicode)]
        static extern Int32 DoConvertStandalone(string filename, string outfile, string password, StringBuilder error, Int32 overwrite, Int32 convert);

        public static bool DoConvert(String filename, String outfile, String password, bool overwrite, bool convert, out String error)
        {
            // The native side writes its error message into this buffer of 65535 characters.
            StringBuilder errorSb = new StringBuilder(65535);
            int ret = DoConvertStandalone(
                filename,
                outfile,
                password,
                errorSb,
                overwrite ? 1 : 0,
                convert ? 1 : 0);

            error = errorSb.ToString();
            // Any nonzero native result counts as success.
            return ret != 0;
        }

        public static SQBFileStatus CheckSQBFile(String fileName, out String error)
        {
            error = string.Empty;
            if (!File.Exists(fileName)) return SQBFileStatus.NoFile;

            try
            {
                using (FileStream f = File.OpenRead(fileName))
                {
                    byte[] header = new byte[1024];

                    // Files shorter than 1024 bytes, and short reads, are rejected before any
                    // offset is read.
                    if (f.Length < 1024 || f.Read(header, 0, 1024) != 1024)
                    {
                        return SQBFileStatus.InvalidFile;
                    }

                    byte[] encrypted = Encoding.ASCII.GetBytes("SSBE");
                    byte[] unencrypted = Encoding.ASCII.GetBytes("SSBF");

                    // The marker at 507 picks the branch. For SSBE, the marker at 0 then decides
                    // between Valid and Encrypted. For SSBF, bytes 981 and 982 are tested before
                    // the marker at 0.
                    if (CompareBytes(header, 507, encrypted))
                    {
                        if (CompareBytes(header, 0, encrypted))
                        {
                            return SQBFileStatus.Valid; 
                        }
                        else
                        {
                            return SQBFileStatus.Encrypted; 
                        }
                    }
                    else if(CompareBytes(header, 507, unencrypted))
                    {
                        // A value of 61 or more gives Future whatever byte 982 or the marker at 0
                        // hold.
                        if (header[981] > 60)
                            return SQBFileStatus.Future;

                        if (header[982]>0)
                            return SQBFileStatus.Encrypted;

                        if (CompareBytes(header, 0, unencrypted))
                            return SQBFileStatus.Valid; 
                    }

                    return SQBFileStatus.InvalidFile;
                }
            }
            catch (Exception e)
            {
                // Any failure while opening or reading maps to CantOpenFile, with the exception
                // text in error.
                error = e.Message;
                return SQBFileStatus.CantOpenFile;
            }
        }
        /// <summary>
        /// Matches a length-prefixed string. For "SSBE" at offset 507, header[507] must be 4 and
        /// bytes 508 to 511 must hold S, S, B, E. Bounds are not checked, so offset plus the length
        /// must stay inside left.
        /// </summary>
        static bool CompareBytes(byte[] left, int offset, byte[] right)
        {
            if (left[offset] != right.Length) return false;
            ++offset;

            for (int i = 0; i < right.Length; ++i)
            {
                if (left[offset++] != right[i]) return false;
            }

            return true;
        }

        public enum SQBFileStatus
        {
            NoFile,
            CantOpenFile,
            InvalidFile,
            Valid,
            Encrypted,
            Future
        }
    }
}
