/*
 * Holds one output segment file and rewrites the raw JSON text of input elements before appending
 * them to it. Each segment owns a JsonTextWriter over a temp file and its own freshly generated
 * case id, both set up by the segment manager. WriteElement and WriteCaseSummaryElement both go
 * through MakeCommonReplacements, which edits the element's Source string by searching for the
 * exact text of a current value and swapping in new text. The static GetText helpers build those
 * search strings from the parsed values. The edited text is written as a raw JSON value, so the
 * writer must sit where a value is accepted, which is the Cases array the manager leaves open.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace RALBEREN.EvmeFen.Parser
{
    internal class XSeriesSegment
    {
        /// <summary>
        /// Set by the segment manager to a writer over the temp file; after Close no more elements
        /// can be written.
        /// </summary>
        public JsonTextWriter Writer;
        public string Filename;

        /// <summary>
        /// Key under which the manager stores this segment, start of the hour-long window it
        /// covers, and the time used in its output filename.
        /// </summary>
        public DateTime SegmentStartTime;
        /// <summary>
        /// Hyphenated form of the preceding segment's UniqueCaseId; it is assigned only when
        /// another segment already existed when this one was created, otherwise it stays null.
        /// </summary>
        public string PreviousUniqueCaseId;
        /// <summary>
        /// Generated for each segment; case ids found in written elements are replaced with this
        /// one, so each output file gets its own case identity.
        /// </summary>
        public Guid UniqueCaseId = Guid.NewGuid();

        public XSeriesSegment()
        {
        }

        public void Close()
        {
            Writer.Close();
        }

        /// <summary>
        /// A null argument skips the matching timestamp or relative-time rewrite; an empty result
        /// is not written.
        /// </summary>
        public void WriteElement(ReaderObject element, DateTime? updatedTime, long? updatedMsecs, long? updatedSecs)
        {
            var replacedString = MakeCommonReplacements(element, updatedTime, updatedMsecs, updatedSecs);
            if (!string.IsNullOrEmpty(replacedString))
            {
                Writer.WriteRawValue(replacedString);
            }
        }

        /// <summary>
        /// Works on the raw JSON text, not on a parsed tree: for each non-null argument it builds
        /// the exact text of the current key/value pair and replaces every occurrence with the new
        /// pair. Text that doesn't match the search string exactly is left unchanged. Timestamp and
        /// relative-time edits apply only when the first top-level value holds an EventReport
        /// object.
        /// </summary>
        internal string MakeCommonReplacements(ReaderObject element, DateTime? updatedTime, long? updatedMsecs, long? updatedSecs)
        {
            var replacedString = element.Source;
            var topLevelKey = element.First().Key;
            var eventReport = element.ValueObject(topLevelKey).ValueObject("EventReport");
            if (eventReport != null)
            {
                if (updatedTime != null)
                {
                    var textToFind = XSeriesSegment.GetTextToReplaceDateTime(eventReport, "DeviceTimestamp");
                    var newText = @"""DeviceTimestamp"":""" + (updatedTime != null ? updatedTime.Value.ToString(XSeriesSplitter.XSeriesDateTimeFormat) : null) + @"""";
                    replacedString = replacedString.Replace(textToFind, newText);
                }
                if (updatedMsecs != null)
                {
                    var textToFind = XSeriesSegment.GetTextToReplacePlainValue(eventReport, "RelativeTimeMsecs");
                    // With updatedMsecs 60000 the new text is "RelativeTimeMsecs":60000.
                    var newText = string.Format(@"""RelativeTimeMsecs"":{0}", updatedMsecs);
                    replacedString = replacedString.Replace(textToFind, newText);
                }
                if (updatedSecs != null)
                {
                    var textToFind = XSeriesSegment.GetTextToReplacePlainValue(eventReport, "SystemOnRelativeTime");
                    var newText = string.Format(@"""SystemOnRelativeTime"":{0}", updatedSecs);
                    replacedString = replacedString.Replace(textToFind, newText);
                }
            }

            var caseInfo = element.ValueObject(topLevelKey);
            if (caseInfo != null) {
                // The element's id is replaced everywhere it appears in the text, not only in the
                // UniqueCaseId field, by the lowercase hyphenated form of this segment's Guid.
                var currUniqueCaseId = caseInfo.Value<string>("UniqueCaseId", false);
                if (!string.IsNullOrEmpty(currUniqueCaseId))
                {
                    var newUniqueCaseId = UniqueCaseId.ToString("D").ToLowerInvariant();
                    replacedString = replacedString.Replace(currUniqueCaseId, newUniqueCaseId);
                }
            }

            return replacedString;
        }

        /// <summary>
        /// Builds the exact "key": "value" text as it is expected to appear in the source, for use
        /// as a search string.
        /// </summary>
        internal static string GetTextToReplaceDateTime(ReaderObject element, string keyName)
        {
            // The value is reformatted with XSeriesDateTimeFormat, so the search string only
            // matches source text written in that same second-precision format.
            DateTime currValue = element.Value<DateTime>(keyName, false);
            return @"""" + keyName + @""": """ + currValue.ToString(XSeriesSplitter.XSeriesDateTimeFormat) + @"""";
        }

        /// <summary>
        /// Builds "key": value with the value's string form unquoted; key RelativeTimeMsecs with
        /// value text 1234 gives "RelativeTimeMsecs": 1234.
        /// </summary>
        internal static string GetTextToReplacePlainValue(ReaderObject element, string keyName)
        {
            string currValue = element.Value<string>(keyName, false);
            return @"""" + keyName + @""": " + currValue;
        }

        /// <summary>
        /// Builds a removal pattern starting with // from the key and the formatted timestamp;
        /// WriteCaseSummaryElement replaces any match with an empty string.
        /// </summary>
        internal static string GetTextToStrikeDateTime(ReaderObject element, string keyName)
        {
            DateTime currValue = element.Value<DateTime>(keyName, false);
            return "//" + keyName + @""":""" + currValue.ToString(XSeriesSplitter.XSeriesDateTimeFormat) + @"""";
        }

        /// <summary>
        /// Same removal pattern as GetTextToStrikeDateTime, but with the value's plain string form
        /// instead of a formatted timestamp.
        /// </summary>
        internal static string GetTextToStrikePlainValue(ReaderObject element, string keyName)
        {
            string currValue = element.Value<string>(keyName, false);
            return "//" + keyName + @""":" + currValue;
        }

        /// <summary>
        /// Rewrites a case summary for one segment: the span from systemOnTime to caseEndTime
        /// becomes its relative times, and caseEndTime becomes its DeviceTimestamp. For example,
        /// 11:17:42 to 12:17:42 gives 3600000 ms and 3600 s; the casts drop fractional parts.
        /// </summary>
        public void WriteCaseSummaryElement(ReaderObject element, DateTime systemOnTime, DateTime caseEndTime)
        {
            var systemOnDuration = caseEndTime - systemOnTime;
            var updatedMsecs = (long)systemOnDuration.TotalMilliseconds;
            var updatedSecs = (long)systemOnDuration.TotalSeconds;

            var replacedString = MakeCommonReplacements(element, caseEndTime, updatedMsecs, updatedSecs);

            var topLevelKey = element.First().Key;
            var caseInfo = element.ValueObject(topLevelKey);
            if (caseInfo != null)
            {
                var origStartTime = caseInfo.Value<DateTime>(@"RecordedTime", false);
                // RecordedTime moves forward to systemOnTime only when that is later than the
                // recorded value, so a segment starting at or before it keeps the original.
                if (systemOnTime > origStartTime)
                {
                    var textToFind = XSeriesSegment.GetTextToReplaceDateTime(caseInfo, @"RecordedTime");
                    var newText = @"""RecordedTime"":""" + systemOnTime.ToString(XSeriesSplitter.XSeriesDateTimeFormat) + @"""";
                    replacedString = replacedString.Replace(textToFind, newText);
                }

                // The CaseInfo-level SystemOnRelativeTime is replaced too, with the same
                // whole-second count as the EventReport one.
                var relTimeTextToFind = XSeriesSegment.GetTextToReplacePlainValue(caseInfo, @"SystemOnRelativeTime");
                var relTimeNewText = string.Format(@"""SystemOnRelativeTime"":{0}", updatedSecs);
                replacedString = replacedString.Replace(relTimeTextToFind, relTimeNewText);
            }
            // Pairs matching the strike patterns for these keys are removed after the replacements
            // above; RecordedTime is tried both as a plain value and as a formatted timestamp.
            var keysToStrike = new[]
            {
                @"ScheduledForEventProcess",
                @"ReadyForEventProcess",
                @"ReadyForMonitoring",
                @"AutoOnTime",
                @"RecordedTime",
                @"EventConfigVersions"
            };
            foreach (var keyName in keysToStrike)
            {
                var textToFind = XSeriesSegment.GetTextToStrikePlainValue(caseInfo, keyName);
                replacedString = replacedString.Replace(textToFind, string.Empty);
            }
            var keysToStrikeDateTime = new[]
            {
                @"RecordedTime"
            };
            foreach (var keyName in keysToStrikeDateTime)
            {
                var textToFind = XSeriesSegment.GetTextToStrikeDateTime(caseInfo, keyName);
                replacedString = replacedString.Replace(textToFind, string.Empty);
            }

            if (!string.IsNullOrEmpty(replacedString))
            {
                Writer.WriteRawValue(replacedString);
            }
        }
    }
}
