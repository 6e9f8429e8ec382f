/*
 * Stores typed settings inside a caller-supplied XML node as key elements picked by a name
 * attribute, each holding value elements picked the same way. Write and Read look up a per-type
 * accessor in a table filled by the constructor, build an XPath relative to the root from the key
 * and value names, and pass the found value node to the accessor for conversion. Changes are made
 * only to the in-memory node tree passed in; nothing here saves it.
 */
using System.Collections.Generic;
using System.Xml;
using Renletec.Common.Xml;
using System;
using System.IO;

namespace Renletec.Common.Services.Implementation
{
    public class XmlSettingsHive : ISettingsHive
    {
        public XmlSettingsHive(XmlNode root)
        {
            m_rootNode = root;

            // One XmlValueAccessor serves all fifteen scalar types, and each call casts it to
            // IXmlAccessor<T>, so each type registered here must also appear in that class's
            // interface list.
            XmlValueAccessor valueAccessor = new XmlValueAccessor();
            m_typeMapping.Add(typeof(int), valueAccessor);
            m_typeMapping.Add(typeof(uint), valueAccessor);
            m_typeMapping.Add(typeof(short), valueAccessor);
            m_typeMapping.Add(typeof(ushort), valueAccessor);
            m_typeMapping.Add(typeof(byte), valueAccessor);
            m_typeMapping.Add(typeof(sbyte), valueAccessor);
            m_typeMapping.Add(typeof(float), valueAccessor);
            m_typeMapping.Add(typeof(bool), valueAccessor);
            m_typeMapping.Add(typeof(long), valueAccessor);
            m_typeMapping.Add(typeof(ulong), valueAccessor);
            m_typeMapping.Add(typeof(double), valueAccessor);
            m_typeMapping.Add(typeof(DateTime), valueAccessor);
            m_typeMapping.Add(typeof(string), valueAccessor);
            m_typeMapping.Add(typeof(Guid), valueAccessor);
            m_typeMapping.Add(typeof(char), valueAccessor);

            BinaryXmlAccessor binaryAccessor = new BinaryXmlAccessor();
            m_typeMapping.Add(typeof(Stream), binaryAccessor);
            m_typeMapping.Add(typeof(byte[]), binaryAccessor);
        }

        private readonly XmlNode m_rootNode;

        /// <summary>
        /// Maps a setting type to an object implementing IXmlAccessor for that type; it is held as
        /// object because the interface is generic.
        /// </summary>
        private readonly Dictionary<Type, Object> m_typeMapping = new Dictionary<Type, object>();
        
        #region ISettingsHive Members

        public void Write<T>(string valueKey, string valueName, T value)
        {
            // Writing an unregistered type throws, whereas Read falls back to the default.
            if (!m_typeMapping.TryGetValue(typeof(T), out object accessor))
            {
                throw new InvalidOperationException("Accessor not registered");
            }

            IXmlAccessor<T> xmlAccessor = accessor as IXmlAccessor<T>;

            // Determine the value path
            string xpath = CreateValueXPath(valueKey, valueName);

            XmlNode valueNode = m_rootNode.SelectSingleNode(xpath);
            // A missing value node is added under its key node, and the key node is itself added
            // under the root when absent, through the Renletec.Common.Xml helpers; a second write
            // of the same key and name then finds that node.
            if (valueNode == null)
            {
                // Find key node
                string keyXPath = CreateKeyXPath(valueKey);
                XmlNode keyNode = m_rootNode.SelectSingleNode(keyXPath);

                if (keyNode == null)
                {
                    // Create key node
                    keyNode = m_rootNode.AddElement("key");
                    keyNode.AddAttribute("name", valueKey);
                }

                // Create value node
                valueNode = keyNode.AddElement("value");
                valueNode.AddAttribute("name", valueName);
            }

            xmlAccessor.Write(valueNode, value);
        }

        public T Read<T>(string valueKey, string valueName, T defaultValue)
        {
            // The default comes back when T has no accessor or the value node is missing, and any
            // exception from the lookup or the conversion inside the try is turned into the
            // default as well.
            if (!m_typeMapping.TryGetValue(typeof(T), out object accessor))
                return defaultValue;

            IXmlAccessor<T> xmlAccessor = accessor as IXmlAccessor<T>;
            if (xmlAccessor == null)
                return defaultValue;

            try
            {
                // Determine the value path
                string xpath = CreateValueXPath(valueKey, valueName);

                XmlNode valueNode = m_rootNode.SelectSingleNode(xpath);
                return valueNode != null ? xmlAccessor.Read(valueNode, defaultValue) : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public bool ValueExists(string valueKey, string valueName)
        {
            // Determine the value path
            string xpath = CreateValueXPath(valueKey, valueName);

            // Checks only that the node exists, whatever type it was written with.
            XmlNode valueNode = m_rootNode.SelectSingleNode(xpath);
            return valueNode != null;
        }

        /// <summary>
        /// There is nothing to flush, because the hive only edits the node tree it was given.
        /// </summary>
        public void Flush()
        {
        }

        public bool DeleteKey(string valueKey)
        {
            // Determine key path
            string xpath = CreateKeyXPath(valueKey);

            // The key XPath matches only direct children of the root, so removing the node from
            // the root is valid, and every value under the key goes with it.
            XmlNode keyNode = m_rootNode.SelectSingleNode(xpath);
            if (keyNode == null)
                return false;

            m_rootNode.RemoveChild(keyNode);
            return true;
        }

        public bool DeleteValue(string valueKey, string valueName)
        {
            // Determine the value path
            string xpath = CreateValueXPath(valueKey, valueName);

            XmlNode valueNode = m_rootNode.SelectSingleNode(xpath);
            if (valueNode == null)
                return false;

            // Removes only the value; its key element stays, even if it is left empty.
            valueNode.ParentNode.RemoveChild(valueNode);
            return true;
        }

        #endregion

        /// <summary>
        /// Selects the first key child of the root whose name attribute equals the key;
        /// SelectSingleNode ignores later duplicates.
        /// </summary>
        private static string CreateKeyXPath(string key)
        {
            return string.Format("key[@name={0}]", ToXPathLiteral(key));
        }

        private static string CreateValueXPath(string key, string value)
        {
            return string.Format("key[@name={0}]/value[@name={1}]", ToXPathLiteral(key), ToXPathLiteral(value));
        }

        /// <summary>
        /// XPath 1.0 literals have no escape, so the quote character missing from the text is used,
        /// and text holding both kinds is split with concat. For example, a'b"c becomes concat('a',
        /// "'", 'b"c'). Null becomes '', which matches an empty name attribute.
        /// </summary>
        private static string ToXPathLiteral(string text)
        {
            if (text == null)
                return "''";
            if (!text.Contains("'"))
                return "'" + text + "'";
            if (!text.Contains("\""))
                return "\"" + text + "\"";
            return "concat('" + text.Replace("'", "', \"'\", '") + "')";
        }
    }
}
