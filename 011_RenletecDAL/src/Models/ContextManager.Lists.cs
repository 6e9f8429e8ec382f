/*
 * Holds three paged lists derived from the current context: the client's orders, the order's
 * productions and the production's tracking entries. Each is a thread-safe Lazy whose factory
 * picks an empty provider when the owning Uid is Guid.Empty, and otherwise queries the matching DA
 * service with the page size and cache lifetime from GlobalParams. The Reset methods are called
 * from the client, order and production resets, so the next read of a list queries again. The
 * order and production lists carry their sort across rebuilds through SortOrderStorage; the
 * tracking list has no sort storage.
 */
using System;
using System.ComponentModel;

using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Utility;

namespace Renletec.DAL.Models
{
	partial class ContextManager
	{
		public SortableVirtualizingCollection<OrderItem> ClientOrders { get { return m_clientOrdersLazyLoader.Value; } }
		public bool IsClientOrdersReady { get { return m_clientOrdersLazyLoader.IsValueCreated; } }

		public SortableVirtualizingCollection<ProductionItem> OrderProductions { get { return m_orderProductionsLazyLoader.Value; } }
		public bool IsOrderProductionsReady { get { return m_orderProductionsLazyLoader.IsValueCreated; } }

		public VirtualizingCollection<ProductionTrackingItem> ProductionTracking { get { return m_trackingLazyLoader.Value; } }
		public bool IsProductionTrackingReady { get { return m_trackingLazyLoader.IsValueCreated; } }

		/// <summary>
		/// Only records the sort; the open list is not rebuilt here, and the stored value is used
		/// the next time the collection is created.
		/// </summary>
		public void SetClientOrdersSorting(SortDescription sortDescription)
		{
			m_lastClientOrdersSort.Store(sortDescription);
		}

		public void SetOrderProductionsSorting(SortDescription sortDescription)
		{
			m_lastOrderProductionsSort.Store(sortDescription);
		}

		#region List methods

		private readonly SortOrderStorage m_lastClientOrdersSort = new SortOrderStorage();
		private readonly SortOrderStorage m_lastOrderProductionsSort = new SortOrderStorage();

		private Lazy<SortableVirtualizingCollection<OrderItem>> m_clientOrdersLazyLoader;
		private Lazy<SortableVirtualizingCollection<ProductionItem>> m_orderProductionsLazyLoader;
		private Lazy<VirtualizingCollection<ProductionTrackingItem>> m_trackingLazyLoader;

		/// <summary>
		/// Runs after client, order and production are initialized, because the factories read
		/// UidClient, UidOrder and UidProduction when a list is first read.
		/// </summary>
		private void InitializeLists()
		{
			m_clientOrdersLazyLoader = CreateClientOrdersLazyLoader();
			m_orderProductionsLazyLoader = CreateOrderProductionsLazyLoader();
			m_trackingLazyLoader = CreateTrackingLazyLoader();
		}

		private Lazy<SortableVirtualizingCollection<OrderItem>> CreateClientOrdersLazyLoader()
		{
			// Storing the outgoing collection's sort before disposing it lets a different client's
			// order list open with the sort the user last chose.
			m_lastClientOrdersSort.Store(m_clientOrdersLazyLoader);

			m_clientOrdersLazyLoader.AsyncDispose();

			return new Lazy<SortableVirtualizingCollection<OrderItem>>(LazyLoadClientOrders, true);
		}

		private SortableVirtualizingCollection<OrderItem> LazyLoadClientOrders()
		{
			// A client without a Uid has no stored orders, so the empty provider is used.
			var itemsProvider = Guid.Empty == UidClient ?
				OrderDAService.EmptyClientOrders :
				OrderDAService.LoadClientOrders(UidClient, m_lastClientOrdersSort.SortDescriptions);

			// Always set order list collection to virtualize items
			return new SortableVirtualizingCollection<OrderItem>(itemsProvider, GlobalParams.CollectionPageSize, GlobalParams.CollectionCacheTTL);
		}

		private void ResetClientOrders()
		{
			m_clientOrdersLazyLoader.Reset(() => m_clientOrdersLazyLoader = CreateClientOrdersLazyLoader());
		}

		private Lazy<SortableVirtualizingCollection<ProductionItem>> CreateOrderProductionsLazyLoader()
		{
			m_lastOrderProductionsSort.Store(m_orderProductionsLazyLoader);

			m_orderProductionsLazyLoader.AsyncDispose();

			return new Lazy<SortableVirtualizingCollection<ProductionItem>>(LazyLoadOrderProductions, true);
		}

		private SortableVirtualizingCollection<ProductionItem> LazyLoadOrderProductions()
		{
			// Productions are keyed by UidOrder alone; an unsaved order gets the empty provider.
			var itemsProvider = Guid.Empty == UidOrder ?
				ProductionDAService.EmptyOrderProductions :
				ProductionDAService.LoadOrderProductions(UidOrder, m_lastOrderProductionsSort.SortDescriptions);

			return new SortableVirtualizingCollection<ProductionItem>(itemsProvider, GlobalParams.CollectionPageSize, GlobalParams.CollectionCacheTTL);
		}

		private void ResetOrderProductions()
		{
			m_orderProductionsLazyLoader.Reset(() => m_orderProductionsLazyLoader = CreateOrderProductionsLazyLoader());
		}

		private Lazy<VirtualizingCollection<ProductionTrackingItem>> CreateTrackingLazyLoader()
		{
			// Tracking has no sort storage, so the outgoing collection is only disposed.
			m_trackingLazyLoader.AsyncDispose();

			return new Lazy<VirtualizingCollection<ProductionTrackingItem>>(LazyLoadProductionTracking, true);
		}

		private VirtualizingCollection<ProductionTrackingItem> LazyLoadProductionTracking()
		{
			// Tracking entries are keyed by UidProduction alone; with no production the empty
			// provider is used.
			var itemsProvider = Guid.Empty == UidProduction ?
				ProductionDAService.EmptyProductionTracking :
				ProductionDAService.LoadProductionTracking(UidProduction);
				
			return new VirtualizingCollection<ProductionTrackingItem>(itemsProvider, GlobalParams.CollectionPageSize, GlobalParams.CollectionCacheTTL);
		}

		private void ResetProductionTracking()
		{
			m_trackingLazyLoader.Reset(() => m_trackingLazyLoader = CreateTrackingLazyLoader());
		}
		#endregion
	}
}
