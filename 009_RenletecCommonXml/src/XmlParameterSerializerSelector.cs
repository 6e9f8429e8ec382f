/*
 * Registry of serializers keyed by the value type each one declares. It also holds a namespace
 * prefix and manager and pushes them into every registered serializer. A serializer added later
 * gets the current values when it is registered. Changing either property, or calling
 * SetSelectionNamespace, updates all registered serializers, so they share one selection
 * namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Renletec.Common.Xml
{
  public class XmlParameterSerializerSelector
  {
    #region fields
    private string m_nsPrefix;
    private XmlNamespaceManager m_nsManager;
    private readonly Dictionary<Type, XmlParameterSerializer> m_serializers
      = new Dictionary<Type, XmlParameterSerializer>(); 
    #endregion

    public XmlParameterSerializerSelector() { }

    #region properties
    public IEnumerable<XmlParameterSerializer> Serializers
    {
      get { return m_serializers.Values; }
    }

    public XmlNamespaceManager NamespaceManager
    {
      get { return m_nsManager; }
      set
      {
        m_nsManager = value;
        foreach (var serializer in m_serializers.Values)
        {
          serializer.NamespaceManager = m_nsManager;
        }
      }
    }

    public string NamespacePrefix
    {
      get { return m_nsPrefix; }
      set
      {
        m_nsPrefix = value;
        foreach (var serializer in m_serializers.Values)
        {
          serializer.NamespacePrefix = m_nsPrefix;
        }
      }
    }
    #endregion

    #region methods
    public void RegisterSerializer(XmlParameterSerializer serializer)
    {
      if (null == serializer) throw new ArgumentNullException("serializer");
      // Adding a second serializer for the same value type throws ArgumentException from the
      // dictionary.
      m_serializers.Add(serializer.ValueType, serializer);
      serializer.NamespacePrefix = m_nsPrefix;
      serializer.NamespaceManager = m_nsManager;
    }

    public XmlParameterSerializer FindSerializer(Type type)
    {
      // The dictionary indexer throws KeyNotFoundException for an unregistered type;
      // TryFindSerializer avoids that.
      return m_serializers[type];
    }

    public T FindSerializer<T>(Type type) where T : XmlParameterSerializer
    {
      var serializer = m_serializers[type] as T;
      // Thrown when the registered serializer is not a T.
      if (null == serializer) throw new InvalidCastException();
      return serializer;
    }

    public XmlParameterSerializer this[Type type]
    {
      get { return FindSerializer(type); }
    }

    public bool TryFindSerializer(Type type, out XmlParameterSerializer serializer)
    {
      return m_serializers.TryGetValue(type, out serializer);
    }

    public bool TryFindSerializer<T>(Type type, out T serializer) where T : XmlParameterSerializer
    {
      XmlParameterSerializer rawSerializer;
      if (m_serializers.TryGetValue(type, out rawSerializer))
      {
        serializer = rawSerializer as T;
        // Returns false both when no serializer is registered and when the registered one is of
        // another type. In both cases serializer is null.
        return null != serializer;
      }
      else
      {
        serializer = null;
        return false;
      }
    }

    public bool ContainsSerializer(Type type)
    {
      return m_serializers.Keys.Contains(type);
    }

    public void SetSelectionNamespace(string prefix, XmlNamespaceManager manager)
    {
      m_nsPrefix = prefix;
      m_nsManager = manager;

      foreach (var serializer in m_serializers.Values)
      {
        serializer.NamespacePrefix = m_nsPrefix;
        serializer.NamespaceManager = m_nsManager;
      }
    }

    public void ResetSelectionNamepsace()
    {
      // A null prefix and manager make serializers fall back to unqualified selection and
      // undecorated names.
      SetSelectionNamespace(null, null);
    }
    #endregion
  }
}
