/*
 * Treats a string made only of whitespace as missing, and always reports the shared required-field
 * message.
 */
using System;

namespace Renletec.DAL.Validation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RenletecRequiredAttribute : BLToolkit.Validation.RequiredAttribute
    {
        public RenletecRequiredAttribute() : base( ) {}

        public override bool IsValid(BLToolkit.Validation.ValidationContext context)
        {
            // Example: "  " fails here, while a non-string value is judged by the BLToolkit base
            // rule.
            if (context.Value is string)
                return !string.IsNullOrWhiteSpace(context.Value as string);

            return base.IsValid(context);
        }

        public override string ErrorMessage
        {
            get { return GlobalParams.ReuqiredFieldMessage; }
            // Assignments are ignored, so a message set on the attribute never replaces the shared
            // one.
            set { }
        }
    }
}
