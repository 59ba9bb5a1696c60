/*
 * Loads a defibrillator case from a zol file into an in-memory model, lets callers edit it, and
 * writes the editable parts back. Load first builds the patient, incident, CPR, review,
 * annotation, HIPAA and defib objects from the file. When the file holds defib sectors, it then
 * runs a parser chosen by ParserFactory, which fills the ParseResults object behind most data
 * properties. Progress is reported as four equal quarters through LoadProgress, and Cancel stops
 * Load between stages. The recorded start time comes from the incident date and time and, for some
 * models, is pushed into the defib configuration. Save writes the sync deltas into the info XML
 * and asks each sub-object to save itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// Events, ToEventAnnotation and the recorded-time methods read Incident, Defib and DefibConfig
    /// directly, so these must be set, normally by Load, before those members are used.
    /// </summary>
    public class Case : ICase
    {
        /// <summary>
        /// Set by Cancel and cleared at the start of Load; Load checks it between stages, and
        /// neither OnProgress overload reports anything while it is set.
        /// </summary>
        bool canceled;
        /// <summary>
        /// Backs Snapshots, DefibConfig, Events, Vitals, Trends and every DataSamples property, so
        /// replacing this object in Load or UpdateStartTimeWithAdjustedPowerOnTime swaps all of
        /// them at once and drops values set through them earlier.
        /// </summary>
        ParseResults parseResults = new ParseResults();
        /// <summary>
        /// Created in Load only when the file has defib sectors; Cancel forwards to it when
        /// present.
        /// </summary>
        IDefibParser parser;
        string zolFilePath;
        /// <summary>
        /// Assigned only inside the AdjustedPowerOnTime setter, so every change to it also runs
        /// that setter's copies into Incident and DefibConfig.
        /// </summary>
        DateTime? adjustedPowerOnTime;
        /// <summary>
        /// Passed to each ZolParser that Load and Save create; the TempFolder setter validates a
        /// replacement.
        /// </summary>
        string tempFolder = SafeFileOperations.DefaultTempFolder;
        IDefib defib;
        IAnnotations annotations;
        IHipaaEvents hipaaEvents;
        IPatient patient;
        IIncident incident;
        string audioFilePath;
        /// <summary>
        /// This and the next field are round-tripped through the Backups/CodeWriter element of the
        /// info XML by FromXml and ToXml.
        /// </summary>
        int codeWriterTimeSyncDeltaInSeconds;
        int defibTimeSyncDeltaInSeconds;
        ICprDetails cprDetails;
        ICaseReviewDetails caseReviewDetails;

        public Case()
        {
        }

        public event Progress LoadProgress;

        /// <summary>
        /// Load clears the flag on entry, so a Cancel made before Load starts does not affect it; a
        /// Cancel during Load takes effect at the next check and leaves the case partly populated.
        /// </summary>
        public void Cancel()
        {
            canceled = true;
            if (parser != null)
                parser.Cancel();
        }

        /// <summary>
        /// Available snapshot list
        /// </summary>
        public List<ISnapshot> Snapshots
        {
            // Held in parseResults, so it is replaced together with the other results when an
            // extended parser runs.
            get { return parseResults.Snapshots; }
            set { parseResults.Snapshots = value; }
        }

        public void Load(string zolFilePath, string audioFileTarget)
        {
            canceled = false;
            // Keeps the path returned by VerifyPath.File; the sub-objects and the parser below all
            // read this stored value.
            this.zolFilePath = VerifyPath.File(zolFilePath, "zolFilePath");

            if (!string.IsNullOrEmpty(audioFileTarget))
            {
                // Only the parent directory is checked, because the audio file is a target to be
                // written; an empty target leaves AudioFilePath unchanged.
                VerifyPath.ParentDirectory(audioFileTarget, "audioFileTarget");
                AudioFilePath = audioFileTarget;
            }

            var progress = 0;
            if (canceled)
            {
                return;
            }

            // Progress is split into four quarters worth 25 each; the three increments below raise
            // the base to 3, so the parser's own 0–100 progress maps onto 75–100.
            OnProgress(progress, 4, 0);

            // Get general data
            var zol = new ZolParser(this.zolFilePath, tempFolder);
            // Reads the time sync deltas from the info XML; XElement.Parse throws if the info
            // string is empty or malformed.
            FromXml(XElement.Parse(zol.Info));
            Patient = new Patient(this.zolFilePath);
            Incident = new Incident(this.zolFilePath);
            CprDetails = new CprDetails(this.zolFilePath);
            CaseReviewDetails = new CaseReviewDetails(this.zolFilePath);

            if (canceled)
            {
                return;
            }

            OnProgress(++progress, 4, 0);

            Annotations = new Annotations(this.zolFilePath);

            if (canceled)
            {
                return;
            }

            OnProgress(++progress, 4, 0);

            HipaaEvents = new HipaaEvents(this.zolFilePath);

            if (canceled)
            {
                return;
            }

            // Its Model later decides whether the recorded time is copied into DefibConfig.
            Defib = new Defib(this.zolFilePath);

            OnProgress(++progress, 4, 0);

            var zolParser = new ZolParser(this.zolFilePath, tempFolder);

            // Get defib data
            var startSector = 0;
            var numberOfSectors = 0;
            // Fills in where the defib recording starts and how many sectors it has; a count of
            // zero skips all parsing, leaving the results object as it was.
            zolParser.GetDefibData(ref startSector, ref numberOfSectors);

            if (canceled)
            {
                return;
            }

            // Pull missing data info from zol file
            if (numberOfSectors > 0)
            {
                IParserFactory factory = new ParserFactory();
                // The factory picks a parser for the data at startSector; the branches below
                // handle parsers that can or cannot fill ParseResults in a single pass.
                parser = factory.CreateParser(this.zolFilePath, startSector);

                if (parser is IDefibParserExtended)
                {
                    if (canceled)
                    {
                        return;
                    }

                    // In the case of an IDefibParserExtended we will parse all data at once and populate the parseResults
                    // appropriately. afterwards we will pull it out of there and blow it into our model as per
                    // usual.
                    parseResults = ParseResults.All;
                    parseResults.AudioFileTarget = AudioFilePath;
                    var extParser = parser as IDefibParserExtended;
                    // The lambda captures progress, which is 3 by now, so p = 40 reports 3 × 25 +
                    // 0.4 × 25 = 85.
                    extParser.ParseProgress += p => OnProgress(progress, 4, p);
                    extParser.Parse(this.zolFilePath, (long)startSector, numberOfSectors, ref parseResults);

                    // Take the audio file path from the parse results
                    AudioFilePath = parseResults.AudioFileTarget;

                    // Detected ventilations are added only while the matching Parsed flag is
                    // false; the flag is then set true even when none were found, so the same
                    // CprDetails never receives them twice.
                    if (!CprDetails.Etco2VentilationsParsed && parseResults.Etco2Ventilations.IsNotNullOrEmpty())
                    {
                        var ventilations = parseResults.Etco2Ventilations;
                        CprDetails.Etco2Ventilations.AddRange(ventilations
                            .Select(v => new Ventilation
                            {
                                DataOrigin = DataOrigin.Detected,
                                Elapsed = v.AsTimeSpan,
                                Valid = true
                            }));
                    }
                    CprDetails.Etco2VentilationsParsed = true;

                    if (!CprDetails.EcgImpedanceVentilationsParsed && parseResults.ImpedanceRespirationVentilations.IsNotNullOrEmpty())
                    {
                        var ventilations = parseResults.ImpedanceRespirationVentilations;
                        CprDetails.EcgImpedanceVentilations.AddRange(ventilations.Select(v => new Ventilation
                        {
                            DataOrigin = DataOrigin.Detected,
                            Elapsed = v.AsTimeSpan,
                            Valid = true
                        }));
                    }
                    CprDetails.EcgImpedanceVentilationsParsed = true;

                    if (!CprDetails.PadsImpedanceVentilationsParsed && parseResults.ImpedanceVentilations.IsNotNullOrEmpty())
                    {
                        var ventilations = parseResults.ImpedanceVentilations;
                        CprDetails.PadsImpedanceVentilations.AddRange(ventilations.Select(v => new Ventilation
                        {
                            DataOrigin = DataOrigin.Detected,
                            Elapsed = v.AsTimeSpan,
                            Valid = true
                        }));
                    }
                    CprDetails.PadsImpedanceVentilationsParsed = true;

                    // Values already stored in the incident and patient records win; parse results
                    // only fill fields that are empty.
                    if (string.IsNullOrEmpty(RunNumber))
                    {
                        RunNumber = parseResults.RunNumber;
                    }
                    if (string.IsNullOrEmpty(Patient.Identifier))
                    {
                        Patient.Identifier = parseResults.PatientIdentifier;
                    }
                    if (string.IsNullOrEmpty(Patient.FirstName))
                    {
                        Patient.FirstName = parseResults.FirstName;
                    }
                    if (string.IsNullOrEmpty(Patient.LastName))
                    {
                        Patient.LastName = parseResults.LastName;
                    }
                    if (string.IsNullOrEmpty(Patient.Middle))
                    {
                        Patient.Middle = parseResults.MiddleName;
                    }
                    // Only Male and Female map across; any other parser gender leaves Gender as
                    // Unknown.
                    if (Patient.Gender == GenderType.Unknown)
                    {
                        switch (parseResults.Gender)
                        {
                            case TwelveLeadGender.Male:
                                Patient.Gender = GenderType.Male;
                                break;

                            case TwelveLeadGender.Female:
                                Patient.Gender = GenderType.Female;
                                break;
                        }
                    }
                }
                else
                {
                    parser.ParseCaseProgress += p => OnProgress(progress, 4, p);
                    IDefibConfig defibConfig;
                    string runNumber;
                    string crc;
                    string info;
                    IEvent[] events;
                    IVital[] vitals;
                    // Parsers without the extended interface split the work into ParseCase and
                    // ParseWaveforms. The second call overwrites defibConfig, so the waveform pass
                    // supplies the configuration kept, and its waveforms become the primary ECG
                    // only.
                    parser.ParseCase(this.zolFilePath, startSector, numberOfSectors, out defibConfig, out runNumber, out crc, out info, out events, out vitals);
                    parser.ParseCaseProgress -= OnProgress;

                    parser.ParseWaveformsProgress += p => OnProgress(progress, 4, p);
                    string waveformsRunNumber;
                    IEcgData[] waveforms;
                    parser.ParseWaveforms(this.zolFilePath, startSector, numberOfSectors, out defibConfig, out waveforms, out waveformsRunNumber);
                    parser.ParseWaveformsProgress -= OnProgress;

                    DefibConfig = defibConfig;
                    RunNumber = runNumber;
                    // The arrays are turned into lists stored in parseResults; Events here writes
                    // only the device events, not annotations.
                    Events = events.ToList();
                    Vitals = vitals.ToList();
                    DataSamplesEcg = waveforms.Cast<IDataSample>().ToList();
                }
            }
            // Derives AdjustedPowerOnTime from the incident date and time; its setter copies the
            // result into the incident and, for the three listed models, into DefibConfig.
            UpdateDefibConfigRecordedAdjusted();
            // For these models the recorded date and time in DefibConfig are set from the adjusted
            // time, and DefibConfig must be non-null for that.
            if (Defib.Model == DefibType.PrimeSync || Defib.Model == DefibType.PrimeSyncProto || Defib.Model == DefibType.XSeries)
            {
                if (AdjustedPowerOnTime.HasValue)
                {
                    if (AdjustedPowerOnTime.HasValue && DefibConfig != null)
                    {
                        UpdateDefibConfigRecorded(AdjustedPowerOnTime.Value);
                    }
                }
            }

            // progress is still 3 here, so this reports 75 + 25 = 100.
            OnProgress(progress, 4, 100);
        }

        /// <summary>
        /// Joins Incident.Date (yyyyMMdd) and Incident.Time (HH:mm:ss) with a space and parses the
        /// result exactly with the invariant culture. If both are empty the string is a single
        /// space and is skipped. A string that fails to parse leaves AdjustedPowerOnTime unchanged,
        /// and Incident must be non-null.
        /// </summary>
        internal void UpdateDefibConfigRecordedAdjusted()
        {
            const string format = "yyyyMMdd HH:mm:ss";
            var powerOnTimeString = Incident.Date + " " + Incident.Time;
            if (!string.IsNullOrWhiteSpace(powerOnTimeString))
            {
                try
                {
                    AdjustedPowerOnTime = DateTime.ParseExact(powerOnTimeString, format, CultureInfo.InvariantCulture);
                }
                catch { }  // eat it
            }
        }

        /// <summary>
        /// Writes the date as yyyyMMdd and the time as HH:mm:ss into parseResults.DefibConfig,
        /// which must be non-null.
        /// </summary>
        internal void UpdateDefibConfigRecorded(DateTime recordedDateTime)
        {
            parseResults.DefibConfig.Date = recordedDateTime.ToString("yyyyMMdd");
            parseResults.DefibConfig.Time = recordedDateTime.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Writes to the given file, which need not be the one loaded. The info XML is read first,
        /// so ToXml replaces only the sync entries and keeps everything else; an empty info string
        /// starts from a bare root element.
        /// </summary>
        public virtual void Save(string zolFilePath)
        {
            VerifyPath.File(zolFilePath, "zolFilePath");

            var zol = new ZolParser(zolFilePath, tempFolder);
            var info = string.IsNullOrEmpty(zol.Info) ? new XElement("root") : XElement.Parse(zol.Info);

            ToXml(info);
            // Hands the updated XML back to the ZolParser through its Info property.
            zol.Info = info.ToString();

            // Save data
            if (Patient != null)
            {
                Patient.Save(zolFilePath);
            }
            if (Incident != null)
            {
                Incident.Save(zolFilePath);
            }
            if (Annotations != null)
            {
                Annotations.Save(zolFilePath);
            }
            if (HipaaEvents != null)
            {
                HipaaEvents.Save(zolFilePath);
            }
            if (CprDetails != null)
            {
                CprDetails.Save(zolFilePath);
            }
            if (CaseReviewDetails != null)
            {
                CaseReviewDetails.Save(zolFilePath);
            }
        }

        /// <summary>
        /// Setting a value stores it and copies it as yyyyMMdd and HH:mm:ss strings into the
        /// incident, when Incident is the concrete Incident type. For PrimeSync, PrimeSyncProto and
        /// XSeries devices it also copies them into DefibConfig, so Defib must be set first because
        /// its Model is read. Clearing the value blanks the incident's recorded values and restores
        /// DefibConfig's date and time from its Recorded value, ignoring any exception this throws.
        /// </summary>
        public DateTime? AdjustedPowerOnTime
        {
            get
            {
                return adjustedPowerOnTime;
            }
            set
            {
                adjustedPowerOnTime = value;
                if (value.HasValue)
                {
                    (Incident as Incident)?.SetRecordedDateTimeValues(value.Value.ToString("yyyyMMdd"), value.Value.ToString("HH:mm:ss"));
                    if (Defib.Model == DefibType.PrimeSync || Defib.Model == DefibType.PrimeSyncProto || Defib.Model == DefibType.XSeries)
                    {
                        UpdateDefibConfigRecorded(value.Value);
                    }
                }
                else
                {
                    (Incident as Incident)?.SetRecordedDateTimeValues(string.Empty, string.Empty);
                    if (parseResults != null)
                    {
                        try
                        {
                            UpdateDefibConfigRecorded(parseResults.DefibConfig.Recorded);
                        }
                        catch { }
                    }
                }
            }
        }

        public IDefib Defib
        {
            get { return defib; }
            set { defib = value; }
        }

        public IDefibConfig DefibConfig
        {
            get { return parseResults.DefibConfig; }
            set { parseResults.DefibConfig = value; }
        }

        public IAnnotations Annotations
        {
            get { return annotations; }
            private set { annotations = value; }
        }

        public IHipaaEvents HipaaEvents
        {
            get { return hipaaEvents; }
            private set { hipaaEvents = value; }
        }

        public IPatient Patient
        {
            get { return patient; }
            set { patient = value; }
        }

        public IIncident Incident
        {
            get { return incident; }
            set { incident = value; }
        }

        /// <summary>
        /// Merges the device events from parseResults with annotations converted to
        /// EventAnnotation, sizing the list up front from both counts. Device events are added
        /// first, and a non-empty list is then ordered with ToStableSortedList. The setter replaces
        /// only the device events, so a later get still includes the annotations.
        /// </summary>
        public List<IEvent> Events
        {
            get
            {
                // Gather events
                var totalSize = 0;

                var defibEvents = parseResults != null && parseResults.Events != null;
                var annotations = Annotations != null && Annotations.Items != null;
                if (defibEvents)
                {
                    totalSize += parseResults.Events.Count;
                }
                if (annotations)
                {
                    totalSize += Annotations.Items.Count();
                }
                var events = new List<IEvent>(totalSize);
                if (defibEvents)
                {
                    events.AddRange(parseResults.Events);
                }
                if (annotations)
                {
                    // Each annotation's offset from DefibConfig.Recorded is split into whole
                    // seconds and a millisecond part; 90.25 s gives 90 and 250.
                    events.AddRange(Annotations.Items.Select(ToEventAnnotation).Select(e =>
                        new RALBEREN.EvmeFen.Parser.EventAnnotation((int)e.Item2.TotalSeconds, e.Item2.Milliseconds, e.Item1.Title, e.Item1.Text)));
                }

                return !events.IsNotNullOrEmpty() ? events : events.ToStableSortedList();
            }
            set { parseResults.Events = value; }
        }

        public List<IVital> Vitals
        {
            get { return parseResults.Vitals; }
            set { parseResults.Vitals = value; }
        }

        public List<IDataSample> DataSamplesEcg
        {
            get { return parseResults.Ecg; }
            set { parseResults.Ecg = value; }
        }

        public List<IDataSample> DataSamplesEcg2
        {
            get { return parseResults.Ecg2; }
            set { parseResults.Ecg2 = value; }
        }

        public List<IDataSample> DataSamplesEcg3
        {
            get { return parseResults.Ecg3; }
            set { parseResults.Ecg3 = value; }
        }

        public List<IDataSample> DataSamplesEcg4
        {
            get { return parseResults.Ecg4; }
            set { parseResults.Ecg4 = value; }
        }

        public List<IDataSample> DataSamplesEtco2
        {
            get { return parseResults.Etco2; }
            set { parseResults.Etco2 = value; }
        }

        public List<IDataSample> DataSamplesSpo2
        {
            get { return parseResults.Spo2; }
            set { parseResults.Spo2 = value; }
        }

        /// <summary>
        /// Reading with no Incident gives null; setting with no Incident first creates an empty
        /// Incident so the value is kept.
        /// </summary>
        public string RunNumber
        {
            get { return Incident == null ? null : Incident.RunNumber; }
            set
            {
                if (Incident == null)
                {
                    Incident = new Incident();
                }
                Incident.RunNumber = value;
            }
        }

        public string AudioFilePath
        {
            get { return audioFilePath; }
            private set { audioFilePath = value; }
        }

        public string TempFolder
        {
            get { return tempFolder; }
            // The folder is checked by VerifyPath.Directory before it is stored; ZolParser
            // instances created afterwards use it.
            set { tempFolder = RALBEREN.EvmeFen.Utils.VerifyPath.Directory(value, null); }
        }

        public int CodeWriterTimeSyncDeltaInSeconds
        {
            get
            {
                return codeWriterTimeSyncDeltaInSeconds;
            }
            set
            {
                codeWriterTimeSyncDeltaInSeconds = value;
            }
        }

        public int DefibTimeSyncDeltaInSeconds
        {
            get
            {
                return defibTimeSyncDeltaInSeconds;
            }
            set
            {
                defibTimeSyncDeltaInSeconds = value;
            }
        }

        public ICprDetails CprDetails
        {
            get { return cprDetails; }
            set { cprDetails = value; }
        }

        public List<IDataSample> DataSamplesFilteredEcg
        {
            get { return parseResults.FilteredEcg; }
            set { parseResults.FilteredEcg = value; }
        }

        public List<IDataSample> DataSamplesIbp1
        {
            get { return parseResults.Ibp1; }
            set { parseResults.Ibp1 = value; }
        }

        public List<IDataSample> DataSamplesIbp2
        {
            get { return parseResults.Ibp2; }
            set { parseResults.Ibp2 = value; }
        }

        public List<IDataSample> DataSamplesIbp3
        {
            get { return parseResults.Ibp3; }
            set { parseResults.Ibp3 = value; }
        }

        public List<IDataSample> DataSamplesImpedance
        {
            get { return parseResults.Impedance; }
            set { parseResults.Impedance = value; }
        }

        public List<IDataSample> DataSamplesImpedanceRespiration
        {
            get { return parseResults.ImpedanceRespiration; }
            set { parseResults.ImpedanceRespiration = value; }
        }

        public List<IDataSample> DataSamplesCpr
        {
            get { return parseResults.Cpr; }
            set { parseResults.Cpr = value; }
        }

        public List<ITrend> Trends
        {
            get { return parseResults.Trends; }
            set { parseResults.Trends = value; }
        }

        /// <summary>
        /// Reports a raw percentage; nothing is raised once canceled or when there are no
        /// subscribers.
        /// </summary>
        void OnProgress(int progress)
        {
            var lp = LoadProgress;
            if (!canceled && lp != null)
                lp(progress);
        }

        /// <summary>
        /// Turns a stage index and a 0–100 progress within that stage into an overall percentage.
        /// With 4 work items each stage is worth 25, so stage 2 at 60 gives 50 + 15 = 65. The
        /// handler is copied to a local so it cannot change between the null check and the call.
        /// </summary>
        void OnProgress(int progress, int totalWorkItems, int itemProgress)
        {
            var lp = LoadProgress;
            if (canceled || lp == null)
                return;
            var workItemProgress = 100.0 / totalWorkItems;
            lp((int)((progress * workItemProgress) + ((itemProgress / 100.0) * workItemProgress)));
        }

        /// <summary>
        /// Missing Backups or CodeWriter elements leave both deltas at their current values.
        /// </summary>
        void FromXml(XElement root)
        {
            if (root == null)
                throw new ArgumentNullException("root");

            var backups = root.Element("Backups");
            if (backups == null)
                return;

            var codeWriter = backups.Element("CodeWriter");
            if (codeWriter == null)
                return;

            CodeWriterTimeSyncDeltaInSeconds = codeWriter.TextValue<int>("TimeSyncDelta");
            DefibTimeSyncDeltaInSeconds = codeWriter.TextValue<int>("DefibTimeSyncDelta");
        }

        /// <summary>
        /// Creates Backups and CodeWriter when absent, then removes and re-adds each delta so the
        /// element holds only the current value. The invariant culture makes a value such as -30
        /// read "-30" in every locale.
        /// </summary>
        public virtual void ToXml(XElement root)
        {
            if (root == null)
                throw new ArgumentNullException("root");

            var backups = root.Element("Backups");
            if (backups == null)
            {
                backups = new XElement("Backups");
                root.Add(backups);
            }

            var codeWriter = backups.Element("CodeWriter");
            if (codeWriter == null)
            {
                codeWriter = new XElement("CodeWriter");
                backups.Add(codeWriter);
            }

            // Store sync information
            codeWriter.RemoveChild("TimeSyncDelta");
            codeWriter.AddChild("TimeSyncDelta", CodeWriterTimeSyncDeltaInSeconds.ToString(CultureInfo.InvariantCulture));
            codeWriter.RemoveChild("DefibTimeSyncDelta");
            codeWriter.AddChild("DefibTimeSyncDelta", DefibTimeSyncDeltaInSeconds.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the raw parse results
        /// </summary>
        /// <returns></returns>
        public ParseResults GetParsedResults()
        {
            return this.parseResults;
        }

        /// <summary>
        /// Updates this case with the adjusted power on time.
        /// </summary>
        /// <param name="zolFilePath">The case zol file.</param>
        /// <param name="parseResults">The parsed results</param>
        public void UpdateStartTimeWithAdjustedPowerOnTime(string zolFilePath, ParseResults parseResults)
        {
            VerifyPath.File(zolFilePath, "zolFilePath");
            if (this.incident == null || !this.adjustedPowerOnTime.HasValue)
            {
                this.incident = new Incident(zolFilePath);
                this.defib = new Defib(zolFilePath);
                this.parseResults = parseResults;
            }

            UpdateDefibConfigRecordedAdjusted();
        }

        public ICaseReviewDetails CaseReviewDetails
        {
            get { return caseReviewDetails; }
            set { caseReviewDetails = value; }
        }

        /// <summary>
        /// Pairs an annotation with its offset from the recorded start in DefibConfig; annotations
        /// made before that start give negative offsets.
        /// </summary>
        Tuple<IAnnotation, TimeSpan> ToEventAnnotation(IAnnotation a)
        {
            return new Tuple<IAnnotation, TimeSpan>(a, a.DateTime - parseResults.DefibConfig.Recorded);
        }
    }
}
