/*
 * Lists the UI cultures the program ships, with English as the default, and maps any culture to
 * the closest listed neutral one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Renletec.Common.Params
{
    public static class SupportedCultures
    {
        static readonly CultureInfo kDefaultCulture = new CultureInfo("en");

        static readonly List<CultureInfo> kCultures = new List<CultureInfo>
            {
                new CultureInfo("de"),
                kDefaultCulture,
                new CultureInfo("es"),
                new CultureInfo("it"),
                new CultureInfo("ru"),
                new CultureInfo("zh"),
            };

        public static ICollection<CultureInfo> Cultures => kCultures;
        public static CultureInfo DefaultCulture => kDefaultCulture;

        public static CultureInfo? SelectNearestCulture(this CultureInfo toCulture)
        {
            // A specific culture falls back to its parent, so de-AT yields de, while an unlisted
            // neutral culture such as fr yields null; names are matched by case-sensitive ordinal
            // comparison.
            var rootCulture = toCulture.IsNeutralCulture ? toCulture : toCulture.Parent;
            CultureInfo? foundCulture = null;
            if (rootCulture != null)
            {
                foundCulture = kCultures.Where(c => c.Name.Equals(rootCulture.Name)).FirstOrDefault();
            }
            return foundCulture;
        }

        public static bool IsPrimaryCulture(this CultureInfo? culture)
            => string.Equals(culture?.Name, "en", StringComparison.OrdinalIgnoreCase);
    }
}
