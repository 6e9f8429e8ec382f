/*
 * Holds a library ID and name that callers can set freely, and treats descriptors and resource
 * libraries as equal when their LibraryID values match. The name plays no part in equality or
 * hashing, only in IsValid.
 */
using System;
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
	/// <summary>
	/// Implements the <see cref="IResourceLibraryDescriptor"/> interface.
	/// </summary>
	public class ResourceLibraryDescriptor
		: IResourceLibraryDescriptor
		, System.IEquatable<IResourceLibrary>
	{
		private string m_libraryName;
		private Guid m_libraryID = Guid.Empty;
		public ResourceLibraryDescriptor()
		{
		}

		public ResourceLibraryDescriptor( Guid libraryID, string libraryName )
		{
			m_libraryID = libraryID;
			m_libraryName = libraryName;
		}

		public ResourceLibraryDescriptor( ResourceLibrary library )
		{
			m_libraryID = library.LibraryID;
			m_libraryName = library.LibraryName;
		}

		public bool IsValid
		{
			get
			{
				// Both parts must hold. A descriptor from the parameterless constructor has
				// Guid.Empty and a null name, so it is invalid, and so is one with a real ID but a
				// name of "".
				return m_libraryID != Guid.Empty && !string.IsNullOrEmpty( m_libraryName );
			}
		}

		public string LibraryName
		{
			get
			{
				return m_libraryName;
			}
			set
			{
				m_libraryName = value;
			}
		}

		public Guid LibraryID
		{
			get
			{
				return m_libraryID;
			}
			set
			{
				m_libraryID = value;
			}
		}

		/// <summary>
		/// Implements the <see cref="IEquatable{T}.Equals">IEquatable.Equals</see> interface.
		/// </summary>
		/// <param name="other">The other object to compare.</param>
		public bool Equals( IResourceLibrary other )
		{
			if( other == null )
				return false;

			if( this == other )
				return true;

			// Names are ignored here, so two libraries with the same ID but different names
			// compare equal. This matches GetHashCode, which also uses only the ID.
			return LibraryID == other.LibraryID;
		}

		/// <summary>
		/// Implements <see cref="object.Equals(object)">object.Equals</see> method.
		/// </summary>
		public override bool Equals( object obj )
		{
			ResourceLibraryDescriptor descriptor = obj as ResourceLibraryDescriptor;
			if( descriptor != null )
				return LibraryID == descriptor.LibraryID;
			// Any object that is neither a descriptor nor an IResourceLibrary, null included,
			// becomes null here, and Equals(IResourceLibrary) then returns false.
			return Equals( obj as IResourceLibrary );
		}

		/// <summary>
		/// Serves as a scturcture-specific hash finction.
		/// </summary>
		public override int GetHashCode()
		{
			return m_libraryID.GetHashCode();
		}
	}
}
