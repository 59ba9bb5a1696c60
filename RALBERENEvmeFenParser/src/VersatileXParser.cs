/*
 * Parses X-series defibrillator record files (CRD, TDP and TDPX, also XML or JSON input to Parse)
 * into a shared ParseResults, splits multi-record files into one file per record, detects realtime
 * files by their root name and routes anonymization by input format. Parse streams objects from a
 * Reader, first reading ahead until a record start time is found, then hands each object to
 * ParseObject in read order. Per-parse state sits in the Hook entry of parseResults.InternalData,
 * and the steps after the read loop, including ResolveDefibVitalTrendResultQueue, depend on it.
 * That entry is cleared in Parse's finally block, so those steps must stay inside the try. CPR and
 * impedance post-processing go through XSeries.Filter under one static lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    using CprSample = RALBEREN.EvmeFen.Utilities.PostProcessing.CprSample;
    using EcgSample = RALBEREN.EvmeFen.Utilities.PostProcessing.EcgSample;
    using ImpedanceSample = RALBEREN.EvmeFen.Utilities.PostProcessing.ImpedanceSample;
    using Compression = RALBEREN.EvmeFen.Utilities.PostProcessing.Compression;
    using TimePeriod = RALBEREN.EvmeFen.Utilities.PostProcessing.TimePeriod;
    using PostProcessingVentilation = RALBEREN.EvmeFen.Utilities.PostProcessing.Ventilation;
    using CprMode = RALBEREN.EvmeFen.Utilities.PostProcessing.CprMode;
    using XSeries = RALBEREN.EvmeFen.Utilities.PostProcessing.XSeries;

    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    public partial class VersatileXParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        /// <summary>
        /// Fixed set of codes shared by all instances; nothing in this class changes it after type
        /// initialization.
        /// </summary>
        internal static readonly int[] annotationXidCodesToIgnore = new[] { 322, 323, 551, 379, 348, 259, 349, 350, 372, 622, 623, 624, 556, 694, 695, 696, 697, 698, 699 };

        /// <summary>
        /// Static, so one lock covers every parser instance; both XSeries.Filter calls in Parse run
        /// under it, so only one filter runs at a time in the process.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Built per instance: the literal STEMI target statements come first and the entries of
        /// StemiTargetStrings are appended after them, so the literal entries always hold the
        /// lowest indexes.
        /// </summary>
        private readonly List<string> AhaDictionary = new List<string>
        {
            "STEMI Target: Anterior Wall",
            "STEMI Target: Anterolateral Wall",
            "STEMI Target: Anteroseptal Wall",
            "STEMI Target: Inferior Wall",
            "STEMI Target: Inferolateral Wall",
            "STEMI Target: Inferoposterior Wall",
            "STEMI Target: Inferoseptal Wall",
            "STEMI Target: Left Atrium",
            "STEMI Target: Left Ventricle - Anterior",
            "STEMI Target: Left Ventricle - Inferior",
            "STEMI Target: Left Ventricle - Lateral",
            "STEMI Target: Right Atrium",
            "STEMI Target: Right Ventricle",
            "STEMI Target: Right Ventricle - Anterior",
            "STEMI Target: Right Ventricle - Inferior",
            "STEMI Target: Inferior Wall"
        }.Concat(StemiTargetStrings).ToList();

        private readonly List<string> AdditionalStatements = new List<string>
        {
            "",
            "",
            "",
            "",
            "",
            "",
            "",
            "",
            "",
            "",
            ""
        };

        private static readonly List<string> FieldApplications = new List<string>
        {
            "User 1",
            "LR",
            "SR"
        };

        /// <summary>
        /// Thirteen lead codes in a fixed sequence, where the position in the list is the lead's
        /// order: Lead1 is at index 0, V6 at 11 and V2R at 12.
        /// </summary>
        private static readonly List<short> LeadMapAecgOrder = new List<short>
        {
            (short)Hook.Lead.Lead1,
            (short)Hook.Lead.Lead2,
            (short)Hook.Lead.Lead3,
            (short)Hook.Lead.aVR,
            (short)Hook.Lead.aVL,
            (short)Hook.Lead.aVF,
            (short)Hook.Lead.V1,
            (short)Hook.Lead.V2,
            (short)Hook.Lead.V3,
            (short)Hook.Lead.V4,
            (short)Hook.Lead.V5,
            (short)Hook.Lead.V6,
            (short)Hook.Lead.V2R
        };

        /// <summary>
        /// Replaced with a new instance from Resolver at the start of every Parse call, so no value
        /// carries over between parses.
        /// </summary>
        private IAccuVentParser AccuMonitorParser;

        public VersatileXParser()
            : base()
        {
            // Every instance reports itself as the XSeries model unless a later step assigns Model
            // again.
            Model = DefibType.XSeries;
        }

        /// <summary>
        /// Writes one CRD file per Hook element of the source into the directory and returns their
        /// paths. A .crd is read directly, a .tdpx is first converted to a temporary CRD, and any
        /// other accepted extension is copied unchanged and returned as the only result. Path and
        /// extension checks run before the try block, so their exceptions reach the caller
        /// unwrapped. Any later exception is wrapped in ParserException.
        /// </summary>
        public string[] ImageToFiles(string crdPath, string directory)
        {
            DiagnosticsWriteLine("Entered with crdPath:{0}, directory:{1}", crdPath, directory);
            VerifyPath.File(crdPath, "Source file");
            VerifyPath.Directory(directory, "Destination directory");

            // The matched extension returned here picks the branch of the switch below; any
            // extension outside the three listed is rejected before anything is read.
            string inputType = VerifyPath.Extension(crdPath, new[] { ".crd", ".tdp", ".tdpx" }, "Source file");
            Cancelled = false;
            var results = new List<string>();
            // Collects intermediate files that the finally block deletes, whether the method
            // returns normally, returns early or throws.
            List<string> TemporaryFiles = new List<string>();

            try
            {
                RaiseImageToFilesProgressEvent(0);

                // If the file is new TDP or old TDP, translate to CRD.
                string inputFilePath;
                switch (inputType)
                {
                    case ".crd":
                        inputFilePath = crdPath;
                        break;
                    case ".tdpx":
                        // new TDP file.
                        XElement tdp = crdPath.ToXElementFromTDPFile();
                        // The extension is forced to .Crd because the rest of the method handles
                        // only CRD XML.
                        string newCrdPath = SafeFileOperations.GetTempFileNameWithExtension(".Crd"); //only a crd file will be parsed later
                        XmlHelper.WriteToFile(tdp, newCrdPath);
                        inputFilePath = newCrdPath;
                        TemporaryFiles.Add(newCrdPath);
                        break;
                    default:
                        // Only ".tdp" can reach this branch. The file is copied into the directory
                        // without splitting, and the finally block still runs, so progress still
                        // reaches 100.
                        string newFilePath = SafeFileOperations.SafeCopy(crdPath, crdPath, directory);
                        return new[] { newFilePath };
                }

                // Both branches that fall through set inputFilePath, so this check guards only
                // against an empty path.
                if (!string.IsNullOrEmpty(inputFilePath))
                {
                    // get the crd xml.
                    XElement xDoc = inputFilePath.ToXElement();

                    // A file that does not load, or whose root is not xml_doc, gives an empty
                    // array instead of an exception.
                    if (xDoc == null || xDoc.Name.LocalName != "xml_doc")
                    {
                        return results.ToArray();
                    }

                    int i = 0;
                    List<XElement> hookElements = xDoc.Elements("Hook").ToList();
                    foreach (XElement hook in hookElements)
                    {
                        // i is incremented after the percentage is computed, so with four hooks
                        // the reports are 0, 25, 50 and 75. Integer division truncates the values,
                        // and the final 100 comes from the finally block.
                        RaiseImageToFilesProgressEvent(i++ * 100 / hookElements.Count());
                        // create new xml record.
                        XElement element = new XElement("xml_doc", new object[] { hook, xDoc.Element("Events"), xDoc.Element("Markers"), xDoc.Element("Stethoscope") });

                        // if file HasAttributes (i.e. name="CrdData"), copy those into a new file.
                        if (xDoc.HasAttributes)
                        {
                            // Root attributes are copied onto every split document, so each output
                            // file keeps the same root attributes as the source.
                            foreach (var attrib in xDoc.Attributes())
                            {
                                element.Add(attrib);
                            }
                        }

                        string tempPath = SafeFileOperations.GetTempFileNameWithExtension(".Crd");
                        // Written as UTF-8 with an XML declaration and no indentation.
                        using (var writer = XmlWriter.Create(tempPath, new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = false, OmitXmlDeclaration = false }))
                        {
                            writer.WriteStartDocument();
                            element.WriteTo(writer);
                            writer.WriteEndDocument();
                        }

                        // i has already been incremented, so numbering starts at 1. For example,
                        // the second hook of "run.tdpx" becomes "run.tdpx (Rhythm 2).Crd", and the
                        // source extension stays in the name.
                        string pulselessFilename = string.Format("{0} (Rhythm {1}).Crd", Path.GetFileName(crdPath), i);
                        // The result list holds the path returned by SafeMove, not the temporary
                        // path.
                        results.Add(SafeFileOperations.SafeMove(tempPath, pulselessFilename, directory));
                    }
                }

                return results.ToArray();
            }
            catch (Exception ex)
            {
                throw new ParserException(Resources.ParseImageError, ex);
            }
            finally
            {
                TemporaryFiles.ForEach(SafeFileOperations.SilentDelete);
                RaiseImageToFilesProgressEvent(100);
            }
        }

        protected override String AudioFileExtension => ".aecg";

        /// <summary>
        /// True only when the root reported by the Reader is "Real" or "Real_550". Unlike
        /// ImageToFiles, this check also accepts .tdpx.zip.
        /// </summary>
        public override bool IsRealtimeFile(string filePath)
        {
            DiagnosticsWriteLine("Entered with filePath:{0}", filePath);
            VerifyPath.File(filePath, "Source file");
            VerifyPath.Extension(filePath, new[] { ".crd", ".tdp", ".tdpx", ".tdpx.zip" }, "Source file");
            using (var reader = Reader.Create(filePath, false))
            {
                return reader.Root == "Real" ||
                       reader.Root == "Real_550";
            }
        }

        /// <summary>
        /// Fills parseResults from the file or from a byte range of it. It reads objects ahead
        /// until a start time is found, parses every object in order, and then fills empty patient
        /// fields from 12-lead data. After that it tidies lead and system events, runs the CPR and
        /// impedance filters, sorts the lists, sets the length and reclassifies ResQPump
        /// compressions.
        /// </summary>
        public override void Parse(string filePath, long dataStart, long dataLength, ref ParseResults parseResults)
        {
            DiagnosticsWriteLine("Entered with filePath:{0}, dataStart:{1}, dataLength:{2}", filePath, dataStart, dataLength);
            VerifyPath.File(filePath, "Source file");
            VerifyPath.Extension(filePath, new[] { ".crd", ".tdp", ".tdpx.zip", ".xml", ".json" }, "Source file");
            Cancelled = false;
            string file = filePath;
            var temporaryFiles = new List<string>();

            AccuMonitorParser = Resolver.CreateInstance<IAccuVentParser>();

            // A non-zero dataStart copies only dataLength bytes from that offset into a temporary
            // file that is parsed instead. With dataStart 0, the whole file is parsed and
            // dataLength is ignored.
            if (dataStart != 0)
            {
                file = SafeFileOperations.SafeCopyPartial(filePath, Path.GetFileName(filePath), SafeFileOperations.DefaultTempFolder, dataStart, dataLength);
                temporaryFiles.Add(file);
            }

            try
            {
                Cancelled = false;
                RaiseParseProgressEvent(0);
                // The Hook entry of InternalData is read right after these calls, so they must run
                // first.
                InitializeParseResults(parseResults);
                DiagnosticsInitialize(parseResults);

                //Hook-Specific Internal Data
                var hookInternalData = parseResults.InternalData[ParseResultsInternalDataKeys.Hook] as VersatileXParser.InternalData;
                using (Reader reader = Reader.Create(file, false))
                {
                    // Objects read while searching for the start time are held here so that none
                    // are lost; the main loop parses them in the order they were read, before any
                    // newer ones.
                    var pendingObjects = new Queue<object>();
                    DateTime? recordStartTime = null;
                    switch (reader.Root)
                    {
                        // Hook files use relative time. Reading stops at the first object that has
                        // a Recorded entry. That object's Date_Time block sets the start time and
                        // is passed to ParseObject at once with the extra true argument, ahead of
                        // the queued objects.
                        case "Hook":
                            {
                                hookInternalData.UseAbsoluteTime = false;
                                while (!Cancelled && !recordStartTime.HasValue)
                                {
                                    var rootObj = reader.Read() as ReaderObject;
                                    if (rootObj == null)
                                    {
                                        break;
                                    }
                                    pendingObjects.Enqueue(rootObj);

                                    if (rootObj != null && rootObj.ContainsKey("Recorded"))
                                    {
                                        var spo = rootObj.ValueObject("Recorded").ValueObject("Date_Time");
                                        recordStartTime = ParseDateTime(spo.Value<string>("SystemTime", false));
                                        ParseObject(spo, parseResults, true);
                                    }
                                }
                            }
                            break;
                        // Realtime files use absolute time, and the start is the system time minus
                        // tzOffset seconds. For example, 10:00 with tzOffset 3600 gives 09:00.
                        case "Real":
                            {
                                hookInternalData.UseAbsoluteTime = true;
                                while (!Cancelled && !recordStartTime.HasValue)
                                {
                                    var rootObj = reader.Read() as ReaderObject;
                                    if (rootObj == null)
                                    {
                                        break;
                                    }
                                    pendingObjects.Enqueue(rootObj);
                                    if (rootObj != null && rootObj.ContainsKey("Recorded"))
                                    {
                                        var spo = rootObj.ValueObject("Recorded").ValueObject("Date_Time");

                                        DateTime recorded = ParseDateTime(spo.Value<string>("SystemTime", false));
                                        TimeSpan offset = TimeSpan.FromSeconds(spo.Value<int>("tzOffset", false));

                                        recordStartTime = recorded - offset;
                                    }
                                }
                            }
                            break;
                        // Any other root is checked only in its first object. If that object's
                        // first value has no Date_Time, the start time stays unset and
                        // DefibConfig.Recorded is not assigned. A null object is still queued, and
                        // the main loop skips it.
                        default:
                            {
                                hookInternalData.UseAbsoluteTime = true;
                                var spo = reader.Read() as ReaderObject;
                                pendingObjects.Enqueue(spo);
                                if (spo != null)
                                {
                                    var spoValue = spo.Values.First() as ReaderObject;
                                    if (spoValue != null && spoValue.ContainsKey("Date_Time"))
                                    {
                                        recordStartTime = ParseDateTime(spoValue.ValueObject("Date_Time").Value<string>("SystemTime", false));
                                    }
                                }
                            }
                            break;
                    }

                    if (recordStartTime.HasValue)
                    {
                        parseResults.DefibConfig.Recorded = recordStartTime.Value;
                    }

                    var stream = reader.Input as StreamReader;
                    int progress = 0;
                    // Each pass parses one queued object and reads one more, so queued objects
                    // keep read order. The loop ends when the reader returns null and the queue is
                    // empty, or when Cancelled is set.
                    while (!Cancelled && pendingObjects.Any())
                    {
                        var obj = pendingObjects.Dequeue() as ReaderObject;
                        if (obj != null)
                        {
                            // The first key of the object names its block for diagnostics.
                            var kvpObj = obj.First();
                            string root = kvpObj.Key;
                            DiagnosticsDataBlockEncountered(root, reader.Position, parseResults);

                            ParseObject(obj, parseResults);
                        }

                        var next = reader.Read();
                        if (next != null)
                        {
                            pendingObjects.Enqueue(next);
                        }

                        // Progress is reported only while the last value is at most 90, and only
                        // when the input is a StreamReader. For example, 4,500 of 10,000 bytes
                        // gives 45. BaseStream.Position counts bytes the StreamReader has already
                        // buffered, so the figure can run ahead of parsing.
                        if (stream != null && progress <= 90)
                        {
                            int newProgress = (int)(((double)stream.BaseStream.Position / stream.BaseStream.Length) * 100);
                            if (progress != newProgress)
                            {
                                progress = newProgress;
                                RaiseParseProgressEvent(newProgress);
                            }
                        }
                    }
                }

                // if hook data didn't contain patient name/mrn, move 12-lead name/mrn to defib header lead
                if (string.IsNullOrEmpty(parseResults.PatientIdentifier))
                {
                    // Each field is taken from the 12-lead data only when the hook data left it
                    // empty, so hook values always win.
                    parseResults.PatientIdentifier = hookInternalData.TwelveLeadPatientIdentifier;
                }
                if (string.IsNullOrEmpty(parseResults.RunNumber))
                {
                    parseResults.RunNumber = hookInternalData.TwelveLeadPatientIdentifier;
                }
                if (string.IsNullOrEmpty(parseResults.FirstName))
                {
                    parseResults.FirstName = hookInternalData.TwelveLeadPatientFirstName;
                }
                if (string.IsNullOrEmpty(parseResults.LastName))
                {
                    parseResults.LastName = hookInternalData.TwelveLeadPatientLastName;
                }
                if (string.IsNullOrEmpty(parseResults.MiddleName))
                {
                    parseResults.MiddleName = hookInternalData.TwelveLeadPatientMiddleName;
                }

                // Gender is replaced only while it is still Unknown.
                if (parseResults.Gender == TwelveLeadGender.Unknown)
                {
                    parseResults.Gender = hookInternalData.TwelveLeadPatientGender;
                }

                if (parseResults.Events != null)
                {
                    //if there is no system event, add one in manual start
                    if (!parseResults.Events.Any(x => x is IEventSystemMode mode && mode.Mode == SystemMode.ManualMode))
                    {
                        parseResults.Events.Add(new EventSystemMode(0, 0, SystemMode.ManualMode));
                    }

                    // Consecutive entries with the same lead are collapsed, and the first entry is
                    // only the baseline. For example, leads [I, I, II, II, I] add the third entry
                    // (II) and the fifth (I).
                    if (hookInternalData.LeadChanges.Any())
                    {
                        //add first lead change as there is no lead off event for first lead mode. If didn't add lead mode event for the first timestamp, then lead 1 lead mode will getnt set on first record 
                        IEventLead lastLeadChange = hookInternalData.LeadChanges.First();
                        foreach (IEventLead leadChangeObject in hookInternalData.LeadChanges)
                        {
                            if (leadChangeObject.Lead != lastLeadChange.Lead)
                            {
                                AddEvent(parseResults, leadChangeObject);
                                lastLeadChange = leadChangeObject;
                            }
                        }
                    }
                }

                if (parseResults.DefibConfig.Model == DefibType.M2)
                {
                    //m2 parser will always create Cpr Samples & Compressions, so clear out these samples as we will recreate them from edrvitalmetronome
                    hookInternalData.RawCprSamples.Clear();
                }

                // XSeries Post-Processing.
                if (hookInternalData.RawCprSamples != null && hookInternalData.RawCprSamples.Any())
                {
                    var cprSamplesArray = hookInternalData.RawCprSamples.ToArray();

                    EcgSample[] ecgSamplesArray = null;
                    if (parseResults.Ecg != null)
                    {
                        // Each ECG sample is cast to DataSampleEcg and converted to the
                        // post-processing type; without ECG, null is passed to the filter.
                        ecgSamplesArray = parseResults.Ecg.Cast<DataSampleEcg>().ToList().ConvertAll(item => (EcgSample)item).ToArray();
                    }
                    var cprSignalCompressions = new List<Compression>();
                    var nonCprPeriods = new List<TimePeriod>();

                    lock (Lock)
                    {
                        try
                        {
                            XSeries.Filter(hookInternalData.CprPlus1G, hookInternalData.CprMinus1G, hookInternalData.CprSampleRate, default(CprMode), ref cprSamplesArray, ref ecgSamplesArray, ref cprSignalCompressions, ref nonCprPeriods);
                        }
                        catch (Exception ex)
                        {
                            var msg = string.Format("CPR post-processing error: {0}", ex);
                            RaiseLogInfoEvent(msg, LogLevel.Info);
                            DiagnosticsWriteLine(msg);
                        }
                    }

                    if (Diagnostics)
                    {
                        cprSamplesArray.ToList().ForEach(WriteSampleDiagnostics);
                    }

                    if (parseResults.Cpr != null)
                    {
                        parseResults.Cpr.AddRange(Array.ConvertAll(cprSamplesArray, item => (DataSampleCpr)item));
                    }

                    // Compressions detected from the CPR signal are added only when the
                    // defib-based compressions are not in use.
                    if (parseResults.Vitals != null && !hookInternalData.UseDefibBasedCompressions)
                    {
                        parseResults.Vitals.AddRange(cprSignalCompressions.ConvertAll(item => (VitalCprCompression)item));
                    }

                    // FilteredEcg is replaced only when the list exists and is still empty, so
                    // filtered samples that are already present are kept.
                    if (parseResults.FilteredEcg != null && !parseResults.FilteredEcg.Any())
                    {
                        parseResults.FilteredEcg = Array.ConvertAll(ecgSamplesArray, item => (DataSampleEcg)item)
                                                .Cast<IDataSample>()
                                                .ToList();
                    }
                }

                // The impedance path works like the CPR path: filter under the lock, log any
                // failure, then append samples and ventilations to whichever result lists are not
                // null.
                if (hookInternalData.RawImpedanceSamples != null && hookInternalData.RawImpedanceSamples.Any())
                {
                    var rawImpedanceSamplesArray = hookInternalData.RawImpedanceSamples.ToArray();
                    var respVentilations = new List<PostProcessingVentilation>();

                    lock (Lock)
                    {
                        try
                        {
                            XSeries.Filter(ref rawImpedanceSamplesArray, ref respVentilations);
                        }
                        catch (Exception ex)
                        {
                            var msg = string.Format("Impedance post-processing error: {0}", ex);
                            RaiseLogInfoEvent(msg, LogLevel.Info);
                            DiagnosticsWriteLine(msg);
                        }
                    }

                    if (Diagnostics)
                    {
                        rawImpedanceSamplesArray.ToList().ForEach(WriteSampleDiagnostics);
                    }

                    parseResults.Impedance?.AddRange(Array.ConvertAll(rawImpedanceSamplesArray, item => (DataSampleImpedance)item));
                    parseResults.ImpedanceVentilations?.AddRange(respVentilations.Select(x => (Ventilation)x));
                }

                // Times FixVitals, the NIBP event generation and the sorting, for the diagnostics
                // line below.
                var watch = new Stopwatch();
                watch.Start();

                if ((parseResults.Vitals != null) && parseResults.Vitals.Any())
                {
                    parseResults.FixVitals();
                }

                // Nibp: generates the inverse events for the beginning and end of nibp cuff inflation
                parseResults.Events = AddNibpVitalAsEvent(parseResults.Events, parseResults.Vitals)?.ToList();

                if (parseResults.Trends != null && parseResults.Trends.Any())
                {
                    // Trends are de-duplicated before sorting, and the other lists are only
                    // sorted. A stable sort keeps entries with equal keys in insertion order.
                    parseResults.Trends = parseResults.Trends.Distinct().ToStableSortedList();
                }
                if (parseResults.Ecg != null && parseResults.Ecg.Any())
                {
                    parseResults.Ecg = parseResults.Ecg.ToStableSortedList();
                }
                if (parseResults.Etco2Ventilations != null && parseResults.Etco2Ventilations.Any())
                {
                    parseResults.Etco2Ventilations = parseResults.Etco2Ventilations.ToStableSortedList();
                }
                if (parseResults.ImpedanceVentilations != null && parseResults.ImpedanceVentilations.Any())
                {
                    parseResults.ImpedanceVentilations = parseResults.ImpedanceVentilations.ToStableSortedList();
                }
                if (parseResults.ImpedanceRespirationVentilations != null && parseResults.ImpedanceRespirationVentilations.Any())
                {
                    parseResults.ImpedanceRespirationVentilations = parseResults.ImpedanceRespirationVentilations.ToStableSortedList();
                }

                watch.Stop();
                DiagnosticsWriteLine("Sorted Trends, Ecg, Ventilations, and ImpVentilations List Elements of parseResults (ms): {0}", watch.ElapsedMilliseconds);

                // set recording length from the results if legacy header lead does not contain value
                if (parseResults.DefibConfig.Length <= 0)
                {
                    parseResults.DefibConfig.Length = (int)Math.Floor(parseResults.ElapsedTime.TotalSeconds);
                }

                // This step reads the Hook entry of InternalData, so it has to run before the
                // finally block clears it.
                ResolveDefibVitalTrendResultQueue(parseResults);
                DiagnosticsWriteSummary(parseResults);
            }
            finally
            {
                // Runs even on exceptions. The internal data is cleared, and the partial copy is
                // deleted with File.Delete, which can throw, unlike the silent delete in
                // ImageToFiles. The final progress of 100 is skipped when the parse was cancelled.
                parseResults.InternalData.Clear();
                temporaryFiles.ForEach(File.Delete);
                if (!Cancelled)
                {
                    RaiseParseProgressEvent(100);
                }
            }
        }

        /// <summary>
        /// Resets every ResQPump compression to Manual, then marks as ResQPump the Manual
        /// compressions whose time falls between the ResQPump start and stop, both ends inclusive.
        /// With a start of 60 s and a stop of 120 s, a compression at 120 s becomes ResQPump and
        /// one at 121 s stays Manual. Other compression types are never changed.
        /// </summary>
        private void ResolveDefibVitalTrendResultQueue(ParseResults results)
        {
            if (results.Vitals == null)
            {
                return;
            }

            //change all resqpump compressions to manual compressions to be reassigned after
            foreach (var entry in results.Vitals)
            {
                if (entry is VitalCprCompression compression)
                {
                    if (compression.CompressionType == CompressionType.ResQPump)
                    {
                        compression.CompressionType = CompressionType.Manual;
                    }
                }
            }


            // find compressions between (inclusive) ResqPump flags, converting type as appropriate
            var baseData = results.InternalData[ParseResultsInternalDataKeys.Hook] as VersatileXParser.InternalData;

            //if neither resqpump state/mode events exist, return
            if (!baseData.ResQPumpStart.HasValue && !baseData.ResQPumpStop.HasValue)
            {
                return;
            }

            // With only a stop time, the method ends after the reset above, so every former
            // ResQPump compression stays Manual.
            if (!baseData.ResQPumpStart.HasValue)
            {
                return;
            }

            //if there is a resqpump start event, then set the resqpump stop event to the max time. This means that all compressions will be set with manual= mode and resqpump=state. 
            if (baseData.ResQPumpStart.HasValue && !baseData.ResQPumpStop.HasValue)
            {
                // This writes MaxValue into the shared internal data, so every compression from
                // the start time onward is reclassified.
                baseData.ResQPumpStop = TimeSpan.MaxValue;
            }


            foreach (var entry in results.Vitals)
            {
                if (entry is VitalCprCompression compression)
                {
                    if ((compression.AsTimeSpan >= baseData.ResQPumpStart.Value) &&
                        (compression.AsTimeSpan <= baseData.ResQPumpStop.Value))
                    {
                        if (compression.CompressionType == CompressionType.Manual)
                        {
                            compression.CompressionType = CompressionType.ResQPump;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Chooses the anonymizer from the first decoded character: '{' goes to the JSON routine,
        /// '&lt;' to the XML routine, and anything else to the base class. Empty input returns
        /// without writing to output.
        /// </summary>
        public override void Anonymize(Stream input, Stream output)
        {
            DiagnosticsWriteLine("Entered");

            bool jsonFormat = false;
            bool xmlFormat = false; // so-called hook1.2 format

            var sr = new StreamReader(input);

            // StreamReader skips a byte order mark, so a BOM before '{' or '<' does not change the
            // choice.
            int ch = sr.Read();
            if (ch == -1)
                return;

            switch ((char)ch)
            {
                case '{':
                    jsonFormat = true;
                    break;
                case '<':
                    xmlFormat = true;
                    break;
                default: break;
            }

            // The reader may have buffered well past the first character, so the base stream is
            // rewound and passed on directly. This requires a seekable input stream.
            sr.BaseStream.Seek(0, SeekOrigin.Begin);

            if (jsonFormat)
            {
                AnonymizeJson(sr.BaseStream, output);
            }
            else if (xmlFormat)
            {
                AnonymizeXml(sr.BaseStream, output);
            }
            else
            {
                base.Anonymize(sr.BaseStream, output);
            }
        }


    }
}
