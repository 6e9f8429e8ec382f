/*
 * Geographic lookup contract keyed by country code: city-from-zip and zip-from-city searches,
 * prefix lists for cities and zips, the country list and a sorted area search, each returned as an
 * items provider.
 */
using Renletec.Common.Data;
using System.Collections.Generic;

namespace Renletec.DAL.Services
{
	public interface IGeoLocationService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<string> SearchCityByZip(string countryCode, string zip);
		IItemsProvider<string> SearchZipByCity(string countryCode, string city);
		IItemsProvider<string> GetCityList(string countryCode, string cityPrefix);
		IItemsProvider<string> GetZipList(string countryCode, string zipPrefix);

		IItemsProvider<Country> GetCountryList();
		IItemsProvider<AdministrativeArea> SearchArea(string countryCode, string query, IList<System.ComponentModel.SortDescription> sortDescription);
	}
}
