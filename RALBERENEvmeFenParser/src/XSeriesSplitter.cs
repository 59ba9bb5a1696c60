/*
 * Splits a full-disclosure JSON case file into one JSON file per hour-long window, plus a WAV file
 * when the input carries encoded audio. SplitFullDisclosure reads the input twice. ReadForCaseInfo
 * scans at most 100 elements to fill the manager's case start, case id, msec baseline and
 * system-on time, and creates the first segment. ReadAndSplitElements then streams every element
 * and routes it by its top-level key: to all segments, to the first segment, or to the segment its
 * timestamp falls in. It also keeps the newest element of some kinds as carry-over for segments
 * created later. The extension predicates classify elements by top-level key and XidCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    public static class XSeriesSplitter
    {
        /// <summary>
        /// Second-precision, 24-hour format used both to write times and to rebuild the exact
        /// timestamp text searched for in element sources, so it must match the format used in the
        /// input.
        /// </summary>
        internal static string XSeriesDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Extension on the input path. Returns the paths SafeMove gives for each segment file and
        /// for the audio file, if any. Segment files are named from the input's base name plus the
        /// segment start, so case.json with a segment starting at 11:17:42 gives
        /// case_&lt;yyyyMMdd&gt;_111742.json.
        /// </summary>
        public static string[] SplitFullDisclosure(this string filename, string targetFolder, Action<int> progress = null)
        {
            VerifyPath.File(filename, null);
            VerifyPath.Directory(targetFolder, null);

            var manager = new XSeriesSegmentManager();
            // Must run first: it sets the values that ToKey, the segment header and the
            // relative-time arithmetic depend on, and creates the segment that first-segment
            // writes need.
            ReadForCaseInfo(manager, filename);
            ReadAndSplitElements(manager, filename, progress);

            string baseFilename = Path.GetFileNameWithoutExtension(filename);
            var destFilesList = new List<string>();
            
            // Close all writers and move each file to the target folder
            manager.ForEach(segment =>
            {
                // Closing lets the writer complete the JSON left open since the header and
                // releases the file before it is moved.
                segment.Close();
                destFilesList.Add(SafeFileOperations.SafeMove(segment.Filename, baseFilename + @"_" + segment.SegmentStartTime.ToString("yyyyMMdd_HHmmss") + @".json", targetFolder));
            });

            // Are there any recorded audio segments to write?
            if (manager.Base64EncodedAudio != null)
            {
                // Invalid base64 throws FormatException here; an empty string decodes to no bytes,
                // and then no audio file is produced.
                byte[] audioBytes = Convert.FromBase64String(manager.Base64EncodedAudio);
                if (audioBytes.Any())
                {
                    var audioTempFile = SafeFileOperations.GetTempFileNameWithExtension(@"audio");
                    // The temp audio file is deleted even if conversion or the move throws; the
                    // WAV file from OggToWav is moved, not deleted.
                    try
                    {
                        File.WriteAllBytes(audioTempFile, audioBytes);
                        var wavFilename = OggUtils.OggToWav(audioTempFile, string.Empty);
                        var destinationJsonFilename = baseFilename + @"_Audio.wav";
                        destFilesList.Add(SafeFileOperations.SafeMove(wavFilename, destinationJsonFilename, targetFolder));
                    }
                    finally
                    {
                        File.Delete(audioTempFile);
                    }
                }
            }

            // Resets the manager only after all writers are closed and their files moved.
            manager.Clear();

            return destFilesList.ToArray();
        }

        /// <summary>
        /// First pass over the input. Reading stops at the end of input or after 100 reads, so a
        /// large file is not read whole. It throws if the root is not Cases, or if no case start or
        /// msec baseline was found.
        /// </summary>
        internal static void ReadForCaseInfo(XSeriesSegmentManager manager, string filename)
        {
            using (var reader = Reader.Create(filename, true))
            {
                // A null reader also fails this check, since null is not equal to Cases.
                if (reader?.Root != @"Cases")
                {
                    throw new Exception("Unsupported version of Full Disclosure input");
                }

                ReaderObject readerObject = null;
                int elementCount = 0;
                do
                {
                    readerObject = reader.Read() as ReaderObject;
                    elementCount++;
                    if (readerObject != null)
                    {
                        var thisKeyName = readerObject.First().Key;
                        switch (thisKeyName)
                        {
                            case @"CaseInfo":
                                {
                                    var outerCaseInfo = readerObject.ValueObject(thisKeyName);
                                    // The case start must come from an EventReport nested inside
                                    // CaseInfo; without one the input is rejected.
                                    var caseInfo = outerCaseInfo.ValueObject(@"EventReport");
                                    if (caseInfo == null)
                                    {
                                        throw new Exception("Double-nested CaseInfo not supported by JSON splitter");
                                    }

                                    manager.OriginalCaseStartTime = caseInfo.Value<DateTime>(@"DeviceTimestamp", false);
                                    manager.OriginalUniqueCaseId = outerCaseInfo.Value<string>(@"UniqueCaseId", false);
                                    // Baseline and system-on time are only defaulted here, so
                                    // values from a system-on event read earlier are kept.
                                    if (manager.MsecTimeBaseline == -1)
                                    {
                                        manager.MsecTimeBaseline = caseInfo.Value<long>(@"RelativeTimeMsecs", false);
                                    }
                                    if (manager.LastSystemOnTime == DateTime.MinValue)
                                    {
                                        manager.LastSystemOnTime = manager.OriginalCaseStartTime;
                                    }
                                    break;
                                }
                            case @"ChartingMiscellaneous":
                                {
                                    // A system-on event moves the baseline to its
                                    // RelativeTimeMsecs and sets the system-on time to the case
                                    // start plus SystemOnRelativeTime read as seconds; 7200 after
                                    // a 10:17:42 start gives 12:17:42.
                                    if (readerObject.IsSystemOnEvent())
                                    {
                                        var eventReport = readerObject.ValueObject(thisKeyName).ValueObject("EventReport");
                                        manager.MsecTimeBaseline = eventReport.Value<long>("RelativeTimeMsecs", false);
                                        long currSystemOnMsecTime = eventReport.Value<long>("SystemOnRelativeTime", false);
                                        manager.LastSystemOnTime = manager.OriginalCaseStartTime + TimeSpan.FromSeconds(currSystemOnMsecTime);
                                    }
                                    break;
                                }
                        }
                    }
                } while (readerObject != null && elementCount < 100); // there should be Case record within 100 elements, else would read the entire JSON into memory

                if (manager.OriginalCaseStartTime == DateTime.MinValue)
                {
                    throw new Exception(@"CaseInfo record not found within first 100 objects in file");
                }
                if (manager.MsecTimeBaseline == -1)
                {
                    throw new Exception(@"MsecTimeBaseline not found within first 100 objects in file");
                }

                // Need to ensure we have at least one segment to get
                manager.GetOrCreateSegment(manager.OriginalCaseStartTime);
            }
        }

        /// <summary>
        /// Second pass: reads every element until the reader returns no object, routes each by its
        /// top-level key and reports progress. MsecTimeBaseline and LastSystemOnTime change during
        /// the pass, so each element's relative times use the system-on values in force when it is
        /// read.
        /// </summary>
        internal static void ReadAndSplitElements(XSeriesSegmentManager manager, string filename, Action<int> progress = null)
        {
            using (var reader = Reader.Create(filename, true))
            {
                ReaderObject readerObject = null;
                var caseSummaryProcessed = false;
                var lastPercent = 0;
                do
                {
                    readerObject = reader.Read() as ReaderObject;
                    if (readerObject != null)
                    {
                        var firstKeyName = readerObject.First().Key;
                        var eventReportKeyObject = readerObject.ValueObject(firstKeyName);
                        var eventReport = eventReportKeyObject.ValueObject("EventReport");
                        switch (firstKeyName)
                        {
                            // For the case-definition events we write unaltered content to all
                            // segments.  These event types will only occur once and only at the
                            // beginning of the file.
                            case "CaseInfo":
                            case "CaseArchiveMetadata":
                            case "EventConfiguration":
                            case "DiagnosticResult":
                                // Only the first element of each of these kinds is kept. It is
                                // written to every existing segment with its time set to that
                                // segment's start and relative times of 0; segments created later
                                // get its original text through the carry-over list.
                                if (!manager.CarryOverElements.Any(test => test.First().Key == firstKeyName))
                                {
                                    manager.CarryOverElements.Add(readerObject);
                                    manager.WriteToAllSegments(readerObject, TimeSpan.Zero, 0, 0);
                                }
                                break;
                            case "CaseSummary":
                                if (caseSummaryProcessed) break; // ignore repeated case summary blocks
                                // Only segments that exist now receive the summary, since it is
                                // not carried over.
                                manager.WriteCaseSummaryToAllSegments(readerObject);
                                caseSummaryProcessed = true;
                                break;
                            case "TherapyCode":
                            case "PatientVitals":
                                manager.WriteToSegmentByMsecTime(readerObject);
                                // The carry-over keeps one entry per name and XidCode, the newest,
                                // so each later segment starts with the latest element of each
                                // kind.
                                var match = manager.CarryOverElements.FirstOrDefault(test => test.HasSameNameAndXidCode(readerObject));
                                if (match != null) {
                                    manager.CarryOverElements.Remove(match);
                                }
                                manager.CarryOverElements.Add(readerObject);
                                break;
                            case "ChartingMiscellaneous":
                                // Diagnostics are tested first, so codes listed as ignored go to
                                // the first segment even if they would also match the checks
                                // below.
                                if (readerObject.IsForDiagnostics())
                                {
                                    manager.WriteToFirstSegment(readerObject);
                                }
                                else if (readerObject.IsSystemOnEvent())
                                {
                                    var currSystemOnMsecTime = eventReport.Value<long>("SystemOnRelativeTime", false);
                                    manager.MsecTimeBaseline = eventReport.Value<long>("RelativeTimeMsecs", false);

                                    var firstSegment = manager.GetFirstSegment();
                                    // The first segment's start equals the case start from the
                                    // first pass, so SystemOnRelativeTime 60 after a 10:17:42
                                    // start gives 10:18:42.
                                    manager.LastSystemOnTime = firstSegment.SegmentStartTime + TimeSpan.FromSeconds(currSystemOnMsecTime);

                                    // Only write the most recent system on event as carry-over metadata
                                    var lastSystemOnEvt = manager.CarryOverElements.FirstOrDefault(IsSystemOnEvent);
                                    if (lastSystemOnEvt != null)
                                    {
                                        manager.CarryOverElements.Remove(lastSystemOnEvt);
                                    }

                                    // Written after the baseline moves to this event's
                                    // RelativeTimeMsecs, so its own offset is 0 and its written
                                    // time is the new system-on time minus its segment's start.
                                    manager.WriteToSegmentByMsecTime(readerObject);
                                    manager.CarryOverElements.Add(readerObject);
                                }
                                else if (readerObject.IsMultiSegmentAnnotationEvt())
                                {
                                    manager.WriteToSegmentByMsecTime(readerObject);

                                    // Only write the most recent annotation event as carry-over metadata
                                    var annotationMatch = manager.CarryOverElements.FirstOrDefault(test => test.IsMultiSegmentAnnotationEvt());
                                    if (annotationMatch != null) {
                                        manager.CarryOverElements.Remove(annotationMatch);
                                    }
                                    manager.CarryOverElements.Add(readerObject);
                                }
                                else
                                {
                                    manager.WriteToSegmentByMsecTime(readerObject);
                                }
                                break;
                            default:
                                // Any of the elements originating as ChartingMiscellaneous
                                // are marked with those event code numbers (annotations, system on, etc.)
                                // Any other event type element doesn't have a matching XID code
                                if (readerObject.IsForDiagnostics() || eventReport == null)
                                {
                                    // The Source element's first value is kept as the audio text;
                                    // a later Source element overwrites an earlier one, and a
                                    // non-string value leaves null.
                                    if (firstKeyName == "Source")
                                    {
                                        manager.Base64EncodedAudio = readerObject.First().Value as string;
                                    }
                                    else
                                    {
                                        manager.WriteToFirstSegment(readerObject);
                                    }
                                }
                                else if (VersatileXParser.ShouldIgnoreStandardHeader(readerObject))
                                {
                                    // Elements this check selects keep their recorded relative
                                    // times and are placed only by DeviceTimestamp.
                                    manager.WriteToSegmentByDevDateTime(readerObject);
                                }
                                else
                                {
                                    manager.WriteToSegmentByMsecTime(readerObject);
                                }
                                break;
                        }
                    }

                    // Progress is reported only when the percentage changes from the last one,
                    // starting at 0, so 0 itself is never reported; this step also runs after the
                    // final empty read.
                    var currPercent = reader.PercentComplete;
                    if (lastPercent != currPercent)
                    {
                        lastPercent = currPercent;
                        progress?.Invoke(currPercent);
                    }
                } while (readerObject != null);
            }
        }

        /// <summary>
        /// True for the listed top-level keys, and for ChartingMiscellaneous elements whose XidCode
        /// is in VersatileXParser.annotationXidCodesToIgnore.
        /// </summary>
        internal static bool IsForDiagnostics(this ReaderObject element)
        {
            var firstKeyName = element.First().Key;
            switch (firstKeyName)
            {
                case "CaseArchiveMetadata":
                case "CaseInfo":
                case "DeviceConfiguration":
                case "LogEntry":
                    return true;
                case "ChartingMiscellaneous":
                    {
                        var chartingMisc = element.First().Value as ReaderObject;
                        if (chartingMisc != null)
                        {
                            var xidCode = chartingMisc.Value<int>("XidCode", true);
                            return VersatileXParser.annotationXidCodesToIgnore.Contains(xidCode);
                        }
                        return false;
                    }
            }

            return false;
        }

        internal static bool IsSystemOnEvent(this ReaderObject element)
        {
            var firstKeyName = element.First().Key;
            if (firstKeyName != "ChartingMiscellaneous")
                return false;

            var eventReport = element.ValueObject(firstKeyName);
            // A missing inner object gives a null int?, which does not equal 1, so the result is
            // false.
            return (eventReport?.Value<int>("XidCode", true)) == 1;
        }

        /// <summary>
        /// Only ChartingMiscellaneous elements with one of the listed XidCodes count; the splitter
        /// writes them by relative time and gives them one shared carry-over slot.
        /// </summary>
        internal static bool IsMultiSegmentAnnotationEvt(this ReaderObject element)
        {
            var firstKeyName = element.First().Key;
            if (firstKeyName == "ChartingMiscellaneous")
            {
                var xidCode = (element[firstKeyName] as ReaderObject).Value<int>("XidCode", true);
                switch (xidCode)
                {
                    case 11: // Patient defib shocked
                    case 28: // ACLS drug Epi low dose selected
                    case 29: // ACLS drug Epi high dose selected
                    case 30: // ACLS drug Vasopressin selected
                    case 31: // ACLS drug Atropine selected
                    case 32: // ACLS drug Amiodarone selected
                    case 33: // ACLS drug Amiodarone Pushed
                    case 34: // ACLS drug Procainamide selected
                    case 89: // Not Adenosine XidChartMiscellaneous "UNUSED"
                    case 90: // Defib Initial Qrs at:The annotation for the 1st intervention in Defib mode.
                    case 91: // Not sure why XidCode 90 and 91 are assigned to the same annotation "Defib Initial Qrs at:The annotation for the 1st intervention in Defib mode.
                    case 282: // ITD Session active
                    case 283: // ITD Session not active
                    case 324: // Start CPR at [date],[time]
                    case 325: // CPR Paused at [date],[time]
                    case 326: // CPR Resumed at [date],[time]
                    case 340:
                    case 364: // SpO2 high alarm off.
                    case 365: // SpO2 low alarm off.
                    case 366: // CO2 high alarm off.
                    case 369: // CO2 low alarm off.
                    case 375: // Defibrillation Charged
                    case 410: // Charged On Biphasic waveform at [J|W] Joules "Delivered First with [J|W] Joules "
                    case 411: // Charged On monophasic waveform at [J|W] Joules
                    case 412: // Charged Automatically at [J|W] Joules
                    case 413: // Charged Automatically On Biphasic waveform at [J|W] Joules
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires equal top-level keys; the XidCodes are then compared as int?, so two elements
        /// that both lack an inner object also match.
        /// </summary>
        internal static bool HasSameNameAndXidCode(this ReaderObject readerObject, ReaderObject other)
        {
            var currKey = readerObject.First().Key;
            var otherKey = other.First().Key;
            if (currKey == otherKey)
            {
                int? currXidCode = readerObject.ValueObject(currKey)?.Value<int>(@"XidCode", true);
                int? otherXidCode = other.ValueObject(otherKey)?.Value<int>(@"XidCode", true);
                return currXidCode == otherXidCode;
            }
            return false;
        }

        /// <summary>
        /// True only for elements whose top-level key is CaseInfo.
        /// </summary>
        internal static bool IsNewCaseEvent(this ReaderObject readerObject)
        {
            var topLevelKey = readerObject.First().Key;
            return topLevelKey == @"CaseInfo";
        }
    }
}
