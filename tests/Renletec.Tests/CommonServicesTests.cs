/*
 * Tests XmlSettingsHive over an in-memory XmlDocument with a settings root. Values written under a
 * key and value name must come back after the document's XML is reloaded, and rewrites must
 * replace rather than duplicate. Reads of unconvertible or missing values fall back to the
 * default, and deletes work per value and per key. CreateHive hands back the document so a test
 * can serialize or query it directly.
 */
using System;
using System.IO;
using System.Xml;
using Renletec.Common.Services.Implementation;
using Xunit;

namespace Renletec.Tests
{
    public class CommonServicesTests
    {
        private static XmlSettingsHive CreateHive(out XmlDocument doc)
        {
            doc = new XmlDocument();
            doc.LoadXml("<settings/>");
            return new XmlSettingsHive(doc.DocumentElement);
        }

        [Fact]
        public void SettingsSurviveASaveAndReloadOfTheDocument()
        {
            var hive = CreateHive(out var doc);
            var uid = Guid.NewGuid();
            hive.Write("Scanner", "Port", 7);
            // The second write to the same name replaces the first; the XPath check below confirms
            // a single Port value element under the Scanner key.
            hive.Write("Scanner", "Port", 8);
            hive.Write("Scanner", "Id", uid);
            // A key name holding both kinds of quote must round-trip intact through the reloaded
            // XML.
            hive.Write("Zone 'A' \"main\"", "Visible", true);
            hive.Write("Export", "Template", new byte[] { 0, 255, 16 });

            var reloaded = new XmlDocument();
            reloaded.LoadXml(doc.OuterXml);
            var again = new XmlSettingsHive(reloaded.DocumentElement);

            Assert.Equal(8, again.Read("Scanner", "Port", 0));
            Assert.Single(reloaded.DocumentElement.SelectNodes("key[@name='Scanner']/value[@name='Port']"));
            Assert.Equal(uid, again.Read("Scanner", "Id", Guid.Empty));
            Assert.True(again.Read("Zone 'A' \"main\"", "Visible", false));
            Assert.Equal(new byte[] { 0, 255, 16 }, again.Read("Export", "Template", (byte[])null));
            // The same stored bytes can also be read as a Stream, which the test expects to be a
            // MemoryStream.
            Assert.Equal(new byte[] { 0, 255, 16 }, ((MemoryStream)again.Read<Stream>("Export", "Template", null)).ToArray());
        }

        [Fact]
        public void ReadFallsBackToTheDefaultButWriteOfAnUnknownTypeThrows()
        {
            var hive = CreateHive(out _);
            // A string is stored where an int is later read.
            hive.Write("Scanner", "Port", "not a number");

            // The unconvertible text gives back the default 3, and a missing value gives back 4,
            // rather than throwing.
            Assert.Equal(3, hive.Read("Scanner", "Port", 3));
            Assert.Equal(4, hive.Read("Scanner", "Missing", 4));
            Assert.Equal(DayOfWeek.Monday, hive.Read("Scanner", "Day", DayOfWeek.Monday));
            // Reading an enum with nothing stored returns the default, but writing an enum throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => hive.Write("Scanner", "Day", DayOfWeek.Friday));
        }

        [Fact]
        public void DeletingAValueKeepsItsKeyAndDeletingTheKeyDropsAllItsValues()
        {
            var hive = CreateHive(out _);
            hive.Write("Mill", "Host", "cnc");
            hive.Write("Mill", "Port", 21);

            Assert.True(hive.DeleteValue("Mill", "Host"));
            // Deleting the same value a second time returns false, and the key's other value
            // remains.
            Assert.False(hive.DeleteValue("Mill", "Host"));
            Assert.False(hive.ValueExists("Mill", "Host"));
            Assert.True(hive.ValueExists("Mill", "Port"));

            Assert.True(hive.DeleteKey("Mill"));
            Assert.False(hive.ValueExists("Mill", "Port"));
            Assert.False(hive.DeleteKey("Mill"));
        }
    }
}
