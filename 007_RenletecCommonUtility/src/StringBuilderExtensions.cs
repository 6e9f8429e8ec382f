using System.Text;

namespace Renletec.Common.Utility
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the value after a space when the builder already holds text.
        /// </summary>
        public static StringBuilder AppendString(this StringBuilder builder, string value)
            => builder.AppendString(value, " ");

        public static StringBuilder AppendString(this StringBuilder builder, string value, char separator)
            => builder.AppendString(value, separator.ToString());

        /// <summary>
        /// An empty value is skipped, and the separator goes only between values, e.g. "a", "" and
        /// "b" with ',' give "a,b".
        /// </summary>
        public static StringBuilder AppendString(this StringBuilder builder, string value, string separator)
        {
            if (string.IsNullOrEmpty(value))
                return builder;
            if (builder.Length != 0)
                builder.Append(separator);
            return builder.Append(value);
        }
    }
}
