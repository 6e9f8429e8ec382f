using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// Allow change value of a binded property using mouse wheel.
    /// </summary>
    /// <typeparam name="T">Numeric value type.</typeparam>
    public abstract class TextBoxNumericRangeBehavior<T> : Behavior<TextBox>
        where T : struct
    {
        #region Private Fields

        /// <summary>
        /// Delegate created on initialization to avoid runtime creation
        /// </summary>
        private MouseWheelEventHandler m_handler;

        #endregion Private Fields

        #region Public Constructors

        /// <inheritdoc />
        public TextBoxNumericRangeBehavior()
        {
            // Delegate creation onetime
            m_handler = new MouseWheelEventHandler(AssociatedObject_MouseWheel);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Defines or gets minimum value.
        /// </summary>
        public T Minimum
        {
            get
            {
                // The property is registered with typeof(T), so SetValue rejects other types and
                // this cast always gets a T. Unset properties return default(T), for example 0.
                return (T)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Defines or gets maximum value.
        /// </summary>
        public T Maximum
        {
            get
            {
                return (T)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Defines or gets small change value.
        /// </summary>
        public T SmallChange
        {
            get
            {
                return (T)GetValue(SmallChangeProperty);
            }
            set
            {
                SetValue(SmallChangeProperty, value);
            }
        }

        /// <summary>
        /// Defines or gets large change value.
        /// </summary>
        public T LargeChange
        {
            get
            {
                return (T)GetValue(LargeChangeProperty);
            }
            set
            {
                SetValue(LargeChangeProperty, value);
            }
        }

        #endregion Public Properties

        #region Public Dependency Properties

        /// <summary>
        /// Minimum <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T), typeof(TextBoxNumericRangeBehavior<T>), new PropertyMetadata(default(T)));

        /// <summary>
        /// Maximum <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T), typeof(TextBoxNumericRangeBehavior<T>), new PropertyMetadata(default(T)));

        /// <summary>
        /// SmalChange <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(T), typeof(TextBoxNumericRangeBehavior<T>), new PropertyMetadata(default(T)));

        /// <summary>
        /// LargeChange <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(T), typeof(TextBoxNumericRangeBehavior<T>), new PropertyMetadata(default(T)));

        #endregion Public Dependency Properties

        #region Protected Methods

        /// <inheritdoc/>
        protected override void OnAttached()
        {
            // The base class never reads Minimum or Maximum. Any clamping or stepping is left to
            // UpdateValue in derived classes.
            AssociatedObject.MouseWheel += m_handler;
            base.OnAttached();
        }

        /// <inheritdoc/>
        protected override void OnDetaching()
        {
            AssociatedObject.MouseWheel -= m_handler;
            base.OnDetaching();
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// A null result from this converter means the text could not be read as T.
        /// </summary>
        private readonly NumericConvertor<T> m_converter = new NumericConvertor<T>();

        private void AssociatedObject_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel acts only while Ctrl is held. Otherwise the event is left for normal
            // scrolling.
            bool ctrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            if (!ctrlDown)
            {
                return;
            }

            // A positive delta (wheel turned away from the user) increments. A zero delta counts
            // as a decrement.
            bool increment = Math.Sign(e.Delta) > 0;
            // Holding Shift selects SmallChange. Without Shift, LargeChange is used.
            bool smallChange = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(AssociatedObject, TextBox.TextProperty);

            e.Handled = ChangeValue(increment, smallChange, bindingExpression);
            // A focused text box pushes the edit through its own update trigger. Otherwise the
            // source is updated here, or the change would sit in the text only.
            if (e.Handled && !AssociatedObject.IsFocused && bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }
        }

        private bool ChangeValue(bool increment, bool smallChange, BindingExpression expression)
        {
            // Commas become dots and parsing is invariant, so "1,5" and "1.5" both read 1.5.
            // "1,234.5" becomes "1.234.5" and cannot be read.
            T? value = m_converter.Convert(AssociatedObject.Text.Replace(',', '.'), CultureInfo.InvariantCulture);
            // Unreadable text changes nothing, and the event stays unhandled.
            if (value == null)
            {
                return false;
            }

            // Apply LineUp-PageUp
            value = UpdateValue(value.Value, increment, smallChange);

            // Update text
            CultureInfo culture = (expression != null ? expression.ParentBinding.ConverterCulture : null) ?? AssociatedObject.Language.GetSpecificCulture();
            if (expression != null && !string.IsNullOrEmpty(expression.ParentBindingBase.StringFormat))
            {
                // The binding's StringFormat is reused so the text matches the binding's own
                // output. The binding's culture decides separators, for example 1.5 shows as "1,5" in
                // de-DE.
                AssociatedObject.Text = string.Format(culture, expression.ParentBindingBase.StringFormat, value.Value);
            }
            else
            {
                AssociatedObject.Text = string.Format(culture, "{0}", value.Value);
            }

            // Returning true marks the wheel event handled whenever the text was read, even if
            // UpdateValue returned the same value.
            return true;
        }

        /// <summary>
        /// Update '<paramref name="value"/>' based on '<paramref name="increment"/>' and '<paramref name="smallChange"/>'.
        /// </summary>
        /// <param name="value">Value to update.</param>
        /// <param name="increment">defined if is incremented or decremented.</param>
        /// <param name="smallChange">Defines if is <see cref="SmallChange"/> or <see cref="LargeChange"/>.</param>
        protected abstract T UpdateValue(T value, bool increment, bool smallChange);

        #endregion Private Methods
    }
}
