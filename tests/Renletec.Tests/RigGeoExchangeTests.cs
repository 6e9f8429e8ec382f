/*
 * Checks unit-to-millimetre scale factors and that an undefined unit value is rejected.
 */
using System;
using Rig.GeoExchange;
using Xunit;

namespace Renletec.Tests
{
    public class RigGeoExchangeTests
    {
        [Fact]
        public void ImportUnitsScaleToMillimetres()
        {
            // Two inches at 25.4 mm each gives 2 × 25.4 = 50.8 mm, compared to three decimals.
            Assert.Equal(50.8f, 2 * GeoUnits.kUnitsInch.ToScaleFactor(), 3);
            Assert.Throws<ArgumentException>(() => ((GeoUnits)42).ToScaleFactor());
        }
    }
}
