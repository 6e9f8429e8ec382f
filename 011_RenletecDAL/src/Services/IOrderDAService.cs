/*
 * Order data-access contract: a client's sorted order list, loading an order into a given entity
 * and its geometry and model into caller streams, saving with both streams through Save or
 * SaveModel, delete, copy with CopyOrderFlags choosing the parts, plus existence and creation
 * info.
 */
using Renletec.Common.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Renletec.DAL.Services
{
	public interface IOrderDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<OrderItem> EmptyClientOrders { get; }

		IItemsProvider<OrderItem> LoadClientOrders(System.Guid uidClient, IEnumerable<SortDescription> sortDescription);

		void Load(System.Guid uidOrder, OrderEntity order);
		bool LoadGeometry(System.Guid uidOrder, Stream geometry);
		bool LoadModel(System.Guid uidOrder, Stream model);

		void Save(OrderEntity order, Stream geometry, Stream model);
		void SaveModel(OrderEntity order, Stream geometry, Stream model);

		bool Delete(Guid uidOrder);
		Guid Copy(Guid uidSource, CopyOrderFlags flags, string copySuffix);

		bool Exists(Guid uidOrder);
		CreationInfo LoadCreationInfo(Guid uidOrder);
	}
}
