// Stand-in for Prism's regions (Prism.Wpf, not served by any registry here), written from the
// tree's callers: 004's ZoneRegion, adapters and behaviors, 020's zone navigation and 028's views.
// A region is made when a control with a region name finds a region manager on itself or an
// element above it, joins that manager, and keeps its views sorted by their [ViewSortHint].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Prism.Ioc;
using Prism.Regions.Behaviors;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager CreateRegionManager();

        /// <summary>Each region of that name, now or later, gets a view of <paramref name="viewType"/> from the container.</summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        void Add(IRegion region);
    }

    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
    }

    public interface INavigateAsync
    {
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    /// <summary>Navigates a region by URI; nothing in the tree supplies one, so regions have none unless set.</summary>
    public interface IRegionNavigationService : INavigateAsync
    {
    }

    /// <summary>The outcome handed to a navigation callback.</summary>
    public class NavigationResult
    {
    }

    /// <summary>Values handed on with a navigation request.</summary>
    public class NavigationParameters
    {
    }

    public interface IRegion
    {
        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        string Name { get; set; }

        IRegionManager RegionManager { get; set; }

        IRegionBehaviorCollection Behaviors { get; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);
    }

    /// <summary>Orders views within a region: views compare by this text, views without one go last.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            Hint = hint;
        }

        public string Hint { get; }
    }

    /// <summary>A region whose active views are the ones activated, any number at once.</summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection m_views = new ViewsCollection();
        private readonly ViewsCollection m_activeViews = new ViewsCollection();
        private readonly Dictionary<string, object> m_names = new Dictionary<string, object>();

        public Region()
        {
            Behaviors = new RegionBehaviorCollection(this);
        }

        public IViewsCollection Views => m_views;

        public virtual IViewsCollection ActiveViews => m_activeViews;

        public IRegionBehaviorCollection Behaviors { get; }

        public string Name { get; set; }

        public IRegionManager RegionManager { get; set; }

        /// <summary>Orders views by their [ViewSortHint], ordinal; views without one go last.</summary>
        public static int DefaultSortComparison(object x, object y)
        {
            var hintX = x?.GetType().GetCustomAttribute<ViewSortHintAttribute>()?.Hint;
            var hintY = y?.GetType().GetCustomAttribute<ViewSortHintAttribute>()?.Hint;
            if (hintX == null)
            {
                return hintY == null ? 0 : 1;
            }

            return hintY == null ? -1 : string.CompareOrdinal(hintX, hintY);
        }

        public IRegionManager Add(object view) => Add(view, null);

        /// <summary>Adds the view, under the name when one is given; a view that is a DependencyObject gets the region's manager.</summary>
        public IRegionManager Add(object view, string viewName)
        {
            if (m_views.Contains(view))
            {
                throw new InvalidOperationException("The view is already in the region.");
            }

            if (!string.IsNullOrEmpty(viewName))
            {
                m_names.Add(viewName, view);
            }

            if (view is DependencyObject dependencyObject)
            {
                Regions.RegionManager.SetRegionManager(dependencyObject, RegionManager);
            }

            m_views.Add(view);
            return RegionManager;
        }

        public virtual void Activate(object view)
        {
            if (!m_views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region.", nameof(view));
            }

            if (!m_activeViews.Contains(view))
            {
                m_activeViews.Add(view);
            }
        }

        public virtual void Deactivate(object view)
        {
            m_activeViews.Remove(view);
        }

        public object GetView(string viewName)
        {
            return viewName != null && m_names.TryGetValue(viewName, out var view) ? view : null;
        }
    }

    /// <summary>A region whose views are all active at once (items and panels).</summary>
    public class AllActiveRegion : Region
    {
        public override IViewsCollection ActiveViews => Views;

        /// <summary>Every view of the region is active already.</summary>
        public override void Activate(object view)
        {
        }

        public override void Deactivate(object view)
        {
            throw new InvalidOperationException("A view of an all-active region cannot be deactivated.");
        }
    }

    /// <summary>A region with at most one active view: activating one deactivates the other.</summary>
    internal sealed class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            var current = ActiveViews.FirstOrDefault();
            if (current != null && current != view)
            {
                Deactivate(current);
            }

            base.Activate(view);
        }
    }

    /// <summary>Views kept in sort order; among equals, in the order they came.</summary>
    internal sealed class ViewsCollection : IViewsCollection
    {
        private readonly List<object> m_items = new List<object>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value) => m_items.Contains(value);

        public void Add(object view)
        {
            int index = m_items.FindIndex(v => Region.DefaultSortComparison(view, v) < 0);
            if (index < 0)
            {
                index = m_items.Count;
            }

            m_items.Insert(index, view);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, view, index));
        }

        public void Remove(object view)
        {
            int index = m_items.IndexOf(view);
            if (index >= 0)
            {
                m_items.RemoveAt(index);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, view, index));
            }
        }

        public IEnumerator<object> GetEnumerator() => m_items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_items.GetEnumerator();
    }

    /// <summary>The regions of one manager, by name.</summary>
    internal sealed class RegionCollection : IRegionCollection
    {
        private readonly List<IRegion> m_regions = new List<IRegion>();
        private readonly IRegionManager m_owner;

        public RegionCollection(IRegionManager owner)
        {
            m_owner = owner;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IRegion this[string regionName]
            => m_regions.FirstOrDefault(r => r.Name == regionName)
               ?? throw new KeyNotFoundException($"There is no region named {regionName}.");

        public bool ContainsRegionWithName(string regionName) => m_regions.Any(r => r.Name == regionName);

        public void Add(IRegion region)
        {
            region.RegionManager = m_owner;
            m_regions.Add(region);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region, m_regions.Count - 1));
        }

        public IEnumerator<IRegion> GetEnumerator() => m_regions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_regions.GetEnumerator();
    }

    /// <summary>The views registered for each region name, shared by every region manager.</summary>
    internal static class RegionViewRegistry
    {
        private static readonly Dictionary<string, List<Type>> s_views = new Dictionary<string, List<Type>>();

        public static event Action<string, Type> ViewRegistered;

        public static void Register(string regionName, Type viewType)
        {
            if (!s_views.TryGetValue(regionName, out var list))
            {
                s_views.Add(regionName, list = new List<Type>());
            }

            list.Add(viewType);
            ViewRegistered?.Invoke(regionName, viewType);
        }

        public static IEnumerable<Type> GetViews(string regionName)
        {
            return s_views.TryGetValue(regionName, out var list) ? list.ToArray() : Type.EmptyTypes;
        }
    }

    /// <summary>
    /// A region manager, and the attached properties that name a control's region and give an
    /// element the manager its regions join.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, OnRegionManagerChanged));

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }

        public IRegionManager CreateRegionManager() => new RegionManager();

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            RegionViewRegistry.Register(regionName, viewType);
            return this;
        }

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject element) => (IRegionManager)element.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject element, IRegionManager value) => element.SetValue(RegionManagerProperty, value);

        /// <summary>
        /// The control's adapter makes its region once a region manager is set on the control or
        /// an element above it (Prism's delayed region creation), so the region joins that manager
        /// before its other behaviors attach; until then the control waits, for its Loaded event or
        /// for a manager to be set.
        /// </summary>
        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string name && ContainerLocator.Container != null && !DesignerProperties.GetIsInDesignMode(element))
            {
                s_waiting.Add(new KeyValuePair<DependencyObject, string>(element, name));
                if (element is FrameworkElement control)
                {
                    control.Loaded += (s, a) => CreateWaitingRegions();
                }

                CreateWaitingRegions();
            }
        }

        private static void CreateWaitingRegions()
        {
            foreach (var waiting in s_waiting.Where(w => RegionManagerRegistrationBehavior.FindRegionManager(w.Key) != null).ToList())
            {
                // A region made here can bring views whose regions are made in the meantime.
                if (s_waiting.Remove(waiting))
                {
                    ContainerLocator.Container.Resolve<RegionAdapterMappings>().GetMapping(waiting.Key.GetType()).Initialize(waiting.Key, waiting.Value);
                }
            }
        }

        /// <summary>Regions waiting for a manager may find one now.</summary>
        private static void OnRegionManagerChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                CreateWaitingRegions();
                RegionManagerRegistrationBehavior.RegisterPending();
            }
        }

        private static readonly List<KeyValuePair<DependencyObject, string>> s_waiting = new List<KeyValuePair<DependencyObject, string>>();
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach() => OnAttach();

        protected abstract void OnAttach();
    }

    public interface IRegionBehaviorCollection
    {
        bool ContainsKey(string key);

        /// <summary>Attaches the behavior to the region; a key can be used once.</summary>
        void Add(string key, IRegionBehavior regionBehavior);
    }

    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly Dictionary<string, IRegionBehavior> m_behaviors = new Dictionary<string, IRegionBehavior>();
        private readonly IRegion m_region;

        public RegionBehaviorCollection(IRegion region)
        {
            m_region = region;
        }

        public bool ContainsKey(string key) => m_behaviors.ContainsKey(key);

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            m_behaviors.Add(key, regionBehavior);
            regionBehavior.Region = m_region;
            regionBehavior.Attach();
        }
    }

    /// <summary>The behaviors every new region gets, by key, in the order they were added.</summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing<TBehavior>(string behaviorKey) where TBehavior : IRegionBehavior;

        IRegionBehavior CreateFromKey(string key);
    }

    /// <summary>Makes the behaviors through the container, so they can take services.</summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly List<KeyValuePair<string, Type>> m_types = new List<KeyValuePair<string, Type>>();
        private readonly IContainerExtension m_container;

        public RegionBehaviorFactory(IContainerExtension container)
        {
            m_container = container;
        }

        public void AddIfMissing<TBehavior>(string behaviorKey) where TBehavior : IRegionBehavior
        {
            if (!m_types.Any(t => t.Key == behaviorKey))
            {
                m_types.Add(new KeyValuePair<string, Type>(behaviorKey, typeof(TBehavior)));
            }
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            return (IRegionBehavior)m_container.Resolve(m_types.First(t => t.Key == key).Value);
        }

        public IEnumerator<string> GetEnumerator() => m_types.Select(t => t.Key).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
