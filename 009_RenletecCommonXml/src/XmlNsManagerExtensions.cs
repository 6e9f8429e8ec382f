/*
 * Registers the default xmlns of a document's root element under a prefix the caller chooses,
 * which XPath needs in order to address default-namespace elements. Returns false for a null
 * document or a missing or empty xmlns.
 */
using System;
using System.Xml;

namespace Renletec.Common.Xml
{
  public static class XmlNsManagerExtensions
  {
    public static bool AddXmlns(this XmlNamespaceManager manager, XmlDocument doc, string nsName)
    {
      if (null == manager) throw new ArgumentNullException("manager");
      bool result = false;
      if (null != doc)
      {
        var xmlns = doc.DocumentElement.Attributes["xmlns"];
        if (null != xmlns && !string.IsNullOrEmpty(xmlns.Value))
        {
          manager.AddNamespace(nsName, xmlns.Value);
          result = true;
        }
      }
      return result;
    }
  }
}
