/*
 * Per-type conversion between a value of T and an XML node.
 */
using System.Xml;

namespace Renletec.Common.Services.Implementation
{
    interface IXmlAccessor<T>
    {
        void Write(XmlNode node, T value);
        T Read(XmlNode node, T defaultValue);
    }
}
