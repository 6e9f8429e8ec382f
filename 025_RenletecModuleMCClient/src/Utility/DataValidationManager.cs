using System;
using System.Collections.Generic;

namespace Renletec.Module.MC.Client.Utility
{
    /// <summary>
    /// Validation rules of a view model's properties, by property name: a rule that fails gives
    /// the default error message.
    /// </summary>
    class DataValidationManager
    {
        private readonly Dictionary<string, Func<bool>> m_rules = new Dictionary<string, Func<bool>>();

        public string DefaultErrorMessage { get; set; }

        public void AddRule(string propertyName, Func<bool> rule)
        {
            m_rules[propertyName] = rule;
        }

        /// <summary>
        /// A property without a rule passes.
        /// </summary>
        public bool CheckRule(string propertyName)
        {
            return !m_rules.TryGetValue(propertyName, out var rule) || rule();
        }

        /// <summary>
        /// The error message of the property, or null when its rule passes.
        /// </summary>
        public string RunRule(string propertyName)
        {
            return CheckRule(propertyName) ? null : DefaultErrorMessage;
        }
    }
}
