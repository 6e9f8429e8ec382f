/*
 * Declares the native selection interface: pickObjects turns a ray into an object iterator, and
 * the other members select, unselect, hover or unhover such iterators or query single objects.
 * Members are called through the vtable in declaration order, so adding or moving one shifts every
 * later slot.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("62958e0c-dc22-4ada-a661-1c5aba3294cd")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IObjectSelection
    {
        /// <summary>
        /// Without PreserveSig, a failing HRESULT is raised as an exception and the iterator comes
        /// back as the hidden out value.
        /// </summary>
        IObjectIterator pickObjects([In] ref ray pickRay);

        /// <summary>
        /// Modifier flags are marshaled as a 32-bit unsigned value.
        /// </summary>
        [PreserveSig]
        void selectObjects(
            [In] [MarshalAs(UnmanagedType.Interface)]
            IObjectIterator objectList,
            [In] [MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);

        [PreserveSig]
        void unselectObjects(
            [In] [MarshalAs(UnmanagedType.Interface)]
            IObjectIterator objectList,
            [In] [MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);

        [PreserveSig]
        void hoverObjects(
            [In, MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList,
            [In, MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);

        [PreserveSig]
        void unhoverObjects(
            [In, MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList,
            [In, MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);

        /// <summary>
        /// One-byte bool result, as on isObjectHover and getPickRay.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isObjectSelected([In] [MarshalAs(UnmanagedType.Interface)] IObject obj);

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isObjectHover([In] [MarshalAs(UnmanagedType.Interface)] IObject obj);

        [PreserveSig]
        void interactionRequest(
            [In] float x,
            [In] float y,
            [In] float z,
            [In] [MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList,
            [In] [MarshalAs(UnmanagedType.U4)] XToolModifier toolModifier);
    }

}
