// Stand-in for Prism's region adapters (Prism.Wpf, not served by any registry here), written from
// 004's TaltefenApplication, StackPanelRegionAdapter and ZoneItemsControlRegionAdapter: an adapter
// makes the region for a control, names it, ties the control to the region's views and gives the
// region the default behaviors.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Prism.Ioc;
using Prism.Regions.Behaviors;

namespace Prism.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        private readonly IRegionBehaviorFactory m_behaviorFactory;

        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            m_behaviorFactory = regionBehaviorFactory;
        }

        public IRegion Initialize(T regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);
            foreach (var key in m_behaviorFactory.ToList())
            {
                if (!region.Behaviors.ContainsKey(key))
                {
                    var behavior = m_behaviorFactory.CreateFromKey(key);
                    if (behavior is RegionManagerRegistrationBehavior registration)
                    {
                        registration.HostControl = regionTarget as DependencyObject;
                    }

                    region.Behaviors.Add(key, behavior);
                }
            }

            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName) => Initialize((T)regionTarget, regionName);

        /// <summary>Ties the control to the region's views.</summary>
        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>The content shows the one active view; the first view added is activated.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                {
                    region.Activate(e.NewItems[0]);
                }
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>The items are the region's views, all of them active.</summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion() => new AllActiveRegion();
    }

    /// <summary>The items are the region's views; the selected one is the active one.</summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
            regionTarget.SelectionChanged += (s, e) =>
            {
                // Selections of nested selectors bubble up here too.
                if (e.OriginalSource == regionTarget && regionTarget.SelectedItem != null)
                {
                    region.Activate(regionTarget.SelectedItem);
                }
            };
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.SelectedItem = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>Which adapter makes the regions of which control type (or the nearest base type).</summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, Type> m_mappings = new Dictionary<Type, Type>();
        private readonly IContainerExtension m_container;

        public RegionAdapterMappings(IContainerExtension container)
        {
            m_container = container;
        }

        public void RegisterMapping<TControl, TAdapter>() where TAdapter : IRegionAdapter
        {
            m_mappings[typeof(TControl)] = typeof(TAdapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (m_mappings.TryGetValue(type, out var adapterType))
                {
                    return (IRegionAdapter)m_container.Resolve(adapterType);
                }
            }

            throw new KeyNotFoundException($"No region adapter is mapped for {controlType}.");
        }
    }
}
