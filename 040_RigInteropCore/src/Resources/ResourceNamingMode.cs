/*
 * Two naming modes, 0 and 1; every other name is an alias of one of them.
 */
namespace Rig.Interop.Core.Resources;

public enum ResourceNamingMode
{
	ResourceName,
	ResourceID,
	None = ResourceName,
	Explicit = ResourceName,
	Caseless = ResourceName,
	Reference = ResourceID
}
