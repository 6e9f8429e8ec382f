/*
 * Validates a field through a rule looked up by name at validation time, so one attribute can
 * apply whatever logic the current context registers under that name. Both methods repeat the
 * lookup on each call. When the context does not support custom rules, the field passes and the
 * message is empty.
 */
using BLToolkit.Validation;
using System;

namespace Renletec.DAL.Validation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RenletecCustomValidatorAttribute : ValidatorBaseAttribute
    {
        private readonly string m_ruleName;

        public RenletecCustomValidatorAttribute(string ruleName)
        {
            m_ruleName = ruleName;
        }

        public override bool IsValid(ValidationContext context)
        {
            var csc = context as ISupportsCustomValidation;
            if (csc == null) return true;

            // With the dictionary-backed context in this namespace, a name that was never
            // registered throws KeyNotFoundException here instead of passing.
            DynamicValidationRule rule = csc.GetCustomRule(m_ruleName);
            return rule.IsValid(context);
        }

        public override string GetErrorMessage(ValidationContext context)
        {
            var csc = context as ISupportsCustomValidation;
            if (csc == null) return string.Empty;

            DynamicValidationRule rule = csc.GetCustomRule(m_ruleName);
            return rule.ErrorMessage;
        }
    }
}
