using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// A behavior to update the text box's bound source when a specified key (default = return) is pressed.
    /// example usage:
    ///   <TextBox Grid.Row="0" Grid.Column="1" Grid.ColumnSpan="4" VerticalAlignment="Center" Text="{Binding Item.Rule, Delay=1000, UpdateSourceTrigger=PropertyChanged}">
    ///       <b:Interaction.Behaviors>
    ///           <local:TextBoxUpdateBindingBehavior />
    ///       </b:Interaction.Behaviors>
    ///   </TextBox>
    /// </summary>
    public class TextBoxUpdateBindingBehavior : Microsoft.Xaml.Behaviors.Behavior<TextBox>
    {
        #region code

        #region fields

        /// <summary>
        /// One delegate instance is kept so that the same reference is added in OnAttached and
        /// removed in OnDetaching; a new delegate made at removal time could leave the handler
        /// attached.
        /// </summary>
        KeyEventHandler m_handler;
        #endregion

        #region ctor

        /// <summary>
        /// ctor
        /// </summary>
        public TextBoxUpdateBindingBehavior()
        {
            this.m_handler = AssociatedObject_KeyDown;
            // Return is the default trigger, so Enter commits the text even when the binding would
            // otherwise wait for lost focus or a Delay.
            this.KeyTrigger = Key.Return;
        }
        #endregion

        #region properties

        /// <summary>
        /// The key that will perform the update.
        /// Default = return (the Enter key).
        /// Other options include 
        /// Key.LeftShift, Key.RightShift, Key.LeftAlt, Key.RightAlt,
        /// Key.LeftCtrl, Key.RightCtrl, Key.Tab, Key.Home, Key.End,
        /// Key.PageUp, and Key.PageDown.  But remember: there may be
        /// interactions with the default behaviors of the controls (i.e. Tab 
        /// may shtml change the focus).
        /// </summary>
        public Key KeyTrigger
        {
            get;
            set;
        }
        #endregion

        #region overrides

        /// <summary>
        /// Called when a new Freezable value has been attached to the behavior.
        /// </summary>
        protected override void OnAttached()
        {
            // The handler is attached to KeyDown, so a key that the TextBox or a child handles
            // earlier on the preview route may never reach it.
            this.AssociatedObject.KeyDown += this.m_handler;
            base.OnAttached();
        }

        /// <summary>
        /// Called when the Freezable is about to be detached from the behavior.
        /// </summary>
        /// <remarks>
        /// Implementer note: This method is necessary to remove the event handler from the
        /// source object so that the behavior does not prevent the object from being properly
        /// garbage collected.
        /// </remarks>
        protected override void OnDetaching()
        {
            this.AssociatedObject.KeyDown -= this.m_handler;
            base.OnDetaching();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Fires when the textbox is being edited by the user.
        /// </summary>
        /// <param name="sender">Expected to be a TextBox.</param>
        /// <param name="e">Event args with information about the pressed key.</param>
        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Ignore all keys except the trigger.
            if (e.Key != this.KeyTrigger)
                return;

            // The update runs only when Text is data bound; an unbound TextBox ignores the trigger
            // key.
            if (BindingOperations.IsDataBound(this.AssociatedObject, TextBox.TextProperty))
            {
                BindingExpressionBase bindingExpression = BindingOperations.GetBindingExpressionBase(this.AssociatedObject, TextBox.TextProperty);

                if (bindingExpression != null)
                {
                    // UpdateSource pushes the current text at once and does not wait for a pending
                    // Delay or the UpdateSourceTrigger. The key event is not marked handled, so
                    // the key still goes on to the TextBox.
                    bindingExpression.UpdateSource();
                }
            }
        }
        #endregion

        #endregion
    }
}
