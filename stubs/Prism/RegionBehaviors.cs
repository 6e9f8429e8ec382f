// Stand-in for Prism's default region behaviors (Prism.Wpf, not served by any registry here),
// written from 004's TaltefenApplication and 020's zone navigation service, which add them by key.
// AutoPopulate fills a region with the views registered for its name and RegionManagerRegistration
// joins a region to the manager found on its control or above it. The other five keep their keys:
// nothing in the tree sets a region context, a view lifetime or a destructible view, so they do
// nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Prism.Ioc;

namespace Prism.Regions.Behaviors
{
    /// <summary>Adds a view from the container for every view type registered with the region's name.</summary>
    public class AutoPopulateRegionBehavior : RegionBehavior
    {
        public const string BehaviorKey = "AutoPopulate";

        protected override void OnAttach()
        {
            foreach (var viewType in RegionViewRegistry.GetViews(Region.Name))
            {
                AddView(viewType);
            }

            RegionViewRegistry.ViewRegistered += OnViewRegistered;
        }

        private void OnViewRegistered(string regionName, Type viewType)
        {
            if (regionName == Region.Name)
            {
                AddView(viewType);
            }
        }

        private void AddView(Type viewType)
        {
            Region.Add(ContainerLocator.Container.Resolve(viewType));
        }
    }

    /// <summary>
    /// Adds the region to the manager set on its control or the nearest element above it. Until
    /// there is one, the region waits: for the control to load or for a manager to be set.
    /// </summary>
    public class RegionManagerRegistrationBehavior : RegionBehavior
    {
        public const string BehaviorKey = "RegionManagerRegistration";

        private static readonly List<RegionManagerRegistrationBehavior> s_pending = new List<RegionManagerRegistrationBehavior>();

        /// <summary>The control that hosts the region.</summary>
        public DependencyObject HostControl { get; set; }

        internal static void RegisterPending()
        {
            foreach (var behavior in s_pending.ToList())
            {
                if (behavior.TryRegister())
                {
                    s_pending.Remove(behavior);
                }
            }
        }

        protected override void OnAttach()
        {
            if (!TryRegister())
            {
                s_pending.Add(this);
                if (HostControl is FrameworkElement element)
                {
                    element.Loaded += (s, e) => RegisterPending();
                }
            }
        }

        /// <summary>The manager set on the element or the nearest element above it, if any.</summary>
        internal static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (; element != null; element = GetParent(element))
            {
                var manager = RegionManager.GetRegionManager(element);
                if (manager != null)
                {
                    return manager;
                }
            }

            return null;
        }

        private bool TryRegister()
        {
            var manager = FindRegionManager(HostControl);
            // A second control naming the same region leaves the first one registered.
            if (manager != null && !manager.Regions.ContainsRegionWithName(Region.Name))
            {
                manager.Regions.Add(Region);
            }

            return manager != null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            var visualParent = element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return visualParent ?? LogicalTreeHelper.GetParent(element);
        }
    }

    public class BindRegionContextToDependencyObjectBehavior : RegionBehavior
    {
        protected override void OnAttach()
        {
        }
    }

    public class RegionMemberLifetimeBehavior : RegionBehavior
    {
        protected override void OnAttach()
        {
        }
    }

    public class ClearChildViewsRegionBehavior : RegionBehavior
    {
        protected override void OnAttach()
        {
        }
    }

    public class DestructibleRegionBehavior : RegionBehavior
    {
        protected override void OnAttach()
        {
        }
    }

    public class SyncRegionContextWithHostBehavior : RegionBehavior
    {
        public const string BehaviorKey = "SyncRegionContextWithHost";

        protected override void OnAttach()
        {
        }
    }
}
