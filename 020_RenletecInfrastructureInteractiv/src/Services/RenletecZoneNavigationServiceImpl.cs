/*
 * Sets up region behaviors for zone navigation. Zone regions get a behavior that shows only their
 * active views, and every other region, in the main region manager and in each scoped one, gets
 * the auto-populate behavior. InitializeNavigation attaches these before the base initialization
 * runs, then watches the region collections so that regions added later also receive
 * auto-populate. A flag set at the end of attaching tells ConfigureScopedRegionManager whether a
 * newly configured scoped manager still needs its own handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Renletec.Common.Prism.Regions;
using Renletec.Common.Prism.Services;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Regions.Behaviors;

namespace Renletec.Infrastructure.Interactivity.Services
{
    public abstract class RenletecZoneNavigationServiceImpl : ZoneNavigationService
    {
        readonly IEventAggregator m_eventAggregator;

        public RenletecZoneNavigationServiceImpl(IEventAggregator eventAggregator)
        {
            m_eventAggregator = eventAggregator;
        }

        public IEventAggregator EventAggregator { get { return m_eventAggregator; } }


        bool m_behaviorsAttached;
        protected abstract IEnumerable<string> GetZoneRegionNames();

        public override void InitializeNavigation(string navigationRegion)
        {
            // Inactive views handled during base initialization are Hidden. Afterwards the setting
            // becomes Collapsed, and the loop below collapses the views still inactive in zone
            // regions so they match it.
            ActiveVisibilityRegionBehavior.NonActiveVisibility = Visibility.Hidden;

            // ToDictionary throws if two regions share a name, and each mapping[name] lookup
            // throws KeyNotFoundException if a zone region name is not registered.
            IDictionary<string, IRegion> mapping = RegionManager.Regions.ToDictionary((region) => region.Name);
            AttachBehaviors(mapping);
            base.InitializeNavigation(navigationRegion);

            ActiveVisibilityRegionBehavior.NonActiveVisibility = Visibility.Collapsed;

            IEnumerable<string> zoneRegionNames = GetZoneRegionNames();
            foreach (IRegion zoneRegion in zoneRegionNames.Select((name) => mapping[name]))
            {
                foreach (UIElement view in zoneRegion.Views.OfType<UIElement>().Where((v) => !zoneRegion.ActiveViews.Contains(v)))
                {
                    view.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void AttachBehaviors(IDictionary<string, IRegion> mapping)
        {
            // Zone regions : add the ActiveVisibility behavior.
            IEnumerable<string> zoneRegionNames = GetZoneRegionNames();
            foreach (IRegion zoneRegion in zoneRegionNames.Select((name) => mapping[name]))
            {
                // The ContainsKey checks let this run on regions that already carry the behavior
                // without a duplicate-key error.
                if (!zoneRegion.Behaviors.ContainsKey("ActiveVisibility"))
                {
                    zoneRegion.Behaviors.Add("ActiveVisibility", new Common.Prism.Regions.ActiveVisibilityRegionBehavior());
                }
            }

            // Zone view regions : add the auto populate behavior.
            IEnumerable<IRegion> zoneViewRegions = mapping.Where((v) => !zoneRegionNames.Contains(v.Key)).Select((v) => v.Value);
            // Scoped regions are taken whole, without the zone-name filter that is applied to the
            // main manager's regions.
            IEnumerable<IRegion> scopedRegions = ScopedRegionManagerNames.SelectMany((name) => GetScopedRegionManager(name).Regions);
            foreach (IRegion zoneViewRegion in zoneViewRegions.Concat(scopedRegions))
            {
                if (!zoneViewRegion.Behaviors.ContainsKey(AutoPopulateRegionBehavior.BehaviorKey))
                {
                    zoneViewRegion.Behaviors.Add(AutoPopulateRegionBehavior.BehaviorKey, ContainerLocator.Current.Resolve<AutoPopulateRegionBehavior>());
                }
            }

            // Hook the regions changed operations.
            CollectionChangedEventManager.AddHandler(RegionManager.Regions, OnRegionsChanged);

            // Hook scoped regions changed operations.
            foreach (IRegionManager manager in ScopedRegionManagerNames.Select((name) => GetScopedRegionManager(name)))
            {
                // CollectionChangedEventManager subscribes weakly, so these hooks do not keep the
                // service alive through the region collections.
                CollectionChangedEventManager.AddHandler(manager.Regions, OnRegionsChanged);
            }

            m_behaviorsAttached = true;
        }

        void OnRegionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled. Regions whose name is a zone region name are skipped, so
            // zone regions never receive auto-populate.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                IEnumerable<string> zoneRegionNames = GetZoneRegionNames();
                IEnumerable<IRegion> zoneViewRegions = e.NewItems.OfType<IRegion>().Where((r) => !zoneRegionNames.Contains(r.Name));
                foreach (IRegion zoneViewRegion in zoneViewRegions)
                {
                    zoneViewRegion.Behaviors.Add(AutoPopulateRegionBehavior.BehaviorKey, ContainerLocator.Current.Resolve<AutoPopulateRegionBehavior>());
                }
            }
        }

        protected override void ConfigureScopedRegionManager(IRegionManager manager)
        {
            base.ConfigureScopedRegionManager(manager);

            // Until attaching has finished, AttachBehaviors hooks every scoped manager itself.
            // Hooking here as well would subscribe those managers twice, so only managers
            // configured afterwards are hooked here.
            if (m_behaviorsAttached)
            {
                CollectionChangedEventManager.AddHandler(manager.Regions, OnRegionsChanged);
            }
        }
    }
}
