using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telranor.Utilities
{
    /// <summary>
    /// Conversions between text and values for settings, server fields and logs. The parsing
    /// methods hand back the default they are given instead of throwing.
    /// </summary>
    public static class Conversion
    {
        public static int StringToInt(this string text, int defaultValue = 0)
        {
            int value;
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static int? StringToNullableInt(string text)
        {
            int value;
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        public static double StringToDouble(this string text, double defaultValue)
        {
            double value;
            return double.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Server time stamps; text that does not parse gives DateTime.MinValue.
        /// </summary>
        public static DateTime StringToDateTime(string text)
        {
            DateTime value;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : DateTime.MinValue;
        }

        public static string ListToString<T>(this IEnumerable<T> values, string separator)
        {
            return values == null ? "" : string.Join(separator, values);
        }

        /// <summary>
        /// Splits on the separator ("|" when none is given); empty text gives an empty list.
        /// Empty items are kept, so the positions of the items stay as they were written.
        /// </summary>
        public static List<string> StringToList(this string text, string separator = "|")
        {
            return StringToList(text, new[] { separator }, false);
        }

        public static List<string> StringToList(string text, string[] separators, bool removeEmptyEntries)
        {
            if (string.IsNullOrEmpty(text))
                return new List<string>();
            return text.Split(separators, removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None).ToList();
        }

        /// <summary>
        /// Items that are not whole numbers are skipped.
        /// </summary>
        public static List<int> StringToIntList(string text, string separator)
        {
            return StringsToIntegers(StringToList(text, new[] { separator }, true));
        }

        public static List<int> StringsToIntegers(IEnumerable<string> values)
        {
            var result = new List<int>();
            if (values == null)
                return result;
            foreach (var value in values)
            {
                int number;
                if (int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    result.Add(number);
            }
            return result;
        }

        /// <summary>
        /// "key=value" pairs joined with ", ", for logs.
        /// </summary>
        public static string FieldsToString(this IDictionary<string, string> fields)
        {
            if (fields == null)
                return "";
            return string.Join(", ", fields.Select(field => field.Key + "=" + field.Value));
        }

        /// <summary>
        /// 86400 gives "1 day", 7200 "2 hours", 90 "1 minute 30 seconds".
        /// </summary>
        public static string ConvertSecondsToReadableForm(int seconds)
        {
            var span = TimeSpan.FromSeconds(seconds);
            var parts = new List<string>();
            AddPart(parts, span.Days, "day");
            AddPart(parts, span.Hours, "hour");
            AddPart(parts, span.Minutes, "minute");
            AddPart(parts, span.Seconds, "second");
            return parts.Count == 0 ? "0 seconds" : string.Join(" ", parts);
        }

        private static void AddPart(List<string> parts, int count, string name)
        {
            if (count != 0)
                parts.Add(count + " " + name + (count == 1 ? "" : "s"));
        }

        /// <summary>
        /// The minutes from now until the ETA time stamp, rounded: "5", or "&lt;1" once it is
        /// less than a minute away or past. Text that is no time stamp (such as "?") is handed back
        /// as it is.
        /// </summary>
        public static string EtaTimeStampToMinutesText(DateTime now, string etaTimeStamp)
        {
            DateTime eta;
            if (!DateTime.TryParse(etaTimeStamp, CultureInfo.InvariantCulture, DateTimeStyles.None, out eta))
                return etaTimeStamp;
            var minutes = (int)Math.Round((eta - now).TotalMinutes, MidpointRounding.AwayFromZero);
            return minutes >= 1 ? minutes.ToString() : "<1";
        }
    }
}
