using System;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS;

namespace Rig.Interop.Resources
{
	/// <summary>
	/// Provides the basic implementation of resources libraries.
	/// </summary>
	public abstract class ResourceLibraryBase
		: IResourceLibrary
		, IResourceLibraryDescriptor
		, IResourceBrowserExtensions
		, System.IEquatable<IResourceLibraryDescriptor>
	{
		protected string m_libaryName;
		protected IResourceAccessor m_resourceAccessor;
		protected Guid m_libraryID = Guid.Empty;
		/// <summary>
		/// Libraries are visible unless a row or descriptor says otherwise.
		/// </summary>
		protected bool m_isVisible = true;
		protected ResourceLibraryBase()
		{
		}

		internal ResourceLibraryBase( ResourceManagerDS.LibrariesRow row )
		{
			m_libraryID = row.LibraryID;
			m_libaryName = row.LibraryName;
			// The result is null when the row's accessor does not implement IResourceAccessor.
			m_resourceAccessor = row.ResourceAccessor as IResourceAccessor;
			m_isVisible = row.IsVisible;
		}

		/// <summary>
		/// Gets the library name.
		/// </summary>
		public string LibraryName
		{
			get { return m_libaryName; }
		}

		/// <summary>
		/// Gets the library identifier.
		/// </summary>
		public Guid LibraryID
		{
			get { return m_libraryID; }
		}

		/// <summary>
		/// Gets the resource accessor.
		/// </summary>
		public IResourceAccessor ResourceAccessor
		{
			get { return m_resourceAccessor; }
		}

		/// <summary>
		/// Implements the <see cref="IEquatable{T}.Equals">IEquatable.Equals</see> interface.
		/// </summary>
		/// <param name="other">The other object to compare.</param>
		public bool Equals( IResourceLibraryDescriptor other )
		{
			// Identity is the LibraryID alone, across any descriptor implementation. Name,
			// accessor and visibility are ignored, so two libraries still holding Guid.Empty
			// compare equal.
			if( other == null )
				return false;

			if( this == other )
				return true;

			return LibraryID == other.LibraryID;
		}

		/// <summary>
		/// Implements <see cref="object.Equals(object)">object.Equals</see> method.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( obj == null )
				return false;

			if( this == obj )
				return true;

			return Equals( obj as IResourceLibraryDescriptor );
		}

		/// <summary>
		/// Serves as a scturcture-specific hash finction.
		/// </summary>
		public override int GetHashCode()
		{
			// This hashes the same single field that Equals compares, so equal libraries share a
			// hash.
			return LibraryID.GetHashCode();
		}

		public bool IsVisible
		{
			get { return m_isVisible; }
		}
	}
}
