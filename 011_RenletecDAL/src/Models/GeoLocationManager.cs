/*
 * Supplies a lazily loaded, paged collection of countries and uses it to look up country names and
 * codes. The list comes from the geo-location service while that service is running. Otherwise it
 * comes from a static fallback built once from the .NET specific cultures. Refresh swaps in a new
 * Lazy loader, so the next read of Countries loads again from whichever source is current, and it
 * raises a change notification for Countries. Refresh also runs when a geo-location service starts
 * or stops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Prism.Events;

namespace Renletec.DAL.Models
{
    public class GeoLocationManager : ManagerViewModel
    {
      // Fields

        static readonly PropertyChangedEventArgs kCountryArgs = PropertyExtensions.CreateEventArgs<GeoLocationManager>(m => m.Countries);
        /// <summary>
        /// Fallback list holding one entry per region, sorted by name. It is shared by all
        /// instances and filled only in the static constructor.
        /// </summary>
        static readonly List<Country> m_sysContries;

        Lazy<VirtualizingCollection<Country>> m_countryLazyLoader;

      // Constructors

        static GeoLocationManager()
        {
            m_sysContries = new List<Country>();
            foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                var r = new Country(new RegionInfo(c.Name));
                // Several specific cultures map to the same region, so Contains relies on
                // Country's equality to skip a region already added through another culture.
                if (!m_sysContries.Contains(r))
                {
                    m_sysContries.Add(r);
                }
            }

            // Case-insensitive name order, so the fallback list reads alphabetically regardless of
            // capitalisation.
            m_sysContries.Sort((x, y) => string.Compare(x.Name, y.Name, true));
        }

        public GeoLocationManager(IGeoLocationService geoService, IEventAggregator eventAggregator) : base(eventAggregator)
        {
            GeoLocationService = geoService;
            PopulateCache();
        }

      // Properties

        public IGeoLocationService GeoLocationService { get; private set; }
        /// <summary>
        /// The first read after construction or Refresh triggers LoadCountries, and later reads
        /// reuse that same collection.
        /// </summary>
        public VirtualizingCollection<Country> Countries { get { return m_countryLazyLoader.Value; } }

      // Methods

        public void Refresh()
        {
            PopulateCache();
            NotifyPropertyChanged(kCountryArgs);
        }

        public string GetCountryCodeByCountryName(string countryName)
        {
            Country country = GetCountryByCountryName(countryName);

            // Blank or unmatched names both give an empty string rather than null.
            if (country == null)
            {
                return string.Empty;
            }

            return country.Code;
        }

        public string GetCountryNameByCountryCode(string countryCode)
        {
            if (String.IsNullOrWhiteSpace(countryCode))
            {
                return string.Empty;
            }

            // An unmatched code yields null from FirstOrDefault, unlike the empty string returned
            // for blank input.
            return Countries.Where(c => string.Compare(countryCode, c.Code, true) == 0)
                            .Select(c => c.Name)
                            .FirstOrDefault();
        }

        public Country GetCountryByCountryName(string countryName)
        {
            if (String.IsNullOrWhiteSpace(countryName))
            {
                return null;
            }

            // Matches by exact name, then exact code, then name prefix, all case-insensitive;
            // among prefix matches the first country in list order wins.
            return Countries.FirstOrDefault(c => string.Compare(countryName, c.Name, true) == 0)
                ?? Countries.FirstOrDefault(c => string.Compare(countryName, c.Code, true) == 0)
                ?? Countries.FirstOrDefault(c => c.Name.StartsWith(countryName, true, null));
        }

      // ManagerViewModel

        protected override void OnServiceStarted(IServiceBase service)
        {
            base.OnServiceStarted(service);
            Refresh();
        }

        protected override void OnServiceStopped(IServiceBase service)
        {
            // Refresh only replaces the loader. The source is chosen at the next Countries read,
            // when LoadCountries checks IsRunning and uses the fallback list if the service has
            // stopped.
            Refresh();
            base.OnServiceStopped(service);
        }

        protected override bool OnAcceptServiceEvent(IServiceBase service)
        {
            return service is IGeoLocationService;
        }

        void PopulateCache()
        {
            m_countryLazyLoader = new Lazy<VirtualizingCollection<Country>>(() => LoadCountries());
        }

        VirtualizingCollection<Country> LoadCountries()
        {
            IItemsProvider<Country> provider;

            // A null or stopped service falls back to the culture-derived list, so lookups keep
            // working without the service.
            if (GeoLocationService == null || !GeoLocationService.IsRunning)
            {
                provider = new ListItemsProvider<Country>(m_sysContries);
            }
            else
            {
                provider = GeoLocationService.GetCountryList();
            }

            // Page size and cache lifetime come from GlobalParams and are the same values
            // ListManager uses for its lists.
            return new VirtualizingCollection<Country>(provider, GlobalParams.CollectionPageSize, GlobalParams.CollectionCacheTTL);
        }
    }
}
