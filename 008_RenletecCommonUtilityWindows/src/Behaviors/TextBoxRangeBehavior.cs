namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// Attach a range behavior to a TextBox.
    /// </summary>
    /// <remarks>
    /// <para>Usage:</para>
    /// <para><Code><TextBox ...><i:Interaction.Triggers><ut:TextBoxRangeBehavior Minimum="0" Maximum="{Binding ...}" LargeChange="10" /></i:Interaction.Triggers></TextBox></Code></para>
    /// </remarks>
    public class TextBoxRangeBehavior : TextBoxNumericRangeBehavior<double>
    {
        #region code

        #region ctors

        /// <summary>
        /// ctor
        /// </summary>
        public TextBoxRangeBehavior()
        {
            // The defaults give a 0 to 1 range stepped by 0.1, or by 1.0 for a large change, so
            // one large step moves across the whole default range.
            this.Minimum = 0;
            this.Maximum = 1;
            this.SmallChange = 0.1;
            this.LargeChange = 1.0;
        }
        #endregion

        #region overridables

        /// <summary>
        /// Overridable mathod.
        /// Calculates updated the value.
        /// </summary>
        /// <param name="value">The current value.</param>
        /// <param name="increment">Value to indicate value should be incremented or decremented.</param>
        /// <param name="smallChange">Value to indicate whether to make small or large change.</param>
        /// <returns></returns>
        protected override double UpdateValue(double value, bool increment, bool smallChange)
        {
            // The sign is flipped after picking the step, so SmallChange and LargeChange are meant
            // to hold positive sizes only.
            double adjust = smallChange ? this.SmallChange : this.LargeChange;

            if (!increment)
                adjust = -adjust;

            // The step is added before clamping, so a value outside the range is pulled back to
            // the nearest limit. For example, with Maximum 1 and a value of 0.95, a small step
            // gives 1.05, which is clamped to 1.
            value = value + adjust;

            // Minimum is tested first, so when Minimum is above Maximum the result is always
            // Minimum and never reaches the else branch.
            if (value < this.Minimum)
                value = this.Minimum;

            else if (value > this.Maximum)
                value = this.Maximum;

            return value;
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Attach a range behavior to a TextBox.
    /// </summary>
    /// <remarks>
    /// <para>Usage:</para>
    /// <para><Code><TextBox ...><i:Interaction.Triggers><ut:TextBoxIntRangeBehavior Minimum="0" Maximum="100" LargeChange="10" /></i:Interaction.Triggers></TextBox></Code></para>
    /// </remarks>
    public class TextBoxIntRangeBehavior : TextBoxNumericRangeBehavior<int>
    {
        #region code

        #region ctors

        /// <summary>
        /// ctor
        /// </summary>
        public TextBoxIntRangeBehavior()
        {
            this.Maximum = 0;
            this.Maximum = 100;
            // Integer steps of 1 and 10, so a large step from 95 gives 105, which is clamped to
            // the default Maximum of 100.
            this.SmallChange = 1;
            this.LargeChange = 10;
        }
        #endregion

        #region overrides

        /// <summary>
        /// Overridable mathod.
        /// Calculates updated the value.
        /// </summary>
        /// <param name="value">The current value.</param>
        /// <param name="increment">Value to indicate value should be incremented or decremented.</param>
        /// <param name="smallChange">Value to indicate whether to make small or large change.</param>
        /// <returns></returns>
        protected override int UpdateValue(int value, bool increment, bool smallChange)
        {
            int adjust = smallChange ? this.SmallChange : this.LargeChange;

            if (!increment)
                adjust = -adjust;

            // Plain int addition, so a step that goes past int.MaxValue wraps to a negative number
            // before the clamp sees it.
            value = value + adjust;

            // The clamp runs after the addition, so the result is always within Minimum and
            // Maximum when Minimum does not exceed Maximum.
            if (value < this.Minimum)
                value = this.Minimum;

            else if (value > this.Maximum)
                value = this.Maximum;

            return value;
        }
        #endregion

        #endregion
    }
}
