/*
 * Production data-access contract: an order's production list and a production's tracking list,
 * each with an empty provider, loading a production into a given entity and its mill mesh into a
 * stream, an existence check and a priority switch.
 */
using Renletec.Common.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Renletec.DAL.Services
{
	public interface IProductionDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<ProductionItem> EmptyOrderProductions { get; }
		IItemsProvider<ProductionTrackingItem> EmptyProductionTracking { get; }

		IItemsProvider<ProductionItem> LoadOrderProductions(Guid uidOrder, IEnumerable<SortDescription> sortDescription);
		IItemsProvider<ProductionTrackingItem> LoadProductionTracking(Guid uidProduction);

		void Load(Guid uidProduction, ProductionEntity production);
		bool LoadMillMesh(Guid uidProduction, Stream millMesh);

		bool Exists(Guid uidProduction);
		void ChangePriority(System.Guid uidProduction, bool hightPriority);
	}
}
