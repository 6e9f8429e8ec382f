/*
 * Plain data holder that describes a resource by library ID, resource ID, name, version, target
 * type and naming mode, with equality based on the identity fields.
 */
using Rig.Interop.Core.Resources;
using System;

namespace Rig.Interop.Resources
{
	public class ResourceDescriptor: IResourceDescriptor, IEquatable<IResourceDescriptor>
	{
		public ResourceDescriptor()
		{
            NamingMode = ResourceNamingMode.None;
		}

		public Guid LibraryID { get; set; }

		public Guid ResourceID { get; set; }

		public string ResourceName { get; set; }

		public int ResourceVersion { get; set; }

		public Type TragetResourceType { get; set; }

		public ResourceNamingMode NamingMode { get; set; }

		/// <summary>
		/// Two descriptors are equal when resource ID, library ID and version all match; name, type
		/// and naming mode are ignored.
		/// </summary>
		public bool Equals(IResourceDescriptor other)
		{
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (other == null)
			{
				return false;
			}
			return this.ResourceID == other.ResourceID
				&& this.LibraryID == other.LibraryID
				&& this.ResourceVersion == other.ResourceVersion;
		}

		public override string ToString()
		{
			return ResourceName;
		}

		/// <summary>
		/// Hashes only ResourceID, so equal descriptors always share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return ResourceID.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as IResourceDescriptor);
		}
	}
}
