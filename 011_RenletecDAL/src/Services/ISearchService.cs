/*
 * Search contract that returns items providers for clients, orders and productions from a
 * SearchContext and a sort order, each with an empty-result provider, plus a client identity
 * search. ISearchService2 adds a version check for DA_VER2.
 */
using Renletec.Common.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Renletec.DAL.Services
{
	public interface ISearchService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<ClientSearchItem> EmptyClientResult { get; }
		IItemsProvider<OrderSearchItem> EmptyOrderResult { get; }
		IItemsProvider<ProductionSearchItem> EmptyProductionResult { get; }

		IItemsProvider<ClientSearchItem> SearchClient(SearchContext ctx, IEnumerable<SortDescription> sortDescription);
		IItemsProvider<OrderSearchItem> SearchOrder(SearchContext ctx, IEnumerable<SortDescription> sortDescription);
		IItemsProvider<ProductionSearchItem> SearchProduction(SearchContext ctx, IEnumerable<SortDescription> sortDescription);

		/// <summary>
		/// Birthdate and client id are nullable, so a caller can search by name alone.
		/// </summary>
		IItemsProvider<ClientSearchItem> SearchClientIdentity(string firstName, string lastName,
			DateTime? birthdate, Guid? uidClient, bool soundsLike, IEnumerable<SortDescription> sortDescription);
	}

	public enum SearchDAVersion
	{
		DA_VER2 = 2,
	}

	public interface ISearchService2 : ISearchService, IDAServiceBase, IServiceBase, ITransactionManager
	{
		bool IsInterfaceSupported(SearchDAVersion version);
	}
}
