namespace Rig.Interop.Resources;

using System;

/// <summary>
/// A non-functional resource descriptor that stores meta-data
/// </summary>
public interface IResourceDescriptor
{
    /// <summary>
    /// The unique identifier of the resource.
    /// </summary>
    Guid ResourceID { get; }

    /// <summary>
    /// The identifier of the library that holds the resource.
    /// </summary>
    Guid LibraryID { get; }

    /// <summary>
    /// The name of the resource.
    /// </summary>
    string ResourceName { get; }

    /// <summary>
    /// The resource version.
    /// </summary>
    int ResourceVersion { get; }

    /// <summary>
    /// How the name of the resource is generated.
    /// </summary>
    ResourceNamingMode NamingMode { get; }
}
