// Stand-in for BLToolkit's validation (Validator, ValidationContext and the validator attributes),
// written from the tree's callers.
using System;
using System.Collections.Generic;
using BLToolkit.Reflection;

namespace BLToolkit.Validation
{
    /// <summary>The object being validated, its members, and the member and value being checked.</summary>
    public class ValidationContext
    {
        public object Object { get; internal set; }

        public TypeAccessor TypeAccessor { get; internal set; }

        public MemberAccessor MemberAccessor { get; set; }

        public object Value { get; set; }
    }

    /// <summary>Runs the validator attributes declared on an object's properties.</summary>
    public static class Validator
    {
        public static ValidationContext InitContext(ValidationContext context, object obj, MemberAccessor memberAccessor, object value)
        {
            context.Object = obj;
            context.TypeAccessor = TypeAccessor.GetAccessor(obj.GetType());
            context.MemberAccessor = memberAccessor;
            context.Value = value;
            return context;
        }

        /// <summary>Throws when a rule of any member fails, with the failing rules' messages.</summary>
        public static void Validate(ValidationContext context)
        {
            var errors = GetErrorMessages(context, null);
            if (errors.Length != 0)
                throw new InvalidOperationException(string.Join(Environment.NewLine, errors));
        }

        /// <summary>Checks the rules of the named member, or of all members when the name is null or empty.</summary>
        public static bool IsValid(ValidationContext context, string fieldName)
        {
            return Check(context, fieldName, null);
        }

        public static string[] GetErrorMessages(ValidationContext context, string fieldName)
        {
            var messages = new List<string>();
            Check(context, fieldName, messages);
            return messages.ToArray();
        }

        private static bool Check(ValidationContext context, string fieldName, List<string> messages)
        {
            var isValid = true;
            foreach (var member in context.TypeAccessor)
            {
                if (!string.IsNullOrEmpty(fieldName) && member.Name != fieldName)
                    continue;

                var validators = member.GetAttributes<ValidatorBaseAttribute>();
                if (validators == null)
                    continue;

                context.MemberAccessor = member;
                context.Value = member.GetValue(context.Object);
                foreach (var validator in validators)
                {
                    if (validator.IsValid(context))
                        continue;
                    if (messages == null)
                        return false;
                    isValid = false;
                    messages.Add(validator.GetErrorMessage(context));
                }
            }
            return isValid;
        }
    }

    /// <summary>A rule on a property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public abstract class ValidatorBaseAttribute : Attribute
    {
        public virtual string ErrorMessage { get; set; }

        public abstract bool IsValid(ValidationContext context);

        public virtual string GetErrorMessage(ValidationContext context)
        {
            return ErrorMessage ?? context.MemberAccessor.Name + " is not valid.";
        }
    }

    /// <summary>The value must be set: not null, and not an empty string.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RequiredAttribute : ValidatorBaseAttribute
    {
        public override bool IsValid(ValidationContext context)
        {
            return context.Value != null && !(context.Value is string text && text.Length == 0);
        }
    }
}
