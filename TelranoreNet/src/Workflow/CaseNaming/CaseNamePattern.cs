/*
 * Fills a case-name pattern for one case and builds fallback display and print names when a case
 * has no name. The base class does the token substitution. This subclass supplies plain field
 * values: it reads the cache service first, then falls back to fields gathered from the case's
 * events, and it computes minutes until an ETA clock time. Static helpers pull the pattern out of
 * template JSON and format names from Type and SequenceNumber.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public class CaseNamePattern : ExpressionParserBase
    {
        /// <summary>
        /// Name/value pairs searched by name; when names repeat, the first match wins.
        /// </summary>
        private readonly List<Field> _fields;

        /// <summary>
        /// The base gets a new empty Case and null services here. Cache lookups are therefore
        /// skipped, and special values resolve against that empty case or fall back to the unknown
        /// value.
        /// </summary>
        public CaseNamePattern(string text, string caseType, List<Field> fields) : base(text, caseType, new Case(), null, null)
        {
            _fields = fields;
        }

        public CaseNamePattern(Case @case) : this(@case, @case.Events) { }

        /// <summary>
        /// Uses the case's own NamePattern with no auth or cache service.
        /// </summary>
        public CaseNamePattern(Case @case, List<CaseEvent> events) : this(@case.NamePattern, @case, events, null, null) { }

        public CaseNamePattern(string text, Case @case, List<CaseEvent> events, AuthService authService, CacheService cacheService) :
            base(text, @case.Type, @case, authService, cacheService)
        {
            _fields = Field.ExtractFieldsFromEvents(events);
        }

        protected override string GetFieldValue(Expression expression)
        {
            string fieldValue = null;

            // ETA.minutes is the only computed field. FieldName must be exactly ETA, but the
            // property is lower-cased first, so ETA.Minutes also matches.
            if (expression.FieldName == ETA_FIELD_NAME &&
                expression.PropertyName?.ToLower() == ETA_MINUTES_PROPERTY)
            {
                fieldValue = GetMinutes(expression);
            }
            else
            {
                // get the value from the cache first
                fieldValue = _cacheService?.GetValue(_case.Id, expression.FieldName, UNKNOWN_VALUE);

                // UNKNOWN_VALUE is passed as the cache default, so getting it back, or null when
                // there is no cache service, means the event fields are tried next.
                if (fieldValue == null || fieldValue.Equals(UNKNOWN_VALUE))
                {
                    // otherwise attempt to retrieve the field value from the form events instead
                    fieldValue = _fields.FirstOrDefault(f => f.Name == expression.FieldName)?.Value;
                }
            }

            return fieldValue;
        }

        private string GetMinutes(Expression expression)
        {
            // Returns null when no ETA field exists or its value is not exactly in HH:mm form,
            // such as 14:30:00.
            Field eta = _fields.FirstOrDefault(x => x.Name == expression.FieldName);

            if (eta == null)
            {
                return null;
            }

            if (!DateTime.TryParseExact(eta.Value, DATE_TIME_FORMAT_ETA, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime etaTime))
            {
                return null;
            }

            // DateTime.Today is local, so the clock time is placed on today's local date and
            // converted to UTC. Tomorrow's candidate is the same instant plus one day.
            DateTime todayWithEta = TimeZoneInfo.ConvertTimeToUtc(DateTime.Today.Add(etaTime.TimeOfDay));
            DateTime tomorrowWithEta = todayWithEta.AddDays(1);

            long unixTodayWithEta = new DateTimeOffset(todayWithEta).ToUnixTimeSeconds();
            long unixTomorrowWithEta = new DateTimeOffset(tomorrowWithEta).ToUnixTimeSeconds();

            long unixTimestampNow = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            // picks whichever candidate, today or tomorrow, lies nearer the current time.
            long closestEtaUnixTimestamp = Math.Abs(unixTodayWithEta - unixTimestampNow) < Math.Abs(unixTomorrowWithEta - unixTimestampNow) ?
                unixTodayWithEta : unixTomorrowWithEta;

            // Example: at 23:55 with ETA 00:10, today's candidate lies about 23h45m back and
            // tomorrow's 15 minutes ahead, giving 900 seconds. With ETA 14:00 at 14:10, today's
            // wins at -600 seconds.
            long secondsUntilEta = closestEtaUnixTimestamp - unixTimestampNow;
            long minutesUntilEta = secondsUntilEta / 60;
            // Rounds to the nearest minute: 89 seconds gives 1 and 90 gives 2. A negative
            // remainder stays negative in C#, so past times never round up.
            long roundedMinutesUntilEta = secondsUntilEta % 60 >= 30 ? minutesUntilEta + 1 : minutesUntilEta;

            // An ETA under 30 seconds away or already passed gives zero or less, shown as <1.
            if (roundedMinutesUntilEta >= 1)
            {
                return roundedMinutesUntilEta.ToString();
            }
            else
            {
                return "<1";
            }
        }

        /// <summary>
        /// Both values are found by regex rather than JSON parsing. A missing schemaVersion, one
        /// below 22, or a missing caseNamePattern string all give null.
        /// </summary>
        public static string ExtractTextFromTemplateJson(string templateJson)
        {
            if (!string.IsNullOrEmpty(templateJson))
            {
                Match match = Regex.Match(templateJson, @"""schemaVersion""\s*:\s*(\d+)");

                if (!match.Success)
                {
                    return null;
                }

                // A digit run too long for int fails here and gives null.
                if (!int.TryParse(match.Groups[1].Value, out int schemaVersion))
                {
                    return null;
                }

                if (schemaVersion < 22)
                {
                    return null;
                }

                // The lazy capture ends at the next double quote. A backslash followed by n in the
                // captured text becomes a real newline.
                match = Regex.Match(templateJson, @"""caseNamePattern"":\s*""(.*?)""");
                if (match.Success)
                {
                    return match.Groups[1].Value.Replace(@"\n", "\n");
                }
            }

            return null;
        }

        /// <summary>
        /// Example: an unnamed Stroke case with SequenceNumber 12 gives Stroke Case #12, and with 0
        /// gives New Stroke Case. A non-empty Name takes precedence.
        /// </summary>
        public static string GetDisplayCaseName(Case @case)
        {
            if (!string.IsNullOrEmpty(@case.Name))
            {
                return @case.Name;
            }
            else if (@case.SequenceNumber > 0)
            {
                return string.Format("{0} Case #{1}", @case.Type, @case.SequenceNumber);
            }
            else
            {
                return "New " + @case.Type + " Case";
            }
        }

        /// <summary>
        /// Same fallback as GetDisplayCaseName, but Name is ignored.
        /// </summary>
        public static string GetPrintCaseName(Case @case)
        {
            if (@case.SequenceNumber > 0)
            {
                return string.Format("{0} Case #{1}", @case.Type, @case.SequenceNumber);
            }
            else
            {
                return "New " + @case.Type + " Case";
            }
        }


    }
}
