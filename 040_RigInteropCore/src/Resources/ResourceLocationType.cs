namespace Rig.Interop.Core.Resources;

/// <summary>
/// The ordinals cross to native code, so keep this order.
/// </summary>
public enum ResourceLocationType
{
	kLocationFileSystem,
	kLocationArchive
}
