/*
 * COM interface for checking whether an object needs an update and then performing it. Every
 * member returns its native value directly.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [ComImport]
    [Guid("ccd9562f-1eca-475b-b6cd-b42f4e82c148")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IUpdatable
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool needUpdate();

        [PreserveSig]
        void update();

        [PreserveSig]
        uint updateHint();
    }
}
