/*
 * Chooses between MatchAny and MatchAll, which have the implicit values 0 and 1.
 */
namespace Renletec.DAL.Services
{
	public enum FTSMatch
	{
		MatchAny,
		MatchAll
	}
}
