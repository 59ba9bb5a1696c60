/*
 * Groups output segments into one-hour windows aligned to the minute and second of the original
 * case start, and routes elements into them. The splitter fills OriginalCaseStartTime,
 * OriginalUniqueCaseId, MsecTimeBaseline and LastSystemOnTime first, and these must be set before
 * any segment is created because ToKey and the segment header read them. GetOrCreateSegment opens
 * a temp file per window, writes the document header and copies each carry-over element into it,
 * so state kept across windows reaches segments created later. The Write methods pick a segment by
 * an element's DeviceTimestamp and recompute its relative times against that segment's start;
 * first and last refer to the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    internal class XSeriesSegmentManager
    {
        // Elements that are incomplete at a segment will be copied into future segments
        public List<ReaderObject> CarryOverElements = new List<ReaderObject>();

        // Segments by date-time of segment start
        internal Dictionary<DateTime, XSeriesSegment> _segmentsByDateTime = new Dictionary<DateTime, XSeriesSegment>();

        // The DateTime of the original case
        public DateTime OriginalCaseStartTime = DateTime.MinValue;

        // The String UniqueCaseId of the original case
        public string OriginalUniqueCaseId = string.Empty;

        // The DateTime of the most recent SystemOn
        public DateTime LastSystemOnTime = DateTime.MinValue;

        // The MsecTime of the most recent SystemOn
        public long MsecTimeBaseline = -1;
        
        /// <summary>
        /// Maps a time to the start of its window: the same hour with the case start's minute and
        /// second, stepped back an hour if that lands after the time. With a case start at
        /// 10:17:42, 12:05:00 maps to 11:17:42 and 12:30:00 maps to 12:17:42; the case start maps
        /// to itself.
        /// </summary>
        public DateTime ToKey(DateTime dateTime)
        {
            var casetime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour,
                OriginalCaseStartTime.Minute, OriginalCaseStartTime.Second);
            if (dateTime < casetime)
                casetime = casetime.AddHours(-1);
            return casetime;
        }

        /// <summary>
        /// Resets the state the splitter sets up. LastSystemOnTime and Base64EncodedAudio keep
        /// their values, and segment writers are not closed here, so close them first.
        /// </summary>
        public void Clear()
        {
            _segmentsByDateTime.Clear();
            CarryOverElements.Clear();
            OriginalCaseStartTime = DateTime.MinValue;
            OriginalUniqueCaseId = string.Empty;
            MsecTimeBaseline = -1;
        }

        public IEnumerable<DateTime> SegmentKeys { get { return _segmentsByDateTime.Keys; } }

        public IEnumerable<XSeriesSegment> Segments { get { return _segmentsByDateTime.Values; } }

        public void ForEach(Action<XSeriesSegment> action)
        {
            foreach (var segment in _segmentsByDateTime.Values)
            {
                action(segment);
            }
        }

        /// <summary>
        /// Throws if there are no segments, since Last has no element to return.
        /// </summary>
        public void ForLast(Action<XSeriesSegment> action)
        {
            action(_segmentsByDateTime.Values.Last());
        }

        public void ForAllButLast(Action<XSeriesSegment> action)
        {
            foreach (var segment in _segmentsByDateTime.Values.Where(IsNotLast))
            {
                action(segment);
            }
        }

        /// <summary>
        /// Needs at least one segment: with none, the default key is looked up and the indexer
        /// throws. The splitter creates the case-start segment before splitting.
        /// </summary>
        public XSeriesSegment GetFirstSegment()
        {
            var firstKey = _segmentsByDateTime.Keys.FirstOrDefault();
            return _segmentsByDateTime[firstKey];
        }

        private bool IsNotLast(XSeriesSegment segment)
        {
            // Compares by reference against the segment enumerated last.
            return segment != _segmentsByDateTime.Values.Last();
        }

        private XSeriesSegment GetLastSegment()
        {
            var lastKey = _segmentsByDateTime.Keys.LastOrDefault();
            // Returns null when the dictionary is empty, because LastOrDefault then yields
            // default(DateTime).
            return default(DateTime) != lastKey ? _segmentsByDateTime[lastKey] : null;
        }

        /// <summary>
        /// Returns the existing segment for dateTime's window, or creates one. Creation writes the
        /// header up to and including the CaseInfo object, leaving the writer inside the Cases
        /// array so later raw elements become array items.
        /// </summary>
        public XSeriesSegment GetOrCreateSegment(DateTime dateTime)
        {
            var segmentKey = ToKey(dateTime);
            // Check if we already have a segment for this dateTime
            if (_segmentsByDateTime.ContainsKey(segmentKey))
            {
                return _segmentsByDateTime[segmentKey];
            }

            // Create a Writer that writes to a temp file
            var filename = SafeFileOperations.GetTempFileNameWithExtension("json");

            var newSegment = new XSeriesSegment
            {
                Filename   = filename,
                Writer     = new Newtonsoft.Json.JsonTextWriter(new StreamWriter(File.OpenWrite(filename))),
                SegmentStartTime = segmentKey
            };
            newSegment.Writer.WriteStartObject();
            newSegment.Writer.WritePropertyName("RescueNetDocument");
            newSegment.Writer.WriteStartObject();
            newSegment.Writer.WritePropertyName("DeviceID");
            newSegment.Writer.WriteValue("LP15Simulation");
            newSegment.Writer.WritePropertyName("Configurations");
            newSegment.Writer.WriteStartArray(); // [
            newSegment.Writer.WriteStartObject(); // {
            newSegment.Writer.WritePropertyName("Cases");
            newSegment.Writer.WriteStartArray(); // [
            newSegment.Writer.WriteStartObject(); // {

            newSegment.Writer.WritePropertyName("CaseInfo");
            newSegment.Writer.WriteStartObject(); // {

            newSegment.Writer.WritePropertyName("UniqueCaseId");
            // The header carries the original case id and start time as they are; only elements
            // passed through MakeCommonReplacements get the segment's own id.
            newSegment.Writer.WriteValue(OriginalUniqueCaseId);
            newSegment.Writer.WritePropertyName("RecordedTime");
            newSegment.Writer.WriteValue(OriginalCaseStartTime.ToString(XSeriesSplitter.XSeriesDateTimeFormat));

            // Looked up before the new segment is added, so this is the segment enumerated last so
            // far; its generated id links the new file to it.
            var previousSegment = GetLastSegment();
            if (previousSegment != null)
            {
                var previousUCID = previousSegment.UniqueCaseId.ToString("D");
                newSegment.Writer.WritePropertyName("PreviousUniqueCaseId");
                newSegment.Writer.WriteValue(previousUCID);
                newSegment.PreviousUniqueCaseId = previousUCID;
            }

            newSegment.Writer.WriteEndObject(); // }

            // Closes the case object opened above; the Cases array stays open for elements and is
            // completed when the writer is closed.
            newSegment.Writer.WriteEndObject(); // }

            if (CarryOverElements != null)
            {
                // Carry-over elements are written as their unaltered Source, without the id or
                // time rewrites that WriteElement applies.
                CarryOverElements.ForEach(element => newSegment.Writer.WriteRawValue(element.Source));
            }

            _segmentsByDateTime.Add(segmentKey, newSegment);

            return newSegment;
        }

        /// <summary>
        /// Base64 text taken from the input's Source element; the splitter decodes it after
        /// splitting.
        /// </summary>
        public string Base64EncodedAudio { get; set; }

        /// <summary>
        /// Elements sent here keep their times and change only their case id; nothing is written if
        /// no segment exists.
        /// </summary>
        public void WriteToFirstSegment(ReaderObject readerObject)
        {
            var firstSegment = _segmentsByDateTime.Values.FirstOrDefault();
            if (firstSegment != null)
            {
                firstSegment.WriteElement(readerObject, default(DateTime?), default(long?), default(long?));
            }
        }

        /// <summary>
        /// Picks the segment by DeviceTimestamp, then re-expresses the element's time relative to
        /// that segment's start. The absolute time is LastSystemOnTime plus RelativeTimeMsecs minus
        /// MsecTimeBaseline. For example, baseline 5000, RelativeTimeMsecs 3665000,
        /// LastSystemOnTime 10:17:42 and segment start 11:17:42 give 11:18:42, so 60000 ms and 60 s
        /// are written.
        /// </summary>
        public void WriteToSegmentByMsecTime(ReaderObject readerObject)
        {
            var topLevelKey = readerObject.First().Key;
            var eventReport = readerObject.ValueObject(topLevelKey).ValueObject("EventReport");
            var devDateTime = eventReport.Value<DateTime>("DeviceTimestamp", false);
            var segment = GetOrCreateSegment(devDateTime);

            var midpointMsecs = eventReport.Value<long>("RelativeTimeMsecs", false) - MsecTimeBaseline;
            var updatedSegmentTimeSpan = (LastSystemOnTime + TimeSpan.FromMilliseconds(midpointMsecs)) - segment.SegmentStartTime;
            var updatedMsecs = (long)updatedSegmentTimeSpan.TotalMilliseconds;
            var updatedSecs = (long)updatedSegmentTimeSpan.TotalSeconds;
            segment.WriteElement(readerObject, default(DateTime?), updatedMsecs, updatedSecs);
        }

        /// <summary>
        /// For elements whose timing stays as recorded: only the segment choice and the case id
        /// change.
        /// </summary>
        public void WriteToSegmentByDevDateTime(ReaderObject readerObject)
        {
            var topLevelKey = readerObject.First().Key;
            var devDateTime = readerObject.ValueObject(topLevelKey).ValueObject("EventReport").Value<DateTime>("DeviceTimestamp", false);
            var segment = GetOrCreateSegment(devDateTime);

            segment.WriteElement(readerObject, default(DateTime?), default(long?), default(long?));
        }

        /// <summary>
        /// Writes only to segments that exist at this point, because the summary is not added to
        /// the carry-over list.
        /// </summary>
        public void WriteCaseSummaryToAllSegments(ReaderObject readerObject)
        {
            var topLevelKey = readerObject.First().Key;
            var caseInfo = readerObject.ValueObject(topLevelKey);
            if (caseInfo == null) return;

            // Every segment except the last spans its whole hour, from its start to one hour later.
            ForAllButLast(segment => segment.WriteCaseSummaryElement(readerObject, segment.SegmentStartTime, segment.SegmentStartTime.AddHours(1)));
            // The last segment ends at LastSystemOnTime instead of a full hour later.
            ForLast(segment =>
            {
                segment.WriteCaseSummaryElement(readerObject, segment.SegmentStartTime, LastSystemOnTime);
            });
        }

        /// <summary>
        /// Each existing segment receives the element with DeviceTimestamp set to its own start and
        /// the given relative times.
        /// </summary>
        public void WriteToAllSegments(ReaderObject readerObject, TimeSpan timeSpan, long? msecs, long? secs)
        {
            var topLevelKey = readerObject.First().Key;
            var eventReport = readerObject.ValueObject(topLevelKey);
            if (eventReport == null) return;

            ForEach(segment => segment.WriteElement(readerObject, segment.SegmentStartTime, msecs, secs));
        }
    }
}
