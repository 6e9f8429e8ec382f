namespace Renletec.DAL.Validation
{
    /// <summary>
    /// Addition to <see cref="DynamicValidationRule" /> support via implementing business object
    /// </summary>
    public interface ISupportsCustomValidation
    {
        /// <summary>
        /// Return <see cref="DynamicValidationRule" /> instance that contains delegate and can be <code>null</code>
        /// </summary>
        /// <param name="ruleName">Use <code>TypeHelper.GetFullName</code> for rule identification</param>
        DynamicValidationRule GetCustomRule(string ruleName);
    }
}
