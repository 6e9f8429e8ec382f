// Stand-in for the native plug-in host (Rig.PluginManager.dll): see Rig.Native.csproj.
using System;
using System.Runtime.InteropServices;

namespace Rig.Native
{
    [ComVisible(true), Guid("1a2a4da9-5d5c-4ecf-821e-b0918e424f57"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPluginManager
    {
        [PreserveSig] void loadPlugin([MarshalAs(UnmanagedType.LPWStr)] string filePath);
        [PreserveSig] uint loadFromFolder([MarshalAs(UnmanagedType.LPWStr)] string folder, bool deepScan);
        [PreserveSig] void startPlugins();
        [PreserveSig] void stopPlugins();
        [PreserveSig] void unloadPlugins();
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class PluginHost : IPluginManager
    {
        internal static PluginHost Current;

        public void loadPlugin(string filePath) { }
        public uint loadFromFolder(string folder, bool deepScan) { return 0; }
        public void startPlugins() { }
        public void stopPlugins() { }
        public void unloadPlugins() { }
    }
}
