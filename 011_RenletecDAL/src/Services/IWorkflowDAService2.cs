/*
 * Workflow data-access contract. It loads action and state descriptions keyed by number and
 * workflows keyed by Guid, starts or reproduces productions, and finishes or cancels them per
 * order or singly. It also checks for running productions and lists and executes actions. The
 * version-2 interface adds a version check and TryExecuteAction, which takes ids instead of a
 * loaded production entity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Renletec.DAL.Services
{
	public interface IWorkflowDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		Dictionary<int, DbResource> LoadActionDescriptions();
		Dictionary<int, DbResource> LoadStateDescriptions();
		Dictionary<Guid, Workflow> LoadWorkflows();

		Guid StartProduction(Workflow workflow, Guid uidOrder, XmlDocument xmlRequired, Stream millMesh, bool highPriority);
		Guid Reproduce(Workflow workflow, Guid uidOrder, Guid uidProduction, bool highPriority);
		void FinishAllProductions(Guid uidOrder);
		void CancelAllProductions(Guid uidOrder);

		void CancelProduction(Guid uidOrder, Guid uidProduction);
		void CancelProduction(ProductionEntity production);

		bool HasRunningProductions(Guid uidOrder);

		Dictionary<int, WorkflowAction> GetActions(Workflow workflow, WorkflowAction actionState);
		void ExecuteAction(Workflow workflow, ProductionEntity production, WorkflowAction action, string comment);
	}

	public enum WorkflowDAVersion
	{
		DA_VER2 = 2,
		/// <summary>
		/// Latest is an alias of DA_VER2.
		/// </summary>
		Latest = DA_VER2,
	}

	public interface IWorkflowDAService2 : IWorkflowDAService, IDAServiceBase, IServiceBase, ITransactionManager
	{
		bool IsInterfaceSupported(WorkflowDAVersion version);

		bool TryExecuteAction(Workflow workflow, Guid uidOrder, Guid uidProduction, WorkflowAction action, string comment);
	}
}
