namespace Rig.Interop.Resources;

/// <summary>
/// A resource library which stores itself in one or more layouts.
/// </summary>
public interface IResourceLibrary : IResourceLibraryDescriptor
{
    /// <summary>
    /// Get the communication object.
    /// </summary>
    IResourceAccessor ResourceAccessor { get; }
}
