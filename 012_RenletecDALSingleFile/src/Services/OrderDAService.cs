/*
 * Keeps orders in the in-memory dataset held by the DatasetManager. Each order is stored as a
 * table row holding the serialized entity XML, plus two optional files on disk for geometry and
 * model data whose paths sit in the row. Every public operation takes the lock on the dataset's
 * OrderTable before it reads or changes rows, so the shared static scratch entity used by Copy and
 * the file paths are touched one caller at a time. Saving writes the entity XML first and the
 * files after it, and a new row joins the table only once both are in place. Copying duplicates
 * the XML and both files, so the copy never shares a file with its source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Renletec.DAL.SingleFile.Services
{
    using global::BLToolkit.EditableObjects;
    using Renletec.Common.Data;
    using Renletec.Common.Utility;
    using Renletec.DAL.Services;
    using Renletec.DAL.SingleFile.Dataset;
    using Renletec.DAL.SingleFile.Extensions;
    using Renletec.DAL.SingleFile.Utility;
    using Prism.Events;

    public class OrderDAService : DAServiceBase, IOrderDAService
    {
        #region Constructor

        public OrderDAService(DatasetManager manager, IEventAggregator eventAggregator)
            : base(manager, eventAggregator) { /* Nothing is needed here! */ }

        #endregion

        #region Order CopyHandler

        /// <summary>
        /// Copies an order by deserializing the source row's XML into the shared m_copyOrder,
        /// renaming its Kind, copying its files to new blob paths and serializing the result into a
        /// new row. An empty uid throws ArgumentException and an unknown uid throws
        /// EntityNotFoundException.
        /// </summary>
        public Guid Copy(Guid uidSource, CopyOrderFlags flags, string copySuffix)
        {
            if (Guid.Empty == uidSource) { throw new ArgumentException("uidSource"); }

            FileModel dataset = GetDatasetModel();
            lock (dataset.OrderTable)
            {
                FileModel.OrderTableRow sourceRow = dataset.OrderTable.FindByuidOrder(uidSource);
                if (sourceRow == null) { throw new EntityNotFoundException<OrderEntity>(uidSource, EntityAction.CopyOrder); }

                // m_copyOrder is static and reused by every copy, so InitNew clears what the last
                // copy left behind, and all of this runs inside the OrderTable lock.
                m_copyOrder.InitNew();
                using (MemoryStream stream = new MemoryStream(sourceRow.xmlObject))
                {
                    m_copyOrder.ReadXml(stream);
                }

                m_copyOrder.Uid = Guid.Empty;
                m_copyOrder.UpdateCreationInfo(GetStationID());
                // The suffix is added only when it has visible text. For example, Kind "Crown"
                // with suffix "Copy" becomes "Crown Copy", and an empty Kind becomes just "Copy".
                if (false == string.IsNullOrWhiteSpace(copySuffix))
                {
                    if (string.IsNullOrWhiteSpace(m_copyOrder.Kind))
                    {
                        m_copyOrder.Kind = copySuffix;
                    }
                    else
                    {
                        m_copyOrder.Kind = $"{m_copyOrder.Kind} {copySuffix}";
                    }
                }

                FileModel.OrderTableRow targetRow = dataset.OrderTable.NewOrderTableRow();
                targetRow.uidClient = m_copyOrder.UidClient;
                targetRow.uidOrder = m_copyOrder.Uid;
                targetRow.strEntityID = m_copyOrder.Id;
                // Marking the row modified flags it as changed for the rest of the data layer.
                targetRow.ysnModified = true;               

                // When the source has no geometry file, the copy's geometry path is left unset. A
                // file that exists is duplicated under a fresh path, so deleting either order
                // later does not remove the other's file.
                if (File.Exists(sourceRow.strGeoPath))
                {
                    targetRow.strGeoPath = CreateBlobPath();
                    File.Copy(sourceRow.strGeoPath, targetRow.strGeoPath);
                }

                if (File.Exists(sourceRow.strModelPath))
                {
                    targetRow.strModelPath = CreateBlobPath();
                    File.Copy(sourceRow.strModelPath, targetRow.strModelPath);
                }

                // The XML is written after the Kind and creation info are changed, so the stored
                // copy carries the new values.
                using (MemoryStream stream = new MemoryStream())
                {
                    m_copyOrder.WriteXml().Save(stream);
                    targetRow.xmlObject = stream.ToArray();
                }

                // The row is added only after its files and XML are ready, so a failure above
                // never leaves a half-built row in the table.
                dataset.OrderTable.AddOrderTableRow(targetRow);

                return m_copyOrder.Uid;
            }
        }

        #endregion

        #region Order Deleting

        /// <summary>
        /// Returns false for an empty uid or an unknown order, and otherwise removes the row and
        /// its two files. It also flags the owning client row as modified.
        /// </summary>
        public bool Delete(Guid uidOrder)
        {
            if (uidOrder == Guid.Empty) { return false; }

            FileModel dataset = GetDatasetModel();
            lock (dataset.OrderTable)
            {
                FileModel.OrderTableRow sourceRow = dataset.OrderTable.FindByuidOrder(uidOrder);
                if (sourceRow == null) { return false; }

                bool success = true;
                // Any exception in these steps, for example from the client lookup or a file
                // deletion, makes the method return false instead of throwing. Steps that already
                // ran are not rolled back.
                try
                {
                    lock (dataset.ClientTable)
                    {
                        FileModel.ClientTableRow client = dataset.ClientTable.FindByuidClient(sourceRow.uidClient);
                        client.ysnModified = true;
                    }

                    sourceRow.strGeoPath.SafeDeleteFile();
                    sourceRow.strModelPath.SafeDeleteFile();

                    dataset.OrderTable.RemoveOrderTableRow(sourceRow);
                }
                catch (Exception)
                {
                    success = false;
                }

                return success;
            }
        }

        #endregion

        #region Order Provider

        /// <summary>
        /// Every caller gets the same static stub instance.
        /// </summary>
        public IItemsProvider<OrderItem> EmptyClientOrders => kEmptyOrders;

        public bool Exists(Guid uidOrder)
        {
            // An empty uid returns false without any lookup.
            if (uidOrder == Guid.Empty) { return false; }

            FileModel dataset = GetDatasetModel();
            lock (dataset.OrderTable)
            {
                return (dataset.OrderTable.FindByuidOrder(uidOrder) != null);
            }
        }

        /// <summary>
        /// Fills the caller's entity from the stored XML. Throws when the uid is empty, the entity
        /// is null, or the row or its XML is missing.
        /// </summary>
        public void Load(Guid uidOrder, OrderEntity order)
        {
            if (uidOrder == Guid.Empty) { throw new ArgumentException("Invalid order UID"); }
            if (order == null) { throw new ArgumentNullException("order"); }

            FileModel dataset = GetDatasetModel();
            lock (dataset.OrderTable)
            {
                FileModel.OrderTableRow row = dataset.OrderTable.FindByuidOrder(uidOrder);
                if (row == null || row.xmlObject == null)
                {
                    throw new EntityNotFoundException<OrderEntity>(uidOrder, EntityAction.Loading);
                }

                using (MemoryStream stream = new MemoryStream(row.xmlObject))
                {
                    order.ReadXml(stream);
                }
            }
        }

        /// <summary>
        /// No table is read here. The client uid, the sort order and the DatasetManager are passed
        /// to OrderItemsProvider, and an empty client uid throws.
        /// </summary>
        public IItemsProvider<OrderItem> LoadClientOrders(Guid uidClient, IEnumerable<SortDescription> sortDescription)
        {
            if (uidClient == Guid.Empty) { throw new ArgumentException("uidClient"); }

            return new OrderItemsProvider(uidClient, sortDescription, DatasetManager);
        }

        /// <summary>
        /// Returns null for an empty uid or an unknown order. Otherwise the whole stored XML is
        /// read into a fresh entity just to return its CreationInfo.
        /// </summary>
        public CreationInfo LoadCreationInfo(Guid uidOrder)
        {
            if (Guid.Empty == uidOrder) { return null; }

            FileModel dataset = GetDatasetModel();
            lock (dataset.OrderTable)
            {
                FileModel.OrderTableRow orderRow = dataset.OrderTable.FindByuidOrder(uidOrder);
                if (orderRow == null) { return null; }

                OrderEntity order = InstanceOf<OrderEntity>.Create();
                using (MemoryStream stream = new MemoryStream(orderRow.xmlObject))
                {
                    order.ReadXml(stream);
                }

                return order.CreationInfo;
            }
        }

        private static readonly ItemProviderStub<OrderItem> kEmptyOrders = new ItemProviderStub<OrderItem>();
        #endregion

        #region Order Loading Methods

        /// <summary>
        /// Copies the geometry file into the caller's stream. A seekable stream is truncated first
        /// and rewound at the end so it can be read from the start. Returns false when the order or
        /// its file is missing, and also when the file is empty (0 bytes), even though the stream
        /// was still cleared.
        /// </summary>
        public bool LoadGeometry(Guid uidOrder, Stream geometry)
        {
            if (uidOrder == Guid.Empty) { throw new ArgumentException("uidOrder"); }
            if (geometry == null) { throw new ArgumentNullException("geometry"); }

            lock (GetDatasetModel().OrderTable)
            {
                FileModel.OrderTableRow orderRow = FindOrderRow(uidOrder);
                if (orderRow == null || File.Exists(orderRow.strGeoPath) == false)
                {
                    return false;
                }

                if (geometry.CanSeek) { geometry.SetLength(0); }
                long length;
                using (FileStream stream = new FileStream(orderRow.strGeoPath, FileMode.Open, FileAccess.Read))
                {
                    length = stream.Length;
                    stream.CopyTo(geometry);
                }

                geometry.Flush();
                if (geometry.CanSeek) { geometry.Position = 0; }

                return (length != 0);
            }
        }

        /// <summary>
        /// Works the same way as LoadGeometry, but for the model file: the stream is truncated,
        /// filled, flushed and rewound, and the method returns true only for a non-empty file.
        /// </summary>
        public bool LoadModel(Guid uidOrder, Stream model)
        {
            if (uidOrder == Guid.Empty) { throw new ArgumentException("uidOrder"); }
            if (model == null) { throw new ArgumentNullException("model"); }

            lock (GetDatasetModel().OrderTable)
            {
                FileModel.OrderTableRow orderRow = FindOrderRow(uidOrder);
                if (orderRow == null || File.Exists(orderRow.strModelPath) == false)
                {
                    return false;
                }

                if (model.CanSeek) { model.SetLength(0); }
                long length;
                using (FileStream stream = new FileStream(orderRow.strModelPath, FileMode.Open, FileAccess.Read))
                {
                    length = stream.Length;
                    stream.CopyTo(model);
                }

                model.Flush();
                if (model.CanSeek) { model.Position = 0; }

                return (length != 0);
            }
        }

        /// <summary>
        /// Scratch entity shared by all instances and reused by Copy.
        /// </summary>
        private static readonly OrderEntity m_copyOrder = InstanceOf<OrderEntity>.Create();

        #endregion

        #region Order saving methods

        /// <summary>
        /// Serializes the order into its row and writes any supplied non-empty streams to the blob
        /// files. A new row is added to the table at the end.
        /// </summary>
        public void Save(OrderEntity order, Stream geometry, Stream model)
        {
            if (order == null) { throw new ArgumentNullException("order"); }

            FileModel dataset = GetDatasetModel();
            
            // IsNew is read before UpdateCreationInfo runs, so the branch below uses the state the
            // order had when it was passed in.
            bool isNewOrder = order.IsNew;
            order.UpdateCreationInfo(GetStationID());

            lock (dataset.OrderTable)
            {
                FileModel.OrderTableRow orderRow;
                if (isNewOrder == false)
                {
                    orderRow = dataset.OrderTable.FindByuidOrder(order.Uid);
                }
                else
                {
                    orderRow = dataset.OrderTable.NewOrderTableRow();
                    orderRow.uidClient = order.UidClient;
                    orderRow.uidOrder = order.Uid;
                }
                orderRow.strEntityID = order.Id;
                orderRow.ysnModified = true;

                // GeometryDate is set only when no geometry file exists yet and a non-empty stream
                // is given, so later geometry saves keep the first date. ModelDate is set again on
                // every non-empty model save.
                if (File.Exists(orderRow.strGeoPath) == false && IsValidStream(geometry))
                {
                    order.GeometryDate = DateTime.Now;
                }

                if (IsValidStream(model))
                {
                    order.ModelDate = DateTime.Now;
                }

                // Changes are accepted before serializing, so the stored XML holds the new dates.
                order.AcceptChanges();
                using (MemoryStream stream = new MemoryStream())
                {
                    order.WriteXml().Save(stream);
                    orderRow.xmlObject = stream.ToArray();
                }

                SaveBlobs(orderRow, geometry, model);

                if (isNewOrder == true)
                {
                    dataset.OrderTable.AddOrderTableRow(orderRow);
                }
            }
        }

        /// <summary>
        /// Requires both streams to be non-null and then calls Save. The OrderTable lock taken here
        /// is taken again inside Save; this works because C# lock is re-entrant for the same
        /// thread.
        /// </summary>
        public void SaveModel(OrderEntity order, Stream geometry, Stream model)
        {
            if (order == null) { throw new ArgumentNullException("order"); }
            if (geometry== null) { throw new ArgumentNullException("geometry"); }
            if (model == null) { throw new ArgumentNullException("model"); }

            lock (GetDatasetModel().OrderTable)
            {
                Save(order, geometry, model);
            }
        }

        #endregion

        #region Helper methods

        private FileModel.OrderTableRow FindOrderRow(Guid uidOrder)
        {
            return GetDatasetModel().OrderTable.FindByuidOrder(uidOrder);
        }

        /// <summary>
        /// Writes each non-empty stream to its blob file. An existing file path is reused and
        /// FileMode.Create overwrites it, and a new path is created only when no file exists yet. A
        /// null or empty stream leaves that file and its path unchanged.
        /// </summary>
        private void SaveBlobs(FileModel.OrderTableRow row, Stream geometry, Stream model)
        {
            if (IsValidStream(geometry))
            {
                if (File.Exists(row.strGeoPath) == false)
                {
                    row.strGeoPath = CreateBlobPath();
                }

                using (FileStream fs = new FileStream(row.strGeoPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (new ScopedStreamState(geometry, 0))
                {
                    geometry.CopyTo(fs);
                }
            }

            if (IsValidStream(model))
            {
                if (File.Exists(row.strModelPath) == false)
                {
                    row.strModelPath = CreateBlobPath();
                }

                using (FileStream fs = new FileStream(row.strModelPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (new ScopedStreamState(model, 0))
                {
                    model.CopyTo(fs);
                }
            }
        }

        /// <summary>
        /// Null or zero-length counts as no data. The stream must support Length, because reading
        /// Length on a stream that cannot report it throws.
        /// </summary>
        private static bool IsValidStream(Stream data) => ((data != null) && (data.Length != 0));
        #endregion

    }
}
