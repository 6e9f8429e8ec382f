/*
 * Creates XML documents with an optional root element and loads documents from streams with caller
 * settings. It also makes indented UTF-16 writers, which all share one settings object built once
 * in the static constructor.
 */
using System.Text;
using System.Xml;
using System.IO;

namespace Renletec.Common.Xml
{
  public static class XmlFactory
  {
    private static readonly XmlWriterSettings m_utf16WriterSettings;

    static XmlFactory()
    {
      m_utf16WriterSettings = new XmlWriterSettings();
      // UnicodeEncoding with default arguments is little-endian UTF-16 with a byte order mark, so
      // the writer emits that preamble and declares UTF-16.
      m_utf16WriterSettings.Encoding = new UnicodeEncoding();
      m_utf16WriterSettings.Indent = true;
    }

    #region methods
    public static XmlDocument CreateDocument(string rootElement)
    {
      return InternalCreateDocument(rootElement, null, null);
    }

    public static XmlDocument CreateDocument(string rootElement, string namespaceUri)
    {
      return InternalCreateDocument(rootElement, namespaceUri, null);
    }

    public static XmlDocument CreateDocument(string rootElement, string namespaceUri, string prefix)
    {
      return InternalCreateDocument(rootElement, namespaceUri, prefix);
    }

    public static XmlWriter CreateWriter(Stream output)
    {
      // Disposing the writer leaves the stream open, because the shared settings keep CloseOutput
      // at its default of false.
      return XmlWriter.Create(output, m_utf16WriterSettings);
    }

    public static XmlDocument Read(Stream input, XmlReaderSettings settings)
    {
      var doc = new XmlDocument();
      doc.Load(XmlReader.Create(input, settings));
      return doc;
    }
    #endregion

    #region implementation helpers
    /// <summary>
    /// Picks the CreateElement overload by which arguments are non-null. A prefix is used only
    /// together with a namespace URI, and a null root element yields an empty document with no
    /// root.
    /// </summary>
    private static XmlDocument InternalCreateDocument(string rootElement, string namespaceUri, string prefix)
    {
      var doc = new XmlDocument();
      if (rootElement != null)
      {
        XmlElement root;
        if (namespaceUri != null)
        {
          if (prefix != null)
          {
            root = doc.CreateElement(prefix, rootElement, namespaceUri);
          }
          else
          {
            root = doc.CreateElement(rootElement, namespaceUri);
          }
        }
        else
        {
          root = doc.CreateElement(rootElement);
        }
        doc.AppendChild(root);
      }
      return doc;
    }
    #endregion
  }
}
