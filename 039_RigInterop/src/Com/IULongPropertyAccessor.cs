using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// The value is passed by value as a 64-bit unsigned integer. The tag given to setValue is
    /// passed through unchanged and is opaque here.
    /// </summary>
    [ComImport, Guid("9f5a5886-2c20-460d-b407-352909249476"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IULongPropertyAccessor
    {

        /// <summary>
        /// gets a value from backing storage
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        ulong getValue();

        /// <summary>
        /// sets back value with given value
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In]ulong value, [In] IntPtr tag);
    }
}
