using System.Windows;

namespace Renletec.Common.Utility.Windows.Converters
{
    /// <summary>
    /// Arithmetic operations supported by converters.
    /// </summary>
    public enum ArithmeticOperator
    {
        /// <summary>
        /// Addition.
        /// </summary>
        Add,
        /// <summary>
        /// Subtraction.
        /// </summary>
        Sub,
        /// <summary>
        /// Multiplication.
        /// </summary>
        Mul,
        /// <summary>
        /// Division.
        /// </summary>
        Div
    }
}
