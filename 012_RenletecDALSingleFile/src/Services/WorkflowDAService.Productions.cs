using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Renletec.DAL.SingleFile.Services
{
    using Renletec.Common.Xml;
    using Renletec.DAL.Services;
    using Renletec.DAL.SingleFile.Dataset;
    using Renletec.DAL.SingleFile.Extensions;

    public partial class WorkflowDAService
    {
        public bool IsInterfaceSupported(WorkflowDAVersion version)
        {
            return true;
        }

        /// <summary>
        /// The actions of the fixed workflows, named as in ProductionCommands.
        /// </summary>
        public Dictionary<int, DbResource> LoadActionDescriptions()
        {
            return Describe<ProductionCommands>();
        }

        /// <summary>
        /// The states the fixed workflows give a production, named as in ProductionStates.
        /// </summary>
        public Dictionary<int, DbResource> LoadStateDescriptions()
        {
            return Describe<ProductionStates>();
        }

        /// <summary>
        /// Starts a new production of the order in the workflow with the required parameters and
        /// mill mesh of the given production. An unknown production throws.
        /// </summary>
        public Guid Reproduce(Workflow workflow, Guid uidOrder, Guid uidProduction, bool highPriority)
        {
            if (workflow == null) { throw new ArgumentNullException("workflow"); }
            if (Guid.Empty == uidProduction) { throw new ArgumentException("uidProduction"); }

            FileModel dataset = GetDatasetModel();
            XmlDocument xmlRequired;
            using (MemoryStream millMesh = new MemoryStream())
            {
                // Read under the production lock alone; StartProduction takes the locks in its own
                // order.
                lock (dataset.ProductionTable)
                {
                    FileModel.ProductionTableRow row = dataset.ProductionTable.FindByuidProduction(uidProduction);
                    if (row == null) { throw new EntityNotFoundException<ProductionEntity>(uidProduction, EntityAction.Load); }

                    using (MemoryStream stream = new MemoryStream(row.xmlRequired))
                    {
                        xmlRequired = XmlFactory.Read(stream, new XmlReaderSettings() { ValidationType = ValidationType.None });
                    }
                    if (File.Exists(row.strMeshPath))
                    {
                        using (FileStream fs = new FileStream(row.strMeshPath, FileMode.Open, FileAccess.Read))
                        {
                            fs.CopyTo(millMesh);
                        }
                    }
                }
                return StartProduction(workflow, uidOrder, xmlRequired, millMesh, highPriority);
            }
        }

        /// <summary>
        /// Gives every production of the order the end action and state of the workflows here;
        /// the rows stay.
        /// </summary>
        public void FinishAllProductions(Guid uidOrder)
        {
            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                foreach (FileModel.ProductionTableRow row in dataset.ProductionTable.Where(r => r.uidOrder == uidOrder))
                {
                    row.UpdateProduction(GetStationID(), production =>
                    {
                        production.Action = kEndAction.Action;
                        production.State = kEndAction.State;
                    });
                }
            }
        }

        /// <summary>
        /// Removes every production of the order as CancelProduction does.
        /// </summary>
        public void CancelAllProductions(Guid uidOrder)
        {
            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                foreach (FileModel.ProductionTableRow row in dataset.ProductionTable.Where(r => r.uidOrder == uidOrder).ToList())
                {
                    dataset.ProductionTable.RemoveProductionTableRow(row);
                }
            }
        }

        /// <summary>
        /// True when a production of the order has not reached the end state.
        /// </summary>
        public bool HasRunningProductions(Guid uidOrder)
        {
            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                return dataset.ProductionTable.Any(r => r.uidOrder == uidOrder && r.ReadItem().State != kEndAction.State);
            }
        }

        /// <summary>
        /// Whether the uid is one of the fixed workflows.
        /// </summary>
        internal static bool IsWorkflow(Guid uidWorkflow)
        {
            return uidWorkflow == kMillCenterWorkflow.Uid || uidWorkflow == kPrintCenterWorkflow.Uid || uidWorkflow == kSEMillWorkflow.Uid;
        }

        private static Dictionary<int, DbResource> Describe<TEnum>()
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>()
                .ToDictionary(value => Convert.ToInt32(value), value => new DbResource() { Id = Convert.ToInt32(value), DisplayName = value.ToString() });
        }
    }
}
