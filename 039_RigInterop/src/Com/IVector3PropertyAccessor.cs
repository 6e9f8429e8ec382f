using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// getValue returns a pointer into host storage. Read the vec3 from it before calling setValue
    /// or resizing.
    /// </summary>
    [ComImport, Guid("09afc5dc-4211-4392-b399-454c51d89514"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVector3PropertyAccessor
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
        void setValue([In] ref vec3 value, [In] IntPtr tag);
    }

}
