using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Extensions;
using Renletec.Common.Xml;
using FileModel = Renletec.DAL.SingleFile.Dataset.FileModel;

namespace Renletec.DAL.SingleFile.Services
{
    using ExchangeLocatorCollection = IItemsProvider<ExchangeDataLocator>;

    public partial class ExchangeDAService
    {
        /// <summary>
        /// The changes of every client that was, or whose orders or measurements were, created or
        /// modified at or after the date; each client as GetChangesForClient gives it.
        /// </summary>
        public ExchangeLocatorCollection GetChanges(DateTime date, ExchangeOptions options)
        {
            FileModel model = GetDatasetModel();
            lock (model.ClientTable)
            lock (model.OrderTable)
            lock (model.MeasurementTable)
            {
                return new ListItemsProvider<ExchangeDataLocator>(model.ClientTable
                    .Where(client => IsChanged(InstanceOf<ClientEntity>.Create(), client.xmlObject, e => e.CreationInfo, date)
                        || model.OrderTable.Any(tr => tr.uidClient == client.uidClient
                            && IsChanged(InstanceOf<OrderEntity>.Create(), tr.xmlObject, e => e.CreationInfo, date))
                        || model.MeasurementTable.Any(tr => tr.uidClient == client.uidClient
                            && IsChanged(InstanceOf<MeasurementEntity>.Create(), tr.xmlObject, e => e.CreationInfo, date)))
                    .SelectMany(client => GetChangesForClient(client.uidClient, options).FetchRange(0, int.MaxValue))
                    .ToList());
            }
        }

        /// <summary>
        /// Yields client, order and production, or the empty set if any of them is missing.
        /// </summary>
        public ExchangeLocatorCollection GetChangesForProduction(Guid uidProduction, ExchangeOptions options)
        {
            FileModel model = GetDatasetModel();
            // Client, order, production: the lock order StartProduction uses.
            lock (model.ClientTable)
            lock (model.OrderTable)
            lock (model.ProductionTable)
            {
                FileModel.ProductionTableRow production = model.ProductionTable.FindByuidProduction(uidProduction);
                FileModel.OrderTableRow order = (production == null) ? null : model.OrderTable.FindByuidOrder(production.uidOrder);
                FileModel.ClientTableRow client = (order == null) ? null : model.ClientTable.FindByuidClient(order.uidClient);
                if (client == null)
                {
                    return EmptyChangesetResult;
                }
                return new ListItemsProvider<ExchangeDataLocator>(new List<ExchangeDataLocator>()
                {
                    CreateLocator(client), CreateLocator(order), CreateLocator(production, order)
                });
            }
        }

        /// <summary>
        /// The changes of each client, order or production search item of the list, each locator
        /// once.
        /// </summary>
        public ExchangeLocatorCollection GetChangesForList(IEnumerable list, ExchangeOptions options)
        {
            return new ListItemsProvider<ExchangeDataLocator>(list.OfType<SearchItem>()
                .SelectMany(item => GetChangesForItem(item, options).FetchRange(0, int.MaxValue))
                .Distinct()
                .ToList());
        }

        /// <summary>
        /// The productions of the workflow in the given state and action, each with its client
        /// and order.
        /// </summary>
        public ExchangeLocatorCollection GetMillCenterProductions(Guid uidWorkflow, int idState, int idAction)
        {
            FileModel model = GetDatasetModel();
            lock (model.OrderTable)
            lock (model.ProductionTable)
            {
                return new ListItemsProvider<ExchangeDataLocator>(model.ProductionTable
                    .Where(tr => tr.uidWorkflow == uidWorkflow)
                    .Select(tr => new { Row = tr, Item = tr.ReadItem(), Order = model.OrderTable.FindByuidOrder(tr.uidOrder) })
                    .Where(p => p.Item.State == idState && p.Item.Action == idAction && p.Order != null)
                    .Select(p => CreateLocator(p.Row, p.Order))
                    .ToList());
            }
        }

        /// <summary>
        /// This store holds no attachments, so none is imported.
        /// </summary>
        public bool Import(AttachmentEntity attachment, Stream data, ConflictResolutionAction conflictMode)
        {
            return false;
        }

        /// <summary>
        /// Always adds a new row, as the other imports do. A production of a workflow this store
        /// does not have goes to the fallback workflow; the mill mesh gets a side file only when it
        /// is non-empty.
        /// </summary>
        public bool Import(ProductionEntity production, Stream millMesh, ConflictResolutionAction conflictMode, Guid uidFallbackWorkflow)
        {
            FileModel model = GetDatasetModel();

            lock (model.ProductionTable)
            {
                if (!WorkflowDAService.IsWorkflow(production.UidWorkflow))
                {
                    production.UidWorkflow = uidFallbackWorkflow;
                }

                FileModel.ProductionTableRow tableRow = model.ProductionTable.NewProductionTableRow();
                tableRow.uidProduction = production.Uid;
                tableRow.uidOrder = production.UidOrder;
                tableRow.uidWorkflow = production.UidWorkflow;
                tableRow.strEntityID = production.Id;

                using (MemoryStream stream = new MemoryStream())
                {
                    production.WriteXml().Save(stream);
                    tableRow.xmlObject = stream.ToArray();
                }

                // Load reads the required parameters back, so a production without them gets an
                // empty parameter document.
                using (MemoryStream stream = new MemoryStream())
                {
                    (production.RequiredParameters?.DocumentElement != null ? production.RequiredParameters : XmlFactory.CreateDocument("ProductionParams")).Save(stream);
                    tableRow.xmlRequired = stream.ToArray();
                }

                if (millMesh != null && millMesh.Length > 0)
                {
                    tableRow.strMeshPath = CreateBlobPath();
                    using (FileStream fs = new FileStream(tableRow.strMeshPath, FileMode.Create, FileAccess.Write))
                    using (new ScopedStreamState(millMesh, 0))
                    {
                        millMesh.CopyTo(fs);
                    }
                }

                model.ProductionTable.AddProductionTableRow(tableRow);
            }
            return true;
        }

        private ExchangeLocatorCollection GetChangesForItem(SearchItem item, ExchangeOptions options)
        {
            if (item is ClientSearchItem)
            {
                return GetChangesForClient(item.Uid, options);
            }
            if (item is OrderSearchItem)
            {
                return GetChangesForOrder(item.Uid, options);
            }
            return GetChangesForProduction(item.Uid, options);
        }

        /// <summary>
        /// Production locators carry the mill mesh size.
        /// </summary>
        private ExchangeDataLocator CreateLocator(FileModel.ProductionTableRow row, FileModel.OrderTableRow order)
        {
            return new ExchangeDataLocator()
            {
                UidClient = order.uidClient,
                UidOrder = order.uidOrder,
                UidProduction = row.uidProduction,
                BlobSize = GetBlobSize(row.strMeshPath),
                IdEntity = row.strEntityID,
            };
        }

        private static bool IsChanged<T>(T entity, byte[] xml, Func<T, CreationInfo> creationInfo, DateTime date) where T : Xml.IXmlExchange
        {
            using (MemoryStream stream = new MemoryStream(xml))
            {
                entity.ReadXml(stream);
            }
            CreationInfo info = creationInfo(entity);
            return info.CreationDate >= date || info.ModificationDate >= date;
        }
    }
}
