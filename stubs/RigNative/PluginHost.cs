// Stand-in for the native plug-in host (Rig.PluginManager.dll): see Rig.Native.csproj. It loads no plug-in
// files (the engine's installer lays those out); its one plug-in is its own 3D formats (Formats.cs), whose
// factories it registers while the plug-in is started, beside the factories the program registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Rig.Native
{
    [ComImport, Guid("1a2a4da9-5d5c-4ecf-821e-b0918e424f57"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPluginManager
    {
        [PreserveSig] void loadPlugin([In] string filePath);
        [PreserveSig] uint loadFromFolder([In] string folder, [In] bool deepScan);
        [PreserveSig] void startPlugins();
        [PreserveSig] void stopPlugins();
        [PreserveSig] void unloadPlugins();
        IntPtr enumPlugins();
    }

    [ComImport, Guid("82e28a6c-9c6f-4ce2-a57b-e5dbd40909c0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPluginManagerEvents
    {
        [PreserveSig] void attachPluginStateChanged(IntPtr d);
        [PreserveSig] void detachPluginStateChanged(IntPtr d);
    }

    [ComImport, Guid("bb53675b-e205-4a49-bf97-83848453d503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFactoryManager
    {
        void registerFactory([In, MarshalAs(UnmanagedType.Interface)] object factory);
        [PreserveSig] void unregisterFactory([In, MarshalAs(UnmanagedType.LPWStr)] string typeName);
        [PreserveSig] void unregisterFactory([In, MarshalAs(UnmanagedType.Interface)] object factory);
        IntPtr getFactory([In, MarshalAs(UnmanagedType.I4)] int factoryClass, [In, MarshalAs(UnmanagedType.LPWStr)] string typeName);
        IntPtr enumClasses();
        IntPtr enumTypes([In, MarshalAs(UnmanagedType.I4)] int factoryClass);
    }

    [ComImport, Guid("71eda466-7e38-4b8e-8e6b-e544bbb6899d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFactory
    {
        [PreserveSig] IntPtr getType();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I4)] int getClass();
    }

    [ComImport, Guid("a62bb621-96d4-4518-a605-309819fd9924"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExtensionProvider
    {
    }

    [ComImport, Guid("e76d54a3-4072-49cb-b1a3-f4ad8309ae6d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPlugin
    {
        [PreserveSig] IntPtr getUid();
        [PreserveSig] IntPtr getDisplayName();
        [PreserveSig] IntPtr getFilePath();
        [PreserveSig] IntPtr getVersion();
        [PreserveSig] int getState();
    }

    [ComImport, Guid("47e3f94b-c6d5-42f0-b9dc-c45c2380ffd7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPluginIterator
    {
        [PreserveSig] void next();
        [PreserveSig] void reset();
        [PreserveSig] uint getSize();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool isDone();
        IntPtr get();
    }

    [ComImport, Guid("589313b5-c954-4f76-a262-11fea23dba05"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStringIterator
    {
        [PreserveSig] void next();
        [PreserveSig] void reset();
        [PreserveSig] uint getSize();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool isDone();
        [PreserveSig] IntPtr get();
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class PluginHost : IPluginManager, IPluginManagerEvents, IFactoryManager, IExtensionProvider
    {
        const int kPluginLoaded = 0, kPluginStarted = 1, kPluginUnloaded = 2;

        readonly List<Plugin> m_plugins = new List<Plugin> { new Plugin("Formats", Format.All) };
        readonly List<Tuple<int, string, object>> m_factories = new List<Tuple<int, string, object>>();
        readonly List<IntPtr> m_listeners = new List<IntPtr>();

        public void loadPlugin(string filePath) { }
        public uint loadFromFolder(string folder, bool deepScan) { return 0; }

        public void startPlugins()
        {
            foreach (var plugin in m_plugins.Where(p => p.State == kPluginLoaded))
            {
                m_factories.AddRange(plugin.Factories.Select(f => Tuple.Create(f.getClass(), f.TypeName, (object)f)));
                SetState(plugin, kPluginStarted);
            }
        }

        public void stopPlugins()
        {
            foreach (var plugin in m_plugins.Where(p => p.State == kPluginStarted))
            {
                m_factories.RemoveAll(f => plugin.Factories.Contains(f.Item3));
                SetState(plugin, kPluginLoaded);
            }
        }

        public void unloadPlugins()
        {
            stopPlugins();
            m_plugins.ForEach(p => SetState(p, kPluginUnloaded));
            m_plugins.Clear();
        }

        public IntPtr enumPlugins() { return Host.Wrap(new Iterator(m_plugins)); }

        public void attachPluginStateChanged(IntPtr d) { m_listeners.Add(d); }
        public void detachPluginStateChanged(IntPtr d) { m_listeners.Remove(d); }

        public void registerFactory(object factory)
        {
            var native = Host.Rcw<IFactory>(factory);
            m_factories.Add(Tuple.Create(native.getClass(), Marshal.PtrToStringUni(native.getType()), factory));
        }

        public void unregisterFactory(string typeName) { m_factories.RemoveAll(f => f.Item2 == typeName); }
        public void unregisterFactory(object factory) { m_factories.RemoveAll(f => f.Item3 == factory); }

        public IntPtr getFactory(int factoryClass, string typeName)
        {
            return Host.Wrap(m_factories.FirstOrDefault(f => f.Item1 == factoryClass && f.Item2 == typeName)?.Item3);
        }

        public IntPtr enumClasses() { throw new NotImplementedException(); }

        public IntPtr enumTypes(int factoryClass)
        {
            return Host.Wrap(new Iterator(m_factories.Where(f => f.Item1 == factoryClass).Select(f => f.Item2)));
        }

        void SetState(Plugin plugin, int state)
        {
            plugin.State = state;
            var self = Host.Wrap(this);
            try
            {
                foreach (var listener in m_listeners.ToArray())
                {
                    unsafe { ((delegate* unmanaged[Stdcall]<IntPtr, IntPtr, int, void>)listener)(self, plugin.Name, state); }
                }
            }
            finally
            {
                Marshal.Release(self);
            }
        }
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class Plugin : IPlugin
    {
        readonly IntPtr m_uid = Marshal.AllocHGlobal(16), m_path, m_version = Marshal.AllocHGlobal(16);

        public Plugin(string name, IList<Format> factories)
        {
            Factories = factories;
            Name = Marshal.StringToHGlobalUni(name);
            m_path = Marshal.StringToHGlobalUni(typeof(Plugin).Assembly.Location);
            Marshal.StructureToPtr(Guid.NewGuid(), m_uid, false);
            var version = typeof(Plugin).Assembly.GetName().Version;
            Marshal.Copy(new[] { version.Major, version.Minor, version.Build, version.Revision }, 0, m_version, 4);
        }

        ~Plugin() { Array.ForEach(new[] { m_uid, m_path, m_version, Name }, Marshal.FreeHGlobal); }

        public IntPtr Name { get; }
        internal IList<Format> Factories { get; }
        public int State { get; set; }

        public IntPtr getUid() { return m_uid; }
        public IntPtr getDisplayName() { return Name; }
        public IntPtr getFilePath() { return m_path; }
        public IntPtr getVersion() { return m_version; }
        public int getState() { return State; }
    }

    /// <summary>The plug-in and string lists the host hands out; a string lives until the next one is taken.</summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class Iterator : IPluginIterator, IStringIterator
    {
        readonly object[] m_items;
        int m_index;
        IntPtr m_string;

        public Iterator(IEnumerable<object> items)
        {
            m_items = items.ToArray();
        }

        ~Iterator() { Marshal.FreeHGlobal(m_string); }

        public void next() { m_index++; }
        public void reset() { m_index = 0; }
        public uint getSize() { return (uint)m_items.Length; }
        public bool isDone() { return m_index >= m_items.Length; }

        public IntPtr get()
        {
            Marshal.FreeHGlobal(m_string);
            m_string = IntPtr.Zero;
            var item = isDone() ? null : m_items[m_index];
            return item is string text ? m_string = Marshal.StringToHGlobalUni(text) : Host.Wrap(item);
        }
    }
}
