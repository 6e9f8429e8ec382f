/*
 * Exchange data-access contract in three versions, each extending the one before. GetChanges and
 * its variants collect locators of changed data for a date, a client, an order, a production or an
 * arbitrary list, with ExchangeOptions choosing what to include. Each Import overload takes one
 * entity, its binary streams and a ConflictResolutionAction. Version 2 adds a mill-center
 * production lookup and an import with a fallback workflow, and version 3 adds measurement import.
 */
using Renletec.Common.Data;
using System;
using System.Collections;
using System.IO;

namespace Renletec.DAL.Services
{

	public interface IExchangeDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{

		IItemsProvider<ExchangeDataLocator> EmptyChangesetResult { get; }

		IItemsProvider<ExchangeDataLocator> GetChanges(DateTime date, ExchangeOptions options);
		IItemsProvider<ExchangeDataLocator> GetChangesForClient(Guid uidClient, ExchangeOptions options);
		IItemsProvider<ExchangeDataLocator> GetChangesForOrder(Guid uidOrder, ExchangeOptions options);
		IItemsProvider<ExchangeDataLocator> GetChangesForProduction(Guid uidProduction, ExchangeOptions options);
		IItemsProvider<ExchangeDataLocator> GetChangesForList(IEnumerable list, ExchangeOptions options);

		bool Import(ClientEntity client, Stream photo, ConflictResolutionAction conflictMode);
		bool Import(OrderEntity order, Stream geometry, Stream model, ConflictResolutionAction conflictMode);
		bool Import(ProductionEntity production, Stream millMesh, ConflictResolutionAction conflictMode);
		bool Import(AttachmentEntity attachment, Stream data, ConflictResolutionAction conflictMode);
	}

	/// <summary>
	/// RemoteProduction is another name for DA_VER2, so asking IsInterfaceSupported for it is the
	/// same as asking for version 2.
	/// </summary>
	public enum ExchangeDAVersion
	{
		DA_VER2 = 2,
		DA_VER3 = 3,
		RemoteProduction = DA_VER2,
	}

	public interface IExchangeDAService2 : IExchangeDAService, IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<ExchangeDataLocator> GetMillCenterProductions(Guid uidWorkflow, Int32 idState, Int32 idAction);

		bool IsInterfaceSupported(ExchangeDAVersion version);

		bool Import(ProductionEntity production, Stream millMesh, ConflictResolutionAction conflictMode, Guid uidFallbackWorkflow);
	}

	public interface IExchangeDAService3 : IExchangeDAService2, IExchangeDAService, IDAServiceBase, IServiceBase, ITransactionManager
	{
		bool Import(MeasurementEntity measurement, Stream data, ConflictResolutionAction conflictMode);
	}
}
