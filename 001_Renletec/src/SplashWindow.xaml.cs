/*
 * Splash window shown during start: the splash manager sets its version and progress texts, and a
 * flag shows or hides the licence warnings, which are built from the activator's queued warnings,
 * one line each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Renletec.Activator;
using Renletec.Infrastructure.Interactivity;
using Renletec.Resources;

namespace Renletec
{
    public partial class SplashWindow : SplashWindowBase
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backed directly by the version text block, so the getter returns whatever was last
        /// shown.
        /// </summary>
        public override string VersionText
        {
            get => version.Text;
            set => version.Text = value;
        }

        public override string ProgressText
        {
            get => progress.Text;
            set => progress.Text = value;
        }

        /// <summary>Shows the warnings the licence runtime queued while the program started.</summary>
        public override bool ShowExpirationMessage
        {
            get => expiration.Visibility == Visibility.Visible;
            set
            {
                // The warnings collection belongs to the activator, and its lock is held only
                // while the list is read and joined.
                lock (BootstrapActivator.Current.SyncRoot)
                {
                    expiration.Text = string.Join(Environment.NewLine, BootstrapActivator.Current.BootstrapWarnings.Select(Format));
                }

                expiration.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The warning's kind picks the format string, and its value fills {0}; the two time
        /// formats print that value as a short date.
        /// </summary>
        private static string Format(KeyValuePair<BootstrapWarningType, object> warning)
        {
            switch (warning.Key)
            {
                case BootstrapWarningType.ExpirationTime:
                    return string.Format(Strings.FMT_WARNING_EXPIRATION, warning.Value);
                case BootstrapWarningType.CertifiedTime:
                    return string.Format(Strings.FMT_WARNING_CERTIFIEDTIME, warning.Value);
                default: // the unit counter, the third kind the activator queues
                    return string.Format(Strings.FMT_WARNING_UNITCOUNTER, warning.Value);
            }
        }
    }
}
