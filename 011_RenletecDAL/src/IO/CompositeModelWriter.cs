/*
 * Writes parts of a composite model package, in the version 1.1 layout when the writer comes from
 * Create. Each write resolves the part to an accessor for its folder and lets a callback store the
 * data and add elements to a fresh meta document. If anything was added, that meta is saved beside
 * the part. One shared in-memory buffer stages every meta document. Dispose writes the
 * package-level meta and commits the accessor's changes.
 */
using System;
using System.IO;
using Renletec.Common.Xml;
using Rig.Interop;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;

namespace Renletec.DAL.IO
{
    /// <summary>
    /// Writes a compound model containing left and right machines models.
    /// </summary>
    public abstract class CompositeModelWriter : IDisposable
    {
        /// <summary>
        /// Passes releaseAccessor as true; the base constructor rejects a null accessor.
        /// </summary>
        public static CompositeModelWriter Create(IResourceAccessor accessor)
        {
            return new CompositeModelWriterV11(accessor, true);
        }

        private readonly bool m_releaseAccessor = false;
        public abstract Version Version { get; }

        public abstract CompositeModelPartInfo GetPartInfo(CompositeModelPart part);

        #region Gloval Members
        
        /// <summary>
        /// Reused for every meta document and cleared before each use, so meta writes must not
        /// overlap.
        /// </summary>
        private MemoryStream m_tempBuffer = new MemoryStream();

        protected CompositeModelWriter(IResourceAccessor accessor, bool releaseAccessor)
        {
            if (accessor == null)
                throw new ArgumentNullException(nameof(accessor));

            Accessor = accessor;
            m_releaseAccessor = releaseAccessor;
        }

        #endregion
        #region Instance members

        protected IResourceAccessor Accessor { get; private set; }

        public void Write(CompositeModelPart part, Stream data) => Write(part, null, data);
        /// <summary>
        /// format goes into the part's meta file, and data is stored under the part's file name
        /// inside its folder.
        /// </summary>
        public void Write(CompositeModelPart part, string format, Stream data) => Write(part, format, (accessor, metaRoot, partName) =>
        {
            accessor.WriteResource(partName, data);
        });

        public void Write(CompositeModelPart part, Action<IResourceAccessor, System.Xml.XmlNode, string> writer) => Write(part, null, writer);
        public void Write(CompositeModelPart part, string format, Action<IResourceAccessor, System.Xml.XmlNode, string> writer) => Write(GetPartInfo(part), format, writer);

        public void Write(CompositeModelPart part, DigiModel model) => Write(part, null, model);
        public void Write(CompositeModelPart part, string format, DigiModel model) => Write(GetPartInfo(part), format, model);

        public void Write(CompositeModelPartInfo part, Stream data) => Write(part, null, data);
        public virtual void Write(CompositeModelPartInfo part, string format, Stream data) => Write(part, format, (accessor, metaRoot, partName) =>
        {
            accessor.WriteResource(partName, data);
        });

        public void Write(CompositeModelPartInfo part, Action<IResourceAccessor, System.Xml.XmlNode, string> writer) => Write(part, null, writer);
        
        public void Write(CompositeModelPartInfo part, DigiModel model) => Write(part, null, model);
        /// <summary>
        /// The model saves itself into the part's folder, whatever the part's file name.
        /// </summary>
        public virtual void Write(CompositeModelPartInfo part, string format, DigiModel model) => Write(part, format, (accessor, metaRoot, partName) =>
        {
            model.Save(accessor);
        });

        public virtual void Write(CompositeModelPartInfo part, string format, Action<IResourceAccessor, System.Xml.XmlNode, string> writer)
        {
            if (part == null) throw new ArgumentNullException(nameof(part));
            if (writer == null) throw new ArgumentNullException(nameof(writer));

            // Same folder rule as the reader: an empty location writes at the package root.
            var accessor = string.IsNullOrEmpty(part.PartLocation) ? Accessor : new ResourceAccessorRedirector(part.PartLocation, Accessor);
            var metaDoc = XmlFactory.CreateDocument("meta");
            // With no format and a callback that adds nothing, the meta root stays empty and no
            // meta file is written.
            if (!string.IsNullOrEmpty(format))
                metaDoc.DocumentElement.AddElement("format", format);
            
            // The callback receives the meta root and may add its own elements before the meta is
            // saved.
            writer(accessor, metaDoc.DocumentElement, part.PartName);

            if (metaDoc.DocumentElement.ChildNodes.Count > 0)
            {
                // The shared buffer is truncated and rewound, so an earlier, longer meta document
                // leaves no trailing bytes and the save starts at the first byte.
                m_tempBuffer.SetLength(0);
                metaDoc.Save(m_tempBuffer);
                // Rewound again after saving so that WriteResource reads the document from its
                // start.
                m_tempBuffer.Position = 0;

                // Example: part name mill.bin in Left\Mill\ writes mill.meta into that same
                // folder.
                var metaFilename = string.IsNullOrEmpty(part.PartName) ? ".meta" : Path.ChangeExtension(part.PartName, ".meta");
                accessor.WriteResource(metaFilename, m_tempBuffer);
            }
        }

        protected virtual void WriteModelMeta()
        {
            var metaDoc = XmlFactory.CreateDocument("meta");
            // Records this writer's Version and the creation time; the file sits at the package
            // root, outside any part folder.
            metaDoc.DocumentElement.AddElement("version").WriteVersion(Version, 2);
            metaDoc.DocumentElement.AddElement("created").WriteDateTime(DateTime.Now);

            m_tempBuffer.SetLength(0);
            metaDoc.Save(m_tempBuffer);
            m_tempBuffer.Position = 0;

            Accessor.WriteResource("composite_model.meta", m_tempBuffer);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // This runs before the disposing check and only while an accessor is held. The
            // accessor is cleared further down, so a second Dispose does not rewrite or recommit.
            if (Accessor != null)
            {
                WriteModelMeta();
                Accessor.CommitChanges();
            }

            if (!disposing)
                return;

            if (!m_releaseAccessor && Accessor is IDisposable disposableAccessor)
                disposableAccessor.Dispose();

            Accessor = null;
            
            m_tempBuffer?.Dispose();
            m_tempBuffer = null;
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
