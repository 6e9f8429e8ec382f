/*
 * Keeps resources in memory as byte arrays keyed by resource path. Modified records whether the
 * catalog changed since the last CommitChanges. Writes store the array taken from the source
 * stream, and reads write the stored bytes into the target stream. ScopedStreamState wraps both of
 * these stream operations.
 */
using System.Collections.Generic;
using System.IO;
using Rig.Interop.Core.Resources;
using Renletec.Common.Utility;

namespace Rig.Interop.Resources
{
	public class EmbeddedResourceAccessor : IResourceAccessor
	{
		private readonly Dictionary<string, byte[]>		m_catalog = new Dictionary<string,byte[]>();

		public bool IsReadOnly
		{
			get 
			{
				return false;
			}
		}
		
		public ResourceLocationType LocationType
		{
			get
			{
				return ResourceLocationType.EmbeddedInStream;
			}
		}

		public string LocationUri
		{
			get
			{
				// No file location exists, so the URI is derived from the object's hash code.
				return GetHashCode().ToString();
			}
		}

		public bool Modified
		{
			get;
			private set;
		}

		public void CommitChanges()
		{
			this.Modified = false;
		}

		public bool ContainsResource(string resourceUri)
		{
			return m_catalog.ContainsKey(resourceUri);
		}

		public void DeleteResource(string resourceUri)
		{
			if(m_catalog.Remove(resourceUri))
				this.Modified = true;
		}

		public IEnumerable<string> EnumerateResources()
		{
			return m_catalog.Keys;
		}

		public bool Exists()
		{
			return true;
		}

		public void ReadResource(string resourceUri, Stream stream)
		{
			using(var state = new ScopedStreamState(stream))
			{
				// An unknown path throws KeyNotFoundException from the dictionary indexer.
				byte[] data = m_catalog[resourceUri];
				stream.Write(data, 0, data.Length);
			}
		}

		public void WriteResource(string resourceUri, Stream stream)
		{
			using(var state = new ScopedStreamState(stream))
			{
				byte[] data = stream.ToArraySafe();
				// An existing entry is replaced, so writing the same path twice keeps only the
				// latest data.
				if(m_catalog.ContainsKey(resourceUri))
					m_catalog[resourceUri] = data;
				else
					m_catalog.Add(resourceUri, data);
				this.Modified = true;
			}
		}

		public Stream OpenResourceForReading(string resourceUri)
		{
			// Each call returns a new MemoryStream over the stored array. An unknown path throws
			// KeyNotFoundException here as well.
			return new MemoryStream(m_catalog[resourceUri]);
		}
	}
}
