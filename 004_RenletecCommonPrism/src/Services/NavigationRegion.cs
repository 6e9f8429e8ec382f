/*
 * Tracks the views registered for one Prism region in a navigation zone and carries zone
 * navigation through them. RequestNavigate asks each active view, then its DataContext, whether
 * leaving is allowed, and stops at the first refusal. The notify methods pass navigating-from and
 * navigated-to notices to views and view models through the current zone navigation context.
 * Activate and Deactivate toggle the registered view instances in the Prism region and skip those
 * the current context excludes. While Region is null, these calls do nothing and RequestNavigate
 * allows navigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using global::Prism.Regions;
using Renletec.Common.Utility;

namespace Renletec.Common.Prism.Services
{
    public class NavigationRegion : INavigationRegion, IEquatable<NavigationRegion>
    {
        /// <summary>
        /// Registration order is kept, and InitializeNavigation numbers repeated view types in that
        /// order.
        /// </summary>
        private readonly List<NavigationRegionView> m_views = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationRegion"/> class.
        /// </summary>
        /// <param name="prismRegion">The prism region.</param>
        public NavigationRegion(string prismRegion, int group, IZoneNavigationService navigationService)
        {
            RegionID = prismRegion;
            Group = group;
            NavigationService = navigationService;
        }

        public string RegionID { get; set; }

        public IEnumerable<NavigationRegionView> Views => m_views;

        public NavigationRegionView this[string viewTypeName]
        {
            // Matches the type name ordinally and returns the first registered view of that type.
            // First throws InvalidOperationException when none matches.
            get => m_views.First((view) => string.Compare(view.ViewTypeName, viewTypeName, StringComparison.Ordinal) == 0);
        }

        public bool HasItems => m_views.Count != 0;

        public int Group { get; private set; }

        public IRegion Region { get; set; } = default!;

        public IZoneNavigationService NavigationService { get; private set; }

        /// <summary>
        /// While set, each vetoing object's answer is stored here and reused, so the object is
        /// asked only once. While null, every check calls the object again.
        /// </summary>
        internal Hashtable? ConfirmResultsCache { get; set; }

        public void RegisterView(NavigationRegionView regionView)
        {
            // Duplicates are ignored. List.Contains uses NavigationRegionView's equality to detect
            // them.
            if (m_views.Contains(regionView))
            {
                return;
            }
            m_views.Add(regionView);
        }

        public bool RequestNavigate(string zoneID)
        {
            if (Region is null)
            {
                return true;
            }

            // Checks stop at the first active view that refuses, so views after it are never
            // asked.
            foreach (var view in Region.ActiveViews)
            {
                if (!RequestZoneNavigationFromView(view, zoneID))
                {
                    return false;
                }
            }

            return true;
        }

        public void NotifyNavigatingFromZone(string zoneID, IZoneNavigationContext ctx)
        {
            if (Region is null)
            {
                return;
            }

            // Adapts the context's notification method to the shape the per-view helper expects.
            var notifier = new Action<IZoneNavigationAware, string>((o, zone) => ctx.NotifyNavigatingFromZone(o, zone));
            foreach (var view in Region.ActiveViews)
            {
                ExecuteNavigationAwareActionFromView(view, zoneID, notifier);
            }
        }

        public void NotifyNavigatedToZone(string zoneID, IZoneNavigationContext ctx)
        {
            if (Region is null)
            {
                return;
            }

            var notifier = new Action<IZoneNavigationAware, string>((o, zone) => ctx.NotifyNavigatedToZone(o, zone));
            foreach (var view in Region.ActiveViews)
            {
                ExecuteNavigationAwareActionFromView(view, zoneID, notifier);
            }
        }

        internal void InitializeNavigation()
        {
            if (m_views.Count == 0)
                return;

            // Set the view instance number, so we can tell which view was clicked for menus
            var instanceTracker = new System.Collections.Specialized.ListDictionary();
            // Only repeats of a type are numbered. For views A, A, B, A, the first A and the B
            // keep their existing ViewInstanceNumber and are recorded as 1. The second A gets 2
            // and the last A gets 3.
            foreach (var view in m_views)
            {
                if (instanceTracker.Contains(view.ViewTypeName))
                {
                    view.ViewInstanceNumber = (int)instanceTracker[view.ViewTypeName]! + 1;
                    instanceTracker[view.ViewTypeName] = view.ViewInstanceNumber;
                }
                else
                {
                    instanceTracker.Add(view.ViewTypeName, 1);
                }
            }
        }

        internal void Activate()
        {
            if (Region is null)
            {
                return;
            }

            var ctx = NavigationService.CurrentContext;

            // Regions implementing IEditableObject get the whole activation loop bracketed by
            // BeginEdit and EndEdit.
            var editableRegion = Region as IEditableObject;
            if (editableRegion is not null)
            {
                editableRegion.BeginEdit();
            }
            foreach (var view in m_views)
            {
                // Views are looked up by instance name. Views not yet added to the region are
                // skipped, as are those the context excludes, such as views the zone navigation
                // service found shared with the zone being entered.
                var object_ = Region.GetView(view.ViewInstanceName);
                if (object_ is not null && !ctx.IsExcluded(object_))
                {
                    Region.Activate(object_);
                }
            }
            if (editableRegion is not null)
            {
                editableRegion.EndEdit();
            }
        }

        internal void Deactivate()
        {
            if (Region is null)
            {
                return;
            }

            var ctx = NavigationService.CurrentContext;

            var editableRegion = Region as IEditableObject;
            if (editableRegion is not null)
            {
                editableRegion.BeginEdit();
            }
            foreach (var view in m_views)
            {
                // Mirrors Activate, with the same exclusion and edit bracketing.
                var object_ = Region.GetView(view.ViewInstanceName);
                if (object_ is not null && !ctx.IsExcluded(object_))
                {
                    Region.Deactivate(object_);
                }
            }
            if (editableRegion is not null)
            {
                editableRegion.EndEdit();
            }
        }

        internal IEnumerable<object> GetViewInstances()
        {
            // The query is lazy, so GetView runs each time the result is enumerated and reflects
            // the region at that moment.
            return m_views
                .Select((v) => Region.GetView(v.ViewInstanceName))
                .Where((v) => v is not null);
        }

        private bool RequestZoneNavigationFromView(object view, string zoneID)
        {
            // 1. Check for Vetoing interface
            if (view is IConfirmZoneNavigationRequest vetoingObject)
            {
                if (!ConfirmZoneNavigation(vetoingObject, zoneID))
                {
                    return false;
                }
            }

            // 2. Then try to cast the DataContext if it exists
            return RequestZoneNavigationFromViewModel(view, zoneID);
        }

        private bool RequestZoneNavigationFromViewModel(object view, string zoneID)
        {
            // Elements that are not FrameworkElements, or whose DataContext cannot confirm, never
            // block navigation.
            if (view is not FrameworkElement fe)
            {
                return true;
            }

            if (fe.DataContext is not IConfirmZoneNavigationRequest vetoingContext)
            {
                return true;
            }

            return ConfirmZoneNavigation(vetoingContext, zoneID);
        }

        private bool ConfirmZoneNavigation(IConfirmZoneNavigationRequest vetoingObject, string zoneID)
        {
            if (ConfirmResultsCache is not null && ConfirmResultsCache.ContainsKey(vetoingObject))
            {
                return (bool)ConfirmResultsCache[vetoingObject]!;
            }

            bool result = vetoingObject.ConfirmNavigationRequest(zoneID);
            if (ConfirmResultsCache is not null)
            {
                ConfirmResultsCache.Add(vetoingObject, result);
            }
            return result;
        }

        private void ExecuteNavigationAwareActionFromView(object view, string zoneID, Action<IZoneNavigationAware, string> action)
        {
            // Unlike the confirmation path, notices go to both the view and its DataContext, view
            // first.
            if (view is IZoneNavigationAware navigationAwareView)
            {
                action(navigationAwareView, zoneID);
            }

            // Then try the data context support
            ExecuteNavigationAwareActionFromViewModel(view, zoneID, action);
        }

        private void ExecuteNavigationAwareActionFromViewModel(object view, string zoneID, Action<IZoneNavigationAware, string> action)
        {
            if (view is not FrameworkElement fe)
            {
                return;
            }

            if (fe.DataContext is IZoneNavigationAware navigationAwareViewModel)
            {
                action(navigationAwareViewModel, zoneID);
            }
        }

        /// <summary>
        /// Equality compares RegionID ordinally and ignores the group and views.
        /// </summary>
        public bool Equals(NavigationRegion? other) => string.Compare(RegionID, other!.RegionID, StringComparison.Ordinal) == 0;
    }
}
