using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    ///  value access to a short property
    /// </summary>
    [ComImport, Guid("e045d1f8-8f92-4efa-9463-8a5a825e8cf1"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShortPropertyAccessor
    {

        /// <summary>
        /// gets a value from backing storage
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        short getValue();

        /// <summary>
        /// sets back value with given value
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In]short value, [In] IntPtr tag);
    }
}
