/*
 * Delivers leaving and entering notifications to IZoneNavigationAware targets, and reports whether
 * a given object is excluded.
 */
namespace Renletec.Common.Prism.Services
{
    public interface IZoneNavigationContext
    {
        void NotifyNavigatingFromZone(IZoneNavigationAware target, string zoneID);

        void NotifyNavigatedToZone(IZoneNavigationAware target, string zoneID);

        bool IsExcluded(object target);
    }
}
