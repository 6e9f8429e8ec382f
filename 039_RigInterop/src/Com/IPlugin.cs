using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Declares methods to query a loaded plugin
    /// </summary>

    [ComImport, Guid("e76d54a3-4072-49cb-b1a3-f4ad8309ae6d"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPlugin
    {

        /// <summary>
        /// query a unique id
        /// </summary>
        /// <returns>unique id of the plugin</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getUid();

        /// <summary>
        /// query plugin display name
        /// </summary>
        /// <returns>plugin display name</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getDisplayName();

        /// <summary>
        /// query plugin path a complete file name
        /// </summary>
        /// <returns>path to plugin module (dll file)</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getFilePath();

        /// <summary>
        /// query plugin version string
        /// </summary>
        /// <returns>version string</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getVersion();

        /// <summary>
        /// query plugin state
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        PluginState getState();

        /// <summary>
        /// query manager of this plugin
        /// </summary>
        IPluginManager getManager();
    }
}
