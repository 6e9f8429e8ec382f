/*
 * A library descriptor that also gives access to its resource storage.
 */
namespace Rig.Interop.Core.Resources;

public interface IResourceLibrary : IResourceLibraryDescriptor
{
	IResourceAccessor ResourceAccessor { get; }
}
