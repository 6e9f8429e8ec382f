/*
 * Presents one subfolder of another accessor as if it were a whole accessor. Each resource path is
 * prefixed with the redirect folder before it is passed on. Enumeration keeps only the entries
 * under that folder and strips the prefix from them. IsReadOnly, LocationType, LocationUri,
 * Modified, Exists and CommitChanges pass straight through to the wrapped accessor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Rig.Interop.Core.Resources;
using Renletec.Common.Utility;

namespace Rig.Interop.Resources
{
	public class ResourceAccessorRedirector : IResourceAccessor
	{
		#region constructors(s) 

		public ResourceAccessorRedirector(string redirectFolder, IResourceAccessor resourceAccessor)
		{
			if(String.IsNullOrEmpty(redirectFolder))
				throw new ArgumentException("Redirect folder can not be empty.");
			if(resourceAccessor == null)
				throw new ArgumentNullException("Resource accessor can not be null.");
			// EnumerateResources tests for and strips the value stored here, so it must be spelled
			// the same way as the wrapped accessor's enumerated paths.
			m_redirectFolder = redirectFolder.AddBackslash();
			m_accessor = resourceAccessor;
		}

		#endregion constructor(s)

		#region public properties **************************************************

		public bool IsReadOnly
		{
			get 
			{
				return m_accessor.IsReadOnly;
			}
		}
		
		public ResourceLocationType LocationType
		{
			get
			{
				return m_accessor.LocationType;
			}
		}

		public string LocationUri
		{
			get
			{
				 return m_accessor.LocationUri;
			}
		}

		public bool Modified
		{
			get
			{
				return m_accessor.Modified;
			}
		}

		#endregion public properties

		#region IResourceAccessor methods ******************************************


		public bool ContainsResource(string resourceUri)
		{
			// Every path-taking method adds the prefix the same way, so callers only ever use
			// paths relative to the redirect folder.
			return m_accessor.ContainsResource(m_redirectFolder.Combine(resourceUri));
		}

		public void ReadResource(string resourceUri, System.IO.Stream stream)
		{
			m_accessor.ReadResource(m_redirectFolder.Combine(resourceUri), stream);
		}

		public void WriteResource(string resourceUri, System.IO.Stream stream)
		{
			m_accessor.WriteResource(m_redirectFolder.Combine(resourceUri), stream);
		}

		public void DeleteResource(string resourceUri)
		{
			m_accessor.DeleteResource(m_redirectFolder.Combine(resourceUri));
		}

		public IEnumerable<string> EnumerateResources()
		{
			// For example, with a stored prefix of sub\, the entry sub\a.txt becomes a.txt and
			// other\b.txt is dropped. The match ignores case, and null entries are skipped.
			return m_accessor.EnumerateResources().Where<string>(
				s => s != null && s.StartsWith(m_redirectFolder, StringComparison.OrdinalIgnoreCase)).Select<string, string>(
					s => s.Remove(0, m_redirectFolder.Length));
		}

		public bool Exists()
		{
			return m_accessor.Exists();
		}

		public void CommitChanges()
		{
			m_accessor.CommitChanges();
		}

		public Stream OpenResourceForReading(string resourceUri)
		{
			return m_accessor.OpenResourceForReading(m_redirectFolder.Combine(resourceUri));
		}

		#endregion
		#region private fields **********************************************************


		private string									m_redirectFolder;
		private IResourceAccessor		m_accessor;


		#endregion
	}
}
