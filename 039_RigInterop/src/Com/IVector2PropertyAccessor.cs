using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// getValue returns a pointer into host storage. Read the vec2 from it before calling setValue
    /// or resizing.
    /// </summary>
    [ComImport, Guid("9c0be2af-ceb6-44fa-b7c8-70e443b5486e"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVector2PropertyAccessor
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
        void setValue([In] ref vec2 value, [In] IntPtr tag);
    }

}
