namespace Renletec.DAL.SingleFile.Services
{
    /// <summary>
    /// Action codes of the single-file workflows, in the numbering of <see cref="WorkflowActions"/>
    /// that the mill-center export reads.
    /// </summary>
    internal enum ProductionCommands
    {
        /// <summary>
        /// A started production has no action pending: the export lists the productions of a
        /// center workflow whose action is 0.
        /// </summary>
        StartProduction = WorkflowActions.None,

        /// <summary>
        /// The end action of every workflow here.
        /// </summary>
        CancelProduction = WorkflowActions.Finish,

        /// <summary>
        /// Sending a pair to the center takes it out of this store; the export sends with
        /// <see cref="WorkflowActions.Send"/> and leaves out a pair whose action is refused.
        /// </summary>
        DeleteProduction = WorkflowActions.Send,
    }
}
