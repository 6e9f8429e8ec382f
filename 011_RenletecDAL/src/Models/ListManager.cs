/*
 * Caches the lookup lists used by the data layer, one lazily loaded paged collection per ListType,
 * fetched through the list data service. The indexer rebuilds the whole cache when more than
 * GlobalParams.ListManagerRefreshInterval has passed since the last rebuild. Refresh does the same
 * on demand and whenever a list service starts. A rebuild sends every old collection through
 * AsyncDispose and registers new Lazy entries that have not loaded yet. It then raises a change
 * notification for all properties, so bound views read their lists again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Prism.Events;

namespace Renletec.DAL.Models
{
    public class ListManager : ManagerViewModel
    {
      // Fields

        static readonly PropertyChangedEventArgs kResetEventArgs = new PropertyChangedEventArgs(String.Empty);

        readonly Dictionary<ListType, Lazy<VirtualizingCollection<ListValue>>> m_listCache = new Dictionary<ListType, Lazy<VirtualizingCollection<ListValue>>>();
        /// <summary>
        /// Time of the last PopulateCache call, compared against the refresh interval on each
        /// indexer read.
        /// </summary>
        DateTime m_lastTouchTime = DateTime.Now;

      // Constructors

        public ListManager(IListDAService listDA, IEventAggregator eventAggregator) : base(eventAggregator)
        {
            ListDAService = listDA;
            PopulateCache();
        }

      // Properties

        public IListDAService ListDAService { get; private set; }

        /// <summary>
        /// Obsolete with error set to true, so any code that references this property fails to
        /// compile.
        /// </summary>
        [Obsolete("", true)]
        public IDBConnectionService DatabaseConnection { get; private set; }

        public VirtualizingCollection<ListValue> this[ListType key]
        {
            get
            {
                // For example, with a 10-minute interval, a read 11 minutes after the last rebuild
                // rebuilds all lists first. The caller then gets a new collection that has not
                // loaded yet.
                if (DateTime.Now - m_lastTouchTime > GlobalParams.ListManagerRefreshInterval)
                {
                    Refresh();
                }

                // A ListType not registered in PopulateCache throws KeyNotFoundException from the
                // dictionary indexer.
                return m_listCache[key].Value;
            }
        }

      // Methods

        public void Refresh()
        {
            // ClearCache must come first, because PopulateCache uses Dictionary.Add, which throws
            // ArgumentException for keys already present.
            ClearCache();
            PopulateCache();
            NotifyPropertyChanged(kResetEventArgs);
        }

      // ManagerViewModel

        protected override bool OnAcceptServiceEvent(IServiceBase service)
        {
            return service is IListDAService;
        }

        protected override void OnServiceStarted(IServiceBase service)
        {
            base.OnServiceStarted(service);
            Refresh();
        }

      // Private Methods

        void PopulateCache()
        {
            m_lastTouchTime = DateTime.Now;
            // Each entry only wraps a loader, so no service call is made until that particular
            // list is first read.
            m_listCache.Add(ListType.Salutation, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.Salutation)));
            m_listCache.Add(ListType.Title, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.Title)));
            m_listCache.Add(ListType.DeliveryAddress, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.DeliveryAddress)));
            m_listCache.Add(ListType.InsuranceType, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.InsuranceType)));
            m_listCache.Add(ListType.InsuranceCompany, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.InsuranceCompany)));
            m_listCache.Add(ListType.Responsible, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.Responsible)));
            m_listCache.Add(ListType.OrderKind, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.OrderKind)));
            m_listCache.Add(ListType.AttPhysician, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.AttPhysician)));
            m_listCache.Add(ListType.ShoeState, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.ShoeState)));
            m_listCache.Add(ListType.ShoeType, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.ShoeType)));
            m_listCache.Add(ListType.ShoeSize, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.ShoeSize)));
            m_listCache.Add(ListType.ShoeManufacturer, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.ShoeManufacturer)));
            m_listCache.Add(ListType.ShoeModel, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.ShoeModel)));
            m_listCache.Add(ListType.BlockType, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.BlockType)));
            m_listCache.Add(ListType.BlockCover, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.BlockCover)));
            m_listCache.Add(ListType.Inventory, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.Inventory)));
            m_listCache.Add(ListType.Prescreption, new Lazy<VirtualizingCollection<ListValue>>(() => LoadList(ListType.Prescreption)));
        }

        void ClearCache()
        {
            foreach (Lazy<VirtualizingCollection<ListValue>> col in m_listCache.Values)
            {
                // Every old entry, loaded or not, goes through AsyncDispose before the dictionary
                // is emptied.
                col.AsyncDispose();
            }
            m_listCache.Clear();
        }

        VirtualizingCollection<ListValue> LoadList(ListType listType)
        {
            // A missing service is an error when a list loads, whereas a stopped service yields
            // its empty list instead.
            if (ListDAService == null)
            {
                throw new InvalidOperationException();
            }
            if (!ListDAService.IsRunning)
            {
                // The empty list is wrapped without the page size and cache lifetime that a real
                // load uses.
                return new VirtualizingCollection<ListValue>(ListDAService.EmptyList);
            }
            return new VirtualizingCollection<ListValue>(ListDAService.LoadList(listType), GlobalParams.CollectionPageSize, GlobalParams.CollectionCacheTTL);
        }
    }
}
