/*
 * Callbacks an object receives, with the zone ID, when a zone is left or entered.
 */
namespace Renletec.Common.Prism.Services
{
    public interface IZoneNavigationAware
    {
        void OnNavigatingFromZone(string zoneID);

        void OnNavigatedToZone(string zoneID);
    }
}
