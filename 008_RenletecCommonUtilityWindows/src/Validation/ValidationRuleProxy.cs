using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Controls;

namespace Renletec.Common.Utility.Windows.Validation
{
    /// <summary>
    /// One rule that runs a changeable list of rules, so a binding made once picks up rules added
    /// later. The first rule that fails gives the result.
    /// </summary>
    public class ValidationRuleProxy : ValidationRule
    {
        public Collection<ValidationRule> ValidationRules { get; } = new Collection<ValidationRule>();

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            foreach (var rule in ValidationRules)
            {
                var result = rule.Validate(value, cultureInfo);
                if (!result.IsValid)
                {
                    return result;
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
