// Stand-in for the native model engine (Rig.Model.dll): see Rig.Native.csproj. Its models hold the geometry
// a format reader gives them and hand it to a format writer (Formats.cs); they shape, position or mill nothing.
using System;
using System.Runtime.InteropServices;

namespace Rig.Native
{
    public struct ModelCreateParams
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string modelType;
    }

    [ComImport, Guid("10f804fe-de2e-4ef7-99ff-7a6467d8310e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IModelEngine
    {
        IntPtr createModel([In] ref ModelCreateParams createParams);
        IntPtr createMillingBlock([In, MarshalAs(UnmanagedType.Interface)] object resourceCollection, [In, MarshalAs(UnmanagedType.LPWStr)] string entryPoint, [In] ref Guid libraryId);
        IntPtr createFootShape([In, MarshalAs(UnmanagedType.Interface)] object resourceCollection, [In, MarshalAs(UnmanagedType.LPWStr)] string entryPoint, [In] ref Guid libraryId);
        void convertGeometry([In, MarshalAs(UnmanagedType.Interface)] object reader, [In, MarshalAs(UnmanagedType.Interface)] object writer, [In, MarshalAs(UnmanagedType.LPWStr)] string objectName);
    }

    [ComImport, Guid("7b0678d1-757e-41dc-b456-44d5f5b5aac9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExtensible
    {
        [PreserveSig] void regsiterExtensions([In, MarshalAs(UnmanagedType.Interface)] object provider);
    }

    [ComImport, Guid("1adf7eb5-de40-4d40-95be-e17b09765b7f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyManager
    {
        IntPtr findProperty([In] string name);
    }

    [ComImport, Guid("76b26139-853e-45c0-bf1d-bd85dc37a9b9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProperty
    {
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool isReadOnly();
        [PreserveSig] IntPtr getName();
    }

    [ComImport, Guid("ff25f427-9d02-4993-985c-f909c3d9aa19"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStringPropertyAccessor
    {
        [PreserveSig] IntPtr getValue();
        [PreserveSig] void setValue([In, MarshalAs(UnmanagedType.LPWStr)] string value, [In] IntPtr tag);
    }

    [ComImport, Guid("97c08c57-3253-49a4-a295-1071feb06e52"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObject
    {
        [PreserveSig] [return: MarshalAs(UnmanagedType.LPStruct)] Guid GetObjectID();
    }

    [ComImport, Guid("8d05f0fe-5466-478b-8857-d8745afbdcb4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectLifetime
    {
        [PreserveSig] void DestroyObject();
    }

    [ComImport, Guid("ebdbc13f-bd47-4eac-923d-369d6055aa94"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFootModel
    {
        [PreserveSig] void reset();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool hasData();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool isDirty();
        [PreserveSig] void setDirtyState([In, MarshalAs(UnmanagedType.I1)] bool dirty);
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool isCompatible();
        void importDigiData([In, MarshalAs(UnmanagedType.Interface)] object reader);
        void exportMesh([In, MarshalAs(UnmanagedType.Interface)] object writer, [In, MarshalAs(UnmanagedType.U4)] uint exportMeshType);
        [PreserveSig] void autoPosition();
        void save([In, MarshalAs(UnmanagedType.Interface)] object resourceCollection);
        void load([In, MarshalAs(UnmanagedType.Interface)] object resourceCollection);
        [PreserveSig] [return: MarshalAs(UnmanagedType.I4)] int getFootSide();
        [PreserveSig] void setFootSide([In, MarshalAs(UnmanagedType.I4)] int side);
        void replaceData([In, MarshalAs(UnmanagedType.Interface)] object reader);
    }

    [ComImport, Guid("d99d7ae0-0fef-416f-b5f3-a72145d800b7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeshImport
    {
        [PreserveSig] void reset();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool hasData();
        void load([In, MarshalAs(UnmanagedType.Interface)] object reader);
        void save([In, MarshalAs(UnmanagedType.Interface)] object writer);
    }

    [ComImport, Guid("4cc6f594-be76-4d6c-88ea-dd2ed283e292"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPreviewModel
    {
        void load([In, MarshalAs(UnmanagedType.IUnknown)] object reader);
        [PreserveSig] void reset();
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class ModelEngine : IModelEngine, IExtensible, IPropertyManager
    {
        const string kSchemaFolder = "common/folder/schema";
        readonly StringProperty m_schemaFolder = new StringProperty(kSchemaFolder);

        public IntPtr createModel(ref ModelCreateParams createParams) { return Host.Wrap(new Model()); }
        public IntPtr createMillingBlock(object resourceCollection, string entryPoint, ref Guid libraryId) { throw new NotImplementedException(); }
        public IntPtr createFootShape(object resourceCollection, string entryPoint, ref Guid libraryId) { throw new NotImplementedException(); }

        public void convertGeometry(object reader, object writer, string objectName)
        {
            var geometry = new Model();
            ((I3DFormatReader)reader).read(geometry);
            ((I3DFormatWriter)writer).write(geometry);
        }

        public void regsiterExtensions(object provider) { }

        public IntPtr findProperty(string name) { return name == kSchemaFolder ? Host.Wrap(m_schemaFolder) : IntPtr.Zero; }
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class StringProperty : IProperty, IStringPropertyAccessor
    {
        readonly IntPtr m_name;
        IntPtr m_value;

        public StringProperty(string name)
        {
            m_name = Marshal.StringToHGlobalUni(name);
        }

        ~StringProperty() { Array.ForEach(new[] { m_name, m_value }, Marshal.FreeHGlobal); }

        public bool isReadOnly() { return false; }
        public IntPtr getName() { return m_name; }
        public IntPtr getValue() { return m_value; }

        public void setValue(string value, IntPtr tag)
        {
            Marshal.FreeHGlobal(m_value);
            m_value = Marshal.StringToHGlobalUni(value);
        }
    }

    /// <summary>A digitizer, modeller, mesh import or preview model: the geometry it was last given.</summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class Model : IObject, IObjectLifetime, IFootModel, IMeshImport, IPreviewModel, IGeometry
    {
        readonly Guid m_id = Guid.NewGuid();
        bool m_dirty;
        int m_side;

        public byte[] Geometry { get; set; }

        public Guid GetObjectID() { return m_id; }

        public void DestroyObject() { reset(); }

        public void reset() { Geometry = null; }
        public bool hasData() { return Geometry?.Length > 0; }
        public bool isDirty() { return m_dirty; }
        public void setDirtyState(bool dirty) { m_dirty = dirty; }
        public bool isCompatible() { return true; }

        public void importDigiData(object reader)
        {
            ((I3DFormatReader)reader).read(this);
            m_dirty = true;
        }

        public void exportMesh(object writer, uint exportMeshType) { ((I3DFormatWriter)writer).write(this); }
        public void autoPosition() { }
        void IFootModel.save(object resourceCollection) { throw new NotImplementedException(); }
        void IFootModel.load(object resourceCollection) { throw new NotImplementedException(); }
        public int getFootSide() { return m_side; }
        public void setFootSide(int side) { m_side = side; }
        public void replaceData(object reader) { importDigiData(reader); }
        public void load(object reader) { ((I3DFormatReader)reader).read(this); }
        public void save(object writer) { ((I3DFormatWriter)writer).write(this); }
    }
}
