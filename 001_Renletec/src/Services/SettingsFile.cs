using System.IO;
using System.Xml;
using Renletec.Common.Services;
using Renletec.Common.Services.Implementation;

namespace Renletec
{
    /// <summary>
    /// A settings hive kept in an XML file: read when opened, written when flushed after a change
    /// (the settings manager flushes after a save and the shell at shutdown).
    /// </summary>
    internal sealed class SettingsFile : XmlSettingsHive, ISettingsHive
    {
        private readonly XmlDocument m_document;
        private readonly string m_path;
        private bool m_changed;

        private SettingsFile(XmlDocument document, string path) : base(document.DocumentElement)
        {
            m_document = document;
            m_path = path;
            document.NodeChanged += (s, e) => m_changed = true;
            document.NodeInserted += (s, e) => m_changed = true;
            document.NodeRemoved += (s, e) => m_changed = true;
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
            if (m_changed)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_path));
                m_document.Save(m_path);
                m_changed = false;
            }
        }
    }
}
