/*
 * Reads and writes the shared exchange XML pieces (creation info, addresses, company addresses and
 * optional values) that entity documents place under the common exchange namespace with the xch
 * prefix. Documents are created with that prefix declared on the root. They are loaded with schema
 * validation against both the common schema and the entity schema. The returned namespace manager
 * registers xch and entity, and every XPath in the read methods depends on those prefixes. Writers
 * omit blank strings, and the matching readers treat the elements as optional.
 */
using Renletec.Common.Xml;
using System;
using System.IO;
using System.Xml;

namespace Renletec.DAL.Xml
{
    public static class XmlEntityExtensions
    {
        /// <summary>
        /// The read methods spell the prefix as a literal "xch:" in their XPath strings, so
        /// changing this constant breaks them.
        /// </summary>
        private const string kXchPrefix = "xch";
        private const string kXchXmlns = "xmlns:" + kXchPrefix;

        //####################################
        public static XmlDocument CreateDocument(string rootElement, string namespaceUri)
        {
            XmlDocument doc =  XmlFactory.CreateDocument(rootElement, namespaceUri);
            // Declaring the prefix on the root lets each element later written with xch in this
            // namespace reuse that declaration instead of repeating it.
            doc.DocumentElement.AddAttribute(kXchXmlns, XmlConstants.kXmlExchangeCommonUri);
            return doc;
        }

        public static Tuple<XmlDocument, XmlNamespaceManager> LoadDocument(this Stream xml,
            string entityNamespace, string entityXsdFileName)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Both schema paths are resolved through XsdPathResolver.Current, and
            // ValidationType.Schema makes reading check the document against both schemas.
            settings.Schemas.Add(XmlConstants.kXmlExchangeCommonUri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdExchangeCommonFileName));
            settings.Schemas.Add(entityNamespace, XsdPathResolver.Current.GetXsdPath(entityXsdFileName));
            settings.ValidationType = ValidationType.Schema;

            var doc = XmlFactory.Read(xml, settings);
            var ns = new XmlNamespaceManager(doc.NameTable);
            // Callers use entity for their own elements and xch for the shared ones.
            ns.AddNamespace("entity", entityNamespace);
            ns.AddNamespace(kXchPrefix, XmlConstants.kXmlExchangeCommonUri);

