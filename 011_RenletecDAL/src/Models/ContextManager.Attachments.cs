/*
 * Manages the current client's attachment list and single attachment operations on top of
 * AttachmentDAService. The list is a lazily built, paged collection whose query depends on
 * AttachmentScope, UidClient and UidOrder. Changing the scope, or a client or order reset
 * elsewhere in ContextManager, swaps in a fresh Lazy, so the next read of Attachments queries
 * again with the last stored sort order. Attachment content is downloaded into a folder per client
 * and per attachment under the application temp folder, and a client's whole folder is removed in
 * the background when the context moves away from that client.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Services;

namespace Renletec.DAL.Models
{
	partial class ContextManager
	{
		/// <summary>
		/// Keeps the sort of the outgoing attachments collection so that each rebuilt list starts
		/// with it; until a sort is stored, the newest CreationDate comes first.
		/// </summary>
		private readonly SortOrderStorage m_lastAttachmentSortOrder = new SortOrderStorage(new SortDescription("CreationDate", ListSortDirection.Descending));

		/// <summary>
		/// Client scope applies until the setter changes it; the setter rebuilds the list only when
		/// the value really differs, so assigning the same scope keeps the open collection.
		/// </summary>
		private AttachmentListScope m_attachmentScope = AttachmentListScope.Client;

		private Lazy<SortableVirtualizingCollection<AttachmentItem>> m_attachmentsLazyLoader;

		// Current attachment location on FS
		private const string kAttachmentsDownloadFolder = "Attachments";
		/// <summary>
		/// "B" is the .NET Guid format with braces, so folder names look like
		/// {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}; LoadAttachmentData and
		/// ClearAttachmentDowloadLocation must both use this format for the cleanup to find the
		/// folders the download created.
		/// </summary>
		private const string kUidFolderFormat = "B";		// format of UID folders

		public AttachmentListScope AttachmentScope
		{
			get { return m_attachmentScope; }
			set
			{
				if (m_attachmentScope == value)
					return;

				m_attachmentScope = value;

				ResetAttachmentsList();
			}
		}

		public SortableVirtualizingCollection<AttachmentItem> Attachments { get { return m_attachmentsLazyLoader.Value; } }
		public bool IsAttachmentsReady { get { return m_attachmentsLazyLoader.IsValueCreated; } }

		/// <summary>
		/// forOrder decides whether the new attachment is bound to the current order as well as the
		/// client; it receives whatever UidOrder holds, which is Guid.Empty for an unsaved order.
		/// </summary>
		public AttachmentEntity CreateAttachment(bool forOrder)
		{
			var item = InstanceOf<AttachmentEntity>.Create();

			if (forOrder)
				item.InitNew(UidClient, UidOrder);
			else
				item.InitNew(UidClient);

			return item;
		}

		/// <summary>
		/// Builds a full entity by loading the list row's Uid through the service; the row itself
		/// is left unchanged.
		/// </summary>
		public AttachmentEntity LoadAttachment(AttachmentItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			var entity = InstanceOf<AttachmentEntity>.Create();
			entity.Load(item.Uid, AttachmentDAService);

			return entity;
		}

		// The method return false if entire folder could not be created
		public bool LoadAttachmentData(AttachmentEntity attachment)
		{
			// The target is TempFolder\Attachments\{client uid}\{attachment uid}\Name; for
			// example, "scan.jpg" of attachment {A…} for client {C…} lands in
			// …\Attachments\{C…}\{A…}\scan.jpg, and keying by attachment Uid keeps files with the
			// same name apart.
			string folderName = PathExtensions.Combine(AppService.TempFolder,
				new[] { kAttachmentsDownloadFolder, attachment.UidClient.ToString(kUidFolderFormat), attachment.Uid.ToString(kUidFolderFormat) });

			if (!folderName.EnsureDirectory())
				return false;

			return LoadAttachmentData(attachment, PathExtensions.Combine(folderName, attachment.Name));
		}

		/// <summary>
		/// Returns true without downloading when the data is already loaded; otherwise it returns
		/// true once LoadData completes, so a false result can only come from the folder overload
		/// above.
		/// </summary>
		public bool LoadAttachmentData(AttachmentEntity attachment, string downloadFileName)
		{
			if (attachment == null)
				throw new ArgumentNullException("attachment");

			if (string.IsNullOrEmpty(downloadFileName))
				throw new ArgumentNullException("downloadFileName");

			if (attachment.DataLoaded)
				return true;

			// The stored extension overrides the one in the file name, e.g. "scan.tmp" with
			// Extension ".jpg" becomes "scan.jpg"; an empty Extension leaves the name as given.
			if (!string.IsNullOrEmpty(attachment.Extension))
				downloadFileName = Path.ChangeExtension(downloadFileName, attachment.Extension);

			attachment.LoadData(downloadFileName, AttachmentDAService);

			return true;
		}

		public void SaveAttachment(AttachmentEntity attachment)
		{
			if (attachment == null)
				throw new ArgumentNullException("attachment");

			attachment.Save(AttachmentDAService);
		}

		public void MakeAttachmentModelRelevant(AttachmentItem item, bool isModelRelevant)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// Skips the service call when the flag already has the requested value; the item
			// object is not updated here.
			if (item.IsModelRelevant != isModelRelevant)
				AttachmentDAService.SetModelRelevant(item.Uid, isModelRelevant);
		}

		public void RebindAttachmentToClient(AttachmentItem item, AttachmentRebindAction action)
		{
			if (item == null)
				throw new ArgumentNullException();

			// Any action other than Move copies; a copy to client level passes Guid.Empty as the
			// order Uid, the same value this class uses for "no order".
			if (action == AttachmentRebindAction.Move)
				AttachmentDAService.MoveToClient(item.Uid);
			else
				AttachmentDAService.Copy(item.Uid, Guid.Empty);
		}

		public void RebindAttachmentToOrder(AttachmentItem item, AttachmentRebindAction action)
		{
			if (item == null)
				throw new ArgumentNullException();

			if (action == AttachmentRebindAction.Move)
				AttachmentDAService.MoveToOrder(item.Uid, UidOrder);
			else
				AttachmentDAService.Copy(item.Uid, UidOrder);
		}

		public void DeleteAttachment(AttachmentItem item)
		{
			if (item == null)
				throw new ArgumentNullException();

			AttachmentDAService.Delete(item.Uid);
		}

		#region Attachments

		private void InitializeAttachments()
		{
			m_attachmentsLazyLoader = CreateAttachmentsListLazyLoader();
		}

		private Lazy<SortableVirtualizingCollection<AttachmentItem>> CreateAttachmentsListLazyLoader()
		{
			// The sort of the collection being replaced is stored before that collection is
			// disposed in the background, so the user's sort survives a scope, client or order
			// change. The new Lazy is thread-safe (true), so concurrent first reads of Attachments
			// build one collection.
			m_lastAttachmentSortOrder.Store(m_attachmentsLazyLoader);
			
			m_attachmentsLazyLoader.AsyncDispose();

			return new Lazy<SortableVirtualizingCollection<AttachmentItem>>(LazyLoadAttachments, true);
		}

		private SortableVirtualizingCollection<AttachmentItem> LazyLoadAttachments()
		{
			IItemsProvider<AttachmentItem> itemsProvider;

			// The checks run in order: no client gives an empty list for every scope; All and
			// Client need only the client; the remaining scopes also need an order and fall back
			// to the empty provider when UidOrder is empty; anything other than All, Client or
			// Order is treated as Model.
			if (UidClient == Guid.Empty)
				itemsProvider = AttachmentDAService.EmptyAttachments;
			else if (m_attachmentScope == AttachmentListScope.All)
				itemsProvider = AttachmentDAService.LoadAttachments(UidClient, m_lastAttachmentSortOrder.SortDescriptions);
			else if (m_attachmentScope == AttachmentListScope.Client)
				itemsProvider = AttachmentDAService.LoadAttachmentsForClient(UidClient, m_lastAttachmentSortOrder.SortDescriptions);
			else if (UidOrder == Guid.Empty)
				itemsProvider = AttachmentDAService.EmptyAttachments;
			else if (m_attachmentScope == AttachmentListScope.Order)
				itemsProvider = AttachmentDAService.LoadAttachmentsForOrder(UidClient, UidOrder, m_lastAttachmentSortOrder.SortDescriptions);
			else
				itemsProvider = AttachmentDAService.LoadAttachmentsForModel(UidClient, UidOrder, m_lastAttachmentSortOrder.SortDescriptions);

			return new SortableVirtualizingCollection<AttachmentItem>(itemsProvider, GlobalParams.CollectionPageSize, GlobalParams.CollectionCacheTTL);
		}

		private void ResetAttachmentsList()
		{
			m_attachmentsLazyLoader.Reset(() => m_attachmentsLazyLoader = CreateAttachmentsListLazyLoader());
		}

		private void ResetOrderAttachments()
		{
			// Only the Order and Model scopes depend on UidOrder, so All and Client lists are kept
			// when the order changes.
			if (AttachmentScope == AttachmentListScope.Order || AttachmentScope == AttachmentListScope.Model)
				ResetAttachmentsList();
		}

		private void ClearAttachmentDowloadLocation(Guid uidClient)
		{
			// An empty Uid means an unsaved client, which has no download folder.
			if (Guid.Empty == uidClient)
				return;

			var folderName = PathExtensions.Combine(AppService.TempFolder, new[] { kAttachmentsDownloadFolder, uidClient.ToString(kUidFolderFormat) });

			if (!Directory.Exists(folderName))
				return;

			// The deletion runs on a thread pool thread so the caller does not wait for file
			// removal; any failure, such as a file still open, is swallowed and the folder stays.
			ThreadPool.QueueUserWorkItem(folder =>
			{
				try
				{
					Directory.Delete((string) folder, true);
				}
				catch (Exception)
				{
				}
			}, folderName);
		}
		#endregion
	}
}
