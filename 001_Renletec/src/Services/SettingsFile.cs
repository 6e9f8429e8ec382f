using System.IO;
using System.Xml;
using Renletec.Common.Services;
using Renletec.Common.Services.Implementation;

namespace Renletec
{
    /// <summary>
    /// A settings hive kept in an XML file: read when opened, written when flushed (the settings
    /// manager flushes after a save and the shell at shutdown).
    /// </summary>
    internal sealed class SettingsFile : XmlSettingsHive, ISettingsHive
    {
        private readonly XmlDocument m_document;
        private readonly string m_path;

        private SettingsFile(XmlDocument document, string path) : base(document.DocumentElement)
        {
            m_document = document;
            m_path = path;
        }

        /// <summary>A file not written yet starts empty.</summary>
        public static SettingsFile Open(string path)
        {
            var document = new XmlDocument();
            if (File.Exists(path))
            {
                document.Load(path);
            }
            else
            {
                document.AppendChild(document.CreateElement("settings"));
            }

            return new SettingsFile(document, path);
        }

        public new void Flush()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            m_document.Save(m_path);
        }
    }
}
