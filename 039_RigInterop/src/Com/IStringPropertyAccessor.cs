/*
 * Reads and writes a native string property.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [ComImport, Guid("ff25f427-9d02-4993-985c-f909c3d9aa19"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStringPropertyAccessor
    {
        /// <summary>
        /// Returned as a raw pointer, so the marshaler neither copies nor frees the native buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getValue();

        /// <summary>
        /// Sent as null-terminated UTF-16.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In, MarshalAs(UnmanagedType.LPWStr)] string value, [In] IntPtr tag);
    }
}
