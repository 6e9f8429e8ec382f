namespace Renletec.DAL.SingleFile.Services
{
    /// <summary>
    /// States the single-file workflows give a production, in the numbering of
    /// <see cref="WorkflowStates"/>.
    /// </summary>
    internal enum ProductionStates
    {
        /// <summary>
        /// First state of the local mill workflow.
        /// </summary>
        Preparing = WorkflowStates.InProduction,

        /// <summary>
        /// Waits for the export to the mill center.
        /// </summary>
        WaitingToMachining = WorkflowStates.MillCenter,

        /// <summary>
        /// Waits for the export to the print center.
        /// </summary>
        WaitingToPrinting = WorkflowStates.PrintCenter,

        Cancelled = WorkflowStates.Canceled,
    }
}
