/*
 * Always passes validation and returns the shared required-field message only when asked, so
 * placing it on a member never makes validation fail.
 */
using BLToolkit.Validation;
using System;

namespace Renletec.DAL.Validation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RenletecValidationManagerAttribute : ValidatorBaseAttribute
    {
        public override bool IsValid(ValidationContext context) { return true; }
        public override string GetErrorMessage(ValidationContext context) { return GlobalParams.ReuqiredFieldMessage; }
    }
}
