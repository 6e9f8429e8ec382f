/*
 * Declares the data-access contract for the productions of an order. It covers starting a
 * production from a workflow with an XML parameter document and a model stream, cancelling or
 * finishing productions, and listing the actions reachable from an action state. It also covers
 * reproducing a production and executing an action, once by entity and once by ids with a bool
 * result.
 */
using Renletec.DAL.IO;
using Renletec.DAL.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Renletec.DAL.Services
{
    public interface IWorkflowDAService
    {
        Guid StartProduction(Workflow workflow,
            Guid uidOrder, XmlDocument xmlRequredParams, Stream stlModel);

        void CancelAllProductions(Guid uidOrder);
        void CancelProduction(ProductionEntity production);

        void FinishAllProductions(Guid uidOrder);

        Dictionary<int, WorkflowAction> GetActions(Workflow workflow, WorkflowAction actionState);

        Guid Reproduce(Workflow2 w, Guid uidOrder, Guid uidProduction, bool isHighPriority);

        void ExecuteAction(Workflow2 w, ProductionEntity production,
            WorkflowAction action, string comment);

        bool TryExecuteAction(Workflow2 w, Guid uidOrder, Guid uidProduction, WorkflowAction action, string comment);

    }
}
