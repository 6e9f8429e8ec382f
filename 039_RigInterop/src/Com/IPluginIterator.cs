using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Plugin list iterator with the same vtable layout as IObjectIterator. Member order must match
    /// the native interface. Check isDone before get, since get on an out-of-bounds position is not
    /// PreserveSig and a failure throws.
    /// </summary>
    [ComImport, Guid("47e3f94b-c6d5-42f0-b9dc-c45c2380ffd7"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPluginIterator
    {

        /// <summary>
        /// advance to next item in the list
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void next();

        /// <summary>
        /// reset to first item in the list
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void reset();

        /// <summary>
        /// get number of items in list
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint getSize();

        /// <summary>
        /// get a value indicating if iterator is out of bounds
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isDone();

        /// <summary>
        /// returns IPlugin interface on current item
        /// </summary>
        IPlugin get();
    }
}
