using System.Collections.Generic;
using Rig.Interop.Core.Resources;
using Renletec.Common.Xml;

namespace Rig.Interop.Resources
{
	/// <summary>Implements a resource that keeps known tags.</summary>
	public abstract class TaggedResource
		: Resource
		, ITagProvider
	{
		protected readonly Dictionary<string, string> m_tagList = new Dictionary<string, string>();

		/// <summary>Initializes a new instance of the <see cref="TaggedResource"/> class.</summary>
		/// <param name="library">The library that owns this resource.</param>
		/// <param name="resourceUrl">The resource UR.</param>
		protected TaggedResource( IResourceLibrary library, string resourceUrl )
			: base( library, resourceUrl )
		{
			// The Library tag is fixed at construction and does not follow renames. Dictionary.Add
			// throws if a derived type adds this key again.
			m_tagList.Add( WellKnownTagNames.Library, library.LibraryName );
		}

		/// <summary>Gets a collection with all tags related to this resource.</summary>
		public IEnumerable<KeyValuePair<string, string>> Tags
		{
			get { return m_tagList; }
		}
	}

	/// <summary>Provides a list of well known preset param order group</summary>
	public static class WellKnownPresetParamGroup
	{
		/// <summary>
		/// -1 marks the absence of a group; real groups start at 0.
		/// </summary>
		public static readonly int None = -1;
		public static readonly int Common = 0;
		public static readonly int UserDefinedGroup = 1;
	}

	/// <summary>Provides a list of well known preset param names</summary>
	public static class WellKnownPresetParamName
	{
		public static readonly string RelatedFiles = "RelatedFiles";
	}

	/// <summary>Provides a list of well known tag names</summary>
	public static class WellKnownTagNames
	{
		public static readonly string Library = "Library";
		public static readonly string ApplicationSide = "AppSide";
		public static readonly string SubdivShape = "SubdivShape";
	}
}
