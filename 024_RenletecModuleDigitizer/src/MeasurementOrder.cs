/*
 * Three choices: left then right, right then left, or automatic.
 */
namespace Renletec.Module.Digitizer
{
    public enum MeasurementOrder
    {
        LeftRight,
        RightLeft,
        Auto
    }
}
