/*
 * Keeps IActiveAware.IsActive on each region view, and on each view's DataContext, in step with
 * the region's ActiveViews. A view found in ActiveViews is set active and any other view in the
 * region is set inactive. Targets that the navigation service's current context reports as
 * excluded are never changed, so they keep their state across the change. OnAttach syncs the whole
 * region once and then reacts to each ActiveViews change. Add and Remove events touch only the
 * changed items, and Reset re-syncs everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Prism;
using Prism.Regions;
using Renletec.Common.Prism.Services;

namespace Renletec.Common.Prism.Regions;

/// <summary>
/// Behavior will set the IActiveAware.IsActive state, and additionaly will skip the targets
/// excluded by the current zone navigation context. This behavior requires using
/// ZoneNavigationService when attaching it to regions; this behavior will not work otherwise.
/// </summary>
public class ActiveAwareExRegionBehavior : RegionBehavior
{
    /// <summary>
    /// Behavior key
    /// </summary>
    public const string BehaviorKey = "ActiveAwareEx";

    /// <summary>
    /// The context is read from this service on every exclusion check, so the result follows
    /// whatever context the service holds when the change arrives.
    /// </summary>
    private IZoneNavigationService m_navigationService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ActiveAwareExRegionBehavior"/> class.
    /// </summary>
    public ActiveAwareExRegionBehavior(IZoneNavigationService navigationService)
    {
        m_navigationService = navigationService;
    }

    /// <summary>
    /// Attaches the behavior.
    /// </summary>
    protected override void OnAttach()
    {
        // Syncing before subscribing gives views already in the region the right state at attach
        // time.
        SynchronizeActive();
        // The weak event manager subscribes without the ActiveViews collection holding a strong
        // reference to this behavior.
        CollectionChangedEventManager.AddHandler(Region.ActiveViews, this.OnActiveViewsChanged);
    }

    private void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Move and Replace actions are ignored.
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            // The HashSet drops duplicates, for example a view whose DataContext is the view
            // itself, which is yielded twice.
            foreach (var iaa in new HashSet<IActiveAware>(EnumActiveAware(e.NewItems)))
            {
                this.ActivateAction(iaa);
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (var iaa in new HashSet<IActiveAware>(EnumActiveAware(e.OldItems)))
            {
                this.DeactivateAction(iaa);
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            // Reset carries no item lists, so the state is rebuilt from the whole region.
            this.SynchronizeActive();
        }
    }

    private void SynchronizeActive()
    {
        if (Region.ActiveViews.Any())
        {
            var hsActive = new HashSet<IActiveAware>(EnumActiveAware(Region.ActiveViews));
            foreach (var obj in hsActive)
            {
                ActivateAction(obj);
            }
            var hsInactive = new HashSet<IActiveAware>(EnumActiveAware(Region.Views));
            // Active targets are removed from the inactive set. So a view model shared by an
            // active view and an inactive view stays active and is not switched off again.
            hsInactive.ExceptWith(hsActive);
            foreach (var obj in hsInactive)
            {
                DeactivateAction(obj);
            }
        }
        else
        {
            foreach (var obj in new HashSet<IActiveAware>(EnumActiveAware(Region.Views)))
            {
                DeactivateAction(obj);
            }
        }
    }

    private void ActivateAction(IActiveAware target)
    {
        // The setter runs only when the state actually differs, and excluded targets are left
        // untouched.
        if (!target.IsActive &&
            !IsExcluded(target))
        {
            target.IsActive = true;
        }
    }

    private void DeactivateAction(IActiveAware target)
    {
        if (target.IsActive &&
            !IsExcluded(target))
        {
            target.IsActive = false;
        }
    }

    private bool IsExcluded(IActiveAware target)
    {
        return m_navigationService.CurrentContext.IsExcluded(target);
    }

    private static IEnumerable<IActiveAware> EnumActiveAware(object target)
    {
        // Yields zero, one or two targets: the object itself and, for a FrameworkElement, its
        // DataContext.
        if (target is IActiveAware iActiveAwareTarget)
        {
            yield return iActiveAwareTarget;
        }
        if (target is System.Windows.FrameworkElement fe
            && fe.DataContext is IActiveAware iadc)
        {
            yield return iadc;
        }
        yield break;
    }

    private static IEnumerable<IActiveAware> EnumActiveAware(IViewsCollection views)
    {
        return views.SelectMany(v => EnumActiveAware(v));
    }

    private static IEnumerable<IActiveAware> EnumActiveAware(IList views)
    {
        // This overload handles the untyped NewItems and OldItems lists from change events.
        foreach (var view in views)
        {
            foreach (var s in EnumActiveAware(view))
            {
                yield return s;
            }
        }
    }
}
