/*
 * Conflict modes for imports, stored as 1 to 3; the aliases add more names for those same three
 * values.
 */
namespace Renletec.DAL.Services
{
	public enum ConflictResolutionAction
	{
		OverwriteWhenNewer = 1,
		AlwaysOwerwrite = 2,
		Skip = 3,

		Overwrite = AlwaysOwerwrite,
		OverwriteIfNewer = OverwriteWhenNewer,
		DiscardTarget = AlwaysOwerwrite,
		Ignore = Skip,
		SkipConflict = Skip,
		DoNotOverwrite = Skip,
	}
}
