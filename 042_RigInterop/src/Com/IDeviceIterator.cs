/*
 * Cursor over native devices; isDone reads a one-byte native bool, and get, the only call without
 * PreserveSig, throws on a failing HRESULT instead of returning it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("fcf2374f-46cf-4576-a6a6-56e5378e75fb")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDeviceIterator
    {
        [PreserveSig]
        void next();

        [PreserveSig]
        void reset();

        [PreserveSig]
        int getSize();

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isDone();

        IDevice get();
    }
}
