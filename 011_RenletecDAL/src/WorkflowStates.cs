/*
 * Names integer workflow state codes as constants and classifies a code with two predicates.
 * IsProductionCenterState is true only for 50 and 51 (MillCenter, PrintCenter), and
 * IsMachinigState only for 10 and 11 (Mill, Print). Every other code, including codes not listed
 * here, makes both return false.
 */
namespace Renletec.DAL
{
    /// <summary>
    /// The workflow states which must be known by the client.
    /// The other states are defined by the center application.
    /// </summary>
    public static class WorkflowStates
    {
        public const int InProduction = 1;
        public const int PrintWayBill = 2;

        public const int Mill = 10;
        public const int Print = 11;
        public const int Cover = 20;
        public const int Polish = 30;

        public const int MillCenter = 50;
        public const int PrintCenter = 51;

        public const int QualityControl = 90; 
        public const int ProductionNotPossible = 99;
        public const int Finshed = 100;
        public const int Canceled = 101;
        public const int Error = 102;

        public static bool IsProductionCenterState(int workflowState)
        {
            return (WorkflowStates.MillCenter == workflowState || WorkflowStates.PrintCenter == workflowState);
        }

        public static bool IsMachinigState(int workflowState)
        {
            return WorkflowStates.Mill == workflowState || WorkflowStates.Print == workflowState;
        }
    }
}
