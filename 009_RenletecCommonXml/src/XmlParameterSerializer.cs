/*
 * Base for serializers that each declare the value Type they handle and share XPath selection
 * helpers. The helpers use the namespace manager and prefix set from outside, as
 * XmlParameterSerializerSelector does, and fall back to plain queries when no manager is set.
 */
using System;
using System.Xml;

namespace Renletec.Common.Xml
{
  public abstract class XmlParameterSerializer
  {
    #region properties
    public abstract Type ValueType { get; }

    public XmlNamespaceManager NamespaceManager { get; set; }

    public string NamespacePrefix { get; set; }
    #endregion

    #region helpers
    protected XmlNode SelectNode(XmlNode root, string xpath)
    {
      if (null == NamespaceManager)
      {
        return root.SelectSingleNode(xpath);
      }
      else
      {
        return root.SelectSingleNode(xpath, NamespaceManager);
      }
    }

    protected XmlNodeList SelectNodes(XmlNode root, string xpath)
    {
      if (null == NamespaceManager)
      {
        return root.SelectNodes(xpath);
      }
      else
      {
        return root.SelectNodes(xpath, NamespaceManager);
      }
    }

    protected string GetDecoratedName(string name)
    {
      // A prefix is applied only when a manager is present: prefix p and name x give "p:x".
      if (null == NamespaceManager || string.IsNullOrEmpty(NamespacePrefix))
      {
        return name;
      }
      else
      {
        return string.Format("{0}:{1}", NamespacePrefix, name);
      }
    }
    #endregion
  }
}
