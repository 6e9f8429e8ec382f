/*
 * Pairs attach and detach calls for measurement-started and measurement-finished callbacks, each
 * marshaled as a native function pointer from a DigiOperationDelegate.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("4f3d7c4a-f813-4a56-b2f7-98104f310c57")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDigiInteropEvents
    {
        [PreserveSig]
        void attachMeasurementStarted([In][MarshalAs(UnmanagedType.FunctionPtr)] DigiOperationDelegate d);

        [PreserveSig]
        void detachMeasurementStarted([In][MarshalAs(UnmanagedType.FunctionPtr)] DigiOperationDelegate d);

        /// <summary>
        /// Keep the delegate passed here referenced until it is detached, or the garbage collector
        /// may free the thunk behind the native pointer.
        /// </summary>
        [PreserveSig]
        void attachMeasurementFinished([In][MarshalAs(UnmanagedType.FunctionPtr)] DigiOperationDelegate d);

        [PreserveSig]
        void detachMeasurementFinished([In][MarshalAs(UnmanagedType.FunctionPtr)] DigiOperationDelegate d);
    }
}
