/*
 * Scripts the backup's XML schema collection through BackupRestorer and proves the script is a
 * valid XSD by compiling it with System.Xml's XmlSchemaSet. The schema text is cut out of the
 * N'...' literal and unescaped. The compiled set is then asked for the global element, the
 * restricted simple type with its single facet, the sequence content model with occurrence counts,
 * and the two attributes with their default and fixed values. Each of these comes from a catalog
 * row that TestBackupWriter writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Tests.Fixtures;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// The fixture backup's XML schema collection, scripted from the XML schema catalog views.
    /// </summary>
    public class SchemaCollectionTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance gives every test its own directory.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "xmlschema-" + Guid.NewGuid().ToString("N"));
        readonly string bak;

        public SchemaCollectionTests()
        {
            Directory.CreateDirectory(dir);
            bak = Path.Combine(dir, "fixture.bak");
            File.WriteAllBytes(bak, TestBackupWriter.Build());
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void TheCollectionIsScriptedAsAValidSchemaWithItsTypesElementsAndFacet()
        {
            IList<BackupSet> sets;
            BackupRestorer.CheckFile(bak, new string[0], out sets);
            using (BackupRestorer restorer = new BackupRestorer(new[] { bak }, new string[0]))
            {
                restorer.SelectBackupSet(sets[0]);
                // Exactly one listed object may be an XML schema collection, and Assert.Single
                // returns it.
                DependencyReference collection = Assert.Single(restorer.GetRestorableObjects(), o => o.TypeInDatabase == ObjectGroupKey.XmlSchemaCollection);
                Assert.Equal("[Sales].[OrderSchema]", collection.QualifiedName);
                Assert.True(collection.IsSchemaAvailable);

                string script = restorer.GetObjectScript(collection);
                string prefix = "CREATE XML SCHEMA COLLECTION [Sales].[OrderSchema] AS N'";
                Assert.StartsWith(prefix, script);
                // The XSD runs from the end of the prefix to the last quote. Doubled quotes inside
                // the T-SQL literal are turned back into single ones.
                string xsd = script.Substring(prefix.Length, script.LastIndexOf('\'') - prefix.Length).Replace("''", "'");

                XmlSchemaSet set = new XmlSchemaSet();
                set.Add(XmlSchema.Read(new StringReader(xsd), null));
                // Compile resolves type names, so ElementSchemaType and AttributeUses below are
                // set only after it; it throws if the script is not a valid schema.
                set.Compile();
                XmlQualifiedName order = new XmlQualifiedName("Order", TestBackupWriter.XmlNamespace);
                XmlSchemaElement element = (XmlSchemaElement)set.GlobalElements[order];
                Assert.Equal(new XmlQualifiedName("OrderType", TestBackupWriter.XmlNamespace), element.SchemaTypeName);
                XmlSchemaSimpleType code = (XmlSchemaSimpleType)set.GlobalTypes[new XmlQualifiedName("CodeType", TestBackupWriter.XmlNamespace)];
                XmlSchemaSimpleTypeRestriction restriction = (XmlSchemaSimpleTypeRestriction)code.Content;
                // The facet's value is compared as text.
                Assert.Equal("string", restriction.BaseTypeName.Name);
                Assert.Equal("10", ((XmlSchemaMaxLengthFacet)Assert.Single(restriction.Facets)).Value);

                // The content model: Id int, then an optional Code of CodeType.
                XmlSchemaComplexType orderType = (XmlSchemaComplexType)element.ElementSchemaType;
                XmlSchemaSequence sequence = (XmlSchemaSequence)orderType.ContentTypeParticle;
                Assert.Equal(2, sequence.Items.Count);
                XmlSchemaElement id = (XmlSchemaElement)sequence.Items[0], codeElement = (XmlSchemaElement)sequence.Items[1];
                Assert.Equal("Id:int:1", id.Name + ":" + id.SchemaTypeName.Name + ":" + id.MinOccurs);
                Assert.Equal("Code:CodeType:0", codeElement.Name + ":" + codeElement.SchemaTypeName.Name + ":" + codeElement.MinOccurs);

                // The attributes: Currency with the default its placement gives, Version fixed.
                XmlSchemaAttribute currency = (XmlSchemaAttribute)orderType.AttributeUses[new XmlQualifiedName("Currency")];
                XmlSchemaAttribute version = (XmlSchemaAttribute)orderType.AttributeUses[new XmlQualifiedName("Version")];
                // An unset default or fixed value is null and concatenates as empty text, so each
                // expectation shows one side blank.
                Assert.Equal("default EUR, fixed ", "default " + currency.DefaultValue + ", fixed " + currency.FixedValue);
                Assert.Equal("default , fixed 1", "default " + version.DefaultValue + ", fixed " + version.FixedValue);
            }
        }
    }
}
