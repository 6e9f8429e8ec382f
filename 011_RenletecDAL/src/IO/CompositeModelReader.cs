/*
 * Reads parts of a composite model package through a resource accessor. Create probes the package
 * and returns a reader for the matching format, and each subclass supplies its part table through
 * GetPartInfo. A read resolves the part to an accessor for its folder with CreatePartAccessor,
 * loads the part's meta XML with ReadMeta, and then hands both to a callback. The stream and model
 * overloads are thin callbacks over that path. Read failures come back as false rather than as
 * exceptions, and missing meta yields an empty document.
 */
using System;
using System.IO;
using Renletec.Common.Xml;
using Rig.Interop;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;

namespace Renletec.DAL.IO
{
    public abstract class CompositeModelReader : IDisposable
    {
        #region Public members

        /// <summary>
        /// Equivalent to Create(accessor, false, true).
        /// </summary>
        public static CompositeModelReader Create(IResourceAccessor accessor)
        {
            return Create(accessor, false);
        }

        public static CompositeModelReader Create(IResourceAccessor accessor, bool millReader)
        {
            return Create(accessor, millReader, true);
        }

        public static CompositeModelReader Create(IResourceAccessor accessor, bool millReader, bool releaseAccessor)
        {
            if (accessor == null)
                throw new ArgumentNullException(nameof(accessor));

            // Formats are probed in this order and the first match wins, so a package matching
            // several formats gets the earlier reader. Only the Renletec reader uses millReader.
            if (CompositeModelReaderV11.MatchFormat(accessor))
                return new CompositeModelReaderV11(accessor, releaseAccessor);
            if (CompositeModelXmodelReader.MatchFormat(accessor))
                return new CompositeModelXmodelReader(accessor, releaseAccessor);
            if (CompositeModelRenletecReader.MatchFormat(accessor))
                return new CompositeModelRenletecReader(accessor, millReader, releaseAccessor);
            // Reached only when none of the three format probes matches the package.
            throw new FileFormatException();
        }

        #endregion

        public abstract Version Version { get; }

        public abstract CompositeModelPartInfo GetPartInfo(CompositeModelPart part);

        #region Instance members

        private readonly bool m_releaseAccessor = false;
        private IResourceAccessor m_accessor = null;
        protected MemoryStream m_tempBuffer = new MemoryStream();
        
        protected CompositeModelReader(IResourceAccessor accessor, bool releaseAccessor)
        {
            m_accessor = accessor;
            m_releaseAccessor = releaseAccessor;
        }

        protected IResourceAccessor Accessor { get { return m_accessor; } }

        public virtual bool ContainsModelPart(CompositeModelPart part) => 
            ContainsModelPart(GetPartInfo(part));

        public virtual bool ContainsModelPart(CompositeModelPartInfo part)
        {
            // Parts with no file name, such as the model entries of the version 1.1 table, report
            // false here even when their folder exists.
            if (string.IsNullOrEmpty(part.PartName))
                return false;

            var accessor = CreatePartAccessor(part);
            return accessor.ContainsResource(part.PartName);
        }

        public virtual bool Read(CompositeModelPart part, Stream data) => Read(GetPartInfo(part), data);
        public virtual bool Read(CompositeModelPart part, Action<IResourceAccessor, System.Xml.XmlNode, string> reader) => Read(GetPartInfo(part), reader);
        /// <summary>
        /// Model parts are loaded by the model straight from their part folder. Other parts are
        /// copied into memory, decoded with the reader that GeoFormatManager holds for the format
        /// named in their meta file, and then imported.
        /// </summary>
        public bool Read(CompositeModelPart part, DigiModel model)
        {
            if (part == CompositeModelPart.LeftModel || part == CompositeModelPart.RightModel)
            {
                return Read(part, (accessor, metaRoot, partName) =>
                {
                    model.Load(accessor);
                });
            }
            else
            {
                using (var data = new MemoryStream())
                {
                    if (Read(part, data))
                    {
                        // The stream has just been filled, so it is rewound before the format
                        // reader consumes it.
                        data.Position = 0;
                        try
                        {
                            // ReadFormat opens the part's meta file again; an exception from the
                            // format lookup or the import lands in the catch below and gives
                            // false.
                            var format = ReadFormat(part);
                            using (var reader = GeoFormatManager.Current[format].CreateReader(data))
                            {
                                model.ImportDigiData(reader);
                            }
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the resource named by PartName, relative to the part folder, into data.
        /// </summary>
        public bool Read(CompositeModelPartInfo part, Stream data) => Read(part, (accessor, metaRoot, partName) =>
        {
            accessor.ReadResource(partName, data);
        });

        public virtual bool Read(CompositeModelPartInfo part, Action<IResourceAccessor, System.Xml.XmlNode, string> reader)
        {
            var accessor = CreatePartAccessor(part);
            // Meta is loaded outside the try, but ReadMeta already turns missing or unreadable
            // meta into an empty document.
            var meta = ReadMeta(part);
            try
            {
                // Any exception from the callback becomes a false result, so callers cannot tell a
                // missing resource from a decode error.
                reader(accessor, meta.DocumentElement, part.PartName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the enum overload, this always treats the part as a model folder, whatever its
        /// name.
        /// </summary>
        public bool Read(CompositeModelPartInfo part, DigiModel model)
        {
            return Read(part, (accessor, metaRoot, partName) =>
            {
                model.Load(accessor);
            });
        }

        public virtual string ReadFormat(CompositeModelPart part) => ReadFormat(GetPartInfo(part));
        public virtual string ReadFormat(CompositeModelPartInfo part)
        {
            var meta = ReadMeta(part);
            // Returns the text of the format element under the meta root, passing string.Empty to
            // ReadString as the fallback.
            return meta.DocumentElement.SelectSingleNode("format").ReadString(string.Empty);
        }

        public virtual System.Xml.XmlDocument ReadMeta(CompositeModelPart part) => ReadMeta(GetPartInfo(part));
        public virtual System.Xml.XmlDocument ReadMeta(CompositeModelPartInfo part)
        {
            if (part == null) throw new ArgumentNullException(nameof(part));

            var accessor = CreatePartAccessor(part);
            // The meta file sits beside the part: geometry.bin gives geometry.meta, while a
            // folder-only part uses a file named .meta inside that folder.
            var metaFilename = string.IsNullOrEmpty(part.PartName) ? ".meta" : Path.ChangeExtension(part.PartName, ".meta");

            // A missing meta file is not an error; callers get an empty meta root.
            if (!accessor.ContainsResource(metaFilename))
                return XmlFactory.CreateDocument("meta");

            try
            {
                var metaDoc = new System.Xml.XmlDocument();
                using (var metaStream = accessor.OpenResourceForReading(metaFilename))
                {
                    metaDoc.Load(metaStream);
                }
                return metaDoc;
            }
            catch (Exception)
            {
                return XmlFactory.CreateDocument("meta");
            }
        }

        protected virtual IResourceAccessor CreatePartAccessor(CompositeModelPartInfo part)
        {
            // A null info or an empty location maps to the package root accessor itself. Otherwise
            // each call wraps the root in a new redirector built from the location.
            if (string.IsNullOrEmpty(part?.PartLocation))
                return m_accessor;

            return new Rig.Interop.Resources.ResourceAccessorRedirector(part.PartLocation, m_accessor);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (!m_releaseAccessor && m_accessor is IDisposable disposableAccessor)
                disposableAccessor.Dispose();
            
            // Clearing the fields makes a second Dispose skip both the accessor and the buffer.
            m_accessor = null;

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
