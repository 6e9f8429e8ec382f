/*
 * Serves the exchange side of the single-file data store. It builds locator lists for a client's
 * or an order's rows, and it imports client, order and measurement entities into the shared
 * dataset model. Each entity is stored as a row holding its XML serialization, while photo,
 * geometry, model and measurement data go into separate files whose paths the row keeps. Every
 * method fetches the model through GetDatasetModel and locks each table it touches. The locator
 * builders at the end read blob sizes straight from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalmeLor.Services;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Dataset;
using Renletec.DAL.SingleFile.Utility;
using FileModel = Renletec.DAL.SingleFile.Dataset.FileModel;

namespace Renletec.DAL.SingleFile.Services
{
    using ExchangeLocatorCollection = IItemsProvider<ExchangeDataLocator>;

    public partial class ExchangeDAService
        : DAServiceBase
        , IExchangeDAService3
        , IExchangeDAService2
        , IExchangeDAService
    {
        /// <summary>
        /// One shared empty provider, handed out by EmptyChangesetResult whenever a client or order
        /// is not found, so callers get an empty set rather than null.
        /// </summary>
        private static readonly ItemProviderStub<ExchangeDataLocator> kEmptySet = new ItemProviderStub<ExchangeDataLocator>();

        #region Construction

        public ExchangeDAService(DatasetManager manager, Prism.Events.IEventAggregator eventAggregator)
            : base(manager, eventAggregator)
        {
        }

        #endregion

        public ExchangeLocatorCollection EmptyChangesetResult
        {
            get { return kEmptySet; }
        }

        /// <summary>
        /// Builds a client's whole changeset: one locator for the client row, then one for each
        /// order row and one for each measurement row carrying that client's uid. For example, a
        /// client with 2 orders and 3 measurements yields 6 locators in that sequence. An unknown
        /// client gives the shared empty set.
        /// </summary>
        public ExchangeLocatorCollection GetChangesForClient(Guid uidClient, ExchangeOptions options)
        {
            FileModel model = GetDatasetModel();

            // Client, order, measurement: the lock order StartProduction and the client delete use,
            // so every table read here is read under its own lock.
            lock (model.ClientTable)
            lock (model.OrderTable)
            lock (model.MeasurementTable)
            {
                FileModel.ClientTableRow client = model.ClientTable.FindByuidClient(uidClient);
                if (client == null)
                {
                    return EmptyChangesetResult;
                }

                // ToList runs the deferred Where and Select queries while all three locks are
                // still held, so the returned provider holds finished locators and no live query
                // over the tables.
                return new ListItemsProvider<ExchangeDataLocator>(
                    Enumerable.Repeat(CreateLocator(client), 1) // the client row
                        .Concat(model.OrderTable
                            .Where(tr => tr.uidClient == uidClient)
                            .Select(tr => CreateLocator(tr)))
                        .Concat(model.MeasurementTable
                            .Where(tr => tr.uidClient == uidClient)
                            .Select(tr => CreateLocator(tr)))
                        .ToList());
            }
        }

        /// <summary>
        /// Returns two locators, client first and then the order, or the shared empty set when the
        /// order is missing or its client row cannot be found.
        /// </summary>
        public ExchangeLocatorCollection GetChangesForOrder(Guid uidOrder, ExchangeOptions options)
        {
            FileModel model = GetDatasetModel();

            lock (model.OrderTable)
            {
                FileModel.OrderTableRow order = model.OrderTable.FindByuidOrder(uidOrder);
                if (order == null)
                {
                    return EmptyChangesetResult;
                }

                // The client table is locked only after the order is found, because the client uid
                // is read from the order row.
                lock (model.ClientTable)
                {
                    FileModel.ClientTableRow client = model.ClientTable.FindByuidClient(order.uidClient);
                    if (client == null)
                    {
                        return EmptyChangesetResult;
                    }
                    return new ListItemsProvider<ExchangeDataLocator>(
                        Enumerable
                            .Repeat(CreateLocator(client), 1) // the client row
                            .Concat(Enumerable.Repeat(CreateLocator(order), 1))
                            .ToList());
                }
            }
        }

        public bool Import(ProductionEntity production, Stream millMesh, ConflictResolutionAction conflictMode)
        {
            // Forwards to the four-parameter overload with Guid.Empty as the last argument.
            return Import(production, millMesh, conflictMode, Guid.Empty);
        }

        /// <summary>
        /// Adds a new client row built from the entity and returns true once the row is added. The
        /// entity itself is edited first: marker names are blanked and a missing birthdate is
        /// filled in. Those edited values are what gets serialized.
        /// </summary>
        public bool Import(ClientEntity client, Stream photo, ConflictResolutionAction conflictMode)
        {
            FileModel model = GetDatasetModel();

            lock (model.ClientTable)
            {
                FileModel.ClientTableRow tableRow = model.ClientTable.NewClientTableRow();

                // A name equal to its marker string is cleared before serialization, so the marker
                // never reaches the stored XML.
                if (client.FirstName == "$RENLETEC$")
                {
                    client.FirstName = string.Empty;
                }
                if (client.LastName == "$SE$")
                {
                    client.LastName = string.Empty;
                }

                if (!client.Birthdate.HasValue)
                {
                    // As in ClientDAService.Save: the stub stands for a missing birthdate.
                    client.Birthdate = SEDataConstants.kBirthdateStub.Date;
                }

                tableRow.uidClient = client.Uid;
                tableRow.strEntityID = client.Id;
                tableRow.ysnModified = false;
                // The whole entity is kept as XML bytes in xmlObject, and readers deserialize it
                // from that array.
                using (MemoryStream stream = new MemoryStream())
                {
                    client.WriteXml().Save(stream);
                    tableRow.xmlObject = stream.ToArray();
                }

                // A photo file is written only for a non-null, non-empty stream. Reading Length
                // requires a stream that supports seeking.
                if (photo != null && photo.Length > 0)
                {
                    tableRow.strPhotoPath = CreateBlobPath();
                    using (FileStream fs = new FileStream(tableRow.strPhotoPath, FileMode.Create, FileAccess.Write))
                    using (new ScopedStreamState(photo, 0))
                    {
                        photo.CopyTo(fs);
                    }
                }

                // The row joins the table only after its fields and files are in place.
                model.ClientTable.AddClientTableRow(tableRow);
            }
            return true;
        }

        /// <summary>
        /// Follows the client import but has two optional files: geometry goes to strGeoPath and
        /// the model stream to strModelPath, each written only when non-empty. The dataset lives in
        /// the local storage because the parameter named model is a stream.
        /// </summary>
        public bool Import(OrderEntity order, Stream geometry, Stream model, ConflictResolutionAction conflictMode)
        {
            FileModel storage = GetDatasetModel();

            lock (storage.OrderTable)
            {
                FileModel.OrderTableRow tableRow = storage.OrderTable.NewOrderTableRow();
                tableRow.uidOrder = order.Uid;
                tableRow.uidClient = order.UidClient;
                tableRow.strEntityID = order.Id;
                tableRow.ysnModified = false;

                using (MemoryStream stream = new MemoryStream())
                {
                    order.WriteXml().Save(stream);
                    tableRow.xmlObject = stream.ToArray();
                }

                if (geometry != null && geometry.Length > 0)
                {
                    tableRow.strGeoPath = CreateBlobPath();
                    using (FileStream fs = new FileStream(tableRow.strGeoPath, FileMode.Create, FileAccess.Write))
                    using (new ScopedStreamState(geometry, 0))
                    {
                        geometry.CopyTo(fs);
                    }
                }

                if (model != null && model.Length > 0)
                {
                    tableRow.strModelPath = CreateBlobPath();
                    using (FileStream fs = new FileStream(tableRow.strModelPath, FileMode.Create, FileAccess.Write))
                    using (new ScopedStreamState(model, 0))
                    {
                        model.CopyTo(fs);
                    }
                }

                storage.OrderTable.AddOrderTableRow(tableRow);
            }
            return true;
        }

        /// <summary>
        /// Stores a measurement row with its XML and, when the data stream is non-empty, a data
        /// file whose path is kept in strBlobPath.
        /// </summary>
        public bool Import(MeasurementEntity measurement, Stream data, ConflictResolutionAction conflictMode)
        {
            FileModel model = GetDatasetModel();

            lock (model.MeasurementTable)
            {
                FileModel.MeasurementTableRow tableRow = model.MeasurementTable.NewMeasurementTableRow();
                tableRow.uidMeasurement = measurement.Uid;
                tableRow.uidClient = measurement.UidClient;

                tableRow.strBlobPath = CreateBlobPath();
                using (MemoryStream stream = new MemoryStream())
                {
                    measurement.WriteXml().Save(stream);
                    tableRow.xmlObject = stream.ToArray();
                }

                if (data != null && data.Length > 0)
                {
                    tableRow.strBlobPath = CreateBlobPath();
                    using (FileStream fs = new FileStream(tableRow.strBlobPath, FileMode.Create, FileAccess.Write))
                    using (new ScopedStreamState(data, 0))
                    {
                        data.CopyTo(fs);
                    }
                }

                model.MeasurementTable.AddMeasurementTableRow(tableRow);
            }
            return true;
        }

        public bool IsInterfaceSupported(ExchangeDAVersion version)
        {
            return true; // single file DAL supports every interface version
        }


        /// <summary>
        /// Client locators report the photo file's size as BlobSize.
        /// </summary>
        private ExchangeDataLocator CreateLocator(FileModel.ClientTableRow row)
        {
            return new ExchangeDataLocator()
            {
                UidClient = row.uidClient,
                BlobSize = GetBlobSize(row.strPhotoPath),
                IdEntity = row.strEntityID,
            };
        }

        /// <summary>
        /// Order locators set no BlobSize, so the geometry and model files are not counted.
        /// </summary>
        private ExchangeDataLocator CreateLocator(FileModel.OrderTableRow row)
        {
            return new ExchangeDataLocator()
            {
                UidClient = row.uidClient,
                UidOrder = row.uidOrder,
                IdEntity = row.strEntityID,
            };
        }

        /// <summary>
        /// Measurement locators take their size from the data file at strBlobPath, which is 0 when
        /// no file exists there.
        /// </summary>
        private ExchangeDataLocator CreateLocator(FileModel.MeasurementTableRow row)
        {
            ExchangeDataLocator locator = new ExchangeDataLocator()
            {
                UidClient = row.uidClient,
                UidMeasurement = row.uidMeasurement,
                BlobSize = GetBlobSize(row.strBlobPath),
            };

            // add masurement data size
            if (!string.IsNullOrEmpty(row.strBlobPath) && File.Exists(row.strBlobPath))
            {
                FileInfo info = new FileInfo(row.strBlobPath);
                locator.BlobSize = (ulong)info.Length;
            }
            return locator;
        }

        /// <summary>
        /// Returns the file length in bytes, or 0 when no file exists at the path. File.Exists
        /// returns false for null or empty paths, so those also yield 0.
        /// </summary>
        private static ulong GetBlobSize(string blobPath)
        {
            if (File.Exists(blobPath))
            {
                FileInfo info = new FileInfo(blobPath);
                return (ulong)info.Length;
            }
            return 0;
        }
    }
}
