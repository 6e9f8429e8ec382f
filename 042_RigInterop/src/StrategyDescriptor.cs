using Rig.Interop.Com;
using Rig.Interop.Core.Resources;
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
    /// <summary>
    /// Represents a Strategy resource descriptor.
    /// </summary>
    public sealed class StrategyDescriptor :
        IResourceDescriptor,
        IEquatable<StrategyDescriptor>
    {
        // Declare empty descriptor
        public static readonly StrategyDescriptor Empty = new StrategyDescriptor();

        // Initializes an empty resource descriptor 
        private StrategyDescriptor()
        {
            this.ResourceID = Guid.Empty;
            this.LibraryID = Guid.Empty;
            this.ResourceName = String.Empty;
            this.ResourceVersion = 0;
            this.NamingMode = ResourceNamingMode.Reference;
        }

        // Initializes a resource descriptor with a native (unmanaged) resource descriptor
        internal StrategyDescriptor(INativeResourceDescriptor comObject)
        {
            // Copies the GUID the native pointer refers to into a managed value.
            this.ResourceID = (Guid)Marshal.PtrToStructure(comObject.getResourceID(), typeof(Guid));
            this.LibraryID = (Guid)Marshal.PtrToStructure(comObject.getLibraryID(), typeof(Guid));
            // Reads a null-terminated UTF-16 string; a zero pointer yields null, so ResourceName
            // can be null here.
            this.ResourceName = Marshal.PtrToStringUni(comObject.getResourceName());
            this.ResourceVersion = comObject.getResourceVersion();
            // Descriptors read from native objects use Explicit naming, while Empty uses
            // Reference.
            this.NamingMode = ResourceNamingMode.Explicit;
        }

        /// <summary>
        /// Gets the unique identifier of the resource.
        /// </summary>
        public Guid ResourceID { get; private set; }

        /// <summary>
        /// Gets the unique identifier of the resource library.
        /// </summary>
        public Guid LibraryID { get; private set; }

        /// <summary>
        /// Gets the name of the resource using the naming convention of the <see cref="NamingMode"/> property.
        /// </summary>
        public string ResourceName { get; private set; }

        /// <summary>
        /// Gets the resource version.
        /// </summary>
        public int ResourceVersion { get; private set; }

        /// <summary>
        /// Gets or sets the ResourceName naming convention.
        /// </summary>
        public ResourceNamingMode NamingMode { get; set; }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified <see cref="StrategyDescriptor"/> value.
        /// </summary>
        /// <param name="other">A <see cref="StrategyDescriptor"/> value to compare to this instance.</param>
        /// <returns>true if the other parameter has the same value as this instance; otherwise, false.</returns>
        public bool Equals(StrategyDescriptor other)
        {
            // The class declares no == operator, so this is a plain reference check and cannot
            // recurse.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Name and naming mode are ignored, so descriptors with the same identity, library and
            // version are equal even when their names differ.
            return this.ResourceID == other.ResourceID &&
                   this.LibraryID == other.LibraryID &&
                   this.ResourceVersion == other.ResourceVersion;
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare to this instance.</param>
        /// <returns>true if obj has the same value as this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Non-descriptor objects become null through the cast and compare as unequal.
            return this.Equals(obj as StrategyDescriptor);
        }

        /// <summary>
        /// Returns the name of this object.
        /// </summary>
        /// <returns>Name resource.</returns>
        public override string ToString()
        {
            return this.ResourceName;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Combines exactly the fields Equals compares, so equal descriptors always hash alike;
            // ResourceName and NamingMode are left out for the same reason.
            return ResourceID.GetHashCode() ^ LibraryID.GetHashCode() ^ ResourceVersion.GetHashCode();
        }
    }
}
