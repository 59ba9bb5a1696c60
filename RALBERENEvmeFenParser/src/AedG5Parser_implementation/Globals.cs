/*
 * Maps integer zone codes to TimeZoneInfo objects and converts UTC times into the zone a code
 * names, beside a few shared static values. The code table is built by BuildTZIntDictionary on the
 * first call to GetTimeZoneDict and cached in TimeZoneDict for later calls. GetTimeZoneFromTZID
 * reads that table, and ConvertToAEDLocalTime relies on GetTimeZoneFromTZID. Failure is softened
 * at two levels: a zone ID the host cannot resolve becomes UTC inside the table, and a code
 * missing from the table leaves the time unconverted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    static class Globals
    {
        public static DateTime EPOCH = new DateTime(2011, 1, 1, 0, 0, 0);     // EPOCH January 1 2011 00:00:00, - used as a reference point for computation.
        /// <summary>
        /// Created once when the class is first used and shared by every caller; nothing in this
        /// class reads it.
        /// </summary>
        public static CultureInfo EnglishUSCulture = new CultureInfo(@"en-US");
        /// <summary>
        /// Null until GetTimeZoneDict first runs; read it only through that method so the table
        /// exists before use.
        /// </summary>
        private static Dictionary<int, TimeZoneInfo> TimeZoneDict;

        #region TimeZone conversion related

        /// <summary>
        /// Resolves one zone ID through the host's time zone store. The table mixes two naming
        /// styles, such as "UTC-05" beside "Europe/Berlin", and FindSystemTimeZoneById throws for
        /// any ID the host cannot find. The catch then returns UTC, so that code converts as UTC
        /// instead of failing.
        /// </summary>
        static TimeZoneInfo GetTimezoneFromKey(string key)
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(key) ?? TimeZoneInfo.Utc;
            }
            catch
            {
                return TimeZoneInfo.Utc;
            }
        }

        /// <summary>
        /// Every key must be distinct, because the collection initializer calls Add, which throws
        /// ArgumentException on a repeated key, and that exception would surface from the first
        /// lookup. Values may repeat, as 242 and -180 both name India Standard Time.
        /// </summary>
        static Dictionary<int, TimeZoneInfo> BuildTZIntDictionary()
        {
            return new Dictionary<int, TimeZoneInfo>
            {
             //{ Dictionary entry int index , Dictionary entry Timezone ID reference }
              {0, GetTimezoneFromKey(@"UTC")},
              {002 , GetTimezoneFromKey(@"Azores Standard Time")},
              {003 , GetTimezoneFromKey(@"Argentina Standard Time")},
              {060 , GetTimezoneFromKey(@"Europe/London")},
              {61 , GetTimezoneFromKey(@"Europe/Paris")},
              {62 , GetTimezoneFromKey(@"Turkey Standard Time")},
              {63, GetTimezoneFromKey(@"Russian Standard Time")},
              {64 , GetTimezoneFromKey(@"Pakistan Standard Time")},
              {120,  GetTimezoneFromKey(@"Atlantic Standard Time")},
              {121, GetTimezoneFromKey(@"America/New_York")},
              {122, GetTimezoneFromKey(@"America/Chicago")},
              {123, GetTimezoneFromKey(@"America/Denver")},
              {124, GetTimezoneFromKey(@"America/Los_Angeles")},
              {125 , GetTimezoneFromKey(@"America/Anchorage")},
              {126, GetTimezoneFromKey(@"Pacific/Honolulu")},
              {127, GetTimezoneFromKey(@"Pacific/Samoa")},
              {128, GetTimezoneFromKey(@"Asia/Manila")},
              {180, GetTimezoneFromKey(@"Japan Standard Time")},
              {181, GetTimezoneFromKey( @"Asia/Shanghai")},
              {182, GetTimezoneFromKey( @"South Australia Standard Time")},
              {183, GetTimezoneFromKey( @"Tasmania Standard Time")},
              {210 , GetTimezoneFromKey( @"Asia/Tehran")},
              {240, GetTimezoneFromKey( @"Asia/Dubai")},
              {241, GetTimezoneFromKey(@"Afghanistan Standard Time")},
              {242, GetTimezoneFromKey(@"India Standard Time")},
              {243, GetTimezoneFromKey(@"Pacific/Auckland")},
              {244, GetTimezoneFromKey(@"America/St_Johns")},
              {270, GetTimezoneFromKey(@"Venezuela Standard Time")},
              {300, GetTimezoneFromKey(@"Asia/Colombo")},
              {301, GetTimezoneFromKey(@"W. Europe Standard Time")},
              {302, GetTimezoneFromKey(@"Asia/Bangkok")},
              {330, GetTimezoneFromKey(@"Arab Standard Time")},
              {331, GetTimezoneFromKey(@"E. Europe Standard Time")},
              {345, GetTimezoneFromKey(@"Libya Standard Time")},
              {360, GetTimezoneFromKey(@"West Asia Standard Time")},
              {361, GetTimezoneFromKey(@"Asia/Kabul")},
              {390, GetTimezoneFromKey(@"SA Eastern Standard Time")},
              {420, GetTimezoneFromKey(@"Asia/Hong_Kong")},
              {421, GetTimezoneFromKey(@"Taipei Standard Time")},
              {480, GetTimezoneFromKey(@"Korea Standard Time")},
              {481, GetTimezoneFromKey(@"Pacific/Port_Moresby")},
              {482, GetTimezoneFromKey(@"AUS Central Standard Time")},
              {483, GetTimezoneFromKey(@"AUS Eastern Standard Time")},
              {484 , GetTimezoneFromKey(@"Brazil Standard Time")},
              {485 , GetTimezoneFromKey(@"Canada Central Standard Time")},
              {540 , GetTimezoneFromKey(@"Cen. Australia Standard Time")},
              {541 , GetTimezoneFromKey(@"Central Standard Time")},
              {542 , GetTimezoneFromKey(@"Central Standard Time (Mexico)")},
              {570 , GetTimezoneFromKey(@"Central Pacific Standard Time")},
              {571 , GetTimezoneFromKey(@"Central Standard Time (Mexico)")},
              {600 , GetTimezoneFromKey(@"China Standard Time")},
              {601 , GetTimezoneFromKey(@"Dateline Standard Time")},
              {602 , GetTimezoneFromKey(@"E. Australia Standard Time")},
              {603 , GetTimezoneFromKey(@"E. South America Standard Time")},
              {604 , GetTimezoneFromKey(@"Eastern Standard Time")},
              {660 , GetTimezoneFromKey(@"UTC-05")},
              {720 , GetTimezoneFromKey(@"Europe/Berlin")},
              {721 , GetTimezoneFromKey(@"Europe/Rome")},
              {722 , GetTimezoneFromKey(@"FLE Standard Time")},
              {780 , GetTimezoneFromKey(@"Fiji Standard Time")},
              {-60 , GetTimezoneFromKey(@"Gulf Standard Time")},
              {-59 , GetTimezoneFromKey(@"Alaskan Standard Time")},
              {-120 , GetTimezoneFromKey(@"Hawaii Standard Time")},
              {-180 , GetTimezoneFromKey(@"India Standard Time")},
              {-179 , GetTimezoneFromKey(@"Iran Standard Time")},
              {-178 , GetTimezoneFromKey(@"Iran Standard Time")},
              {-177 , GetTimezoneFromKey(@"Israel Standard Time")},
              {-176 , GetTimezoneFromKey(@"Israel Standard Time")},
              {-210 , GetTimezoneFromKey(@"Mountain Standard Time")},
              {-240 , GetTimezoneFromKey(@"Mountain Standard Time (Mexico)")},
              {-239 , GetTimezoneFromKey(@"Mountain Standard Time (Mexico)")},
              {-238 , GetTimezoneFromKey(@"Mountain Standard Time (Mexico)")},
              {-237 , GetTimezoneFromKey(@"Newfoundland Standard Time")},
              {-236 , GetTimezoneFromKey(@"Newfoundland Standard Time")},
              {-270 , GetTimezoneFromKey(@"Nepal Standard Time")},
              {-300 , GetTimezoneFromKey(@"North Asia East Standard Time")},
              {-299 , GetTimezoneFromKey(@"Pacific Standard Time")},
              {-298 , GetTimezoneFromKey(@"Pacific Standard Time (Mexico)")},
              {-360 , GetTimezoneFromKey(@"Russia Time Zone 4")},
              {-359 , GetTimezoneFromKey(@"Russia Time Zone 5")},
              {-358 , GetTimezoneFromKey(@"Russia Time Zone 6")},
              {-357 , GetTimezoneFromKey(@"Russia Time Zone 7")},
              {-420 , GetTimezoneFromKey(@"SE Asia Standard Time")},
              {-419 , GetTimezoneFromKey(@"SE Asia Standard Time")},
              {-418 , GetTimezoneFromKey(@"South Africa Standard Time")},
              {-480 , GetTimezoneFromKey(@"Singapore Standard Time")},
              {-479 , GetTimezoneFromKey(@"Taipei Standard Time")},
              {-540 , GetTimezoneFromKey(@"Tokyo Standard Time")},
              {-600 , GetTimezoneFromKey(@"Vladivostok Standard Time")},
              {-660 , GetTimezoneFromKey(@"Central Pacific Standard Time")},
              {-720 , GetTimezoneFromKey(@"New Zealand Standard Time")}
            };
        }
        /// <summary>
        /// Returns the zone for a code, or null when the code is not in the table, so callers must
        /// check for null as ConvertToAEDLocalTime does.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneFromTZID(int TZID)
        {
            if (!GetTimeZoneDict().ContainsKey(TZID))
            {
                return null;
            }

            return GetTimeZoneDict()[TZID];
        }

        /// <summary>
        /// Treats systemDateTime as UTC and shifts it into the zone for TZID. For example, 12:00
        /// with TZID 242 (India Standard Time, UTC+5:30) gives 17:30, while TZID 0 gives 12:00
        /// back.
        /// </summary>
        public static DateTime ConvertToAEDLocalTime(DateTime systemDateTime, int TZID)
        {
            TimeZoneInfo timeZone = GetTimeZoneFromTZID(TZID);
            // An unknown code is not an error: the input comes back unchanged, still in UTC, so a
            // caller cannot tell from the result whether a conversion took place.
            if (timeZone == null)
            {
                return systemDateTime;
            }
            // ConvertTimeFromUtc throws ArgumentException when systemDateTime has
            // DateTimeKind.Local; values of kind Utc and Unspecified are both read as UTC.
            return TimeZoneInfo.ConvertTimeFromUtc(systemDateTime, timeZone);
        }
        #endregion
        #region private ValueGetter

		/// <summary>
		/// Builds the table on the first call and returns that same instance on every later call.
		/// </summary>
		private static Dictionary<int, TimeZoneInfo> GetTimeZoneDict()
        {
            if (TimeZoneDict == null)
            {
                TimeZoneDict = BuildTZIntDictionary();
            }
            return TimeZoneDict;
        }
		#endregion

        #region local variable
        /// <summary>
        /// Has no initializer, so it stays null until some caller assigns a list.
        /// </summary>
        public static List<string> ConfigKeysList { get; set; }
        #endregion
    }
}
