using System.Windows;

namespace Renletec.Common.Utility.Windows.Converters
{
    /// <summary>
    /// Logical operators for converters.
    /// </summary>
    public enum LogicalOperator
    {
        /// <summary>
        /// And (&amp;&amp;).
        /// </summary>
        And,
        /// <summary>
        /// Or (||)
        /// </summary>
        Or,
        /// <summary>
        /// Exclusive-OR (^)
        /// </summary>
        Xor
    }
}
