/*
 * Converts IXmlExchange objects to and from XML strings, returning null or default(T) instead of
 * throwing when there is nothing to convert or parsing fails.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Renletec.DAL.Xml
{
    public static class ProductionTrackInfoParser
    {
        public static string CreateString(this IXmlExchange value)
        {
            if (value == null) return null;

            XmlDocument doc = value.WriteXml();
            // A root with no child nodes counts as nothing to store and also gives null.
            if (doc == null || doc.DocumentElement == null || doc.DocumentElement.ChildNodes.Count == 0) return null;

            using (var wr = new StringWriter())
            {
                // The writer must be disposed, and so flushed, before ToString is called;
                // CloseOutput false keeps the StringWriter open for that read.
                using(XmlWriter writer = XmlWriter.Create(wr, new XmlWriterSettings { CloseOutput = false }))
                    doc.WriteTo( writer );
                return wr.ToString();
            }
        }

        public static T FromString<T>(string xmlInfo) where T : IXmlExchange, new()
        {
            // Null, empty or whitespace input returns default(T), and so does any exception from
            // construction or ReadXml, so a caller cannot tell bad XML from no XML.
            if (string.IsNullOrWhiteSpace(xmlInfo)) return default(T);

            try
            {
                T value = new T();
                // Encodes the string as UTF-16 little-endian bytes, matching the utf-16
                // declaration that an XmlWriter over a StringWriter produces.
                using(MemoryStream stream = new MemoryStream( Encoding.Unicode.GetBytes( xmlInfo ) ))
                {
                    stream.Position = 0;
                    value.ReadXml( stream );
                }
                return value;
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
