/*
 * Names a resource library and gives its Guid identifier.
 */
using System;

namespace Rig.Interop.Core.Resources;

public interface IResourceLibraryDescriptor
{
	string LibraryName { get; }

	Guid LibraryID { get; }
}
