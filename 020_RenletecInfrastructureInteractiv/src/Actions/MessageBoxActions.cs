/*
 * Groups trigger actions for windows and elements. MessageBoxAction holds an optional background
 * effect and storyboard. Its BeginInteraction pushes the active window's visual state onto a
 * stack, then applies the effect and starts the storyboard. DialogAction, BrowseFolderAction and
 * FileDialogAction derive from it. PopupAction owns a PopupFadeAnimationManager tied to its attach
 * and detach. Every class carries Obsolete with error set to true, so the compiler rejects any
 * code that references them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;
using Renletec.Controls;
using System.Windows.Input;
using System.IO;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Interactivity.Actions
{
    [Obsolete("", true)]
    public class MessageBoxAction : TriggerAction<Window>
    {
        #region Dependency Members

        protected const string kDialogStyleName = "Style_DialogWindow";
        protected const string kBorderlessDialogStyleName = "Style_BorderlessDialogWindow";

        /// <summary>
        /// Optional effect that BeginInteraction puts on the active window; when null, the window's
        /// Effect and CacheMode keep their values.
        /// </summary>
        public static readonly DependencyProperty BackgroundEffectProperty =
            DependencyProperty.Register("BackgroundEffect", typeof(System.Windows.Media.Effects.Effect), typeof(MessageBoxAction),
            new UIPropertyMetadata(null));

        public System.Windows.Media.Effects.Effect BackgroundEffect
        {
            get { return (System.Windows.Media.Effects.Effect)GetValue(BackgroundEffectProperty); }
            set { SetValue(BackgroundEffectProperty, value); }
        }

        /// <summary>
        /// Optional storyboard that BeginInteraction starts with the active window as its
        /// containing element, whether or not BackgroundEffect is set.
        /// </summary>
        public static readonly DependencyProperty EffectStoryboardProperty =
            DependencyProperty.Register("EffectStoryboard", typeof(Storyboard), typeof(MessageBoxAction),
            new PropertyMetadata(null));

        public Storyboard EffectStoryboard
        {
            get { return (Storyboard)GetValue(EffectStoryboardProperty); }
            set { SetValue(EffectStoryboardProperty, value); }
        }

        #endregion // Dependency Members

        #region Methods

        protected override void Invoke(object parameter)
        {
        }

        #endregion // Methods

        #region Protected Methods
        
        /// <summary>
        /// The snapshot is pushed before any property is changed, so the stack entry holds the
        /// window's values from before this call; repeated calls stack up last-in first-out.
        /// </summary>
        protected void BeginInteraction()
        {
            // Requires an active window or an attached action: if neither exists, window is null
            // and reading window.Effect throws.
            var window = GetActiveWindow();
            var state = new ActionState
            {
                Target = window,
                Effect = window.Effect,
                CacheMode = window.CacheMode,
                Cursor = window.Cursor,
                ForceCursor = window.ForceCursor
            };
            m_stateQueue.Push(state);
            window.Cursor = null;
            window.ForceCursor = true;
            if (BackgroundEffect != null)
            {
                window.Effect = BackgroundEffect;
                // BitmapCache renders the window to a bitmap at 0.75 of its normal scale, and the
                // effect is then drawn from that cached bitmap; SnapsToDevicePixels aligns the
                // bitmap to device pixels.
                window.CacheMode = new BitmapCache(0.75) { SnapsToDevicePixels = true };
            }
            if (EffectStoryboard != null) EffectStoryboard.Begin(window);
        }

        /// <summary>
        /// Picks the first application window whose IsActive is true. It falls back to the attached
        /// window when none is active, or when Application.Current is null, as when WPF is hosted
        /// without an Application object.
        /// </summary>
        protected Window GetActiveWindow()
        {
            if (Application.Current != null)
            {
                return Application.Current.Windows.OfType<Window>().Where(w => w.IsActive).FirstOrDefault()
                    ?? AssociatedObject;
            }

            return AssociatedObject;
        }

        #endregion // Protected Methods

        #region Private Members

        /// <summary>
        /// Each BeginInteraction pushes one entry, so the top always holds the most recently saved
        /// window state.
        /// </summary>
        private readonly Stack<ActionState> m_stateQueue = new Stack<ActionState>();

        /// <summary>
        /// Snapshot of the window properties that BeginInteraction overwrites, with Target
        /// recording which window they were read from.
        /// </summary>
        private struct ActionState
        {
            public Window Target;
            public System.Windows.Media.Effects.Effect Effect;
            public CacheMode CacheMode;
            public Cursor Cursor;
            public bool ForceCursor;
        }

        #endregion // Private Members
    }

    [Obsolete("", true)]
    public class PopupAction : TriggerAction<FrameworkElement>
    {
        #region Methods

        protected override void Invoke(object parameter)
        {
        }

        #endregion // Methods

        #region Protected Methods

        #endregion // Protected Methods

        #region Private Methods

        #endregion // Private Methods

        #region Private Fields
        /// <summary>
        /// Created in OnAttached for the associated element and set back to null in OnDetaching, so
        /// it is null whenever the action is not attached.
        /// </summary>
        private PopupFadeAnimationManager m_animationManager;
        #endregion // Private Fields

        #region Dependency Members

        public static readonly DependencyProperty PopupDataTemplateProperty;
        public static readonly DependencyProperty FadeDurationProperty;

        /// <summary>
        /// Both properties are registered here; PopupDataTemplate defaults to null and FadeDuration
        /// to 2.5 seconds.
        /// </summary>
        static PopupAction()
        {
            var type = typeof(PopupAction);
            PopupDataTemplateProperty = DependencyProperty.Register("PopupDataTemplate", typeof(DataTemplate), type,
                new UIPropertyMetadata(null));
            FadeDurationProperty = DependencyProperty.Register("FadeDuration", typeof(Duration), type,
                new UIPropertyMetadata(new Duration(TimeSpan.FromSeconds(2.5))));
        }

        #endregion // Dependency Members

        #region Public Properties

        public DataTemplate PopupDataTemplate
        {
            get { return (DataTemplate)GetValue(PopupDataTemplateProperty); }
            set { SetValue(PopupDataTemplateProperty, value); }
        }

        public Duration FadeDuration
        {
            get { return (Duration)GetValue(FadeDurationProperty); }
            set { SetValue(FadeDurationProperty, value); }
        }

        #endregion // Public Properties

        #region Override Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            m_animationManager = new PopupFadeAnimationManager(AssociatedObject);
        }

        /// <summary>
        /// RemoveAll runs before base.OnDetaching, while AssociatedObject is still set; the null
        /// check makes a second detach do nothing.
        /// </summary>
        protected override void OnDetaching()
        {
            if (m_animationManager != null)
            {
                m_animationManager.RemoveAll();
                m_animationManager = null;
            }
            base.OnDetaching();
        }

        #endregion // Override Methods
    }

    [Obsolete("", true)]
    public class DialogAction : MessageBoxAction
    {
        #region Methods

        protected override void Invoke(object parameter)
        {
        }

        #endregion // Methods

        #region Private Methods

        /// <summary>
        /// Expects the window that raised the event as sender, cast with as.
        /// </summary>
        private void DlgWindow_ShowMaximized(object sender, EventArgs e)
        {
            SystemCommands.MaximizeWindow(sender as Window);
        }

        #endregion // Private Methods
    }

    [Obsolete("", true)]
    public class BrowseFolderAction : MessageBoxAction
    {
        #region Methods

        protected override void Invoke(object parameter)
        {
        }

        #endregion // Methods

        #region Private Methods

        #endregion // Private Methods
    }

    [Obsolete("", true)]
    public class FileDialogAction : MessageBoxAction
    {
        #region Methods

        protected override void Invoke(object parameter)
        {
        }

        #endregion // Methods

        #region Private Methods

        /// <summary>
        /// Builds a dialog filter from (label, extensions) pairs. A null array gives an empty
        /// string. Pairs with a blank label, blank extensions or no usable extension are skipped.
        /// For the pair ("Images", ".png;*.jpg"), the trimmed label goes through AppendString with
        /// '|', followed by " (*.png,*.jpg)|*.png;*.jpg".
        /// </summary>
        private static string CreateFilter(Tuple<string, string>[] filters)
        {
            if (filters == null) return string.Empty;
            var builder = new StringBuilder();
            foreach (var filter in filters)
            {
                if (string.IsNullOrWhiteSpace(filter.Item1) ||
                    string.IsNullOrWhiteSpace(filter.Item2))
                    continue;
                var exts = ConformExtensions(filter.Item2);
                if (exts == null || exts.Length < 1)
                    continue;
                builder.AppendString(filter.Item1.Trim(), '|');
                builder.AppendFormat(" ({0})|{1}",
                    string.Join(",", exts),
                    string.Join(";", exts));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Splits on semicolons, commas and spaces and drops empty pieces. Each piece is kept only
        /// if Path.GetExtension finds a dotted extension, which is then rewritten as a * wildcard.
        /// So ".png" and "a.png" both become "*.png", while a bare "png" has no dot and is dropped.
        /// Returns null, not an empty array, when no piece survives.
        /// </summary>
        private static string[] ConformExtensions(string filterExtensions)
        {
            var splitted = filterExtensions.Split(kSplitSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (splitted == null) return null;
            var list = new List<string>(splitted.Length);
            foreach (var ext in splitted)
            {
                var extension = Path.GetExtension(ext);
                if (string.IsNullOrEmpty(extension)) continue;
                list.Add(Path.ChangeExtension("*", extension));
            }
            if (list.Count == 0) return null;
            return list.ToArray();
        }

        private static char[] kSplitSeparators = { ';', ',', ' ' };

        #endregion // Private Methods
    }
}
