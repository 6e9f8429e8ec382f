using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Renletec.Common.Utility.Windows
{
    /// <summary>
    /// Visual tree search, and the attached choice of where the caret goes when an editor gets the
    /// focus.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// When set, an editor with SelectTextOnFocusBehavior puts the caret after the text
        /// instead of selecting it all.
        /// </summary>
        public static readonly DependencyProperty MoveToLastOnFocusProperty = DependencyProperty.RegisterAttached(
            "MoveToLastOnFocus", typeof(bool), typeof(DependencyObjectExtensions), new PropertyMetadata(false));

        public static bool GetMoveToLastOnFocus(this DependencyObject element)
        {
            return element != null && (bool)element.GetValue(MoveToLastOnFocusProperty);
        }

        /// <summary>
        /// The first descendant of type <typeparamref name="T"/> in the visual tree, depth first,
        /// or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? child.FindChild<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Every descendant of type <typeparamref name="T"/> in the visual tree, depth first.
        /// </summary>
        public static IEnumerable<T> FindChldren<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }

                foreach (var descendant in child.FindChldren<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
