/*
 * Tracks the current client with a lazily loaded ClientEntity and a RollbackContext that holds the
 * current client Uid and a history of earlier ones. UidClient reads from the entity once it is
 * created and from the rollback otherwise, so it can be queried without forcing a load. Switching
 * clients goes through ResetClient, which also clears order rollback history, removes the old
 * client's attachment downloads and resets the client's order and attachment lists. The public
 * methods then reset order and production and publish ContextManager events so that view models
 * can follow. Rollback pops earlier Uids until one still exists, or else starts a new client.
 */
using System;

using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;

namespace Renletec.DAL.Models
{
	partial class ContextManager
	{
		public ClientEntity Client { get { return m_clientLazyLoader.Value; } }
		public Guid UidClient { get { return IsClientReady ? Client.Uid : m_clientRollback.Current; } }

		public bool IsClientReady { get { return m_clientLazyLoader.IsValueCreated; } }

		public void NewClient()
		{
			ResetClient(Guid.Empty);

			ResetOrder(Guid.Empty);
			ResetProduction(Guid.Empty);

			EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(EntityAction.New));
			EventAggregator.GetEvent<ContextManagerOrderEvent>().Publish(new ContextManagerEventArgs(EntityAction.New));
			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(EntityAction.New));
		}

		public bool LoadClient(Guid uidClient)
		{
			// Load only different client, otherwise it is safe to assume
			// that lazy load flag is initialized and UID is correct
			if (uidClient == UidClient)
				return true;

			return InternalLoadClient(uidClient);
		}

		/// <summary>
		/// The photo loads under m_photoLoadLock so that concurrent callers do not load it twice,
		/// and later callers check PhotoLoaded first. BlobEndLoad is published in finally, so
		/// listeners get the end event even when LoadPhoto throws. The method returns null when the
		/// user switched client during the load.
		/// </summary>
		public ClientEntity LoadClientPhoto()
		{
			lock (m_photoLoadLock)
			{
				ClientEntity client = Client;
				if (client.PhotoLoaded)
					return client;

				try
				{
					EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(client.Uid, EntityAction.BlobBeginLoad));

					client.LoadPhoto(ClientDAService);

					// User may switch the client very quickly and we will be face in this situation
					//  - client.Uid != UidClient
					if (client.Uid != UidClient)
					{
						return null;
					}

					return client;
				}
				finally
				{
					EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(client.Uid, EntityAction.BlobEndLoad));
				}
			}
		}

		public void SaveClient()
		{
			// Captured before Save; after saving a new client, its Client.Uid becomes the rollback
			// Current, the lists keyed by client are rebuilt and NewOrder starts a blank order for
			// the saved client.
			bool isNew = UidClient == Guid.Empty;

			Client.Save(ClientDAService);

			// Do old UID reset if save is performed
			if (isNew)
			{
				m_clientRollback.Current = Client.Uid;

				ResetAttachmentsList();
				ResetClientOrders();

				NewOrder();
			}

			EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(Client.Uid, EntityAction.Save));
		}

		/// <summary>
		/// Concurrency check before saving. It returns true for a new client or when the stored
		/// record has no modification date, and false when the store has a date but the loaded
		/// entity has none. Otherwise it returns true only when both dates match after TrimSeconds.
		/// info returns the stored creation data, or null for a new client.
		/// </summary>
		public bool CanSaveClient(out CreationInfo info)
		{
			info = null;

			if (UidClient == Guid.Empty)
				return true;

			info = ClientDAService.LoadCreationInfo(UidClient);
			if (info == null || !info.ModificationDate.HasValue)
				return true;

			if (!Client.CreationInfo.ModificationDate.HasValue)
				return false;

			return Equals(Client.CreationInfo.ModificationDate.Value.TrimSeconds(), info.ModificationDate.Value.TrimSeconds());
		}

		public bool DeleteClient()
		{
			if (Guid.Empty == UidClient)
				return false;

			// The Uid is captured because InternalRollbackClient below changes UidClient; the
			// rollback runs even when Delete returns false.
			var uidClient = UidClient;
			bool b = ClientDAService.Delete(uidClient);
			if (b)
				EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(uidClient, EntityAction.Delete));

			InternalRollbackClient();

			return b;
		}

		public void RollbackClient()
		{
			// Loading the same Uid again through InternalLoadClient discards unsaved edits but
			// keeps the client; only a new or no longer existing client makes the context step
			// back in its history.
			if (UidClient != Guid.Empty && InternalLoadClient(UidClient))
				return;

			InternalRollbackClient();
		}

		public void MergeClient(Guid uidSourceClient)
		{
			ClientDAService.Merge(uidSourceClient, UidClient);

			// The client entity itself is not reset here, only its order and attachment lists.
			ResetClientOrders();
			ResetAttachmentsList();

			EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(UidClient, EntityAction.Merge));
		}

		public bool CopyClient(string copySuffix)
		{
			if (UidClient == Guid.Empty)
				return false;

			// Copy returns the new Uid, which then becomes the current client; the result is false
			// if that client cannot be loaded.
			Guid uidClient = ClientDAService.Copy(UidClient, copySuffix);
			EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(uidClient, EntityAction.Copy));

			return InternalLoadClient(uidClient);
		}

		public bool BranchClient(string copySuffix, string idSource, bool deleteOriginal)
		{
			if (UidClient == Guid.Empty)
				return false;

			// Branching needs the DA_VER2 interface; without it NotSupportedException is thrown
			// before any state changes.
			var service = ClientDAService as IClientDAService2;
			if (service == null || !service.IsInterfaceSupported(ClientDAVersion.DA_VER2))
				throw new NotSupportedException();

			Guid uidClient = service.Branch(UidClient, copySuffix, idSource, deleteOriginal);
			EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(uidClient, EntityAction.Copy));

			return InternalLoadClient(uidClient);
		}

		#region Client

		private readonly object m_photoLoadLock = new object();

		private Lazy<ClientEntity> m_clientLazyLoader;
		private RollbackContext m_clientRollback;

		private void InitializeClient()
		{
			m_clientRollback = new RollbackContext(Guid.Empty);
			m_clientLazyLoader = CreateClientLazyLoader();
		}

		private Lazy<ClientEntity> CreateClientLazyLoader()
		{
			return new Lazy<ClientEntity>(LazyLoadClient, true);
		}

		private ClientEntity LazyLoadClient()
		{
			ClientEntity client = InstanceOf<ClientEntity>.Create();

			if (Guid.Empty == UidClient)
			{
				client.InitNew();
				client.Address.Country = GlobalParams.DefaultCountry;
				client.Address.AcceptMemberChanges("Country");
			}
			else
			{
				client.Load(m_clientRollback.Current, ClientDAService);
			}

			return client;
		}

		private void ResetClient(Guid newUid)
		{
			// A different Uid is pushed so the previous one stays available for rollback; the same
			// Uid only overwrites Current, so reloading a client adds no history entry.
			if (UidClient != newUid)
				m_clientRollback.Push(newUid);
			else
				m_clientRollback.Current = newUid;

			// Remove rollback references
			m_orderRollback.Clear();

			// If the client entity is already loaded, UidClient still returns its Uid here because
			// the loader is replaced only below, so the folder removed belongs to the client being
			// left.
			ClearAttachmentDowloadLocation(UidClient);

			// Try reset not-yet-loaded collection when client is new. Ignore non-new clients
			if (m_clientLazyLoader.NeedReset())
			{
				m_clientLazyLoader.AsyncDisposeLob();
				m_clientLazyLoader.Reset(() => m_clientLazyLoader = CreateClientLazyLoader());
			}
			ResetClientOrders();
			ResetAttachmentsList();
		}

		private bool InternalLoadClient(Guid uidClient)
		{
			// Existence is checked before any reset, so for a missing client the method returns
			// false and leaves the context unchanged.
			if (Guid.Empty == uidClient)
				return false;

			if (!ClientDAService.Exists(uidClient))
				return false;

			ResetClient(uidClient);

			ResetOrder(Guid.Empty);
			ResetProduction(Guid.Empty);

			EventAggregator.GetEvent<ContextManagerClientEvent>().Publish(new ContextManagerEventArgs(uidClient, EntityAction.Load));

			return true;
		}

		private void InternalRollbackClient()
		{
			// Pop yields an earlier Uid; if that client cannot be loaded because its Uid is empty
			// or it was deleted, the history is cleared and a blank client, order and production
			// are started.
			if (InternalLoadClient(m_clientRollback.Pop()))
				return;

			// Clear rollback data
			m_clientRollback.Clear();

			NewClient();
		}
		#endregion
	}
}
