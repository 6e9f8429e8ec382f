/*
 * Holds the currently selected client, order and production and the lists derived from them, built
 * on the injected data access services, application service and workflow manager. Each level
 * depends on the one above: a client change resets order and production, an order change resets
 * production, and each reset rebuilds the lazy entities and lists that depend on it. Load checks a
 * whole client, order and production triple against the stores before changing anything, then
 * resets state and publishes one event per changed level. RefreshContext checks the current triple
 * again and drops levels that no longer exist. A settings subscription applies a new default
 * country to blank, unedited client and order entities.
 */
using System;

using Renletec.Common;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.Common.Prism.Services;
using Prism.Events;

namespace Renletec.DAL.Models
{
	public partial class ContextManager : ManagerViewModel
	{
		private SubscriptionToken m_tokenSettingsChanged;

		public ContextManager(IClientDAService clientDA, IOrderDAService orderDA, IProductionDAService productionDA,
			IAttachmentDAService attachmentDA, IMeasurementDAService measurementDA, 
			IApplicationService applicationService, WorkflowManager workflowManager, IEventAggregator eventAggregator)
			: base(eventAggregator)
		{
			ClientDAService = clientDA;
			OrderDAService = orderDA;
			ProductionDAService = productionDA;
			AttachmentDAService = attachmentDA;
			MeasurementDAService = measurementDA;

			AppService = applicationService;

			WorkflowManager = workflowManager;

			// Client, order and production are initialized first; their rollback contexts back
			// UidClient, UidOrder and UidProduction, which the attachment and list factories read.
			InitializeClient();
			InitializeOrder();
			InitializeProduction();
			InitializeAttachments();

			InitializeLists();
		}

		public IClientDAService ClientDAService { get; private set; }
		public IOrderDAService OrderDAService { get; private set; }
		public IProductionDAService ProductionDAService { get; private set; }
		public IAttachmentDAService AttachmentDAService { get; private set; }

		public IApplicationService AppService { get; private set; }
		public WorkflowManager WorkflowManager { get; private set; }
		public IMeasurementDAService MeasurementDAService { get; private set; }

		public bool IsInterfaceSupported(ClientDAVersion clientDAVersion)
		{
			var service = ClientDAService as IClientDAService2;
			return service != null && service.IsInterfaceSupported(clientDAVersion);
		}

		public bool Load(Guid uidClient, Guid uidOrder)
		{
			// Keep the current production only when client and order stay the same
			Guid uidProduction = UidClient == uidClient && UidOrder == uidOrder ? UidProduction : Guid.Empty;

			// For example, moving to another order of the same client passes Guid.Empty as
			// production, so the production is dropped.
			return Load(uidClient, uidOrder, uidProduction);
		}

		public bool Load(Guid uidClient, Guid uidOrder, Guid uidProduction)
		{
			// The method returns true at once when the context already holds exactly this triple.
			if (UidClient == uidClient && UidOrder == uidOrder && UidProduction == uidProduction)
				return true;

			// Checks on the triple: no production and no order means a client-only load through
			// LoadClient; an order needs a client; a production needs both a client and an order.
			// For example, (C, Empty, P) returns false without touching the context.
			if (Guid.Empty == uidProduction)
			{
				if (Guid.Empty == uidOrder)
					return LoadClient(uidClient);

				if (Guid.Empty == uidClient)
					return false;
			}
			else if (Guid.Empty == uidClient || Guid.Empty == uidOrder)
			{
				return false;
			}

			// Changes cascade downward: a new client counts as a changed order and production even
			// if their Uids match the old ones.
			bool clientChanged = UidClient != uidClient;
			bool orderChanged = clientChanged || UidOrder != uidOrder;
			bool productionChanged = orderChanged || UidProduction != uidProduction;

			// All existence checks run before any reset, so a missing entity at any level returns
			// false and leaves the context as it was.
			if (clientChanged && !ClientDAService.Exists(uidClient))
				return false;

			if (orderChanged && Guid.Empty != uidOrder && !OrderDAService.Exists(uidOrder))
				return false;

			if (productionChanged && Guid.Empty != uidProduction && !ProductionDAService.Exists(uidProduction))
				return false;

			// All resets run top-down before any event, so listeners see the new Uids on every
			// level. For example, same client, order X and no production gives ResetOrder(X) and
			// ResetProduction(Empty), then an order Load event and a production New event.
			if (clientChanged)
				ResetClient(uidClient);

			if (orderChanged)
				ResetOrder(uidOrder);

			if (productionChanged)
				ResetProduction(uidProduction);

			if (clientChanged)
				EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(uidClient, EntityAction.Load));

