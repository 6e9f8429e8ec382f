/*
 * Presents a COM shape list as a read-only collection of ShapeInstance objects. Both the count and
 * each item come from a private IUnknown-based COM interface, fetched through GetComInterface on
 * every call, and CreateItemForIndex turns the raw pointer returned for an index into a managed
 * ShapeInstance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Core.Model
{
    public sealed class ShapesReadonlyCollection : ObjectReadonlyCollection<ShapeInstance>
    {
        #region private types
        /// <summary>
        /// Interface of a ShapeCollection that we use internally only.
        /// </summary>
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [ComImport, Guid("CA60A609-29E6-4183-8832-61A56D0B1835")]
        private interface IShapesReadonlyCollection
        {
            /// <summary>
            /// PreserveSig keeps the native return value as-is, so GetSize hands back the element
            /// count directly rather than an HRESULT.
            /// </summary>
            [PreserveSig]
            int GetSize();

            /// <summary>
            /// The index is marshalled as an unsigned 32-bit value, and the result is a raw
            /// interface pointer that the caller must wrap.
            /// </summary>
            [PreserveSig]
            IntPtr GetAt([In, MarshalAs(UnmanagedType.U4)] int index);
        };
        #endregion

        #region IReadOnlyCollection<ShapeInstance> implementation
        public override int Count
        {
            get
            {
                // After disposal this reports 0 instead of touching the COM interface.
                return Disposed
                            ? 0
                            : GetComInterface<IShapesReadonlyCollection>().GetSize();
            }
        }
        #endregion

        #region ObjectReadonlyCollection<ShapeInstance> overrides
        protected override ShapeInstance CreateItemForIndex(int index)
        {
            IntPtr ptr = GetComInterface<IShapesReadonlyCollection>().GetAt(index);
            // GetObjectForIUnknown wraps the pointer in a runtime callable wrapper, and the cast
            // throws InvalidCastException if that object does not implement Com.IFootShape.
            return new ShapeInstance((Com.IFootShape)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr));
        }
        #endregion
    }
}
