using System;
using System.Globalization;

namespace Telranor.Utilities
{
    /// <summary>
    /// Time units as the settings store them (as integers, seconds up to years), their display
    /// names, and conversions between server (GMT) and local time.
    /// </summary>
    public static class Time
    {
        public enum Unit
        {
            Seconds,
            Minutes,
            Hours,
            Days,
            Months,
            Years
        }

        private const int SECONDS_PER_MINUTE = 60;
        private const int SECONDS_PER_HOUR = 60 * SECONDS_PER_MINUTE;
        private const int SECONDS_PER_DAY = 24 * SECONDS_PER_HOUR;
        private const int SECONDS_PER_MONTH = 30 * SECONDS_PER_DAY;
        private const int SECONDS_PER_YEAR = 365 * SECONDS_PER_DAY;

        public static string UnitToName(this Unit unit)
        {
            return unit.ToString();
        }

        /// <summary>
        /// Matches the names UnitToName gives, ignoring case; anything else is Seconds.
        /// </summary>
        public static Unit NameToUnit(string name)
        {
            Unit unit;
            if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out unit) && Enum.IsDefined(typeof(Unit), unit))
                return unit;
            return Unit.Seconds;
        }

        public static long UnitToSeconds(Unit unit)
        {
            switch (unit)
            {
                case Unit.Minutes: return SECONDS_PER_MINUTE;
                case Unit.Hours: return SECONDS_PER_HOUR;
                case Unit.Days: return SECONDS_PER_DAY;
                case Unit.Months: return SECONDS_PER_MONTH;
                case Unit.Years: return SECONDS_PER_YEAR;
                default: return 1;
            }
        }

        /// <summary>
        /// A month counts as 30 days and a year as 365 days.
        /// </summary>
        public static TimeSpan GetTimeSpan(int quantity, Unit unit)
        {
            return TimeSpan.FromSeconds(quantity * (double)UnitToSeconds(unit));
        }

        /// <summary>
        /// The largest unit that holds the seconds a whole number of times: 7200 gives (2, Hours),
        /// 90 gives (90, Seconds) and 0 gives (0, Seconds).
        /// </summary>
        public static (int quantity, Unit unit) SecondsToFriendlyUnit(this int seconds)
        {
            if (seconds != 0)
            {
                for (Unit unit = Unit.Years; unit > Unit.Seconds; unit--)
                {
                    long unitSeconds = UnitToSeconds(unit);
                    if (seconds % unitSeconds == 0)
                        return ((int)(seconds / unitSeconds), unit);
                }
            }
            return (seconds, Unit.Seconds);
        }

        /// <summary>
        /// The time is taken as GMT (UTC), whatever its Kind, and returned as local time.
        /// </summary>
        public static DateTime GmtToLocal(DateTime gmtTime)
        {
            return DateTime.SpecifyKind(gmtTime, DateTimeKind.Utc).ToLocalTime();
        }
    }
}
