/*
 * Tracks the current order the same way as the client: a lazily created OrderEntity, a
 * RollbackContext of order Uids, and reset, load and rollback methods that cascade into
 * production, the order's production list and the order-scoped attachments. Model data is handled
 * apart from the order record. Loading, import, measurement and swap run under m_modelLoadLock and
 * inside a DefferedContextEvent built with BlobBeginLoad and BlobEndLoad arguments for the order.
 * IsOrderModelLoadPending probes that lock without blocking, so OrderHasModelData does not wait on
 * a load in progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Rig.Interop;
using Rig.Interop.Core;

using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Extensions;
using Renletec.DAL.IO;
using Renletec.DAL.Services;

namespace Renletec.DAL.Models
{
	partial class ContextManager
	{
		public OrderEntity Order { get { return m_orderLazyLoader.Value; } }
		public Guid UidOrder { get { return IsOrderReady ? Order.Uid : m_orderRollback.Current; } }

		public bool IsOrderReady { get { return m_orderLazyLoader.IsValueCreated; } }

		public void NewOrder()
		{
			ResetOrder(Guid.Empty);

			ResetProduction(Guid.Empty);

			EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(EntityAction.New));
			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(EntityAction.New));
		}

		public bool LoadOrder(Guid uidOrder)
		{
			// Load only different order, otherwise it is safe to assume
			// that lazy load flag is initialized and UID is correct
			if (uidOrder == UidOrder)
				return true;

			return InternalLoadOrder(uidOrder);
		}

		/// <summary>
		/// Hands the caller the same begin/end event wrapper used inside this class, for the
		/// current UidOrder; the caller disposes it when the deferred work is done.
		/// </summary>
		public IDisposable BeginDefferedOrderBlobLoad()
		{
			return CreateDefferedOrderBlobEvent(UidOrder);
		}

		/// <summary>
		/// Serializes all access to the order's model data in this class and also serves as the
		/// busy flag for IsOrderModelLoadPending.
		/// </summary>
		private readonly object m_modelLoadLock = new object();

		private IDisposable CreateDefferedOrderBlobEvent(Guid uidOrder)
		{
			return new DefferedContextEvent<ContextManagerOrderEvent>(EventAggregator,
				new ContextManagerEventArgs(uidOrder, EntityAction.BlobBeginLoad),
				new ContextManagerEventArgs(uidOrder, EntityAction.BlobEndLoad));
		}

		/// <summary>
		/// Returns the order at once when its model is already loaded or when the order is new,
		/// since a new order has no stored model.
		/// </summary>
		public OrderEntity LoadOrderModel()
		{
			lock (m_modelLoadLock)
			{
				OrderEntity order = Order;

				if (order.ModelLoaded || order.IsNew)
					return order;

				// Block application UI while model load in progress
				using (CreateDefferedOrderBlobEvent(order.Uid))
				{
					order.LoadModel(OrderDAService);

					// User may switch the order while model is being loaded and we will be face in this situation
					//  - order.Uid != UidOrder
					// 
					// Don't cache the order, its digi model, geometry and picture
					if (order.Uid != UidOrder)
					{
						// The model belongs to an order that is no longer current, so its large
						// data is dropped and null is returned; callers must handle null.
						order.DisposeLargeObjects();
						return null;
					}

					return order;
				}
			}
		}

		public void ImportOrderModel(CompositeModelReader reader, IEnumerable<CompositeModelPart> parts)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (parts == null)
				throw new ArgumentNullException("parts");

			// Import holds the model lock, so it cannot overlap a LoadOrderModel running on
			// another thread.
			lock (m_modelLoadLock)
			{
				using (CreateDefferedOrderBlobEvent(UidOrder))
				{
					Order.ImportModel(reader, parts);
				}
			}
		}

		public void ExportOrderModel(CompositeModelWriter writer, IEnumerable<CompositeModelPart> parts)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			lock (m_modelLoadLock)
			{
				// Export also holds the lock but, unlike import, is not wrapped in the begin/end
				// event.
				Order.ExportModel(writer, parts, OrderDAService);
			}
		}

		public void SetOrderMeasurement(ShapeDesign side, IGeometryData geometry)
		{
			if (geometry == null)
				throw new ArgumentNullException("geometry");

			lock (m_modelLoadLock)
			{
				using (CreateDefferedOrderBlobEvent(UidOrder))
				{
					Order.SetMeasurement(side, geometry);
				}
			}
		}

		/// <summary>
		/// Either side may be null and is then left unchanged; with both null no measurement is
		/// set.
		/// </summary>
		public void SetOrderMeasurement(IGeometryData leftGeometry, IGeometryData rightGeometry)
		{
			lock (m_modelLoadLock)
			{
				using (CreateDefferedOrderBlobEvent(UidOrder))
				{
					if (leftGeometry != null)
						Order.SetMeasurement(ShapeDesign.Left, leftGeometry);

					if (rightGeometry != null)
						Order.SetMeasurement(ShapeDesign.Right, rightGeometry);
				}
			}
		}

		public void SaveOrder()
		{
			// Read before Save, as in SaveClient; after a first save the new Uid becomes the
			// rollback Current, and the production list and order-scoped attachment lists are
			// rebuilt for it.
			bool isNew = Order.IsNew;

			Order.Save(OrderDAService);

			// Do old UID reset if save is performed
			if (isNew)
			{
				m_orderRollback.Current = Order.Uid;

				ResetOrderProductions();
				ResetOrderAttachments();
			}

			EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(Order.Uid, EntityAction.Save));
		}

		/// <summary>
		/// The same concurrency check as CanSaveClient, run against the stored order record.
		/// </summary>
		public bool CanSaveOrder(out CreationInfo info)
		{
			info = null;

			if (UidOrder == Guid.Empty)
				return true;

			info = OrderDAService.LoadCreationInfo(UidOrder);
			if (info == null || !info.ModificationDate.HasValue)
				return true;

			if (!Order.CreationInfo.ModificationDate.HasValue)
				return false;

			return Equals(Order.CreationInfo.ModificationDate.Value.TrimSeconds(), info.ModificationDate.Value.TrimSeconds());
		}

		public void SaveOrderModel()
		{
			// Publishes Save for the order like SaveOrder does, but with no new-order handling.
			Order.SaveModel(OrderDAService);
			EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(Order.Uid, EntityAction.Save));
		}

		public void ResetOrderModel()
		{
			// IsOrderReady is checked first because reading Order would run the lazy loader and
			// create an entity only to reset it.
			lock (m_modelLoadLock)
			{
				// Do not call reset if LazyLoad is not active
				if (IsOrderReady)
					Order.ResetModel();
			}
		}

		public void SwapOrderModel()
		{
			lock (m_modelLoadLock)
			{
				// Swapping also needs a created order; with no entity yet the call does nothing.
				if (IsOrderReady)
				{
					using (CreateDefferedOrderBlobEvent(UidOrder))
					{
						Order.SwapModel();
					}
				}
			}
		}

		public bool IsOrderModelLoadPending()
		{
			// TryEnter without a timeout returns at once; failure means another thread holds the
			// lock, so a model operation is in progress. Monitor is reentrant, so a thread that
			// already holds the lock gets false.
			if (!Monitor.TryEnter(m_modelLoadLock))
				return true;

			Monitor.Exit(m_modelLoadLock);
			return false;
		}

		public void RollbackOrder()
		{
			// Reloading the same Uid discards unsaved edits; a new or deleted order falls back to
			// the rollback history.
			if (UidOrder != Guid.Empty && InternalLoadOrder(UidOrder))
				return;

			InternalRollbackOrder();
		}

		public bool CopyOrder(CopyOrderFlags flags, string copySuffix)
		{
			if (UidOrder == Guid.Empty)
				return false;

			// The copy becomes the current order; false means the new Uid could not be loaded.
			Guid uidOrder = OrderDAService.Copy(UidOrder, flags, copySuffix);
			EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(uidOrder, EntityAction.Copy));

			return InternalLoadOrder(uidOrder);
		}

		public bool DeleteOrder()
		{
			if (Guid.Empty == UidOrder)
				return false;

			var uidOrder = UidOrder;
			// On success the context switches to a blank order for the same client and listeners
			// get Delete with the old Uid; on failure nothing changes.
			bool b = OrderDAService.Delete(uidOrder);
			if (b)
			{
				ResetOrder(Guid.Empty);
				EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(uidOrder, EntityAction.Delete));
			}

			return b;
		}

		public bool OrderHasModelData()
		{
			// Model is being loaded at the moment
			if (IsOrderModelLoadPending())
				return false;

			// Reading Order here may run the lazy order load.
			return Order.LeftModel.HasData || Order.RightModel.HasData;
		}

		#region Orders

		private Lazy<OrderEntity> m_orderLazyLoader;
		private RollbackContext m_orderRollback;

		private void InitializeOrder()
		{
			m_orderRollback = new RollbackContext(Guid.Empty);
			m_orderLazyLoader = CreateOrderLazyLoader();
		}

		private Lazy<OrderEntity> CreateOrderLazyLoader()
		{
			return new Lazy<OrderEntity>(LazyLoadOrder, true);
		}

		private OrderEntity LazyLoadOrder()
		{
			OrderEntity order = InstanceOf<OrderEntity>.Create();

			// A new order is bound to the current client and gets the default delivery country,
			// followed by AcceptMemberChanges for Country; OnSettingsChanged later replaces that
			// country only on new entities that are not dirty.
			if (Guid.Empty == UidOrder)
			{
				order.InitNew(UidClient);
				order.DeliveryAddress.Country = GlobalParams.DefaultCountry;
				order.DeliveryAddress.AcceptMemberChanges("Country");
			}
			else
			{
				order.Load(m_orderRollback.Current, OrderDAService);
			}

			return order;
		}

		private void ResetOrder(Guid newUid)
		{
			// Same push-or-overwrite rule as ResetClient, so reloading the same order adds no
			// history.
			if (UidOrder != newUid)
				m_orderRollback.Push(newUid);
			else
				m_orderRollback.Current = newUid;

			//Remove rollback references
			m_productionRollback.Clear();

			// Try reset not-yet-loaded collection when client is new. Ignore non-new clients
			if (m_orderLazyLoader.NeedReset())
			{
				m_orderLazyLoader.AsyncDisposeLob();
				m_orderLazyLoader.Reset(() => m_orderLazyLoader = CreateOrderLazyLoader());
			}

			ResetOrderProductions();
			ResetOrderAttachments();
		}

		private bool InternalLoadOrder(Guid uidOrder)
		{
			if (Guid.Empty == uidOrder)
				return false;

			// For a missing order, Delete is published so view models drop any row that refers to
			// it, and false is returned with the context unchanged.
			if (!OrderDAService.Exists(uidOrder))
			{
				// notify ViewModels
				EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(uidOrder, EntityAction.Delete));

				return false;
			}

			ResetOrder(uidOrder);

			ResetProduction(Guid.Empty);

			EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(uidOrder, EntityAction.Load));

			return true;
		}

		private void InternalRollbackOrder()
		{
			// Pops earlier order Uids; if the popped one cannot be loaded, the history is cleared
			// and a blank order and production are started.
			if (InternalLoadOrder(m_orderRollback.Pop()))
				return;

			// Clear rollback history
			m_orderRollback.Clear();

			NewOrder();
		}
		#endregion
	}
}
