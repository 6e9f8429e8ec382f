/*
 * Abstracts a resource store addressed by URI, copying resources into or out of caller-supplied
 * streams and tracking a Modified flag alongside CommitChanges.
 */
using System.Collections.Generic;
using System.IO;

namespace Rig.Interop.Core.Resources;

public interface IResourceAccessor
{
	bool IsReadOnly { get; }

	ResourceLocationType LocationType { get; }

	string LocationUri { get; }

	bool Modified { get; }

	bool ContainsResource(string resourceUri);

	void ReadResource(string resourceUri, Stream stream);

	void WriteResource(string resourceUri, Stream stream);

	void DeleteResource(string resourceUri);

	IEnumerable<string> EnumerateResources();

	bool Exists();

	void CommitChanges();

	/// <summary>
	/// The result is nullable, so callers must handle a null stream.
	/// </summary>
	Stream? OpenResourceForReading(string resourceUri);
}
