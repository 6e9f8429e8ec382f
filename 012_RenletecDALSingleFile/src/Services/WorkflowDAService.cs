/*
 * Offers three fixed workflows, built once in the static constructor, and creates or removes
 * production rows for orders. StartProduction reads the order and client rows, builds a production
 * entity in a per-instance scratch object, serializes the entity and the required-parameters XML
 * into a new row, and writes the mill mesh to a new blob file. To do this it locks the
 * ClientTable, OrderTable and ProductionTable in that order. Cancelling a production only removes
 * its row. TryExecuteAction only reports whether an action is allowed and changes no data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Renletec.DAL.SingleFile.Services
{
    using BLToolkit.EditableObjects;
    using Renletec.Common.Params;
    using Renletec.Common.Utility;
    using Renletec.DAL.Extensions;
    using Renletec.DAL.Services;
    using Renletec.DAL.SingleFile.Dataset;
    using Renletec.DAL.SingleFile.Extensions;
    using RalmeLor.Services;
    using Prism.Events;

    public partial class WorkflowDAService : DAServiceBase, IWorkflowDAService2
    {
        #region Worflows

        private static readonly Workflow kMillCenterWorkflow;
        private static readonly Workflow kPrintCenterWorkflow;
        private static readonly Workflow kSEMillWorkflow;
        private static readonly WorkflowAction kStartActionMC;
        private static readonly WorkflowAction kStartActionPRC;
        private static readonly WorkflowAction kStartActionMill;
        private static readonly WorkflowAction kEndAction;

        /// <summary>
        /// All three workflows share the same end action, cancel to Cancelled. Their start actions
        /// all use the StartProduction command but begin in different states: WaitingToMachining
        /// for Mill Center, WaitingToPrinting for Print Center and Preparing for the SE Mill
        /// workflow.
        /// </summary>
        static WorkflowDAService()
        {
            kMillCenterWorkflow = InstanceOf<Workflow>.Create();
            kPrintCenterWorkflow = InstanceOf<Workflow>.Create();
            kSEMillWorkflow = InstanceOf<Workflow>.Create();

            kStartActionMC = new WorkflowAction((int)ProductionCommands.StartProduction, (int)ProductionStates.WaitingToMachining);
            kStartActionPRC = new WorkflowAction((int)ProductionCommands.StartProduction, (int)ProductionStates.WaitingToPrinting);
            kStartActionMill = new WorkflowAction((int)ProductionCommands.StartProduction, (int)ProductionStates.Preparing);
            kEndAction = new WorkflowAction((int)ProductionCommands.CancelProduction, (int)ProductionStates.Cancelled);

            kMillCenterWorkflow.Uid = DatabaseParams.MillCenterClientWF;
            kMillCenterWorkflow.Name = "Mill Center";
            kMillCenterWorkflow.StartAction = kStartActionMC;
            kMillCenterWorkflow.EndAction = kEndAction;

            kPrintCenterWorkflow.Uid = DatabaseParams.PrintCenterClientWF;
            kPrintCenterWorkflow.Name = "Print Center";
            kPrintCenterWorkflow.StartAction = kStartActionPRC;
            kPrintCenterWorkflow.EndAction = kEndAction;

            kSEMillWorkflow.Uid = SEDataConstants.kWorkflowSEMill;
            kSEMillWorkflow.Name = "SE Mill workflow";
            kSEMillWorkflow.StartAction = kStartActionMill;
            kSEMillWorkflow.EndAction = kEndAction;
        }
        #endregion

        /// <summary>
        /// Reused by every StartProduction call on this instance, and it is only touched while the
        /// table locks are held.
        /// </summary>
        private readonly ProductionEntity m_production = InstanceOf<ProductionEntity>.Create();

        public WorkflowDAService(DatasetManager dsManager, IEventAggregator eventAggregator)
            : base(dsManager, eventAggregator) { /* Nothing is needed here! */ }

        public void CancelProduction(ProductionEntity production)
        {
            if (production == null) { throw new ArgumentNullException("production"); }

            CancelProduction(production.UidOrder, production.Uid);
        }

        /// <summary>
        /// uidOrder is only checked for Guid.Empty; the lookup uses the production uid alone. Only
        /// the row is removed, and the mesh file at its path is left on disk.
        /// </summary>
        public void CancelProduction(Guid uidOrder, Guid uidProduction)
        {
            if (Guid.Empty == uidOrder) { throw new ArgumentNullException("uidOrder"); }
            if (Guid.Empty == uidProduction) { throw new ArgumentException("uidProduction"); }

            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                FileModel.ProductionTableRow productionRow = dataset.ProductionTable.FindByuidProduction(uidProduction);
                if (productionRow == null)
                {
                    throw new EntityNotFoundException<ProductionEntity>(uidProduction, EntityAction.CancelProd);
                }

                dataset.ProductionTable.RemoveProductionTableRow(productionRow);
            }
        }

        public void ExecuteAction(Workflow workflow, ProductionEntity production, WorkflowAction action, string comment)
        {
        }

        public Dictionary<int, WorkflowAction> GetActions(Workflow workflow, WorkflowAction actionState)
        {
            if (workflow == null) { throw new ArgumentNullException("workflow"); }
            if (actionState == null) { throw new ArgumentNullException("actionState"); }

            return new Dictionary<int, WorkflowAction>();
        }

        /// <summary>
        /// Each call builds a new dictionary, but it holds the same static workflow objects keyed
        /// by their Uid. If two of them had the same Uid, the initializer's Add would throw.
        /// </summary>
        public Dictionary<Guid, Workflow> LoadWorkflows()
        {
            return new Dictionary<Guid, Workflow>()
            {
                { kMillCenterWorkflow.Uid, kMillCenterWorkflow },
                { kPrintCenterWorkflow.Uid, kPrintCenterWorkflow },
                { kSEMillWorkflow.Uid, kSEMillWorkflow }
            };
        }

        /// <summary>
        /// The order row and its client row must both exist, or EntityNotFoundException is thrown.
        /// The production starts in the workflow's start action and state, and gets priority 1 when
        /// high priority is requested and 0 otherwise.
        /// </summary>
        public Guid StartProduction(Workflow workflow, Guid uidOrder, XmlDocument xmlRequired, Stream millMesh, bool highPriority)
        {
            if (workflow == null) { throw new ArgumentNullException("workflow"); }
            if (Guid.Empty == uidOrder) { throw new ArgumentException("uidOrder"); }

            FileModel dataset = GetDatasetModel();
            lock (dataset.ClientTable)
            {
                lock (dataset.OrderTable)
                {
                    lock (dataset.ProductionTable)
                    {
                        FileModel.OrderTableRow orderRow = dataset.OrderTable.FindByuidOrder(uidOrder);
                        if (orderRow == null) { throw new EntityNotFoundException<OrderEntity>(uidOrder, EntityAction.Loading); }

                        FileModel.ClientTableRow clientRow = dataset.ClientTable.FindByuidClient(orderRow.uidClient);
                        if (clientRow == null) { throw new EntityNotFoundException<ClientEntity>(orderRow.uidClient, EntityAction.Loading); }

                        // InitNew resets the scratch entity. Id is created only after the other
                        // fields are set, and the order and client ids are copied from their rows'
                        // entity ids.
                        m_production.InitNew();
                        m_production.UpdateCreationInfo(GetStationID());
                        m_production.UidOrder = uidOrder;
                        m_production.UidWorkflow = workflow.Uid;
                        m_production.Action = workflow.StartAction.Action;
                        m_production.State = workflow.StartAction.State;
                        m_production.Priority = (highPriority) ? 1 : 0;
                        m_production.Id = m_production.CreateId();
                        m_production.IdOrder = orderRow.strEntityID;
                        m_production.IdClient = clientRow.strEntityID;

                        FileModel.ProductionTableRow productionRow = dataset.ProductionTable.NewProductionTableRow();
                        productionRow.uidProduction = m_production.Uid;
                        productionRow.uidOrder = m_production.UidOrder;
                        productionRow.uidWorkflow = m_production.UidWorkflow;
                        productionRow.strEntityID = m_production.Id;
                        // A single memory stream is used twice: the required XML is saved and
                        // copied out into a byte array, then the stream is truncated and reused
                        // for the production entity XML.
                        using (MemoryStream stream = new MemoryStream())
                        {
                            xmlRequired.Save(stream);
                            productionRow.xmlRequired = new byte[stream.Length];
                            stream.Position = 0;
                            stream.Read(productionRow.xmlRequired, 0, productionRow.xmlRequired.Length);
                            stream.SetLength(0);
                            m_production.WriteXml().Save(stream);
                            productionRow.xmlObject = new byte[stream.Length];
                            stream.Position = 0;
                            stream.Read(productionRow.xmlObject, 0, productionRow.xmlObject.Length);
                        }

                        // The mesh always goes to a newly created blob path and is flushed before
                        // the row is added. The row goes in last, so an exception above leaves no
                        // production row behind.
                        productionRow.strMeshPath = CreateBlobPath();
                        using (FileStream fs = new FileStream(productionRow.strMeshPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                        using (new ScopedStreamState(millMesh, 0))
                        {
                            millMesh.CopyTo(fs);
                            fs.Flush();
                        }

                        dataset.ProductionTable.AddProductionTableRow(productionRow);

                        return m_production.Uid;
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is changed here. Returns true only when the workflow is Mill Center or Print
        /// Center and the action is DeleteProduction, so the SE Mill workflow always returns false.
        /// </summary>
        public bool TryExecuteAction(Workflow workflow, Guid uidOrder, Guid uidProduction, WorkflowAction action, string comment)
        {
            if (workflow == null) { throw new ArgumentNullException("workflow"); }
            if (action == null) { throw new ArgumentNullException("action"); }

            return (((workflow.Uid == kMillCenterWorkflow.Uid) || (workflow.Uid == kPrintCenterWorkflow.Uid))
                && action.Action == (int)ProductionCommands.DeleteProduction);
        }
    }
}
