using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Plugin loading and lifecycle. Members are bound by vtable slot, so keep this order.
    /// enumPlugins, and getPlugin, which takes a Guid by value, are not PreserveSig and throw on a
    /// failing HRESULT. The other methods return raw results. loadFromFolder reports how many
    /// plugins were added, so zero means nothing new was found, not necessarily a failure.
    /// </summary>
    [ComImport, Guid("1a2a4da9-5d5c-4ecf-821e-b0918e424f57"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPluginManager
    {

        /// <summary>
        /// load plugin from a file
        /// </summary>
        /// <param name="filePath">path to plugin (dll file)</param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void loadPlugin([In]string filePath);

        /// <summary>
        /// load plugins starting from a folder
        /// </summary>
        /// <param name="folder">start folder, only first level subfolders are recursed</param>
        /// <param name="deepScan">if yes then do a second level scan on subdolders also, othervise last found is returned</param>
        /// <returns>number of plugins added</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint loadFromFolder([In]string folder, [In]bool deepScan);

        /// <summary>
        /// initializes all loaded plugins
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void startPlugins();

        /// <summary>
        /// finalize all loaded plugins
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void stopPlugins();

        /// <summary>
        /// stop and unload all plugins
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void unloadPlugins();

        /// <summary>
        /// creates an iterator for currently added plugins
        /// </summary>
        /// <returns>an iterator on plugins</returns>
        IPluginIterator enumPlugins();

        /// <summary>
        /// detect if given plugin id had been added
        /// </summary>
        /// <param name="uid">an uuid as 128 bit hex number</param>
        /// <returns>true or false</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I1)]
        bool hasPlugin([In] Guid uid);

        /// <summary>
        /// get plugin instance by guid id
        /// </summary>
        /// <param name="uid">a Guid (16 byte) struct</param>
        /// <returns>an IPlugin connection to found plugin</returns>
        IPlugin getPlugin([In] Guid uid);
    }
}
