using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    ///  value access to an unsigned int property
    /// </summary>
    [ComImport, Guid("1a1b01e9-efdd-429e-8633-20aeed4473af"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIntPropertyAccessor
    {

        /// <summary>
        /// gets a value from backing storage
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint getValue();

        /// <summary>
        /// sets back value with given value
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In]uint value, [In] IntPtr tag);
    }
}
