/*
 * Lets a validation rule be built at run time from a delegate and a message instead of a fixed
 * attribute. The abstract rule exposes a message and a check over a BLToolkit ValidationContext.
 * The delegate-backed rule stores both at construction and forwards every check to the handler,
 * returning its result unchanged.
 */
using BLToolkit.Validation;

namespace Renletec.DAL.Validation
{
    public delegate bool CustomRuleHandler(ValidationContext context);

    public abstract class DynamicValidationRule
    {
        public abstract string ErrorMessage { get; }
        public abstract bool IsValid(ValidationContext context);
    }

    public class DelegateValidationRule : DynamicValidationRule
    {
        private readonly string m_errorMessage;
        private readonly CustomRuleHandler m_handler;

        public DelegateValidationRule(CustomRuleHandler handler, string errorMessage)
        {
            m_handler = handler;
            m_errorMessage = errorMessage;
        }

        public override string ErrorMessage { get { return m_errorMessage; } }
        public override bool IsValid(ValidationContext context) { return m_handler( context ); }
    }
}
