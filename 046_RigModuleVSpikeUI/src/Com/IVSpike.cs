/*
 * Declares two COM interfaces imported by GUID with IUnknown-based layout: one receives a data
 * stream with a wide-string format name, and the other starts the UI for a host object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Rig.Module.VSpike.UI.Com
{
    #region Interfaces

    [ComImport]
    [Guid("9abf7fe8-1069-41b0-b792-4e60a89b4b27")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVSpike
    {
        void dataReady([In] IStream data, [In, MarshalAs(UnmanagedType.LPWStr)] String format);
    }

    [ComImport]
    [Guid("b02072ef-8e57-41d9-bcdf-4c0f309a9bf9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVSpikeUI
    {
        void runUI([In, MarshalAs(UnmanagedType.IUnknown)] Object host);
    }

    #endregion
}
