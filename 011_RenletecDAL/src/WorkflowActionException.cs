/*
 * Reports that executing a workflow action on a production failed, keeping the workflow and the
 * action alongside the production held by the base entity exception. Serialization stores only the
 * workflow uid and the action's State and Action numbers, with Guid.Empty and -1 standing for a
 * missing workflow or action.
 */
using Renletec.DAL.IO;
using System;
using System.Runtime.Serialization;

namespace Renletec.DAL
{
    [Serializable]
    public class WorkflowActionException : EntityException<ProductionEntity>
    {
        public WorkflowActionException(Workflow workflow, ProductionEntity production,
            WorkflowAction action)
            : base(production, EntityAction.Execute)
        {
            Workflow = workflow;
            WorkflowAction = action;
        }

        protected WorkflowActionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Parses the braces form that GetObjectData writes; a non-empty uid produces a new
            // workflow with only Uid set, while Guid.Empty leaves Workflow null.
            Guid uid = Guid.Parse(info.GetString("Workflow"));
            if (uid != Guid.Empty)
            {
                Workflow = InstanceOf<Workflow>.Create();
                Workflow.Uid = uid;
            }

            int stateId = info.GetInt32("ActionState");
            int actionId = info.GetInt32("ActionId");
            // Example: a null action was stored as -1 and -1, so WorkflowAction stays null; State
            // 2 with Action -1 would come back as an action.
            if (stateId != -1 || actionId != -1)
            {
                WorkflowAction = new WorkflowAction(actionId, stateId);
            }
        }

        public Workflow Workflow { get; private set; }
        public WorkflowAction WorkflowAction { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Guid uidWorkflow = Workflow != null ? Workflow.Uid : Guid.Empty;
            int stateId = WorkflowAction != null ? WorkflowAction.State : -1;
            int actionId = WorkflowAction != null ? WorkflowAction.Action : -1;

            info.AddValue("Workflow", uidWorkflow.ToString("B"));
            info.AddValue("ActionState", stateId);
            info.AddValue("ActionId", actionId);

            base.GetObjectData(info, context);
        }
    }
}
