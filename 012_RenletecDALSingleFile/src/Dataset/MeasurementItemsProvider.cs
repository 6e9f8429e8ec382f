/*
 * Presents one client's measurement rows, taken from the dataset model held by a DatasetManager,
 * as a pageable list of either deserialized MeasurementItem objects or their measurement Guids.
 * Each query first asks GetDatasetModel for the model and answers with 0, an empty list, false or
 * -1 when the manager is not running. Reads lock the MeasurementTable while they run. Each row
 * stores its measurement as XML bytes, which are turned into objects only when fetched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Renletec.Common.Data;
using Renletec.DAL.SingleFile.Services;

namespace Renletec.DAL.SingleFile.Dataset
{
    internal class MeasurementItemsProvider : IItemsProvider<MeasurementItem>, IItemsProvider<System.Guid>
    {
        /// <summary>
        /// Counting, paging and indexing use only the rows whose uidClient equals this value.
        /// </summary>
        private readonly System.Guid m_uidClient;

        private readonly DatasetManager m_manager;

        public MeasurementItemsProvider( System.Guid uidClient, DatasetManager manager)
        {
            m_uidClient = uidClient;
            m_manager = manager;
        }

        /// <summary>
        /// Any exception while counting is swallowed and reported as an empty set.
        /// </summary>
        public int FetchCount()
        {
            try
            {
                FileModel dataset = GetDatasetModel();
                if (dataset == null)
                    return 0;

                lock (dataset.MeasurementTable)
                {
                    return dataset.MeasurementTable.Count( row => row.uidClient == m_uidClient);
                }
            }
            catch(Exception)
            {
                return 0;
            }

        }

        public IList<MeasurementItem> FetchRange(int startIndex, int count)
        {
            FileModel dataset = GetDatasetModel();
            if (dataset == null)
                return new List<MeasurementItem>();

            lock (dataset.MeasurementTable)
            {
                // ToList runs inside the lock because Skip and Take are lazy, and enumerating
                // after the lock is released would read the table unlocked.
                return FetchRows(startIndex, count).Select( row => DeserializeItem(row.xmlObject) ).ToList();
            }
        }

        public bool Contains(MeasurementItem item)
        {
            if (item == default(MeasurementItem))
                return false;

            return Contains(item.Uid);
        }

        public int IndexOf(MeasurementItem item)
        {
            if (item == default(MeasurementItem))
                return -1;

            return IndexOf(item.Uid);
        }

        IList<System.Guid> IItemsProvider<System.Guid>.FetchRange(int startIndex, int count)
        {
            FileModel dataset = GetDatasetModel();
            if (dataset == null)
                return new List<System.Guid>();

            lock (dataset.MeasurementTable)
            {
                return FetchRows(startIndex, count).Select( row => row.uidMeasurement ).ToList();
            }
        }

        /// <summary>
        /// Matches by uidMeasurement over all rows of the table. Guid.Empty is rejected before the
        /// model is touched.
        /// </summary>
        public bool Contains(System.Guid item)
        {
            if (item == System.Guid.Empty)
                return false;

            FileModel dataset = GetDatasetModel();
            if (dataset == null)
                return false;

            lock (dataset.MeasurementTable)
            {
                return dataset.MeasurementTable.Any( row => row.uidMeasurement == item );
            }

        }

        public int IndexOf(System.Guid item)
        {
            if (System.Guid.Empty == item)
                return -1;

            FileModel dataset = GetDatasetModel();
            if (dataset == null)
                return -1;

            lock (dataset.MeasurementTable)
            {
                FileModel.MeasurementTableRow row = dataset.MeasurementTable.FindByuidMeasurement(item);

                // The position is counted within this client's rows only. With client rows A, B,
                // C, looking up B gives 1, and a row owned by another client yields -1 from
                // List.IndexOf.
                return (row != null) ? dataset.MeasurementTable.Where( r => r.uidClient == m_uidClient ).ToList().IndexOf(row) : -1;
            }
        }

        private FileModel GetDatasetModel()
        {
            if (!m_manager.IsRunning)
                return null;

            return m_manager.Model;
        }

        /// <summary>
        /// Wraps the stored bytes in a memory stream that is disposed once ReadXmlAsMeasurementItem
        /// returns.
        /// </summary>
        private MeasurementItem DeserializeItem( byte[] xmlData)
        {
            using (Stream strm = new MemoryStream(xmlData))
            {
                return MeasurementEntity.ReadXmlAsMeasurementItem(strm);
            }
        }

        /// <summary>
        /// Callers hold the table lock and have already checked for a null model, because this
        /// fetches the model again and dereferences it directly.
        /// </summary>
        private IEnumerable<FileModel.MeasurementTableRow> FetchRows(int startIndex, int count)
        {
            return GetDatasetModel().MeasurementTable.Where( row => row.uidClient == m_uidClient ).Skip(startIndex).Take(count);
        }
    }
}
