/*
 * Keeps measurement entities in the dataset's MeasurementTable, one row for each measurement. A
 * row holds the entity's XML serialization and, when there is data, the path of a separate data
 * file. Load and LoadData read the XML and the file back, Save writes them, and Delete and
 * DeleteAll remove both. Each change also sets ysnModified on the owning client row, taking the
 * client-table lock inside the measurement-table lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BLToolkit.EditableObjects;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Dataset;
using Renletec.DAL.SingleFile.Extensions;
using Renletec.DAL.SingleFile.Utility;
using FileModel = Renletec.DAL.SingleFile.Dataset.FileModel;

namespace Renletec.DAL.SingleFile.Services
{
    public class MeasurementDAService
        : DAServiceBase
        , IMeasurementDAService
    {
        private static readonly ItemProviderStub<MeasurementItem> kEmptySet = new ItemProviderStub<MeasurementItem>();

        public MeasurementDAService(DatasetManager manager, Prism.Events.IEventAggregator eventAggregator)
            : base(manager, eventAggregator)
        {
        }

        public IItemsProvider<MeasurementItem> EmptyMeasurements => kEmptySet;

        public IItemsProvider<MeasurementItem> LoadMeasurements(Guid uidClient, IEnumerable<SortDescription> sortDescription)
        {
            // Returns a new MeasurementItemsProvider bound to the client uid and the dataset
            // manager, and takes no table lock here.
            return new MeasurementItemsProvider(uidClient, DatasetManager);
        }

        /// <summary>
        /// Fills the caller's entity from the stored XML. An empty uid or a null entity throws an
        /// argument exception, and a missing row or missing XML throws EntityNotFoundException.
        /// </summary>
        public void Load(Guid uidMeasurement, MeasurementEntity measurement)
        {
            if (uidMeasurement == Guid.Empty)
            {
                throw new ArgumentException("Invalid measurement UID");
            }

            if (measurement == null)
            {
                throw new ArgumentNullException(nameof(measurement));
            }

            FileModel model = GetDatasetModel();
            lock (model.MeasurementTable)
            {
                FileModel.MeasurementTableRow row = model.MeasurementTable.FindByuidMeasurement(uidMeasurement);
                if (row == null || row.xmlObject == null)
                {
                    throw new EntityNotFoundException<MeasurementEntity>(uidMeasurement);
                }
                else
                {
                    using (MemoryStream stream = new MemoryStream(row.xmlObject))
                    {
                        measurement.ReadXml(stream);
                    }
                }
            }
        }


        /// <summary>
        /// Copies the data file into the caller's stream and returns true. It returns false when
        /// there is no row, no path, or no file on disk.
        /// </summary>
        public bool LoadData(Guid uidMeasurement, Stream data)
        {
            if (uidMeasurement == Guid.Empty)
            {
                throw new ArgumentException(nameof(uidMeasurement));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            FileModel model = GetDatasetModel();
            lock (model.MeasurementTable)
            {
                FileModel.MeasurementTableRow row = model.MeasurementTable.FindByuidMeasurement(uidMeasurement);
                if (row == null || string.IsNullOrEmpty(row.strBlobPath) || !File.Exists(row.strBlobPath))
                {
                    // no data available
                    return false;
                }
                // A seekable target is truncated first so that old content cannot trail the copied
                // bytes. A non-seekable target receives the bytes at its current position.
                if (data.CanSeek)
                {
                    data.SetLength(0);
                }

                // FileShare.Read lets other readers open the same file during the copy.
                using (FileStream fs = new FileStream(row.strBlobPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.CopyTo(data);
                }

                data.Flush();
                // Rewinding leaves the stream ready for the caller to read from the start.
                if (data.CanSeek)
                {
                    data.Position = 0;
                }
            }

            return true;
        }


        /// <summary>
        /// Inserts or updates the entity's row, and rewrites its data file when the entity has
        /// data.
        /// </summary>
        public void Save(MeasurementEntity measurement)
        {
            if (measurement == null)
            {
                throw new ArgumentNullException(nameof(measurement));
            }

            FileModel model = GetDatasetModel();
            // IsNew is read before UpdateCreationInfo and AcceptChanges run, so the
            // insert-or-update choice follows the entity's state as it was passed in.
            bool isNew = measurement.IsNew;

            // update creation info in any case
            measurement.UpdateCreationInfo(GetStationID());

            measurement.AcceptChanges();

            lock (model.MeasurementTable)
            {
                FileModel.MeasurementTableRow row;
                if (isNew)
                {
                    row = model.MeasurementTable.NewMeasurementTableRow();
                    row.uidMeasurement = measurement.Uid;
                }
                else
                {
                    // An existing row is found by uid and updated in place. A row is added to the
                    // table only in the new case below.
                    row = model.MeasurementTable.FindByuidMeasurement(measurement.Uid);
                }

                row.uidClient = measurement.UidClient;
                // Each save that has data gets a new path from CreateBlobPath, set before the XML
                // is written. The file itself is written afterwards.
                if (measurement.HasData)
                {
                    row.strBlobPath = CreateBlobPath();
                }

                using (MemoryStream stream = new MemoryStream())
                {
                    measurement.WriteXml().Save(stream);
                    row.xmlObject = stream.ToArray();
                }

                if (measurement.HasData)
                {
                    // FileMode.Create overwrites any file already at that path.
                    using (FileStream fs = new FileStream(row.strBlobPath, FileMode.Create, FileAccess.Write))
                    using (new ScopedStreamState(measurement.Data, 0))
                    {
                        measurement.Data.CopyTo(fs);
                    }
                }

                if (isNew)
                {
                    model.MeasurementTable.AddMeasurementTableRow(row);
                }

                // touch client
                lock (model.ClientTable)
                {
                    FileModel.ClientTableRow clientRow = model.ClientTable.FindByuidClient(measurement.UidClient);
                    clientRow.ysnModified = true;
                }

            }
        }


        /// <summary>
        /// Returns false for an empty uid or an unknown row. It also returns false when any
        /// exception occurs during file deletion, row removal or the client update.
        /// </summary>
        public bool Delete(Guid uidMeasurement)
        {
            if (uidMeasurement == Guid.Empty)
            {
                return false;
            }

            FileModel model = GetDatasetModel();
            lock (model.MeasurementTable)
            {
                FileModel.MeasurementTableRow row = model.MeasurementTable.FindByuidMeasurement(uidMeasurement);
                if (row == null)
                {
                    return false;
                }
                bool deleteSuccess = true;
                // Read before the row is removed: a removed row holds no data.
                Guid uidClient = row.uidClient;
                try
                {
                    // The data file is deleted first, then the row is removed.
                    row.strBlobPath.SafeDeleteFile();
                    model.MeasurementTable.RemoveMeasurementTableRow(row);

                    // touch client
                    lock (model.ClientTable)
                    {
                        FileModel.ClientTableRow clientRow = model.ClientTable.FindByuidClient(uidClient);
                        clientRow.ysnModified = true;
                    }
                }
                catch (Exception)
                {
                    deleteSuccess = false;
                }
                return deleteSuccess;
            }
        }

        /// <summary>
        /// Deletes all measurements of the client together with their data files.
        /// </summary>
        /// <param name="uidClient">UID of client</param>
        public void DeleteAll(Guid uidClient)
        {
            if (uidClient == Guid.Empty)
            {
                return;
            }

            FileModel model = GetDatasetModel();
            lock (model.MeasurementTable)
            {
                // ToArray takes a snapshot of the matching rows, because removing rows while
                // enumerating the table directly would break the enumeration.
                foreach (FileModel.MeasurementTableRow row in model.MeasurementTable.Where(r => r.uidClient == uidClient).ToArray())
                {
                    row.strBlobPath.SafeDeleteFile();
                    model.MeasurementTable.RemoveMeasurementTableRow(row);
                }

                // touch client
                lock (model.ClientTable)
                {
                    FileModel.ClientTableRow clientRow = model.ClientTable.FindByuidClient(uidClient);
                    clientRow.ysnModified = true;
                }

            }
        }

        /// <summary>
        /// Checks only that a row exists; it does not look at the XML or the data file.
        /// </summary>
        public bool Exists(Guid uidMeasurement)
        {
            if (uidMeasurement == Guid.Empty)
            {
                return false;
            }

            FileModel model = GetDatasetModel();
            lock (model.MeasurementTable)
            {
                FileModel.MeasurementTableRow row = model.MeasurementTable.FindByuidMeasurement(uidMeasurement);
                return row != null;
            }
        }
    }
}
