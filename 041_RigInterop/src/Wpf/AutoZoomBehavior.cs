/*
 * Keeps a D3DView zoomed to fit. ZoomToFit runs when the behaviour attaches to an already loaded
 * view, on each Loaded and on each ModelChanged. m_detachEvents records whether the three handlers
 * are subscribed, so detaching and unloading remove them at most once.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace Rig.Interop.Wpf
{
    public class AutoZoomBehavior : Behavior<D3DView>
    {
        bool m_detachEvents;


        protected override void OnAttached()
        {
            base.OnAttached();
            // A view that is already loaded will not raise Loaded for this attach, so the zoom is
            // applied immediately.
            if (AssociatedObject.IsLoaded)
            {
                AssociatedObject.ZoomToFit();
            }

            AssociatedObject.ModelChanged += AssociatedObject_ModelChanged;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            m_detachEvents = true;
        }

        protected override void OnDetaching()
        {
            if (m_detachEvents)
            {
                DetachEvents();
            }
            base.OnDetaching();
        }

        private void AssociatedObject_ModelChanged(object sender, RoutedEventArgs e)
        {
            AssociatedObject.ZoomToFit();
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // After Unloaded all three handlers are gone, so later Loaded or ModelChanged events
            // no longer zoom while this behaviour stays attached.
            if (m_detachEvents)
            {
                DetachEvents();
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.ZoomToFit();
        }

        private void DetachEvents()
        {
            AssociatedObject.ModelChanged -= AssociatedObject_ModelChanged;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            m_detachEvents = false;
        }

    }
}
