/*
 * Base class for resources held in a library. It stores the identity fields that subclasses fill
 * in, plus a list of files that belong with the resource. Existence is checked through the owning
 * library's accessor. Equality compares resource and library IDs against any IResourceDescriptor,
 * while the hash uses only the resource ID.
 */
using System;
using System.Collections.Generic;
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
	public abstract class Resource : IResource
	{
		#region constructor(s) *****************

		protected Resource(IResourceLibrary library, string resourceUrl)
		{
			m_resourceLibrary = library;
			m_resourceUrl = resourceUrl;
			// By default, file names are built from the resource name rather than from the ID.
			this.NamingMode = ResourceNamingMode.ResourceName;
		}

		#endregion constructor(s)

		#region public properties ***************

		public string ResourceName
		{
			get
			{
				return m_resourceName;
			}
		}

		public Guid ResourceID
		{
			get
			{
				return m_resourceUid;
			}
		}

		public int ResourceVersion
		{
			get
			{
				return m_resourceVersion;
			}
		}

		public string ResourceUrl
		{
			get
			{
				return m_resourceUrl;
			}
		}

		public IResourceLibrary Library
		{
			get
			{
				return m_resourceLibrary;
			}
		}

		public  Guid LibraryID
		{
			get
			{
				return m_resourceLibrary.LibraryID;
			}
		}

		public ResourceNamingMode NamingMode
		{
			get;
			set;
		}

		#endregion public properties

		#region public methods ******************

		public bool Exists()
		{
			// Both the location and the entry must exist. When the location is missing, the entry
			// lookup is skipped.
			return this.m_resourceLibrary.ResourceAccessor.Exists() &&  this.m_resourceLibrary.ResourceAccessor.ContainsResource(m_resourceUrl);
		}

		public IEnumerable<string> EnumerateReleatedFiles()
		{
			return m_files;
		}

		#endregion public methods

		#region protected properties ************

		/// <summary>
		/// Subclasses add file paths to this list. DeleteResource in ResourceAccessorExtensions
		/// removes each of these files along with the main resource.
		/// </summary>
		protected List<string> RelatedFiles
		{
			get
			{
				return m_files;
			}
		}

		#endregion protected properties

		#region protected fields *****************

		protected string						m_resourceName;
		/// <summary>
		/// Stays Guid.Empty until a subclass sets it, and every resource left that way shares one
		/// hash code.
		/// </summary>
		protected Guid							m_resourceUid = Guid.Empty;
		protected int							m_resourceVersion = 1;

		protected string						m_resourceUrl;
		protected IResourceLibrary	            m_resourceLibrary;

		#endregion protected fields

		#region private fields ********************

		private readonly List<string>			m_files = new List<string>();

		#endregion private fields

		#region IEquatable implementation **********

		public bool Equals(IResourceDescriptor other)
		{
			if(other == null)
				return false;
			return this.ResourceID == other.ResourceID && this.LibraryID == other.LibraryID;
		}
		
		public override bool Equals(object obj)
		{
			return this.Equals(obj as IResourceDescriptor);
		}
		
		public override int GetHashCode()
		{
			// Hashing only the resource ID stays consistent with Equals, because objects that
			// compare equal always share a resource ID.
			return m_resourceUid.GetHashCode();
		}
		#endregion
	}
}
