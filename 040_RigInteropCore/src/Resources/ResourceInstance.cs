/*
 * Wraps a native resource, caching its object ID as Uid at Initialize and reading resource ID,
 * library ID, name and version from the native descriptor on each access. Two equalities coexist.
 * Equals(object) and GetHashCode compare Uid, the identity of the native instance, while the
 * IResourceDescriptor overloads compare ResourceID and LibraryID, the resource being described.
 * NamingMode is a plain managed setting with no native counterpart here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core.Resources
{
    public abstract class ResourceInstance : ComObject,
        IResourceDescriptor,
        IEqualityComparer<IResourceDescriptor>,
        IEquatable<IResourceDescriptor>
    {
        /// <summary>
        /// Retrieves the unique identifier of the resource.
        /// </summary>
        public Guid Uid { get; private set; }

        public Guid ResourceID => this.GetComInterface<INativeResourceDescriptor>().GetResourceID();
        public Guid LibraryID => this.GetComInterface<INativeResourceDescriptor>().GetLibraryID();

        /// <summary>
        /// The native pointer is copied into a managed string as UTF-16, and a zero pointer gives
        /// null.
        /// </summary>
        public string ResourceName => Marshal.PtrToStringUni(this.GetComInterface<INativeResourceDescriptor>().GetResourceName());

        public int ResourceVersion => this.GetComInterface<INativeResourceDescriptor>().GetResourceVersion();

        public ResourceNamingMode NamingMode { get; set; }

        /// <summary>
        /// Method order sets the native slots after IUnknown, so it has to stay aligned with the
        /// native interface.
        /// </summary>
        [ComImport]
        [Guid("8521df1a-25a0-4599-a107-d2dfa9b23d10")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface INativeResourceDescriptor
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.LPStruct)]
            Guid GetLibraryID();

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.LPStruct)]
            Guid GetResourceID();

            [PreserveSig]
            IntPtr GetResourceName();

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            int GetResourceVersion();
        }

        public override int GetHashCode()
        {
            return Uid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var descr = obj as ResourceInstance;
            if (descr != null)
            {
                return Uid.Equals(descr.Uid);
            }
            return false;
        }

        /// <summary>
        /// In comparer form, two descriptors are equal only when ResourceID and LibraryID both
        /// match, whatever their Uid.
        /// </summary>
        public bool Equals(IResourceDescriptor x, IResourceDescriptor y)
        {
            // If both are the same instance (or both null), return true
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            // If either is null, return false
            if (x == null || y == null)
            {
                return false;
            }

            return x.ResourceID == y.ResourceID && x.LibraryID == y.LibraryID;
        }

        public int GetHashCode(IResourceDescriptor obj)
        {
            // Hashes ResourceID alone, which stays consistent with the comparer's equality; a null
            // argument throws.
            return obj.ResourceID.GetHashCode();
        }

        protected override void Initialize()
        {
            Uid = GetComInterface<IObject>().GetObjectID();
            base.Initialize();
        }

        /// <summary>
        /// Two instances of the same resource can be equal here yet unequal under Equals(object),
        /// which compares Uid.
        /// </summary>
        public virtual bool Equals(IResourceDescriptor other)
        {
            if (other == null)
                return false;

            return ResourceID == other.ResourceID && LibraryID == other.LibraryID;
        }
    }

}
