/*
 * Wraps a native 2D format parser factory. The constructor reads its format name, file extensions
 * and type name once. CreateInstance and CreateSettings forward to the native factory and wrap
 * what it returns in OverlayFormatParser and PropertyManager objects. Settings made by
 * CreateSettings can be passed back into CreateInstance to configure the parser.
 */
using System;
using System.IO;
using Rig.Interop.Core;
using System.Runtime.InteropServices;
using Rig.Interop.Com;
using System.Windows.Media.Media3D;

namespace Rig.Interop
{
    public sealed class OverlayFactory : FormatParserFactory
    {
        internal OverlayFactory(I2DFormatParserFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");

            m_factory = factory;

            // The native strings are copied into managed strings here, so FileFilter and TypeName
            // never call back into the factory later.
            string name = Marshal.PtrToStringUni(factory.getFormatName());
            string exts = Marshal.PtrToStringUni(factory.getFormatFileExtensions());
            this.FileFilter = new Tuple<string, string>(name, exts);

            this.TypeName = Marshal.PtrToStringUni(factory.getType()); ;
        }

        public OverlayFormatParser CreateInstance(Stream data)
        {
            return CreateInstance(data, null);
        }

        public OverlayFormatParser CreateInstance(Stream data, PropertyManager settings)
        {
            // A null settings object reaches the native factory as a null property manager.
            var propManager = settings != null ? settings.ComPointer : null;
            return new OverlayFormatParser(m_factory.createInstance(new StreamAdaptor(data), propManager));
        }

        public PropertyManager CreateSettings(ShapeDesign sideHint)
        {
            var settings = CreateSettings();
            // The side hint is stored as its integer value under this key in the newly made
            // settings.
            settings.Value("parser://fmt/side_hint", (int)sideHint);
            return settings;
        }

        public override PropertyManager CreateSettings()
        {
            return new PropertyManager(m_factory.createSettings());
        }

        protected override void Dispose(bool disposing)
        {
            // Only the managed reference is dropped; the native factory is not released here.
            m_factory = null;
        }

        private I2DFormatParserFactory m_factory;
    }
}
