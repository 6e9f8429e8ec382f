/*
 * Data-access contract for attachments that also carries the running-state and transaction
 * interfaces. The listing methods return an items provider for a client, an order or a model,
 * ordered by the given sort descriptions, and EmptyAttachments supplies an empty provider. A
 * single record is read into a caller-supplied entity, and its binary content is written into a
 * caller-supplied stream. The other methods save, flag model relevance, move, copy under an order,
 * delete and check existence.
 */
using Renletec.Common.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Renletec.DAL.Services
{
	public interface IAttachmentDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<AttachmentItem> EmptyAttachments { get; }

		IItemsProvider<AttachmentItem> LoadAttachments(System.Guid uidClient, IEnumerable<SortDescription> sortDescription);
		IItemsProvider<AttachmentItem> LoadAttachmentsForClient(System.Guid uidClient, IEnumerable<SortDescription> sortDescription);
		IItemsProvider<AttachmentItem> LoadAttachmentsForOrder(System.Guid uidClient, System.Guid uidOrder, IEnumerable<SortDescription> sortDescription);
		IItemsProvider<AttachmentItem> LoadAttachmentsForModel(System.Guid uidClient, System.Guid uidOrder, IEnumerable<SortDescription> sortDescription);

		void Load(System.Guid uidAttachment, AttachmentEntity attachment);
		bool LoadData(System.Guid uidAttachment, Stream data);

		void Save(AttachmentEntity attachment);

		void SetModelRelevant(System.Guid uidAttachment, bool isModelRelevant);

		void MoveToClient(System.Guid uidAttachment);
		void MoveToOrder(System.Guid uidAttachment, System.Guid uidOrder);
		System.Guid Copy(System.Guid uidAttachment, System.Guid uidOrder);

		bool Delete(System.Guid uidAttachment);

		bool Exists(System.Guid uidAttachment);
	}
}
