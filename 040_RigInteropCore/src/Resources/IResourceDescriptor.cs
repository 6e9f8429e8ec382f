/*
 * Identifies a resource by its ID, the ID of its library, its name, its version and its naming
 * mode.
 */
using System;

namespace Rig.Interop.Core.Resources;

public interface IResourceDescriptor
{
	Guid ResourceID { get; }

	Guid LibraryID { get; }

	string ResourceName { get; }

	int ResourceVersion { get; }

	ResourceNamingMode NamingMode { get; }
}
