/*
 * Lists the supported length units and converts each to millimetres per unit, so a length in feet
 * times 304.8 gives millimetres.
 */
using System;

namespace Rig.GeoExchange
{
    public enum GeoUnits
    {
        kUnitsMM = 0,
        kUnitsCM,
        kUnitsInch,
        kUnitsFoot,
        kUnitsMeter,
    }

    public static class GeoUnitsExtensions
    {
        public static float ToScaleFactor(this GeoUnits units)
        {
            switch (units)
            {
                case GeoUnits.kUnitsMM:
                    return 1.0f;
                case GeoUnits.kUnitsCM:
                    return 10.0f;
                case GeoUnits.kUnitsInch:
                    return 25.4f;
                case GeoUnits.kUnitsFoot:
                    return 304.8f;
                case GeoUnits.kUnitsMeter:
                    return 1000.0f;
                default:
                    // Any value outside the five named units, such as a cast integer, throws.
                    throw new ArgumentException("unknown metrics");
            }
        }
    }
}
