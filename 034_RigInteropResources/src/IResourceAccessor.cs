namespace Rig.Interop.Resources;

using System.IO;
using System.Collections.Generic;

/// <summary>
/// General accessor interface for reading and writing resources.
/// </summary>
public interface IResourceAccessor
{
    /// <summary>
    /// Get whether or not this resource accessor is read-only.
    /// </summary>
    bool IsReadOnly { get; }

    /// <summary>
    /// Get the location type for this accessor.
    /// </summary>
    ResourceLocationType LocationType { get; }

    /// <summary>
    /// Get the URI for the location of this accessor.
    /// </summary>
    string LocationUri { get; }

    /// <summary>
    /// Get whether or not this accessor has been modified.
    /// </summary>
    bool Modified { get; }

    /// <summary>
    /// Whether or not this resource accessor conatins a specific resource
    /// </summary>
    bool ContainsResource(string resourceUri);

    /// <summary>
    /// Reads a resource into a stream
    /// </summary>
    void ReadResource(string resourceUri, Stream stream);

    /// <summary>
    /// Write operation to resource location.
    /// </summary>
    void WriteResource(string resourceUri, Stream stream);

    /// <summary>
    /// Delete operation to resource location.
    /// </summary>
    void DeleteResource(string resourceUri);

    /// <summary>
    /// Enumeration of all stored resources.
    /// </summary>
    IEnumerable<string> EnumerateResources();

    /// <summary>
    /// Commit pending changes to the storage location.
    /// </summary>
    void CommitChanges();

    /// <summary>
    /// Quick test which checks whether the underlying storage can be accessed.
    /// </summary>
    bool Exists();

    /// <summary>
    /// Opens a new stream to read the specified resource
    /// </summary>
    Stream OpenResourceForReading(string resourceUri);
}
