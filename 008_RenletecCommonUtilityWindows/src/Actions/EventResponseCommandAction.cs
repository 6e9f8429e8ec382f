using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace Renletec.Common.Utility.Windows.Actions
{
    /// <summary>
    /// Calls a command.
    /// </summary>
    public sealed class EventResponseCommandAction : TriggerAction<DependencyObject>
    {
        #region properties

        /// <summary>
        /// Gets or sets the command this action should invoke when Invoke is called.
        /// The command wins over the CommandName, however, if both an explicit
        /// command and a command name are supplied, the command wins.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The dependency property backing the Command property.
        /// </summary>
        /// <remarks>
        /// Implementer note: a perhaps simpler way of declaring dependency properties is
        /// through the use of the patterns shown here. This definition is the source of
        /// truth for the metadata of the property.
        /// </remarks>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(EventResponseCommandAction), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        /// <value>The command parameter.</value>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// The dependency property backing the CommandParameter property.
        /// </summary>
        /// <remarks>
        /// Implementer note: a perhaps simpler way of declaring dependency properties is
        /// through the use of the patterns shown here. This definition is the source of
        /// truth for the metadata of the property.
        /// </remarks>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(EventResponseCommandAction), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the name of the command this action should invoke when executed. If both Command and
        /// CommandName are set, Command wins.
        /// </summary>
        public string CommandName
        {
            get { return (string)GetValue(CommandNameProperty); }
            set { SetValue(CommandNameProperty, value); }
        }

        /// <summary>
        /// The dependency property backing the CommandName property.
        /// </summary>
        /// <remarks>
        /// Implementer note: a perhaps simpler way of declaring dependency properties is
        /// through the use of the patterns shown here. This definition is the source of
        /// truth for the metadata of the property.
        /// </remarks>
        public static readonly DependencyProperty CommandNameProperty = DependencyProperty.Register(
            nameof(CommandName), typeof(string), typeof(EventResponseCommandAction), new PropertyMetadata(null));

        /// <summary>
        /// Gets the parameter from the event.
        /// </summary>
        /// <value>The parameter from the event that triggered this action.</value>
        public object EventParameter
        {
            get { return GetValue(EventParameterProperty); }
            private set { SetValue(EventParameterPropertyKey, value); }
        }

        /// <summary>
        /// The backing store for the read-only EventParameter dependency property.
        /// </summary>
        /// <remarks>
        /// Implementer note: a perhaps simpler way of declaring dependency properties is
        /// through the use of the patterns shown here. This definition is the source of
        /// truth for the metadata of the property.
        /// </remarks>
        private static readonly DependencyPropertyKey EventParameterPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(EventParameter), typeof(object), typeof(EventResponseCommandAction), new PropertyMetadata(null));

        /// <summary>
        /// The dependency property that backs the read-only EventParameter property.
        /// </summary>
        /// <remarks>
        /// Implementer note: a perhaps simpler way of declaring dependency properties is
        /// through the use of the patterns shown here. This definition is the source of
        /// truth for the metadata of the property.
        /// </remarks>
        public static readonly DependencyProperty EventParameterProperty = EventParameterPropertyKey.DependencyProperty;
        #endregion

        #region overrides
        /// <summary>
        /// Invokes the action.
        /// </summary>
        /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
        protected override void Invoke(object parameter)
        {
            // The trigger's event argument is stored here before any command lookup, so bindings
            // to EventParameter see it even when no command runs.
            EventParameter = parameter;

            //  Get the target object
            if (this.AssociatedObject != null)
            {
                //  Does the command exist?
                ICommand command = this.Command ?? CommandActionHelper.GetCommandByName(this.AssociatedObject, this.CommandName);

                //  If it exists
                if (null != command)
                {
                    //  If it can be executed
                    if (command.CanExecute(this.CommandParameter))
                    {
                        // CommandParameter is passed to the command, not the event parameter; the
                        // event parameter reaches the command only if CommandParameter is bound to
                        // EventParameter.
                        command.Execute(this.CommandParameter);
                    }
                }
            }
        }
        #endregion
    }
}
