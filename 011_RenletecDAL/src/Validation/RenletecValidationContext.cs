/*
 * Callers must add rules to CustomRules before validation runs, because the custom validator
 * attribute looks each rule up by name through GetCustomRule while validating.
 */
using BLToolkit.Validation;
using System.Collections.Generic;

namespace Renletec.DAL.Validation
{
    /// <summary>
    /// Validation context that carries named custom rules for RenletecCustomValidatorAttribute.
    /// </summary>
    public class RenletecValidationContext : ValidationContext, ISupportsCustomValidation
    {
        private readonly Dictionary<string, DynamicValidationRule> m_customRules
            = new Dictionary<string, DynamicValidationRule>();

        public IDictionary<string, DynamicValidationRule> CustomRules { get { return m_customRules; } }

        /// <summary>
        /// Uses the dictionary indexer, so an unregistered name throws KeyNotFoundException; names
        /// are matched case-sensitively by the default string comparer.
        /// </summary>
        public DynamicValidationRule GetCustomRule(string ruleName) { return m_customRules[ruleName]; }

    }
}
