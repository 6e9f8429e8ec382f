// Stand-in for the native engine's 3D format plug-ins: see Rig.Native.csproj. There is no geometry here: a
// reader takes the bytes of the stream the program hands it, a writer writes the geometry it is given to the
// program's stream, and a model or conversion carries those bytes from one to the other.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

namespace Rig.Native
{
    [ComImport, Guid("6da9104a-dcb7-4db3-90ea-2011587ed056"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface I3DFormatParserFactory
    {
        [PreserveSig] IntPtr getType();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I4)] int getClass();
        [PreserveSig] IntPtr getFormatName();
        [PreserveSig] IntPtr getFormatFileExtensions();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I4)] int getCaps();
        IntPtr createReader([In, MarshalAs(UnmanagedType.Interface)] IStream data, [In, MarshalAs(UnmanagedType.Interface)] object settings);
        IntPtr createWriter([In, MarshalAs(UnmanagedType.Interface)] IStream data, [In, MarshalAs(UnmanagedType.Interface)] object settings);
    }

    [ComImport, Guid("afb3c08e-6bf8-46aa-98f7-338df8de1201"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface I3DFormatReader
    {
        void read([In, MarshalAs(UnmanagedType.Interface)] object data);
        void finalize();
    }

    [ComImport, Guid("4087893a-2d55-464a-ab01-fe7ee5d40f33"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface I3DFormatWriter
    {
        void write([In, MarshalAs(UnmanagedType.Interface)] object data);
        void finalize();
    }

    /// <summary>What holds geometry: a model, or a conversion on its way from a reader to a writer.</summary>
    interface IGeometry
    {
        byte[] Geometry { get; set; }
    }

    /// <summary>A 3D format factory, named by its type name (the format's name and file extension are taken from it).</summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class Format : IFactory, I3DFormatParserFactory
    {
        internal const int kClass3DParser = 9;
        const int kParserCanRead = 1, kParserCanWrite = 2;

        internal static readonly IList<Format> All = new[] { "native", "native_20", "stl", "spike_s1", "kobra", "rsscan/stl" }
            .Select(name => new Format("rig://format/" + name)).ToArray();

        readonly IntPtr m_type, m_name, m_extensions;

        Format(string typeName)
        {
            TypeName = typeName;
            m_type = Marshal.StringToHGlobalUni(typeName);
            m_name = Marshal.StringToHGlobalUni(typeName.Substring("rig://format/".Length));
            m_extensions = Marshal.StringToHGlobalUni(typeName.Substring(typeName.LastIndexOf('/') + 1));
        }

        internal string TypeName { get; }

        public IntPtr getType() { return m_type; }
        public int getClass() { return kClass3DParser; }
        public IntPtr getFormatName() { return m_name; }
        public IntPtr getFormatFileExtensions() { return m_extensions; }
        public int getCaps() { return kParserCanRead | kParserCanWrite; }
        public IntPtr createReader(IStream data, object settings) { return Host.Wrap(new Reader(data)); }
        public IntPtr createWriter(IStream data, object settings) { return Host.Wrap(new Writer(data)); }
    }

    /// <summary>Takes the bytes from the stream's position to its end when it is made, and hands them to what it reads into.</summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class Reader : I3DFormatReader
    {
        readonly byte[] m_bytes;

        public Reader(IStream data)
        {
            var bytes = new MemoryStream();
            var buffer = new byte[81920];
            var count = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                for (data.Read(buffer, buffer.Length, count); Marshal.ReadInt32(count) > 0; data.Read(buffer, buffer.Length, count))
                {
                    bytes.Write(buffer, 0, Marshal.ReadInt32(count));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(count);
            }
            m_bytes = bytes.ToArray();
        }

        public void read(object data) { ((IGeometry)data).Geometry = m_bytes; }
        public void finalize() { }
    }

    /// <summary>Writes the geometry it is given to the stream it was made on.</summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class Writer : I3DFormatWriter
    {
        readonly IStream m_data;

        public Writer(IStream data)
        {
            m_data = data;
        }

        public void write(object data)
        {
            var bytes = ((IGeometry)data).Geometry ?? new byte[0];
            m_data.Write(bytes, bytes.Length, IntPtr.Zero);
        }

        public void finalize() { }
    }
}
