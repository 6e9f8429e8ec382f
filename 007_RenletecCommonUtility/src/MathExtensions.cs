/*
 * Extension forms of MathHelper's two Clamp calls, callable directly on a double.
 */
namespace Renletec.Common.Utility
{
    public static class MathExtensions
    {
        public static double Clamp(this double value) => MathHelper.Clamp(value);

        public static double Clamp(this double value, double min, double max) => MathHelper.Clamp(value, min, max);
    }
}
