using Renletec.Common.Utility;
using Renletec.DAL.Extensions;
using Renletec.DAL.Xml;
using Renletec.DAL.SingleFile.Dataset;
using Renletec.DAL.SingleFile.Extensions;
using System;
using System.IO;
using System.Linq;

namespace Renletec.DAL.SingleFile.Services
{
    public partial class ClientDAService
    {
        /// <summary>
        /// Removes the client with its orders, their productions, its measurements and every blob
        /// file they own. Returns false for an empty or unknown Uid, or when a step throws.
        /// </summary>
        public bool Delete(Guid uidClient)
        {
            if (uidClient == Guid.Empty) { return false; }

            FileModel model = GetDatasetModel();
            // Locks are taken in Client, Order, Production, Measurement order, as StartProduction
            // does.
            lock (model.ClientTable)
            lock (model.OrderTable)
            lock (model.ProductionTable)
            lock (model.MeasurementTable)
            {
                FileModel.ClientTableRow row = model.ClientTable.FindByuidClient(uidClient);
                if (row == null) { return false; }

                try
                {
                    foreach (FileModel.OrderTableRow order in model.OrderTable.Where(r => r.uidClient == uidClient).ToList())
                    {
                        foreach (FileModel.ProductionTableRow production in model.ProductionTable.Where(r => r.uidOrder == order.uidOrder).ToList())
                        {
                            production.strMeshPath.SafeDeleteFile();
                            model.ProductionTable.RemoveProductionTableRow(production);
                        }
                        order.strGeoPath.SafeDeleteFile();
                        order.strModelPath.SafeDeleteFile();
                        model.OrderTable.RemoveOrderTableRow(order);
                    }
                    foreach (FileModel.MeasurementTableRow measurement in model.MeasurementTable.Where(r => r.uidClient == uidClient).ToList())
                    {
                        measurement.strBlobPath.SafeDeleteFile();
                        model.MeasurementTable.RemoveMeasurementTableRow(measurement);
                    }
                    row.strPhotoPath.SafeDeleteFile();
                    model.ClientTable.RemoveClientTableRow(row);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Moves the source client's orders and measurements to the target client, then deletes
        /// the source. Both clients must exist.
        /// </summary>
        public void Merge(Guid uidSource, Guid uidTarget)
        {
            if (uidSource == Guid.Empty) { throw new ArgumentException("uidSource"); }
            if (uidTarget == Guid.Empty) { throw new ArgumentException("uidTarget"); }
            if (uidSource == uidTarget) { return; }

            FileModel model = GetDatasetModel();
            // The same lock order as Delete, which runs inside.
            lock (model.ClientTable)
            lock (model.OrderTable)
            lock (model.ProductionTable)
            lock (model.MeasurementTable)
            {
                FileModel.ClientTableRow target = model.ClientTable.FindByuidClient(uidTarget);
                if (target == null) { throw new EntityNotFoundException<ClientEntity>(uidTarget, EntityAction.Merge); }
                if (model.ClientTable.FindByuidClient(uidSource) == null) { throw new EntityNotFoundException<ClientEntity>(uidSource, EntityAction.Merge); }

                // The client uid is part of the stored XML, so each moved row is rewritten.
                foreach (FileModel.OrderTableRow row in model.OrderTable.Where(r => r.uidClient == uidSource).ToList())
                {
                    OrderEntity order = InstanceOf<OrderEntity>.Create();
                    row.xmlObject = Rewrite(order, row.xmlObject, () => order.UidClient = uidTarget);
                    row.uidClient = uidTarget;
                    row.ysnModified = true;
                }
                foreach (FileModel.MeasurementTableRow row in model.MeasurementTable.Where(r => r.uidClient == uidSource).ToList())
                {
                    MeasurementEntity measurement = InstanceOf<MeasurementEntity>.Create();
                    row.xmlObject = Rewrite(measurement, row.xmlObject, () => measurement.UidClient = uidTarget);
                    row.uidClient = uidTarget;
                }
                target.ysnModified = true;

                // What is left of the source is its own row and photo.
                Delete(uidSource);
            }
        }

        /// <summary>
        /// Stores a copy of the client and its photo under a new Uid and returns that Uid. An
        /// empty or unknown source Uid throws.
        /// </summary>
        public Guid Copy(Guid uidSource, string copySuffix)
        {
            return Copy(uidSource, copySuffix, null);
        }

        /// <summary>
        /// A copy whose SourceId is idSource (the station's when empty); deleteOriginal merges the
        /// original into the copy, so the copy takes over its orders and measurements.
        /// </summary>
        public Guid Branch(Guid uidSource, string copySuffix, string idSource, bool deleteOriginal)
        {
            Guid uidClient = Copy(uidSource, copySuffix, idSource);
            if (deleteOriginal)
            {
                Merge(uidSource, uidClient);
            }
            return uidClient;
        }

        private Guid Copy(Guid uidSource, string copySuffix, string idSource)
        {
            if (uidSource == Guid.Empty) { throw new ArgumentException("uidSource"); }

            FileModel model = GetDatasetModel();
            lock (model.ClientTable)
            {
                FileModel.ClientTableRow sourceRow = model.ClientTable.FindByuidClient(uidSource);
                if (sourceRow == null) { throw new EntityNotFoundException<ClientEntity>(uidSource, EntityAction.Copy); }

                ClientEntity client = InstanceOf<ClientEntity>.Create();
                using (MemoryStream stream = new MemoryStream(sourceRow.xmlObject))
                {
                    client.ReadXml(stream);
                }

                // Clearing the Uid makes the copy new, so it gets its own Uid, Id and creation info.
                client.Uid = Guid.Empty;
                client.UpdateCreationInfo(GetStationID());
                if (!string.IsNullOrEmpty(idSource))
                {
                    client.SourceId = idSource;
                    client.Id = client.CreateId();
                }
                // The suffix is appended with a single space, as an order copy does to its Kind.
                if (!string.IsNullOrWhiteSpace(copySuffix))
                {
                    client.LastName = string.IsNullOrWhiteSpace(client.LastName) ? copySuffix : $"{client.LastName} {copySuffix}";
                }

                FileModel.ClientTableRow targetRow = model.ClientTable.NewClientTableRow();
                targetRow.uidClient = client.Uid;
                targetRow.strEntityID = client.Id;
                targetRow.ysnModified = true;
                targetRow.xmlObject = Serialize(client);
                if (File.Exists(sourceRow.strPhotoPath))
                {
                    targetRow.strPhotoPath = CreateBlobPath();
                    File.Copy(sourceRow.strPhotoPath, targetRow.strPhotoPath);
                }
                model.ClientTable.AddClientTableRow(targetRow);
                return client.Uid;
            }
        }

        /// <summary>
        /// Reads the stored XML into the entity, applies the change and gives the XML back.
        /// </summary>
        private static byte[] Rewrite(IXmlExchange entity, byte[] xml, Action change)
        {
            using (MemoryStream stream = new MemoryStream(xml))
            {
                entity.ReadXml(stream);
            }
            change();
            return Serialize(entity);
        }

        private static byte[] Serialize(IXmlExchange entity)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                entity.WriteXml().Save(stream);
                return stream.ToArray();
            }
        }
    }
}
