using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Renletec.Common.Utility.Windows.Actions
{
    /// <summary>
    /// Updates bindings.
    /// </summary>
    public sealed class UpdateBindingAction : TriggerAction<Control>
    {
        #region private fields
        private DependencyProperty m_dp;
        #endregion
        #region code

        #region ctor
        /// <summary>
        /// ctor
        /// </summary>
        public UpdateBindingAction()
        {
            // Source is the default, so invoking the action pushes the control's value into its
            // bound source.
            this.ActionTarget = UpdateBindingActionTarget.Source;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the name of the dependency property whose binding is to be updated.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the action target. Default = Source
        /// </summary>
        /// <value>The action target.</value>
        public UpdateBindingActionTarget ActionTarget
        {
            get;
            set;
        }
        #endregion

        #region overridables

        /// <summary>
        /// Called after the action is attached to an AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // The property is resolved only once, at attach time; setting PropertyName after
            // attaching has no effect. An empty name leaves m_dp null, which turns Invoke into a
            // no-op.
            if (!string.IsNullOrEmpty(this.PropertyName))
            {
                // FlattenHierarchy includes public static DependencyProperty fields from base
                // types, such as TextBox.TextProperty found from a derived control.
                var dpinfos = this.AssociatedObject.GetType().GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                                        .Where(f => f.FieldType == typeof(DependencyProperty))
                                        .Select(f => (DependencyProperty)f.GetValue(null));
                // The registered name is matched ignoring case, and the first match wins.
                this.m_dp = dpinfos.Where(d => string.Compare(d.Name, this.PropertyName, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
            }
        }

        /// <summary>
        /// Called when the action is being detached from its AssociatedObject, but before it has actually occurred.
        /// </summary>
        protected override void OnDetaching()
        {
            this.m_dp = null;
            base.OnDetaching();
        }

        /// <summary>
        /// Invokes the action.
        /// </summary>
        /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
        protected override void Invoke(object parameter)
        {
            // Invoke returns early when no property was matched or the action is disabled.
            if (this.m_dp == null || !this.IsEnabled)
                return;

            // GetBindingExpression returns null for a property that is not bound, so an unbound
            // property is skipped.
            BindingExpressionBase binding = this.AssociatedObject.GetBindingExpression(this.m_dp);

            if (binding != null)
            {
                switch (this.ActionTarget)
                {
                    case UpdateBindingActionTarget.Source:
                        binding.UpdateSource();
                        break;
                    case UpdateBindingActionTarget.Target:
                        binding.UpdateTarget();
                        break;
                    case UpdateBindingActionTarget.SourceTarget:
                        // The source is written first and then re-read into the target, which
                        // shows any change the source or a converter made.
                        binding.UpdateSource();
                        binding.UpdateTarget();
                        break;
                    case UpdateBindingActionTarget.TargetSource:
                        // The target is refreshed first, which overwrites any unsent edit in the
                        // control before the value is pushed back to the source.
                        binding.UpdateTarget();
                        binding.UpdateSource();
                        break;
                }
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Specifies target binding for action.
    /// </summary>
    public enum UpdateBindingActionTarget
    {
        /// <summary>
        /// Update source from target.
        /// </summary>
        Source,
        /// <summary>
        /// Update target from source.
        /// </summary>
        Target,
        /// <summary>
        /// Update source from target, then target from source.
        /// </summary>
        SourceTarget,
        /// <summary>
        /// Update target from source, then source from target.
        /// </summary>
        TargetSource
    }
}
