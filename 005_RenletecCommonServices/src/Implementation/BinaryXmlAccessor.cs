using System.IO;
using System.Xml;

namespace Renletec.Common.Services.Implementation
{
    /// <summary>
    /// Binary values, stored as base64 text in the value node.
    /// </summary>
    class BinaryXmlAccessor : IXmlAccessor<Stream>, IXmlAccessor<byte[]>
    {
        #region IXmlAccessor<Stream> Members

        /// <summary>
        /// Stores the stream from its current position to its end.
        /// </summary>
        public void Write(XmlNode node, Stream value)
        {
            using (var buffer = new MemoryStream())
            {
                value.CopyTo(buffer);
                Write(node, buffer.ToArray());
            }
        }

        public Stream Read(XmlNode node, Stream defaultValue)
        {
            var data = Read(node, (byte[])null);
            return data != null ? new MemoryStream(data) : defaultValue;
        }

        #endregion

        #region IXmlAccessor<byte[]> Members

        public void Write(XmlNode node, byte[] value)
        {
            node.InnerText = System.Convert.ToBase64String(value);
        }

        public byte[] Read(XmlNode node, byte[] defaultValue)
        {
            return System.Convert.FromBase64String(node.InnerText);
        }

        #endregion
    }
}
