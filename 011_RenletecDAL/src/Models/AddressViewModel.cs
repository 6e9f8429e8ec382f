/*
 * Keeps zip and city suggestion lists in step with an Address being edited. An ObjectObserver
 * routes changes of the Country, Zip and City properties to handlers. The Address setter detaches
 * the observer, resets the state and attaches the observer to the new address. The country name is
 * turned into a code through GeoLocationManager, and no suggestions are fetched unless that code
 * is non-blank. When only one of zip or city is filled, its prefix queries the geolocation
 * service, and the first matching counterpart is written back into the address.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Renletec.Common.Utility;
using Renletec.Common.Data;
using Renletec.Common.Params;

namespace Renletec.DAL.Models
{
  public class AddressViewModel : ObservableObject
  {
    private readonly GeoLocationManager     m_geoResolver;
    private readonly ObjectObserver         m_actionDispatcher;

    private string                  m_lastZipPrefix = string.Empty;
    private string                  m_lastCityPrefix = string.Empty;
    private string                  m_countryCode = string.Empty;
    private bool                    m_isZipKnown;
    private bool                    m_isCityKnown;
    /// <summary>
    /// While true, OnZipChanged and OnCityChanged return at once, so writes made by this class
    /// itself are not handled as user edits.
    /// </summary>
    private bool                    m_ignoreChanges;

    private VirtualizingCollection<string>   m_zipSuggestion;
    private VirtualizingCollection<string>   m_citySuggestion;

    private Address                 m_address;



    public AddressViewModel(GeoLocationManager locationManager)
    {
      m_geoResolver = locationManager;
      m_actionDispatcher = new ObjectObserver();
      m_actionDispatcher.Register("Country", () => OnCountryChanged());
      m_actionDispatcher.Register("Zip", () => OnZipChanged());
      m_actionDispatcher.Register("City", () => OnCityChanged());
    }

    public IList<string> ZipSuggestion
    {
      get { return m_zipSuggestion; }
    }

    public IList<string> CitySuggestion
    {
      get { return m_citySuggestion; }
    }

    public GeoLocationManager GeoManager
    {
      get { return m_geoResolver; }
    }

    public Address Address
    {
      get { return m_address; }
      set
      {
        // Stop reacting to the previous address before its state is cleared and the new one is
        // attached.
        m_actionDispatcher.Detach();

        Reset();
        m_address = value;

        if (m_address != null)
        {
          m_isZipKnown = !string.IsNullOrWhiteSpace(value.Zip);
          m_isCityKnown = !string.IsNullOrWhiteSpace(value.City);

          // Set before attaching so that property changes raised while wiring up the new address
          // are not treated as user input.
          m_ignoreChanges = true;
          m_actionDispatcher.Attach(m_address);

          if (OnCountryChanged())
          {
            OnZipChanged();
            OnCityChanged();
          }

          m_ignoreChanges = false;
        }

        NotifyPropertyChanged("Address");
      } // set
    } // Address


    private bool OnCountryChanged()
    {
      if (GeoManager == null)
        m_countryCode = string.Empty;
      else
        m_countryCode = GeoManager.GetCountryCodeByCountryName(m_address.Country);

      return IsCountryCodeValid();
    }

    private bool OnZipChanged()
    {
      if (!m_ignoreChanges)
      {
        m_isZipKnown = !string.IsNullOrWhiteSpace(m_address.Zip);

        if (!m_isZipKnown)
        {
          m_lastZipPrefix = string.Empty;
          // A cleared zip falls back to zips searched by the known city, or to no list when the
          // city is blank too.
          SwapSuggestionList(ref m_zipSuggestion, m_isCityKnown ? SuggestZipList(m_address.City) : null, kZipSuggestionArgs);
        }
      }
      else
        return true;

      if (!IsCountryCodeValid())
        return false;

      // With a minimum length of 3, "12345" gives "123", while "12" gives an empty prefix and the
      // method returns without a lookup.
      string prefix = GetPrefix(m_address.Zip, GlobalParams.SuggestZipMinLength);

      if (string.IsNullOrWhiteSpace(prefix))
        return true;

      if (!m_isCityKnown)
      {
        VirtualizingCollection<string> zips = null;
        m_ignoreChanges = true;

        // The comparison ignores case, and the service is queried only when the prefix changes;
        // typing "1234" then "12345" reuses the same list.
        if (string.Compare(m_lastZipPrefix, prefix, true) != 0)
        {
          zips = new VirtualizingCollection<string>( GeoManager.GeoLocationService.GetZipList(m_countryCode, prefix));
          m_lastZipPrefix = prefix;
          SwapSuggestionList(ref m_zipSuggestion, zips, kZipSuggestionArgs);
        }

        // City suggestions are rebuilt from the full zip even when the zip list was kept.
        SwapSuggestionList(ref m_citySuggestion, SuggestCityList(m_address.Zip), kCitySuggestionArgs);

        // The first suggested city is written into the address. Because m_ignoreChanges is still
        // true, this write does not run OnCityChanged.
        if (m_citySuggestion != null && 0 < m_citySuggestion.Count)
          m_address.City = m_citySuggestion[0];

        m_ignoreChanges = false;
      } // if is not city known

      return true;
    }

    /// <summary>
    /// Mirrors OnZipChanged with zip and city swapped, and writes the first suggested zip back when
    /// the zip is unknown.
    /// </summary>
    private bool OnCityChanged()
    {
      if (!m_ignoreChanges)
      {
        m_isCityKnown = !string.IsNullOrWhiteSpace(m_address.City);

        if (!m_isCityKnown)
        {
          m_lastCityPrefix = string.Empty;
          SwapSuggestionList(ref m_citySuggestion, m_isZipKnown ? SuggestCityList(m_address.Zip) : null, kCitySuggestionArgs);
        }
      }
      else
        return true;


      if (!IsCountryCodeValid())
        return false;

      string prefix = GetPrefix(m_address.City, GlobalParams.SuggestCityMinLength);

      if (string.IsNullOrWhiteSpace(prefix))
        return true;

      if (!m_isZipKnown)
      {
        VirtualizingCollection<string> cities = null;
        m_ignoreChanges = true;

        if (string.Compare(m_lastCityPrefix, prefix, true) != 0)
        {
          cities = new VirtualizingCollection<string>(GeoManager.GeoLocationService.GetCityList(m_countryCode, prefix));
          m_lastCityPrefix = prefix;
          SwapSuggestionList(ref m_citySuggestion, cities, kCitySuggestionArgs);
        }

        SwapSuggestionList(ref m_zipSuggestion, SuggestZipList(m_address.City), kZipSuggestionArgs);

        if (m_zipSuggestion != null && 0 < m_zipSuggestion.Count)
          m_address.Zip = m_zipSuggestion[0];

        m_ignoreChanges = false;
      } // if zip not known

      return true;
    }



    /// <summary>
    /// Disposes the old list asynchronously before replacing it, then raises PropertyChanged so
    /// that bindings read the new ZipSuggestion or CitySuggestion.
    /// </summary>
    private void SwapSuggestionList(ref VirtualizingCollection<string> target, VirtualizingCollection<string> source, PropertyChangedEventArgs notifyArgs)
    {
      target.AsyncDispose();

      target = source;
      if (notifyArgs != null)
        NotifyPropertyChanged(notifyArgs);
    }

    /// <summary>
    /// Returns null without a valid country code; SwapSuggestionList then stores null and the
    /// suggestion property reads as empty.
    /// </summary>
    private VirtualizingCollection<string> SuggestZipList(string city)
    {
      if (!IsCountryCodeValid())
        return null;
      
      return new VirtualizingCollection<string>(GeoManager.GeoLocationService.SearchZipByCity(m_countryCode, city));
    }

    private VirtualizingCollection<string> SuggestCityList(string zip)
    {
      if (!IsCountryCodeValid())
        return null;

      return new VirtualizingCollection<string>(GeoManager.GeoLocationService.SearchCityByZip(m_countryCode, zip));
    }

    /// <summary>
    /// Returns an empty string for null input or input shorter than len, so callers treat it as
    /// "too short to search".
    /// </summary>
    private static string GetPrefix(string input, int len)
    {
      if (input == null || input.Length < len)
        return string.Empty;
      return input.Substring(0, len);
    }

    /// <summary>
    /// Leaves the suggestion lists and m_ignoreChanges untouched; only the address, the known
    /// flags, the cached prefixes and the country code are cleared.
    /// </summary>
    private void Reset()
    {
      m_address = null;

      m_isZipKnown = false;
      m_isCityKnown = false;

      m_lastZipPrefix = string.Empty;
      m_lastCityPrefix = string.Empty;

      m_countryCode = string.Empty;
    }

    private bool IsCountryCodeValid()
    {
      return !string.IsNullOrWhiteSpace(m_countryCode);
    }


    /// <summary>
    /// Shared event-args instances, reused for every suggestion-list notification.
    /// </summary>
    private static readonly PropertyChangedEventArgs kZipSuggestionArgs = new PropertyChangedEventArgs("ZipSuggestion");
    private static readonly PropertyChangedEventArgs kCitySuggestionArgs = new PropertyChangedEventArgs("CitySuggestion");
  }
}
