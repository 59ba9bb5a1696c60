/*
 * Formats an elapsed time as a short English phrase such as "3 minutes ago". It picks the first
 * unit whose threshold the seconds fall under, using integer division, so counts truncate.
 */
using System;

namespace Telranor.eNet.Alert
{
    public static class TimeAgo
    {
        public static string From(DateTime oldTime)
        {
            // A time in the future gives negative seconds, which FromSeconds reports as "Now"; the
            // cast drops fractional seconds.
            return FromSeconds((int)(DateTime.Now - oldTime).TotalSeconds);
        }

        public static string From(TimeSpan timeSpan)
        {
            return FromSeconds((int)timeSpan.TotalSeconds);
        }

        public static string FromSeconds(int seconds)
        {
            if (seconds <= 0)
                return "Now";

            if (seconds < 1 * 60)
                return $"{seconds} second{(seconds > 1 ? "s" : "")} ago";

            if (seconds < 60 * 60)
            {
                var minutes = seconds / 60;
                return $"{minutes} minute{(minutes > 1 ? "s" : "")} ago";
            }

            if (seconds < 24 * 60 * 60)
            {
                var hours = seconds / 60 / 60;
                return $"{hours} hour{(hours > 1 ? "s" : "")} ago";
            }

            if (seconds < 7 * 24 * 60 * 60)
            {
                var days = seconds / 60 / 60 / 24;
                return $"{days} day{(days > 1 ? "s" : "")} ago";
            }

            // Example: 20 days is 1,728,000 seconds, under the 30-day limit, and 1,728,000 /
            // 604,800 truncates to 2, giving "2 weeks ago".
            if (seconds < 30 * 24 * 60 * 60)
            {
                var weeks = seconds / 60 / 60 / 24 / 7;
                return $"{weeks} week{(weeks > 1 ? "s" : "")} ago";
            }

            if (seconds < 365 * 24 * 60 * 60)
            {
                // Months are 30-day blocks: 59 days gives "1 month ago", and 364 days gives "12
                // months ago".
                var months = seconds / 60 / 60 / 24 / 30;
                return $"{months} month{(months > 1 ? "s" : "")} ago";
            }

            // Years are 365-day blocks, with leap days ignored.
            var years = seconds / 60 / 60 / 24 / 365;
            return $"{years} year{(years > 1 ? "s" : "")} ago";
        }
    }
}
