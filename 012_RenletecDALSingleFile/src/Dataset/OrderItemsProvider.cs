/*
 * Pages through one client's orders by filtering the order table on uidClient under the table's
 * lock and deserializing each match into an OrderItem. FetchCount counts matching rows without
 * deserializing them. FetchRange, Contains and IndexOf all rebuild the full sorted list through
 * FetchAll, so each call reflects the table as it is at that moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using Renletec.Common.Data;
using Renletec.DAL.SingleFile.Extensions;
using Renletec.DAL.SingleFile.Services;

namespace Renletec.DAL.SingleFile.Dataset
{
    /// <summary>
    /// The orders of one client, read from the dataset on every call and sorted as given at
    /// construction; a stopped manager answers as an empty store.
    /// </summary>
    internal class OrderItemsProvider : IItemsProvider<OrderItem>
    {
        private readonly Guid m_uidClient;

        private readonly List<SortDescription> m_sortDescription;

        private readonly DatasetManager m_manager;

        public OrderItemsProvider(Guid uidClient, IEnumerable<SortDescription> sortDescription, DatasetManager manager)
        {
            m_uidClient = uidClient;
            // A null sort list becomes empty. Copying it means later changes to the caller's
            // sequence do not change this provider's order.
            m_sortDescription = (sortDescription ?? Enumerable.Empty<SortDescription>()).ToList();
            m_manager = manager;
        }

        public int FetchCount()
        {
            if (!m_manager.IsRunning)
                return 0;

            FileModel dataset = m_manager.Model;
            // FetchAll takes the same lock on the table object, so counting and fetching are
            // serialized with each other and with other code that locks the table.
            lock (dataset.OrderTable)
            {
                return dataset.OrderTable.Count(row => row.uidClient == m_uidClient);
            }
        }

        public IList<OrderItem> FetchRange(int startIndex, int count)
        {
            // Skip and Take past the end yield a shorter or empty list. For example, startIndex 20
            // and count 10 with 25 orders returns 5 items.
            return FetchAll().Skip(startIndex).Take(count).ToList();
        }

        public bool Contains(OrderItem item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// The search is linear over a freshly deserialized and sorted list, so its cost grows with
        /// the client's order count.
        /// </summary>
        public int IndexOf(OrderItem item)
        {
            // OrderItem equality is by Uid.
            return (item == null) ? -1 : FetchAll().IndexOf(item);
        }

        private List<OrderItem> FetchAll()
        {
            if (!m_manager.IsRunning)
                return new List<OrderItem>();

            FileModel dataset = m_manager.Model;
            lock (dataset.OrderTable)
            {
                return dataset.OrderTable
                    .Where(row => row.uidClient == m_uidClient)
                    .Select(row => DeserializeItem(row.xmlObject))
                    .Sort(m_sortDescription)
                    .ToList();
            }
        }

        private static OrderItem DeserializeItem(byte[] xmlData)
        {
            using (Stream stream = new MemoryStream(xmlData))
            {
                return OrderEntity.ReadXmlAsOrderItem(stream);
            }
        }
    }
}
