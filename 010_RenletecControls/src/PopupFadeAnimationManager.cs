using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Renletec.Controls
{
    /// <summary>
    /// Shows messages one at a time in a popup centred over its owner element. Each popup fades
    /// out over its duration and closes, then the next queued message shows.
    /// </summary>
    public class PopupFadeAnimationManager
    {
        private readonly FrameworkElement m_owner;
        private readonly Queue<(Popup Popup, DoubleAnimation Fade)> m_queue = new Queue<(Popup, DoubleAnimation)>();
        private Popup m_current;

        public PopupFadeAnimationManager(FrameworkElement owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Queues a message; the template, if any, presents it.
        /// </summary>
        public void AddPopup(object content, DataTemplate template, Duration duration)
        {
            var popup = new Popup
            {
                Child = new ContentPresenter { Content = content, ContentTemplate = template },
                PlacementTarget = m_owner,
                Placement = PlacementMode.Center,
                AllowsTransparency = true,
                IsHitTestVisible = false
            };
            var fade = new DoubleAnimation(1.0, 0.0, duration);
            fade.Completed += (sender, e) =>
            {
                if (m_current == popup)
                    ShowNext();
            };
            m_queue.Enqueue((popup, fade));
            if (m_current == null)
                ShowNext();
        }

        /// <summary>
        /// Closes the popup on show and drops the queued ones.
        /// </summary>
        public void RemoveAll()
        {
            m_queue.Clear();
            ShowNext();
        }

        private void ShowNext()
        {
            if (m_current != null)
            {
                m_current.Child.BeginAnimation(UIElement.OpacityProperty, null);
                m_current.IsOpen = false;
                m_current = null;
            }
            if (m_queue.Count == 0)
                return;

            var next = m_queue.Dequeue();
            m_current = next.Popup;
            m_current.IsOpen = true;
            m_current.Child.BeginAnimation(UIElement.OpacityProperty, next.Fade);
        }
    }
}
