/*
 * Asks a native device to write or read its configuration; neither call is PreserveSig, so a
 * failing HRESULT from either one throws a managed exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("c9299fc2-c14a-4f11-9f4a-86a37596d7d7")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDeviceConfig
    {
        void writeDeviceConfig();

        void readDeviceConfig();
    }
}
