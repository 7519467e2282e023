/*
 * Wraps backup bytes in .sqb files, saves them in a temporary folder and reads them back through
 * the recovery and converter code, checking that the wrapped bytes come back unchanged. Files are
 * written with SqbFileWriter and saved with Save. The reading side covers SqbDatabaseReader's
 * device streams, HeaderParser on edited header bytes, the password checks and the converter
 * window's private add and convert methods, reached by reflection. Each test class instance makes
 * its own folder and Dispose deletes it with everything in it.
 */
using System;
using System.IO;
using SQBConverterGUI;
using Xunit;

namespace Tests.Sqb
{
    public class SqbTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder with a new
        /// GUID in its name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "sqb-" + Guid.NewGuid().ToString("N"));

        public SqbTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        string Save(string name, byte[] bytes)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Reads until count bytes are gathered or Read returns 0, asking for at most min(3000,
        /// bytes still wanted) each time. For count 10000 on a long stream the requests are 3000,
        /// 3000, 3000, then 1000. Passing int.MaxValue reads to the end.
        /// </summary>
        static byte[] ReadAll(Stream stream, int count)
        {
            var result = new MemoryStream();
            var buffer = new byte[3000];
            int read;
            while (result.Length < count && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, count - result.Length))) > 0)
                result.Write(buffer, 0, read);
            return result.ToArray();
        }

        // Recovery program's .sqb reading: the device stream gives back the wrapped backup, in every mode.
        [Theory]
        [InlineData("None")]
        [InlineData("Legacy")]
        [InlineData("StrongPassword")]
        [InlineData("SaltedStrongPassword")]
        public void ReaderGivesBackTheWrappedStream(string modeName)
        {
            // InlineData passes the mode by name, and Enum.Parse turns it back into the
            // EncryptionMode value.
            var mode = (EncryptionMode)Enum.Parse(typeof(EncryptionMode), modeName);
            byte[] bak = SqbFileWriter.Bak(10000, 1);
            string path = Save("a.sqb", SqbFileWriter.Write(mode, "secret", bak));

            // The first candidate password is wrong, so the reader must try the later one. In mode
            // None the list has nothing to check.
            using (var reader = new SqbDatabaseReader(path, new[] { "other", "secret" }))
            {
                Assert.Single(reader.DeviceStreams);
                Assert.Equal(bak.Length, reader.DeviceStreams[0].Length);
                Assert.Equal(bak, ReadAll(reader.DeviceStreams[0], int.MaxValue));
            }
            // Reading only the header also needs the password, and it must give back the database,
            // the server and the mode the file was written with.
            HeaderBase header = SqbDatabaseReader.ReadHeader(path, new[] { "secret" });
            Assert.Equal(SqbFileWriter.Database, header.Database);
            Assert.Equal(SqbFileWriter.Server, header.Server);
            Assert.Equal(mode, header.EncryptionMode);
        }

        [Fact]
        public void MultiThreadSingleFileHasOneSeekableStreamPerDevice()
        {
            byte[] first = SqbFileWriter.Bak(9000, 2), second = SqbFileWriter.Bak(5500, 3);
            // One file holds two backups of different lengths (9000 and 5500 bytes), one per
            // device.
            string path = Save("m.sqb", SqbFileWriter.Write(EncryptionMode.SaltedPassword, "pw", 60, 1000, first, second));

            using (var reader = new SqbDatabaseReader(path, "pw"))
            {
                Assert.Equal(2, reader.DeviceStreams.Length);
                Stream stream = reader.DeviceStreams[1];
                Assert.Equal(second.Length, stream.Length);
                // The stream seeks into the second device. From offset 4321 it must yield exactly
                // the last 5500 − 4321 = 1179 bytes.
                stream.Seek(4321, SeekOrigin.Begin);
                byte[] expected = new byte[second.Length - 4321];
                Buffer.BlockCopy(second, 4321, expected, 0, expected.Length);
                Assert.Equal(expected, ReadAll(stream, int.MaxValue));
                // At its end the stream reads no more bytes, as a stream does.
                Assert.Equal(0, stream.Read(new byte[1], 0, 1));
                // The first device is read after the second one was read to its end, so the two
                // streams keep separate positions.
                Assert.Equal(first, ReadAll(reader.DeviceStreams[0], int.MaxValue));
            }
        }

        // Header rules: signatures decide the header class, byte 5 and the leading marker decide
        // whether it opened, the level and device bytes give the header's values.
        [Theory]
        [InlineData(-1, 0, "6.0 v6 1")]
        [InlineData(981, 45, "4.5 - 1")]
        [InlineData(5, 3, "null")]
        [InlineData(1, (int)'E', "null")]
        [InlineData(509, (int)'X', "unknown")]
        [InlineData(1022, (int)'X', "unknown")]
        public void HeaderRules(int offset, int value, string expected)
        {
            // An offset of −1 leaves the freshly written header as it is, the case expected to
            // read "6.0 v6 1". Each other case changes a single byte first.
            byte[] bytes = SqbFileWriter.Write(EncryptionMode.None, "", new byte[10]);
            if (offset >= 0) bytes[offset] = (byte)value;
            // Only the first MaxHeaderSize bytes are passed on. BlockCopy throws if the written
            // file is shorter than that.
            byte[] header = new byte[HeaderParser.MaxHeaderSize()];
            Buffer.BlockCopy(bytes, 0, header, 0, header.Length);
            string actual;
            try
            {
                // A null result is written as "null". A header is written as level, " v6 " or " -
                // ", then device count. A SqbException becomes "unknown".
                HeaderBase opened = HeaderParser.OpenHeader(header, "");
                actual = opened == null ? "null"
                    : opened.RequiredProductLevel + (opened.IsV6File ? " v6 " : " - ") + opened.VDIDeviceCount;
            }
            catch (SqbException)
            {
                actual = "unknown";
            }
            Assert.Equal(expected, actual);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            string path = Save("e.sqb", SqbFileWriter.Write(EncryptionMode.SaltedStrongPassword, "secret", SqbFileWriter.Bak(3000, 4)));

            Assert.True(SqbDatabaseReader.HasValidPassword(path, "secret"));
            // Password checks are case-sensitive: "Secret" is refused, and so is an empty
            // password.
            Assert.False(SqbDatabaseReader.HasValidPassword(path, "Secret"));
            Assert.False(SqbDatabaseReader.HasValidPassword(path, ""));
            // Both reader constructors throw on a wrong password; they do not return a reader that
            // fails later.
            Assert.Throws<WrongPasswordException>(() => new SqbDatabaseReader(path, new[] { "Secret" }));
            Assert.Throws<WrongPasswordException>(() => new BackupFileReader(path, "Secret"));
        }

        // Converter's job, through the window's add and convert code: a plain and an encrypted .sqb
        // to .bak (the wrapped bytes) and to .sqb 5 (accepted again); a wrong password leaves that
        // row in error with the helper's text.
        [Theory]
        [InlineData(false, "pässword", "Success", "")]
        [InlineData(true, "pässword", "Success", "")]
        [InlineData(false, "wrong", "Error", "The password for")]
        public void ConverterWindowConvertsPlainAndEncryptedFiles(bool toSqb, string password, string encryptedStatus, string message)
        {
            byte[] bak = SqbFileWriter.Bak(200000, 5);
            Save("plain.sqb", SqbFileWriter.Write(EncryptionMode.None, "", 60, 65536, bak));
            Save("secret.sqb", SqbFileWriter.Write(EncryptionMode.SaltedStrongPassword, "pässword", 60, 65536, bak));
            using (var form = new MainForm())
            {
                form.Show();
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // GetMethod returns null for a missing name, so renaming one of these private
                // methods makes Invoke throw a NullReferenceException.
                Action<string, object[]> call = (name, args) => typeof(MainForm).GetMethod(name, flags).Invoke(form, args);
                var model = (FilesTableModel)typeof(MainForm).GetField("m_model", flags).GetValue(form);
                call("CheckAndAddFile", new object[] { Path.Combine(dir, "plain.sqb") });
                call("CheckAndAddFile", new object[] { Path.Combine(dir, "secret.sqb") });
                // Row 1 is secret.sqb, the second file added, and it must be flagged as encrypted
                // when it is added.
                Assert.True(model.GetRow(1).Encrypted);

                var rows = new System.Collections.Generic.List<FileRow>(model);
                call("DoWork", new object[] { rows, new SQBConverterGUI.ProgressDialog(), toSqb, false, true, false, "", password });
                // Lets queued window messages run before the row statuses are read.
                System.Windows.Forms.Application.DoEvents();

                Assert.Equal(FileStatus.Success, rows[0].Status);
                Assert.Equal(encryptedStatus, rows[1].Status.ToString());
                // An empty expected prefix passes for any message, so only the wrong-password case
                // really checks the text.
                Assert.StartsWith(message, rows[1].ErrorMessage);
                foreach (FileRow row in rows)
                {
                    // A row in error has no output file to check.
                    if (row.Status != FileStatus.Success) continue;
                    string error;
                    // A .bak output must hold exactly the wrapped bytes. A .sqb output only has to
                    // be accepted again by CheckSQBFile, with the encrypted status for the
                    // encrypted source.
                    if (!toSqb)
                        Assert.Equal(bak, File.ReadAllBytes(row.NewName));
                    else
                        Assert.Equal(row.Encrypted ? DelphiInterop.SQBFileStatus.Encrypted : DelphiInterop.SQBFileStatus.Valid,
                            DelphiInterop.CheckSQBFile(row.NewName, out error));
                }
            }
        }

    }
}
