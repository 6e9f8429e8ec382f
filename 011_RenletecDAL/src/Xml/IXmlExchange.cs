using System.IO;
using System.Xml;

namespace Renletec.DAL.Xml
{
    /// <summary>
    /// Объект реализует обмен с XML.
    /// </summary>
    public interface IXmlExchange
    {
        /// <summary>
        /// Записывает объект в XML-документ.
        /// </summary>
        XmlDocument WriteXml();

        /// <summary>
        /// Читает объект из XML-потока.
        /// </summary>
        void ReadXml(Stream xml);
    }
}
