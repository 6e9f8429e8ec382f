/*
 * NavigationContextScope swaps the service's CurrentContext for a new context and puts the
 * previous one back on Dispose. The helpers collect a zone's views or active views, and
 * AppendViewModels adds the views' non-null DataContexts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;



namespace Renletec.Common.Prism.Services;

partial class ZoneNavigationService
{
    /// <summary>
    /// ZoneNavigationContext scope data object
    /// </summary>
    private sealed class NavigationContextScope : IDisposable
    {
        private IZoneNavigationContext m_ctx;

        private ZoneNavigationService m_service;

        public NavigationContextScope(ZoneNavigationService service, ZoneNavigationContext newCtx)
        {
            m_service = service;
            m_ctx = service.CurrentContext;
            // Clearing the notification cache lets each target be notified once within this
            // navigation.
            newCtx.BeginNavigation();
            m_service.CurrentContext = newCtx;
        }

        public void Dispose()
        {
            // A second Dispose does nothing, because the fields are nulled after the first
            // restore.
            if (m_service != null)
            {
                m_service.CurrentContext = m_ctx;
                m_service = null;
                m_ctx = null;
            }
        }
    }

    private static IEnumerable<object> GetZoneActiveViews(INavigationZone zone)
    {
        return zone.Regions.OfType<NavigationRegion>().SelectMany(r => r.Region.ActiveViews);
    }

    private static IEnumerable<object> GetZoneViews(INavigationZone zone)
    {
        return zone.Regions.OfType<NavigationRegion>().SelectMany(r => r.GetViewInstances());
    }

    private static IEnumerable<object> AppendViewModels(IEnumerable<object> views)
    {
        // ToArray fixes the DataContext list, while the views sequence is still enumerated twice.
        return views.Concat(views.OfType<FrameworkElement>().Select(fe => fe.DataContext).Where(ctx => ctx != null).ToArray());
    }
}
