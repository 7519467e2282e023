/*
 * Round-trips a small settings object through XmlSerializer. SampleSource writes and reads its
 * fields by name through a DataFormatter, and sends the password through the encrypted write. Save
 * and Load both register the type under the name sample. The tests check that the root element
 * carries the version and the type, that the password never appears as plain text, and that a
 * wrong version or a wrong root name throws.
 */
using System;
using System.IO;
using Xunit;

namespace Tests.Libs
{
    internal class SampleSource : IDataSource
    {
        public string Name;
        public int Count;
        public bool Enabled;
        public string Password;

        /// <summary>
        /// The version this source reports; Deserialize accepts only 2.
        /// </summary>
        public int Version { get { return 2; } }

        public void Serialize(DataFormatter formatter)
        {
            formatter.Write("name", Name);
            formatter.Write("count", Count);
            formatter.Write("enabled", Enabled);
            formatter.WriteEncrypted("password", Password);
        }

        public bool Deserialize(int versionId, DataFormatter formatter)
        {
            // The second test writes version 3 and expects SerializationInvalidVersionException,
            // and this false return is the only refusal in the class.
            if (versionId != 2)
            {
                return false;
            }
            Name = formatter.ReadString("name", false);
            Count = formatter.ReadInt("count", false);
            Enabled = formatter.ReadBool("enabled", false);
            // Read back as a plain string, and the round trip expects the original password, so
            // the encrypted write is undone on reading.
            Password = formatter.ReadString("password", false);
            return true;
        }
    }

    public class SerializerTests
    {
        private static string Save(object root, int version)
        {
            var serializer = new XmlSerializer();
            // Save and Load register the same name, because the type attribute in the file is
            // mapped back to a class through it.
            serializer.AddType("sample", typeof(SampleSource));
            var writer = new StringWriter();
            serializer.SerializeRootObject(writer, "settings", root, version);
            return writer.ToString();
        }

        private static object Load(string xml)
        {
            var serializer = new XmlSerializer();
            serializer.AddType("sample", typeof(SampleSource));
            return serializer.DeserializeRootObject(new StringReader(xml), "settings", "sample");
        }

        [Fact]
        public void RoundTripKeepsValuesAndHidesEncryptedOnes()
        {
            // The name holds angle brackets, so the test also checks that they survive XML
            // escaping.
            var source = new SampleSource { Name = "srv<1>", Count = 42, Enabled = true, Password = "secret" };
            string xml = Save(source, 2);

            Assert.Contains("<settings version=\"2\" type=\"sample\">", xml);
            Assert.DoesNotContain("secret", xml);
            var copy = (SampleSource)Load(xml);
            Assert.Equal("srv<1>", copy.Name);
            Assert.Equal(42, copy.Count);
            Assert.True(copy.Enabled);
            Assert.Equal("secret", copy.Password);
        }

        [Fact]
        public void UnknownVersionAndWrongRootAreRejected()
        {
            string xml = Save(new SampleSource { Name = "a", Password = "p" }, 3);
            Assert.Throws<SerializationInvalidVersionException>(() => Load(xml));
            // Renaming the root element makes the file invalid for the expected root name
            // settings.
            Assert.Throws<SerializationInvalidFileException>(() => Load(xml.Replace("settings", "other")));
        }
    }
}
