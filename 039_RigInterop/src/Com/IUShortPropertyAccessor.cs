using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    ///  value access to an unsigned short property
    /// </summary>
    [ComImport, Guid("f7d652ee-8637-42d3-9fcd-6ffc20247be4"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUShortPropertyAccessor
    {

        /// <summary>
        /// gets a value from backing storage
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        ushort getValue();

        /// <summary>
        /// sets back value with given value
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In]ushort value, [In] IntPtr tag);
    }
}
