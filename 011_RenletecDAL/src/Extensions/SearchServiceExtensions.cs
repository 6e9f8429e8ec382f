using System;
using Renletec.Common.Data;
using Renletec.DAL.Services;

namespace Renletec.DAL.Extensions
{
	public static class SearchServiceExtensions
	{
		/// <summary>
		/// Clients of that name and birth date, any uid, exact spelling, unsorted.
		/// </summary>
		public static IItemsProvider<ClientSearchItem> SearchClientIdentity(this ISearchService service, string firstName, string lastName, DateTime? birthdate)
		{
			return service.SearchClientIdentity(firstName, lastName, birthdate, null, false, null);
		}
	}
}