			if (orderChanged)
				EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(uidOrder,
					Guid.Empty != uidOrder ? EntityAction.Load : EntityAction.New));

			if (productionChanged)
				EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(uidProduction,
					Guid.Empty != uidProduction ? EntityAction.Load : EntityAction.New));

			return true;
		}

		public bool RefreshContext()
		{
			// Nothing to refresh before the client entity exists or for a new client; the result
			// is then true.
			if (!IsClientReady || UidClient == Guid.Empty)
				return true;

			bool clientExists = true;

			EntityAction clientAction = EntityAction.Load;
			EntityAction orderAction = EntityAction.Load;
			EntityAction productionAction = EntityAction.Load;

			Guid uidClient = UidClient;
			Guid uidOrder = UidOrder;
			Guid uidProduction = UidProduction;

			if (Guid.Empty != uidClient && ClientDAService.Exists(uidClient))
			{
				// A client that still exists is reset to its own Uid, which overwrites Current
				// without adding history and resets its order and attachment lists; the same
				// pattern follows for order and production.
				ResetClient(uidClient);

				if (Guid.Empty != uidOrder && OrderDAService.Exists(uidOrder))
				{
					ResetOrder(uidOrder);

					if (Guid.Empty != uidProduction && ProductionDAService.Exists(uidProduction))
					{
						ResetProduction(uidProduction);
					}
					else
					{
						ResetProduction(Guid.Empty);
						productionAction = EntityAction.New;
					}
				}
				else
				{
					ResetOrder(Guid.Empty);
					ResetProduction(Guid.Empty);

					orderAction = EntityAction.New;
					productionAction = EntityAction.New;
				}
			}
			else
			{
				ResetClient(Guid.Empty);
				ResetOrder(Guid.Empty);
				ResetProduction(Guid.Empty);

				clientAction = EntityAction.New;
				orderAction = EntityAction.New;
				productionAction = EntityAction.New;

				clientExists = false;
			}

			// All three events are published even when no Uid changed: Load for levels that still
			// exist and New for those that were dropped.
			EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(UidClient, clientAction));
			EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(UidOrder, orderAction));
			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(UidProduction, productionAction));

			// false only when the client itself no longer exists in the store.
			return clientExists;
		}

		protected override void SubscribeEvents()
		{
			base.SubscribeEvents();

			m_tokenSettingsChanged = EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChanged);
		}

		protected override void UnubscribeEvents()
		{
			EventAggregator.GetEvent<SettingsChangedEvent>().Unsubscribe(m_tokenSettingsChanged);
			m_tokenSettingsChanged = null;

			base.UnubscribeEvents();
		}

		private void OnSettingsChanged(ISettingsManager manager)
		{
			// Only entities that already exist count; the generic overload checks IsValueCreated,
			// so a settings change never triggers a load.
			bool applyToClient = CanApplyNewLocationToEntity(m_clientLazyLoader);
			bool applyToOrder = CanApplyNewLocationToEntity(m_orderLazyLoader);

			if (!applyToClient && !applyToOrder)
				return;

			if (applyToClient)
			{
				Client.Address.Country = GlobalParams.DefaultCountry;
				Client.Address.AcceptMemberChanges("Country");
			}

			if (applyToOrder)
			{
				Order.DeliveryAddress.Country = GlobalParams.DefaultCountry;
				Order.DeliveryAddress.AcceptMemberChanges("Country");
			}
		}

		private static bool CanApplyNewLocationToEntity(EntityBase entity)
		{
			// A new entity that is not dirty has no user edits, so replacing its country loses
			// nothing.
			return entity != null && entity.IsNew && !entity.IsDirty;
		}

		private static bool CanApplyNewLocationToEntity<T>(Lazy<T> lazyEntity) where T : EntityBase
		{
			if (!lazyEntity.IsValueCreated)
				return false;

			return CanApplyNewLocationToEntity(lazyEntity.Value);
		}
	}
}
