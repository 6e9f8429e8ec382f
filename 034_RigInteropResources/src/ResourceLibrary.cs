using System;
using System.Xml;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS;
using Renletec.Common.Xml;

namespace Rig.Interop.Resources
{
	/// <summary>
	/// Implements the contents of a resource 
	/// </summary>
	public class ResourceLibrary
		: ResourceLibraryBase
	{
		/// <summary>Specifies the creation options.</summary>
		[Flags]
		public enum CreateOptions
		{
			/// <summary>Generates a new GUID.</summary>
			GenerateGuid,
			/// <summary>Generates a new name.</summary>
			GenerateName
		}

		/// <summary>
		/// Private so that instances come only from the Create overloads or the row constructor.
		/// </summary>
		private ResourceLibrary()
		{
		}

		internal ResourceLibrary( ResourceManagerDS.LibrariesRow row )
			: base( row )
		{
		}

		/// <summary>Creates a new resource library.</summary>
		/// <param name="resourceAccessor">The resource accessor.</param>
		public static ResourceLibrary Create( IResourceAccessor resourceAccessor )
		{
			// The identifier stays Guid.Empty and the name null; the caller must assign them
			// before the library can be told apart from others.
			ResourceLibrary result = result = new ResourceLibrary() {
				m_resourceAccessor = resourceAccessor,
			};

			return result;
		}

		/// <summary>Creates a new resource library.</summary>
		/// <param name="resourceAccessor">The resource accessor.</param>
		/// <param name="options">The creation options</param>
		public static ResourceLibrary Create( IResourceAccessor resourceAccessor, CreateOptions options )
		{
			ResourceLibrary result = new ResourceLibrary() {
				m_resourceAccessor = resourceAccessor,
			};

			if( ( options & CreateOptions.GenerateGuid ) == 0 )
				result.m_libraryID = Guid.NewGuid();

			// The name is formatted only when the GenerateName bit is set; otherwise it stays
			// null.
			if( ( CreateOptions.GenerateName & options ) == CreateOptions.GenerateName )
				result.m_libaryName = FormatLibraryName( resourceAccessor );

			return result;
		}

		/// <summary>Creates a new resource library.</summary>
		/// <param name="resourceAccessor">The resource accessor.</param>
		/// <param name="libraryID">The library identifier to use.</param>
		public static ResourceLibrary Create( IResourceAccessor resourceAccessor, Guid libraryID )
		{
			// Guid.Empty is replaced by a fresh identifier. The name is always derived from the
			// accessor's LocationUri.
			ResourceLibrary result = new ResourceLibrary() {
				m_resourceAccessor = resourceAccessor,
				m_libraryID = (libraryID != Guid.Empty) ? libraryID : Guid.NewGuid(),
				m_libaryName = FormatLibraryName(resourceAccessor)
			};

			return result;
		}

		/// <summary>Creates a new resource library.</summary>
		/// <param name="resourceAccessor">The resource accessor.</param>
		/// <param name="libraryName">The library name to use.</param>
		public static ResourceLibrary Create( IResourceAccessor resourceAccessor, string libraryName )
		{
			ResourceLibrary result = new ResourceLibrary() {
				m_resourceAccessor = resourceAccessor,
				m_libraryID = Guid.NewGuid(),
				m_libaryName = libraryName
			};

			return result;
		}

		/// <summary>Creates a new resource library.</summary>
		/// <param name="resourceAccessor">The resource accessor.</param>
		/// <param name="libraryID">The library identifier</param>
		/// <param name="libraryName">The library name</param>
		public static ResourceLibrary Create( IResourceAccessor resourceAccessor, Guid libraryID, string libraryName )
		{
			// Each missing part falls back on its own: Guid.Empty gets a new identifier, and a
			// null or empty name gets the formatted name.
			ResourceLibrary result = new ResourceLibrary() {
				m_resourceAccessor = resourceAccessor,
				m_libraryID = (libraryID != Guid.Empty) ? libraryID : Guid.NewGuid(),
				m_libaryName = !String.IsNullOrEmpty( libraryName ) ? libraryName : FormatLibraryName( resourceAccessor )
			};

			return result;
		}

		/// <summary>Creates a new resource library from an XmlDocument.</summary>
		/// <param name="resourceAccessor">The resource accessor.</param>
		/// <param name="xmlDescriptor">The XmlDocument with library data preferences.</param>
		/// <param name="nsManager">The namespace manager used to select nodes or null if none selection by namepsace must be used.</param>
		public static ResourceLibrary Create( IResourceAccessor resourceAccessor, XmlDocument xmlDescriptor, XmlNamespaceManager nsManager )
		{
			return Create( resourceAccessor, xmlDescriptor, "lib", nsManager );
		}

		/// <summary>Creates a new resource library from an XmlDocument.</summary>
		/// <param name="resourceAccessor">The resource accessor.</param>
		/// <param name="xmlDescriptor">The XmlDocument with library data preferences.</param>
		/// <param name="selectionNS">The selection namespace.</param>
		/// <param name="nsManager">The namespace manager used to select nodes or null if none selection by namepsace must be used.</param>
		public static ResourceLibrary Create( IResourceAccessor resourceAccessor, XmlDocument xmlDescriptor, string selectionNS, XmlNamespaceManager nsManager )
		{
			Guid libId = xmlDescriptor.DocumentElement.SelectSingleNode( string.Format( "{0}:LibraryID", selectionNS ), nsManager ).ReadGuid();
			// SelectNodes is used rather than SelectSingleNode, so every LibraryName element
			// reaches ReadLocalizedString, not just the first.
			string libName = xmlDescriptor.DocumentElement.SelectNodes( string.Format( "{0}:LibraryName", selectionNS ), nsManager ).ReadLocalizedString();

			// A missing identifier or name in the descriptor falls back through the rules of the
			// Guid and name overload.
			ResourceLibrary result = Create( resourceAccessor, libId, libName );

			XmlNode node = xmlDescriptor.DocumentElement.SelectSingleNode( string.Format( "{0}:Hidden", selectionNS ), nsManager );
			// The descriptor stores Hidden, the inverse of IsVisible; false is passed as the
			// ReadBool default.
			result.m_isVisible = !node.ReadBool( false );

			return result;
		}

		private static string FormatLibraryName( IResourceAccessor resourceAccessor )
		{
			string format = "Resource library '{0}'";
			// For example, a LocationUri of "C:\libs\a.zip" gives "Resource library
			// 'C:\libs\a.zip'". A null LocationUri, as from a stream-backed ZipResourceAccessor,
			// gives "Resource library ''".
			return String.Format( format, resourceAccessor.LocationUri );
		}
	}
}
