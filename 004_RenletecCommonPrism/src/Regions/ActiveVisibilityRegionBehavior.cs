/*
 * Makes each active region view visible and enabled, and gives every other view
 * NonActiveVisibility and disables it. Only views that are UIElements are touched. It watches both
 * Views and ActiveViews through weak event handlers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Prism.Regions;
using UIElement = System.Windows.UIElement;
using Visibility = System.Windows.Visibility;

namespace Renletec.Common.Prism.Regions;

/// <summary>
/// This behavior will make the current active view visible and enabled and all
/// the other views hidden and disabled.
/// </summary>
public class ActiveVisibilityRegionBehavior : RegionBehavior
{
    /// <summary>
    /// Behavior key
    /// </summary>
    public const string BehaviorKey = "ActiveVisibility";

    /// <summary>
    /// Inactive pages visibility
    /// </summary>
    public static Visibility NonActiveVisibility = Visibility.Collapsed;

    /// <summary>
    /// Attaches the behavior.
    /// </summary>
    protected override void OnAttach()
    {
        // Inactive views are set first so the second call can make the active ones visible.
        this.SetVisibility(Region.Views.OfType<UIElement>().Except(Region.ActiveViews.OfType<UIElement>()), NonActiveVisibility);
        this.SetVisibility(Region.ActiveViews.OfType<UIElement>(), Visibility.Visible);
        CollectionChangedEventManager.AddHandler(Region.Views, this.OnViewsChanged);
        CollectionChangedEventManager.AddHandler(Region.ActiveViews, this.OnActiveViewsChanged);
    }

    private void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            SetVisibility(e.NewItems.OfType<UIElement>(), Visibility.Visible);
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            SetVisibility(e.OldItems.OfType<UIElement>(), NonActiveVisibility);
        }
        else if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            // Order matters: everything is hidden first, then the active views are shown.
            // Reversing the order would leave the active views hidden.
            this.SetVisibility(Region.Views.OfType<UIElement>(), NonActiveVisibility);
            this.SetVisibility(Region.ActiveViews.OfType<UIElement>(), Visibility.Visible);
        }
    }

    /// <summary>
    /// A Remove on Views is ignored, so a removed view keeps its last visibility.
    /// </summary>
    private void OnViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            // Newly added views start hidden, and showing them is left to the ActiveViews handler.
            SetVisibility(e.NewItems.OfType<UIElement>(), NonActiveVisibility);
        }
        else if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            SetVisibility(Region.Views.OfType<UIElement>(), NonActiveVisibility);
            SetVisibility(Region.ActiveViews.OfType<UIElement>(), Visibility.Visible);
        }
    }

    private void SetVisibility(IEnumerable<UIElement> elements, Visibility visibility)
    {
        // Only Visible enables an element. If NonActiveVisibility is changed to Hidden, which is a
        // static setting shared by every instance, inactive views keep their layout space but stay
        // disabled.
        bool enabled = visibility == Visibility.Visible;
        foreach (var element in elements)
        {
            element.IsEnabled = enabled;
            element.Visibility = visibility;
        }
    }
}
