/*
 * Describes a resource that has a URL, belongs to a library and lists its related files.
 */
namespace Rig.Interop.Core.Resources;

using System.Collections.Generic;

public interface IResource : IResourceDescriptor
{
	string ResourceUrl { get; }

	IResourceLibrary Library { get; }

	bool Exists();

	IEnumerable<string> EnumerateReleatedFiles();
}
