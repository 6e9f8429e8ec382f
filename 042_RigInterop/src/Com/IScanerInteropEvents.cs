/*
 * Attaches or detaches an image-capture-finished callback marshaled as a native function pointer;
 * the ScanerEventDelegate must stay referenced until detached so the pointer stays valid.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("dc103dac-e047-479e-a3cb-17e5900539ad")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IScanerInteropEvents
    {
        [PreserveSig]
        void attachImageCaptureFinished([In][MarshalAs(UnmanagedType.FunctionPtr)] ScanerEventDelegate d);

        [PreserveSig]
        void detachImageCaptureFinished([In][MarshalAs(UnmanagedType.FunctionPtr)] ScanerEventDelegate d);
    }
}
