using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rig.Interop.Com;

namespace Rig.Interop
{
    /// <summary>
    /// Wrapper class for Rig 3D parser repository, describes the parser and allows the instantiation of them.
    /// </summary>
    public sealed class GeoFormatFactory : FormatParserFactory
    {
        private I3DFormatParserFactory m_factory;

        /// <summary>
        /// Creates a new GeoFormatFactory instance out of a pure COM pointer.
        /// </summary>
        internal GeoFormatFactory(I3DFormatParserFactory factory)
        {
            // The null check comes first, because every later line calls into the factory.
            if (factory == null)
            {
                throw new System.ArgumentNullException("factory");
            }

            m_factory = factory;

            // The native strings are copied into managed strings now, so Name and FileExtensions
            // stay readable after Dispose.
            var name = Marshal.PtrToStringUni(factory.getFormatName());
            var ext  = Marshal.PtrToStringUni(factory.getFormatFileExtensions());

            FileFilter = new Tuple<string, string>(name, ext);
            TypeName   = Marshal.PtrToStringUni(factory.getType());

            // Caps is read once at construction. CreateReader and CreateWriter check against this
            // cached value.
            Caps = factory.getCaps();
        }

        /// <summary>
        /// Gets the capabilities the of the parser. Can be a combination of the read and write flags.
        /// </summary>
        public ParserCaps Caps 
        {
            get; private set;
        }

        /// <summary>
        /// Creates a new reader that reads content from the supplied stream. To free unmanaged resources 
        /// call Dispose() on the clean-up the returned reader when reading has completed.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If data is null.</exception>
        /// <exception cref="System.InvalidOperationException">If parser capabilities don't match.</exception>
        public GeoFormatReader CreateReader(System.IO.Stream data)
        {
            return CreateReader(data, null);
        }

        /// <summary>
        /// Creates a new reader that reads content from the supplied stream with the given settings.
        /// To free unmanaged resources call Dispose() on the clean-up the returned reader when reading has completed.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If data is null.</exception>
        /// <exception cref="System.InvalidOperationException">If parser capabilities don't match.</exception>
        public GeoFormatReader CreateReader(System.IO.Stream data, PropertyManager settings)
        {
            if(data == null)
            {
                throw new System.ArgumentNullException("data");
            }

            // A parser without the read flag throws before any native call or stream adaptor is
            // created.
            if(!Caps.HasFlag(ParserCaps.kParserCanRead))
            {
                throw new System.InvalidOperationException();
            }

            // The stream is wrapped in an adaptor for the native reader. A null settings object is
            // passed as a null COM pointer.
            return new GeoFormatReader(m_factory.createReader(new StreamAdaptor(data), settings == null ? null : settings.ComPointer));
        }

        /// <summary>
        /// Creates a new writer that writes content to the supplied stream. To free unmanaged resources 
        /// call Dispose() on the clean-up the returned writer when writing has completed.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If data is null.</exception>
        /// <exception cref="System.InvalidOperationException">If parser capabilities don't match.</exception>
        public GeoFormatWriter CreateWriter(System.IO.Stream data)
        {
            return CreateWriter(data, null);
        }

        /// <summary>
        /// Creates a new writer that writes content to the supplied stream with the given settings.
        /// To free unmanaged resources call Dispose() on the clean-up the returned writer when writing has completed.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If data is null.</exception>
        /// <exception cref="System.InvalidOperationException">If parser capabilities don't match.</exception>
        public GeoFormatWriter CreateWriter(System.IO.Stream data, PropertyManager settings)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data");
            }

            // A parser without the write flag throws before any native call is made.
            if (!Caps.HasFlag(ParserCaps.kParserCanWrite))
            {
                throw new System.InvalidOperationException();
            }

            IPropertyManager comPointer = settings == null ? null : settings.ComPointer;
            return new GeoFormatWriter(m_factory.createWriter(new StreamAdaptor(data), comPointer));
        }

        /// <summary>
        /// Releases all memory and Com references managed by this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped. No COM release happens here, and later calls on this
            // factory throw NullReferenceException.
            m_factory = null;
        }

        /// <summary>
        /// Creates a settins (key/value store) object for geo parsers. In order to delete the object call dispose.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If parser capabilities don't match.</exception>
        public override PropertyManager CreateSettings()
        {
            // No capability check is made here. The returned PropertyManager belongs to the
            // caller, who must dispose it.
            return new PropertyManager(m_factory.createSettings());
        }
    }
}
