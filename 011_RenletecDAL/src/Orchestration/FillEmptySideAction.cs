/*
 * Choice of whether to fill an empty side: never, always, or by asking.
 */
namespace Renletec.DAL.Orchestration
{
	public enum FillEmptySideAction
	{
		NeverFill,
		AlwaysFill,
		Ask
	}
}
