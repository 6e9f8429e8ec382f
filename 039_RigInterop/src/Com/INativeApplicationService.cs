using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// service interface to the host application
    /// </summary>
    [ComImport, Guid("f59627bf-9e86-49d6-9c8a-d7a46ffca3ea"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INativeApplicationService
    {

        /// <summary>
        /// host applications unique id
        /// </summary>
        /// <returns>product guid</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPStruct)]
        Guid getProductId();

        /// <summary>
        /// host application version
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.Struct)]
        NativeVersion getVersion();

        /// <summary>
        /// host application name
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string getProductName();

        /// <summary>
        /// host application special build, typically null
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string getSpecialBuild();

        /// <summary>
        /// host application startup folder where its executable is
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string getStartupFolder();

        /// <summary>
        /// folder to application common shared data
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string getAppDataFolder();

        /// <summary>
        /// folder to user data, as last session or so
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string getUserDataFolder();

        /// <summary>
        /// folder to application specific common data
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string getCommpnDataFolder();

        /// <summary>
        /// folder to temporary data for current user
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string getTempFolder();

        /// <summary>
        /// gets the main window handle
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getHostWníndowHandle();
    }
}
