using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.DAL;

namespace Renletec.Module.Print.Utility
{
    /// <summary>
    /// The company's own address, which reports print; kept in the user settings under the
    /// "Location" key, one value per field.
    /// </summary>
    public abstract class LocationSettings : CompanyAddress
    {
        public void Load(ISettingsManager settingsManager)
        {
            var settings = settingsManager.UserSettings;
            CompanyName = settings.Read(SettingsParams.Location, nameof(CompanyName), string.Empty);
            Country = settings.Read(SettingsParams.Location, nameof(Country), string.Empty);
            Zip = settings.Read(SettingsParams.Location, nameof(Zip), string.Empty);
            City = settings.Read(SettingsParams.Location, nameof(City), string.Empty);
            Street = settings.Read(SettingsParams.Location, nameof(Street), string.Empty);
        }
    }
}
