/*
 * Extension methods that add child elements and attributes to DOM nodes and read or write their
 * text as typed values. The typed readers and writers go through GetValue or SetValue and through
 * XmlConvert's culture-independent forms, so a value written here reads back with the matching
 * reader. Readers that take a default return it for a null node or text that cannot be converted;
 * readers without one let the exceptions through. ReadLocalizedString chooses among sibling nodes
 * by their culture attribute and the current UI culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;

namespace Renletec.Common.Xml
{
  public static class XmlNodeExtensions
  {
    public static XmlAttribute AddAttribute(this XmlNode node, string attributeName)
    {
      return AddAttribute(node, attributeName, null);
    }

    public static XmlAttribute AddAttribute(this XmlNode node, string attributeName, object attributeValue)
    {
      if (null == node) throw new ArgumentNullException("node");
      // The node must be an element owned by a document. The attribute comes from OwnerDocument
      // with no namespace, and appending a name that already exists replaces the old attribute.
      var attribute = node.OwnerDocument.CreateAttribute(attributeName);
      // A null value leaves the attribute empty. Other values are formatted with their own
      // ToString, not with XmlConvert as the Write methods do.
      if (null != attributeValue) { attribute.Value = attributeValue.ToString(); }
      node.Attributes.Append(attribute);
      return attribute;
    }

    public static XmlElement AddElement(this XmlNode node, string elementName)
    {
      return AddElement(node, elementName, null);
    }

    public static XmlElement AddElement(this XmlNode node, string elementName, string textValue)
    {
      if (null == node) throw new ArgumentNullException("node");
      // The child takes the parent's namespace URI, so under a namespaced element it stays in that
      // namespace instead of getting an empty one. A document node has a null OwnerDocument, so
      // for it the document itself creates the element.
      var element = (node as XmlDocument ?? node.OwnerDocument).CreateElement(elementName, node.NamespaceURI);
      // Null or empty text adds no text child, which leaves an empty element.
      if (!string.IsNullOrEmpty(textValue)) { element.InnerText = textValue; }
      node.AppendChild(element);
      return element;
    }

    public static XmlElement AddElement(this XmlNode node, string prefix, string elementName, string namespaceUri)
    {
      return AddElement(node, prefix, elementName, namespaceUri, null);
    }

    public static XmlElement AddElement(this XmlNode node, string prefix, string elementName, string namespaceUri, string textValue)
    {
      if (null == node) throw new ArgumentNullException("node");
      var element = (node as XmlDocument ?? node.OwnerDocument).CreateElement(prefix, elementName, namespaceUri);
      if (!string.IsNullOrEmpty(textValue)) { element.InnerText = textValue; }
      node.AppendChild(element);
      return element;
    }

    public static string GetValue(this XmlNode node)
    {
      if (null == node) throw new ArgumentNullException("node");
      // Element nodes have a null Value, so elements return InnerText, which joins the text of all
      // descendants. An element holding text 1 and a child with text 2 gives "12".
      if (XmlNodeType.Element != node.NodeType) return node.Value;
      else return node.InnerText;
    }

    public static void SetValue(this XmlNode node, string value)
    {
      if (null == node) throw new ArgumentNullException("node");
      if (XmlNodeType.Element == node.NodeType) node.InnerText = value;
      else node.Value = value;
    }

    public static string ReadString(this XmlNode node, string defaultValue)
    {
      // Only a null node gives the default; empty text comes back as an empty string.
      return null != node ? node.GetValue() : defaultValue;
    }

    public static string ReadString(this XmlNode node)
    {
      return node.GetValue();
    }

    /// <summary>
    /// A null node, empty text, a bad format or an out-of-range value all give the default, because
    /// the catch takes XmlConvert's format and overflow exceptions. Both "1.5" and "2147483648"
    /// return the default here.
    /// </summary>
    public static int ReadInt(this XmlNode node, int defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToInt32(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static int ReadInt(this XmlNode node)
    {
      // Without a default, a null node throws ArgumentNullException from GetValue and conversion
      // errors propagate. The numeric readers without a default below behave the same way.
      return XmlConvert.ToInt32(node.GetValue());
    }

    public static uint ReadUInt(this XmlNode node, uint defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToUInt32(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static uint ReadUInt(this XmlNode node)
    {
      return XmlConvert.ToUInt32(node.GetValue());
    }

    public static long ReadLong(this XmlNode node, long defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToInt64(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static long ReadLong(this XmlNode node)
    {
      return XmlConvert.ToInt64(node.GetValue());
    }

    public static ulong ReadULong(this XmlNode node, ulong defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToUInt64(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static ulong ReadULong(this XmlNode node)
    {
      return XmlConvert.ToUInt64(node.GetValue());
    }

    public static short ReadShort(this XmlNode node, short defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToInt16(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static short ReadShort(this XmlNode node)
    {
      return XmlConvert.ToInt16(node.GetValue());
    }

    public static ushort ReadUShort(this XmlNode node, ushort defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToUInt16(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static ushort ReadUShort(this XmlNode node)
    {
      return XmlConvert.ToUInt16(node.GetValue());
    }

    public static byte ReadByte(this XmlNode node, byte defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToByte(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static byte ReadByte(this XmlNode node)
    {
      return XmlConvert.ToByte(node.GetValue());
    }

    public static char ReadChar(this XmlNode node, char defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        // XmlConvert.ToChar requires exactly one character, so empty or longer text gives the
        // default.
        return XmlConvert.ToChar(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static char ReadChar(this XmlNode node)
    {
      return XmlConvert.ToChar(node.GetValue());
    }

    public static bool ReadBool(this XmlNode node, bool defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        // Accepts true, false, 1 and 0 as XmlConvert defines them; text such as "yes" gives the
        // default.
        return XmlConvert.ToBoolean(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static bool ReadBool(this XmlNode node)
    {
      return XmlConvert.ToBoolean(node.GetValue());
    }

    public static double ReadDouble(this XmlNode node, double defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        // Expects the XML lexical form with a dot as the decimal separator, and accepts INF, -INF
        // and NaN. Text such as "1,5" gives the default.
        return XmlConvert.ToDouble(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static double ReadDouble(this XmlNode node)
    {
      return XmlConvert.ToDouble(node.GetValue());
    }

    public static float ReadFloat(this XmlNode node, float defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToSingle(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static float ReadFloat(this XmlNode node)
    {
      return XmlConvert.ToSingle(node.GetValue());
    }

    public static Guid ReadGuid(this XmlNode node, Guid defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        // Accepts the braced form that WriteGuid produces as well as the plain hyphenated form.
        return XmlConvert.ToGuid(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static Guid ReadGuid(this XmlNode node)
    {
      return XmlConvert.ToGuid(node.GetValue());
    }

    public static DateTime ReadDateTime(this XmlNode node, DateTime defaultValue)
    {
      if (null == node)
      {
        return defaultValue;
      }
      try
      {
        // Local mode converts a value that carries a UTC offset or Z to local time, so the result
        // depends on the machine's time zone.
        return XmlConvert.ToDateTime(node.GetValue(), XmlDateTimeSerializationMode.Local);
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static DateTime ReadDateTime(this XmlNode node)
    {
      return XmlConvert.ToDateTime(node.GetValue(), XmlDateTimeSerializationMode.Local);
    }

    public static DateTime ReadDate(this XmlNode node)
    {
      // Needs the year-month-day form that WriteDate writes. There is no overload with a default,
      // so a missing node or another format throws.
      return XmlConvert.ToDateTime(node.GetValue(), "yyyy-MM-dd");
    }

    public static TEnum ReadEnum<TEnum>(this XmlNode node, TEnum defaultValue) where TEnum : struct
    {
      if (null == node) return defaultValue;
      TEnum value;
      // Parsing ignores case and, as Enum.TryParse does, also accepts numeric strings and
      // comma-separated names. Anything else gives the default.
      if (!Enum.TryParse<TEnum>(node.GetValue(), true, out value)) return defaultValue;
      return value;
    }

    public static TEnum ReadEnum<TEnum>(this XmlNode node) where TEnum : struct
    {
      TEnum value;
      if (!Enum.TryParse<TEnum>(node.GetValue(), true, out value))
      {
        throw new ArgumentException("Node value is not valied enum");
      }
      return value;
    }

    public static Version ReadVersion(this XmlNode node, Version defaultValue)
    {
      if (null == node) return defaultValue;
      Version result;
      // Version.TryParse needs two to four dot-separated numbers, so a bare "3" gives the default.
      if (!Version.TryParse(node.GetValue(), out result))
      {
        return defaultValue;
      }
      return result;
    }

    public static Version ReadVersion(this XmlNode node)
    {
      return Version.Parse(node.GetValue());
    }

    public static sbyte ReadSByte(this XmlNode node)
    {
      return XmlConvert.ToSByte(node.GetValue());
    }

    public static sbyte ReadSByte(this XmlNode node, sbyte defaultValue)
    {
      if (null == node) return defaultValue;
      try
      {
        return XmlConvert.ToSByte(node.GetValue());
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static XmlNode WriteString(this XmlNode node, string value)
    {
      // A null node is ignored and returned as null, so writes to optional nodes need no null
      // check. The node is returned to allow chaining.
      if (null != node) node.SetValue(value);
      return node;
    }

    public static XmlNode WriteInt(this XmlNode node, int value)
    {
      // The Write methods format with XmlConvert, in the invariant forms the matching Read methods
      // parse. Bools come out as lowercase true and false.
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteUInt(this XmlNode node, uint value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteLong(this XmlNode node, long value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteULong(this XmlNode node, ulong value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteShort(this XmlNode node, short value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteUShort(this XmlNode node, ushort value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteByte(this XmlNode node, byte value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteChar(this XmlNode node, char value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteBool(this XmlNode node, bool value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteDouble(this XmlNode node, double value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteFloat(this XmlNode node, float value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static XmlNode WriteGuid(this XmlNode node, Guid value)
    {
      return node.WriteString(value.ToString("B"));
    }

    public static XmlNode WriteDateTime(this XmlNode node, DateTime value)
    {
      return node.WriteString(XmlConvert.ToString(value, XmlDateTimeSerializationMode.Local));
    }

    public static XmlNode WriteDate(this XmlNode node, DateTime value)
    {
      return node.WriteString(XmlConvert.ToString(value, "yyyy-MM-dd"));
    }

    public static XmlNode WriteEnum<TEnum>(this XmlNode node, TEnum value, bool ignoreCase = false) where TEnum : struct
    {
      // ReadEnum ignores case, so both the lowercased name and the original name read back.
      var s = ignoreCase ? value.ToString().ToLower() : value.ToString();
      return node.WriteString(s);
    }

    public static XmlNode WriteVersion(this XmlNode node, Version value)
    {
      return node.WriteString(value.ToString());
    }

    public static XmlNode WriteVersion(this XmlNode node, Version value, int fieldCount)
    {
      // Version.ToString(fieldCount) throws when fieldCount exceeds the components the version
      // defines, for example 3 on version 1.2.
      return node.WriteString(value.ToString(fieldCount));
    }

    public static XmlNode WriteSByte(this XmlNode node, sbyte value)
    {
      return node.WriteString(XmlConvert.ToString(value));
    }

    public static string ReadLocalizedString(this XmlNodeList list)
    {
      if (null == list || list.Count == 0)
        throw new ArgumentException("Node list ist empty");
      // A single node is returned without looking at its culture attribute.
      if (1 == list.Count) return list[0].ReadString();
      var ci = Thread.CurrentThread.CurrentUICulture;
      var node = list.FindMatchingNode(ci);
      if (null == node) return list[0].ReadString();
      return node.ReadString();
    }

    public static string ReadLocalizedString(this XmlNodeList list, string defaultValue)
    {
      // Unlike the overload above, a null or empty list gives the default instead of an
      // ArgumentException.
      if (null == list || list.Count == 0) return defaultValue;
      if (1 == list.Count) return list[0].ReadString();
      var ci = Thread.CurrentThread.CurrentUICulture;
      var node = list.FindMatchingNode(ci);
      if (null == node) return list[0].ReadString();
      return node.ReadString();
    }

    #region private members
    /// <summary>
    /// Second choice when no node matches the current UI culture. Its language part, en, also
    /// matches.
    /// </summary>
    private static readonly CultureInfo kFallbackCulture = CultureInfo.CreateSpecificCulture("en-US");

    /// <summary>
    /// Walks the list once. The first node whose culture matches the requested culture is returned
    /// at once; otherwise the earliest node that is untagged or tagged for the fallback culture
    /// wins. Example: nodes tagged fr, en and none with UI culture de-DE; neither tag matches
    /// de-DE, en matches en-US, so the en node is returned.
    /// </summary>
    private static XmlNode FindMatchingNode(this XmlNodeList list, CultureInfo culture)
    {
      XmlNode fallbackNode = null;

      foreach (XmlNode node in list)
      {
        // Attributes is read without a null check, so the list must hold elements.
        var cultureAttribute = node.Attributes.GetNamedItem("culture");
        var nodeCulture = null != cultureAttribute ? cultureAttribute.ReadString(string.Empty) : null;

        if (!string.IsNullOrEmpty(nodeCulture))
        {
          if (MatchNodeCulture(nodeCulture, culture))
            return node;

          if (null == fallbackNode && MatchNodeCulture(nodeCulture, kFallbackCulture))
            fallbackNode = node;
        }
        else if (null == fallbackNode)
          fallbackNode = node;
      }

      return fallbackNode;
    }

    private static bool MatchNodeCulture(string nodeCulture, CultureInfo culture)
    {
      // Matches case-insensitively on the full culture name or its two-letter language. For de-DE,
      // both "de-de" and "de" match, but "de-AT" does not.
      return string.Compare(culture.Name, nodeCulture, true) == 0
        || string.Compare(culture.TwoLetterISOLanguageName, nodeCulture, true) == 0;
    }
    #endregion
  }
}
