/*
 * Tests the XML helpers. Typed write and read extensions must round-trip through XmlFactory's
 * writer and reader, and missing or malformed values must give defaults. An element added to an
 * empty document must become its root, localized strings are chosen by UI culture, and the
 * process-wide XsdPathResolver must resolve paths below its schema folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Renletec.Common.Xml;
using Xunit;

namespace Renletec.Tests
{
    public class CommonXmlTests
    {
        [Fact]
        public void TypedValuesSurviveASaveAndReload()
        {
            var uid = Guid.NewGuid();
            var created = new DateTime(2024, 1, 31, 15, 45, 2);
            var doc = XmlFactory.CreateDocument("meta");
            doc.DocumentElement.AddElement("uid").WriteGuid(uid);
            doc.DocumentElement.AddElement("count").WriteInt(-42);
            doc.DocumentElement.AddElement("ratio").WriteDouble(1.5);
            doc.DocumentElement.AddElement("created").WriteDateTime(created);
            doc.DocumentElement.AddElement("kind").WriteEnum(DayOfWeek.Friday, true);
            // WriteVersion is given 2, and 2.7.1 reads back as 2.7.
            doc.DocumentElement.AddElement("version").WriteVersion(new Version(2, 7, 1), 2);
            doc.DocumentElement.AddAttribute("valid", XmlConvert.ToString(true));

            var stream = new MemoryStream();
            // The writer is disposed before reading, so everything it wrote is in the stream.
            using (var writer = XmlFactory.CreateWriter(stream))
                doc.Save(writer);
            // Saving left the stream at its end, so it is rewound before the reader starts.
            stream.Position = 0;
            var root = XmlFactory.Read(stream, new XmlReaderSettings()).DocumentElement;

            Assert.Equal(uid, root.SelectSingleNode("uid").ReadGuid());
            Assert.Equal(-42, root.SelectSingleNode("count").ReadInt());
            Assert.Equal(1.5, root.SelectSingleNode("ratio").ReadDouble());
            Assert.Equal(created, root.SelectSingleNode("created").ReadDateTime());
            Assert.Equal(DayOfWeek.Friday, root.SelectSingleNode("kind").ReadEnum<DayOfWeek>());
            Assert.Equal(new Version(2, 7), root.SelectSingleNode("version").ReadVersion());
            Assert.True(root.Attributes.GetNamedItem("valid").ReadBool());
        }

        [Fact]
        public void MissingOrMalformedValuesGiveTheDefault()
        {
            var root = XmlFactory.CreateDocument("meta").DocumentElement;
            root.AddElement("count", "1,5");
            root.AddElement("uid", "no guid");

            // With a default given, the malformed "1,5" yields 7; without one, ReadInt throws
            // FormatException, as checked below.
            Assert.Equal(7, root.SelectSingleNode("count").ReadInt(7));
            Assert.Equal(Guid.Empty, root.SelectSingleNode("uid").ReadGuid(Guid.Empty));
            // SelectSingleNode returns null for a missing element, and ReadString on that null
            // gives the default.
            Assert.Equal("none", root.SelectSingleNode("missing").ReadString("none"));
            Assert.Throws<FormatException>(() => root.SelectSingleNode("count").ReadInt());
        }

        [Fact]
        public void AnElementAddedToTheDocumentBecomesItsRoot()
        {
            var doc = new XmlDocument();
            var root = doc.AddElement("meta");

            Assert.Same(root, doc.DocumentElement);
        }

        [Fact]
        public void LocalizedStringFollowsTheUICulture()
        {
            var doc = new XmlDocument();
            // The name without a culture attribute is the fallback, and the fr-FR entry is never
            // selected in this test.
            doc.LoadXml("<names><name culture='de'>Leisten</name><name>Lasts</name><name culture='fr-FR'>Formes</name></names>");
            var names = doc.DocumentElement.SelectNodes("name");
            // The UI culture is per-thread state, so it is restored in finally to keep the change
            // from leaking into other tests.
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
                // de-AT has no exact entry and picks "Leisten", the entry marked "de".
                Assert.Equal("Leisten", names.ReadLocalizedString());
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("it-IT");
                // it-IT matches no entry, so the unmarked name is returned.
                Assert.Equal("Lasts", names.ReadLocalizedString());
                // An empty node list returns the fallback passed in.
                Assert.Equal("fallback", doc.DocumentElement.SelectNodes("none").ReadLocalizedString("fallback"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void SchemaPathsResolveBelowTheSchemaFolder()
        {
            // The resolver is process-wide and the first call wins: every test uses the output's Schema
            // folder, where the parts' schemas are copied, as the program does.
            var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema");
            var resolver = XsdPathResolver.Create(root);

            Assert.Same(resolver, XsdPathResolver.Current);
            // RootFolder is the full path of the folder with a trailing directory separator.
            Assert.Equal(Path.GetFullPath(root) + Path.DirectorySeparatorChar, resolver.RootFolder);
            // A schema file that is not in the folder makes GetXsdPath throw
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => XsdPathResolver.Current.GetXsdPath("missing.xsd"));
        }
    }
}
