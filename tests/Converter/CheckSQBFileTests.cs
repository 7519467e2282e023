/*
 * Checks how DelphiInterop.CheckSQBFile classifies backup headers, using a file written by
 * SqbHeaderFiles for each case. It also checks a path that does not exist and a file held open
 * with no sharing.
 */
using System.IO;
using SQBConverterGUI;
using Xunit;
using Status = SQBConverterGUI.DelphiInterop.SQBFileStatus;

namespace Tests.Converter
{
    public class CheckSQBFileTests
    {
        /// <summary>
        /// Level 60 is still Valid while 61 is Future, and Future wins even when the encryption
        /// flag is set. "SSBE" at 507 alone means Encrypted, while "SSB" at 507 or one byte below
        /// 1024 means InvalidFile.
        /// </summary>
        [Theory]
        [InlineData("SSBF", "SSBF", 0, 0, 1024, Status.Valid)]
        [InlineData("SSBF", "SSBF", 60, 0, 4096, Status.Valid)]
        [InlineData("SSBF", "SSBF", 61, 0, 1024, Status.Future)]
        [InlineData("SSBF", "SSBF", 0, 1, 1024, Status.Encrypted)]
        [InlineData(null, "SSBF", 61, 1, 1024, Status.Future)]
        [InlineData(null, "SSBF", 0, 0, 1024, Status.InvalidFile)]
        [InlineData("SSBE", "SSBE", 0, 0, 1024, Status.Valid)]
        [InlineData(null, "SSBE", 0, 0, 1024, Status.Encrypted)]
        [InlineData("SSBF", null, 0, 0, 1024, Status.InvalidFile)]
        [InlineData("SSBF", "SSB", 0, 0, 1024, Status.InvalidFile)]
        [InlineData("SSBF", "SSBF", 0, 0, 1023, Status.InvalidFile)]
        public void HeaderRules(string marker0, string marker507, byte level, byte flag, int length, object expected)
        {
            using (SqbHeaderFiles files = new SqbHeaderFiles())
            {
                string error;
                // The result is boxed so it compares with the enum value that InlineData passes as
                // object.
                Assert.Equal(expected, (object)DelphiInterop.CheckSQBFile(files.Write("a.sqb", marker0, marker507, level, flag, length), out error));
                // Every header outcome leaves the error empty, the invalid ones included.
                Assert.Equal(string.Empty, error);
            }
        }

        [Fact]
        public void MissingAndLockedFiles()
        {
            using (SqbHeaderFiles files = new SqbHeaderFiles())
            {
                string path = files.Write("a.sqb", "SSBF", "SSBF");
                string error;
                // The ".gone" path was never written.
                Assert.Equal(Status.NoFile, DelphiInterop.CheckSQBFile(path + ".gone", out error));
                // FileShare.None keeps any other open from succeeding while the stream is alive,
                // so the check reports CantOpenFile with a message.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Assert.Equal(Status.CantOpenFile, DelphiInterop.CheckSQBFile(path, out error));
                    Assert.NotEqual(string.Empty, error);
                }
            }
        }
    }
}
