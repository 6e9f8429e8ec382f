/*
 * Checks a bound value against a closed range: text is parsed in the binding's culture, other
 * values are converted, and a failed read or an out-of-range number gives ErrorMessage.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Renletec.Common.Utility.Windows.Validation
{
    /// <summary>
    /// Accepts a number (or text that reads as one in the binding's culture) from
    /// <see cref="MinimumValue"/> to <see cref="MaximumValue"/>, bounds included.
    /// </summary>
    public class DoubleRangeValidationRule : ValidationRule
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// With both default bounds every finite number passes; NaN fails because every comparison
        /// with it is false.
        /// </summary>
        public double MinimumValue { get; set; } = double.MinValue;

        public double MaximumValue { get; set; } = double.MaxValue;

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double number;
            // In an en-US culture, "1,234.5e2" parses as 123450.
            bool isNumber = value is string text
                ? double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo, out number)
                : TryConvert(value, cultureInfo, out number);

            return isNumber && number >= MinimumValue && number <= MaximumValue
                ? ValidationResult.ValidResult
                : new ValidationResult(false, ErrorMessage);
        }

        private static bool TryConvert(object value, CultureInfo cultureInfo, out double number)
        {
            try
            {
                // Null converts to 0, so null passes whenever 0 is in range.
                number = Convert.ToDouble(value, cultureInfo);
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                number = 0;
                return false;
            }
        }
    }
}
