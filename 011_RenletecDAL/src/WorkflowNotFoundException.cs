/*
 * Reports that a workflow was not found, passing the workflow's uid and the attempted action to
 * the base exception. Only base data is serialized, so a deserialized instance has Workflow null.
 */
using Renletec.DAL.IO;
using System;
using System.Runtime.Serialization;

namespace Renletec.DAL
{
    [Serializable]
    public class WorkflowNotFoundException : EntityNotFoundException
    {
        public WorkflowNotFoundException(Workflow workflow, EntityAction action)
            : base(workflow.Uid, action)
        {
            Workflow = workflow;
        }

        protected WorkflowNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public Workflow Workflow { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
