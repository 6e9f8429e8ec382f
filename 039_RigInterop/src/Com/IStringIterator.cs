using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// iterator type used to enumerate strings in a list
    /// </summary>
    [ComImport, Guid("589313b5-c954-4f76-a262-11fea23dba05"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStringIterator
    {
        /// <summary>
        /// advance to next string in the list
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void next();

        /// <summary>
        /// reset to first string in the list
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
        /// obtain item currently pointed to
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr get();
    }
}
