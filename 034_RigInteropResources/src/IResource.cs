namespace Rig.Interop.Resources;

using System.Collections.Generic;

///<summary>
/// Interface for resource
///</summary>
public interface IResource : IResourceDescriptor
{
    /// <summary>
    /// The URL of this resource
    /// </summary>
    string ResourceUrl { get; }

    /// <summary>
    /// The library object.
    /// </summary>
    IResourceLibrary Library { get; }

    /// <summary>
    /// Whether or not this resource has any content at all
    /// </summary>
    bool Exists();

    /// <summary>
    /// Get a list of files from the same folder that might be versions or duplicates of this resource
    /// </summary>
    IEnumerable<string> EnumerateReleatedFiles();
}
