namespace Rig.Interop.Resources;

/// <summary>
/// How the name of the resource is generated.
/// </summary>
public enum ResourceNamingMode
{
    /// <summary>
    /// The name is specified by the user but may not
    /// be valid for storage operations.
    /// </summary>
    ResourceName,
    /// <summary>
    /// The name is automatically generated from the resource
    /// ID and is safe for storage operations.
    /// </summary>
    ResourceID
}