            return new Tuple<XmlDocument, XmlNamespaceManager>(doc, ns);
        }

        //####################################
        public static XmlNode WriteCreationInfo(this XmlNode node, CreationInfo value)
        {
            // CreationDate is always written and must be set; the remaining fields are written
            // only when present or non-blank.
            node.AddElement(kXchPrefix, "CreationDate", XmlConstants.kXmlExchangeCommonUri).WriteDateTime(value.CreationDate.Value);

            if (value.ModificationDate.HasValue)
                node.AddElement(kXchPrefix, "ModificationDate", XmlConstants.kXmlExchangeCommonUri).WriteDateTime(value.ModificationDate.Value);

            WriteOptionalString(node, kXchPrefix, "CreationUser", XmlConstants.kXmlExchangeCommonUri, value.CreationUser);
            WriteOptionalString(node, kXchPrefix, "CreationMachine", XmlConstants.kXmlExchangeCommonUri, value.CreationMachine);
            WriteOptionalString(node, kXchPrefix, "ModificationUser", XmlConstants.kXmlExchangeCommonUri, value.ModificationUser);
            WriteOptionalString(node, kXchPrefix, "ModificationMachine", XmlConstants.kXmlExchangeCommonUri, value.ModificationMachine);

            return node;
        }

        public static void ReadCreationInfo(this XmlNode node, CreationInfo value, XmlNamespaceManager nsManager)
        {
            if (node == null) return;
            // CreationDate is read without a presence check, while a missing ModificationDate sets
            // the property to null rather than leaving its old value.
            value.CreationDate = node.SelectSingleNode("xch:CreationDate", nsManager).ReadDateTime();

            XmlNode n = node.SelectSingleNode("xch:ModificationDate", nsManager);
            if (n != null)
                value.ModificationDate = n.ReadDateTime();
            else
                value.ModificationDate = null;

            value.CreationUser = node.ReadOptionalString("xch:CreationUser", nsManager);
            value.CreationMachine = node.ReadOptionalString("xch:CreationMachine", nsManager);
            value.ModificationUser = node.ReadOptionalString("xch:ModificationUser", nsManager);
            value.ModificationMachine = node.ReadOptionalString("xch:ModificationMachine", nsManager);
        }

        public static DateTime ReadCreationDate(this XmlNode node, XmlNamespaceManager nsManager)
        {
            // Same lookup as the first step of ReadCreationInfo, for callers that need only the
            // date; there is no null-node guard here.
            return node.SelectSingleNode("xch:CreationDate", nsManager).ReadDateTime();
        }

        //####################################
        public static XmlNode WriteAddress(this XmlNode node, Address value)
        {
            // Each address part is written only when non-blank, so an address whose four parts are
            // all blank adds no elements.
            WriteOptionalString(node, kXchPrefix, "Country", XmlConstants.kXmlExchangeCommonUri, value.Country);
            WriteOptionalString(node, kXchPrefix, "Zip", XmlConstants.kXmlExchangeCommonUri, value.Zip);
            WriteOptionalString(node, kXchPrefix, "City", XmlConstants.kXmlExchangeCommonUri, value.City);
            WriteOptionalString(node, kXchPrefix, "Street", XmlConstants.kXmlExchangeCommonUri, value.Street);

            return node;
        }

        public static void ReadAddress(this XmlNode node, Address value, XmlNamespaceManager nsManager)
        {
            if (node == null) return;

            value.Country = node.ReadOptionalString("xch:Country", nsManager);
            value.Zip = node.ReadOptionalString("xch:Zip", nsManager);
            value.City = node.ReadOptionalString("xch:City", nsManager);
            value.Street = node.ReadOptionalString("xch:Street", nsManager);
        }

        //####################################
        public static XmlNode WriteCompanyAddress(this XmlNode node, CompanyAddress value)
        {
            // The company address is passed as an Address, so the four address elements come first
            // and CompanyName follows them.
            WriteAddress(node, value);
            WriteOptionalString(node, kXchPrefix, "CompanyName", XmlConstants.kXmlExchangeCommonUri, value.CompanyName);

            return node;
        }

        public static void ReadCompanyAddress(this XmlNode node, CompanyAddress value, XmlNamespaceManager nsManager)
        {
            if (node == null) return;

            ReadAddress(node, value, nsManager);
            value.CompanyName = node.ReadOptionalString("xch:CompanyName", nsManager);
        }

        //####################################
        public static XmlNode WriteOptionalString(this XmlNode node,
            string elementName, string value)
        {
            // Returns the new element, or null when the value is null, empty or whitespace and
            // nothing was written; for example, "  " gives null.
            return string.IsNullOrWhiteSpace(value) ? null : node.AddElement(elementName, value);
        }

        public static XmlNode WriteOptionalString(this XmlNode node,
            string prefix, string elementName, string namespaceUri, string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : node.AddElement(prefix, elementName, namespaceUri, value);
        }

        public static string ReadOptionalString(this XmlNode node, string xpath, XmlNamespaceManager nsManager)
        {
            // A null node gives string.Empty, unlike ReadOptionalDate, which gives null.
            if (node == null) return string.Empty;
            return node.SelectSingleNode(xpath, nsManager).ReadString(string.Empty);
        }

        public static DateTime? ReadOptionalDate(this XmlNode node, string xpath, XmlNamespaceManager nsManager)
        {
            if (node == null) return null;
            // Any exception thrown by the lookup or by ReadDateTime becomes null, so bad content
            // reads the same as an absent date.
            try { return node.SelectSingleNode(xpath, nsManager).ReadDateTime(); }
            catch (Exception) { return null; }
        }
    }
}
