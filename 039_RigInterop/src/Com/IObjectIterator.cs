using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Iterator over host item lists. Each method here is declared in vtable order, so reordering
    /// or inserting members breaks calls into the native object. get is not PreserveSig, so a
    /// failing HRESULT from the host surfaces as a managed exception.
    /// </summary>
    [ComImport, Guid("69109ec7-bedb-445d-ac23-0199d0c243c7"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectIterator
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
        /// returns IObject interface on current item
        /// </summary>
        IObject get();
    }
}
