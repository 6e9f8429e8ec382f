using System;

namespace Renletec.Common.Utility
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Drops the seconds and their fractions, e.g. 10:42:37.5 gives 10:42:00.
        /// </summary>
        public static DateTime TrimSeconds(this DateTime value)
            => new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerMinute, value.Kind);
    }
}
