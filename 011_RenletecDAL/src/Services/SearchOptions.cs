/*
 * Bit flags for optional search behaviour; each member is a distinct power of two, so they
 * combine.
 */
using System;

namespace Renletec.DAL.Services
{
    /// <summary>
    /// For example, 9 means UseOrderDateInterval plus UseProductionState.
    /// </summary>
    [Flags]
    public enum SearchOptions : int
    {
        None = 0,
        UseOrderDateInterval = 1,
        FTSExactMatch = 2,
        FTSSubqueryMatch = 4,
        UseProductionState = 8,
        UseProductionAction = 16,
        UseProductionWorkflow = 32,
    }
}
