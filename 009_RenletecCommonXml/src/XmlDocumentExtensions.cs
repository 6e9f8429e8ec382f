/*
 * Reads the literal xmlns attribute of a document's root element. It returns the given default, or
 * an empty string, when the root, the attribute or its value is missing or empty.
 */
using System;
using System.Xml;

namespace Renletec.Common.Xml
{
  public static class XmlDocumentExtensions
  {
    public static string ReadXmlns(this XmlDocument doc)
    {
      return ReadXmlns(doc, string.Empty);
    }

    public static string ReadXmlns(this XmlDocument doc, string defaultXmlns)
    {
      try
      {
        XmlAttribute xmlns = doc.DocumentElement.Attributes["xmlns"];
        return string.IsNullOrEmpty(xmlns.Value) ? defaultXmlns : xmlns.Value;
      }
      catch (Exception)
      {
        return defaultXmlns;
      }
    }
  }
}
