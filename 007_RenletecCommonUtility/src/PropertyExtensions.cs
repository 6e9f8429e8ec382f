using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// Property names taken from lambda expressions, so renaming a property also renames its
    /// notifications.
    /// </summary>
    public static class PropertyExtensions
    {
        public static PropertyChangedEventArgs CreateEventArgs<T>(Expression<Func<T, object>> propertyExpression)
            => new PropertyChangedEventArgs(propertyExpression.GetPropertyName());

        public static string GetPropertyName<T>(Expression<Func<T, object>> propertyExpression)
            => propertyExpression.GetPropertyName();

        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
            => propertyExpression.GetPropertyName();

        /// <summary>
        /// A value-type property is boxed to object, so its member access sits inside a Convert
        /// node.
        /// </summary>
        public static string GetPropertyName(this LambdaExpression propertyExpression)
        {
            var body = propertyExpression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression is not a property access.", nameof(propertyExpression));
        }
    }
}
