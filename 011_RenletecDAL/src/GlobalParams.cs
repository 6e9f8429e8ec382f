/*
 * Process-wide settings held as static read/write properties. The static constructor sets their
 * defaults before the first access: list refresh every 30 minutes, workflow refresh every 2 hours,
 * a one-minute collection cache lifetime, pages of 100, and minimum suggestion lengths of 2 for
 * zip and 3 for city. Any caller may overwrite them later.
 */
using System;

namespace Renletec.DAL
{
    public static class GlobalParams
    {
        static GlobalParams()
        {
            ListManagerRefreshInterval = new TimeSpan(0, 30, 0);
            WorkflowManagerRefreshInterval = new TimeSpan(2, 0, 0);
            CollectionCacheTTL = new TimeSpan(0, 1, 0);
            CollectionPageSize = 100;
            SuggestZipMinLength = 2;
            SuggestCityMinLength = 3;
            ReuqiredFieldMessage = "Required field";
            InvalidObjectMessage = "Not all required fields are set.";
            // The default country starts as an empty string.
            DefaultCountry = string.Empty;
        }

        public static TimeSpan ListManagerRefreshInterval { get; set; }

        public static TimeSpan WorkflowManagerRefreshInterval { get; set; }

        public static TimeSpan CollectionCacheTTL { get; set; }

        public static int CollectionPageSize { get; set; }

        public static int SuggestZipMinLength { get; set; }

        public static int SuggestCityMinLength { get; set; }

        public static string ReuqiredFieldMessage { get; set; }

        public static string InvalidObjectMessage { get; set; }

        public static string DefaultCountry { get; set; }
    }
}
