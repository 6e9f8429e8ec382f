using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// getValue returns a pointer into the host's backing storage, not a copy. Read the quaternion
    /// from it before the next setValue. The tag passed to setValue is opaque to this interface.
    /// </summary>
    [ComImport, Guid("26ae616e-26f4-4dda-80a9-e773ac4a56fe"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IQuaternionPropertyAccessor
    {
        /// <summary>
        /// gets a reference to backing storage
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getValue();

        /// <summary>
        /// sets back value with given value
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In] ref quaternion value, [In] IntPtr tag);
    }
}
