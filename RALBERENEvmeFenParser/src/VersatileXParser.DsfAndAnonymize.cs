/*
 * Turns DSF reader objects into parser results and rewrites whole files as streams. Snapshot,
 * periodic trend and no-breath alarm records are read from ReaderObject trees into the shared
 * ParseResults: snapshots with their waveforms, events timed against DefibConfig.Recorded, and a
 * Numerics block. Channel numbers map to waveform types, and XID numbers become code/message
 * pairs. Anonymizing copies an XML or JSON file node by node, giving identifier values fresh GUIDs
 * and blanking the fields listed in blankedElementNames, until the input ends or Cancelled is set.
 * SplitAudio moves Base64 voiceMessage objects out of a JSON stream into raw audio bytes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RALBEREN.EvmeFen.Utilities.PostProcessing;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    ///     EvmeFen Protocol V2/V3 Parser (X-Series)
    /// </summary>
    /// <remarks>
    ///     CDP (V1)               -> R-Series
    ///     CDP V2, DSF V1 (V2.17) -> Serial  X-Series
    ///     CDP V3, DSF V1 (V2.17) -> Network X-Series
    ///     CDP V4, DSF V2 (V3.00) -> X-/E-Series
    ///     V3.1  , DSF V2 (V3.1 ) -> ZDP3/XSeriesDataFile Hr/Spo2 (X-Series)
    ///     V3.2  , DSF V3 (V3.2 ) -> X-Series (Autopulse)
    /// </remarks>
    public partial class VersatileXParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        #region Private Methods

        #region ParseDSF

        // Parse Trend Events

        private void ParseSnapshotEvent(ReaderObject rEvent, ParseResults results)
        {
            // A null event is ignored and leaves results untouched; a missing "version" object
            // below also ends the call before any state changes.
            if (rEvent == null) { return; }

            // The device time parsed here is kept on the shared internal data object stored under
            // this key, not only in a local.
            var internalData = results.InternalData["xser_interneventdata"] as InternalData;
            var vEvent = rEvent.ValueObject("version");
            if (vEvent is null) { return; }

            internalData.DeviceDateTime = ParseDateTime(vEvent.Value<string>("devicedatetime", false));
            var guid = rEvent.Value<Guid>("GUID", false);
            // Method is read as a millisecond count; it is subtracted from the device time to
            // estimate when the snapshot began.
            var method = TimeSpan.FromMilliseconds(rEvent.Value<int>("Method", false));
            var deviceDateTime = internalData.DeviceDateTime ?? DateTime.MinValue;
            // Example: device time 10:00:30 with Method 30000 gives Started 10:00:00; a missing
            // device time or an offset larger than it yields DateTime.MinValue instead of an
            // out-of-range subtraction.
            var started = deviceDateTime.Ticks >= method.Ticks ? deviceDateTime - method : DateTime.MinValue;
            var treatRef = rEvent.Value<string>("TreatRef", false);
            var rhythm = OriginatingRhythm.None;
            var length = (double)0;
            var type = SnapshotType.Unknown;

            // ElapsedTime is stored on results rather than kept local, and the event added below
            // takes its whole seconds and millisecond part from it.
            results.ElapsedTime = deviceDateTime - results.DefibConfig.Recorded;

            // An origin number with no case here leaves the type as Unknown.
            switch (rEvent.Value<int>("origin", false))
            {
                case (int)SnapShotOrigin.Pacer:
                    type = SnapshotType.Pacer;
                    break;
                case (int)SnapShotOrigin.DefibCharge:
                    type = SnapshotType.Defib;
                    break;
                case (int)SnapShotOrigin.DefibCharted:
                    type = SnapshotType.Treatment;
                    break;
                case (int)SnapShotOrigin.Monitoring:
                    type = SnapshotType.Monitor;
                    break;
                case (int)SnapShotOrigin.LowLimitAlarm:
                    type = SnapshotType.Alarm;
                    break;
                case (int)SnapShotOrigin.AedPresenting:
                    type = SnapshotType.AedPresenting;
                    break;
                case (int)SnapShotOrigin.AedCheckPatient:
                    type = SnapshotType.AedCheckPatient;
                    break;
                case (int)SnapShotOrigin.AedAnalysisResults:
                    type = SnapshotType.AedAnalysisResults;
                    break;
                case (int)SnapShotOrigin.LifeThreat:
                    type = SnapshotType.LifeThreatAlarm;
                    break;
            }

            var initialRhythmThresholdViolation = rEvent.ValueObject("initialRhythmThresholdViolation");
            if (initialRhythmThresholdViolation != null)
            {
                // Only severities 1 to 4 map to a rhythm; any other value, or a missing violation
                // object, leaves OriginatingRhythm.None.
                switch (initialRhythmThresholdViolation.Value<int>("severity", false))
                {
                    case 1:
                        rhythm = OriginatingRhythm.VfVt;
                        break;
                    case 2:
                        rhythm = OriginatingRhythm.Asystole;
                        break;
                    case 3:
                        rhythm = OriginatingRhythm.ExtremeTachycardia;
                        break;
                    case 4:
                        rhythm = OriginatingRhythm.ExtremeBradycardia;
                        break;
                }
            }

            // All waveforms recorded before the snapshot; the list is used twice, once to size the
            // snapshot from the main ECG and once to attach every valid waveform.
            var oEvents = rEvent.ValueArray<ReaderObject>("waveformPriorToSnapshot").ToList();

            // find main ECG
            var fECGwav = oEvents.FirstOrDefault(o => MainEcgChannelTypes.Contains(o.Value<short>("waveformID", false)));

            // calculate length: (sample rate * data length) / 1000
            if (fECGwav != null && fECGwav.Any() && fECGwav.ContainsKey("samplePeriodInMicroseconds"))
            {
                var samplePeriod = fECGwav.ValueObject("samplePeriodInMicroseconds");
                // The raw value is multiplied by 0.001 and truncated to short, e.g. 4000 becomes
                // 4; with 1000 ecgDatum entries the length below is 4 * 1000 / 1000 = 4 seconds.
                short sampleRate = (short)(samplePeriod.Value<int>("value", false) * 0.001);
                var aEcgData = samplePeriod.ValueArray<int>("ecgDatum");
                // Dividing by 1000d forces floating-point division, so lengths below one second
                // are kept.
                length = (sampleRate * aEcgData.Count) / 1000d;
            }

            DiagnosticsWriteLine("    T (R): xGUID {0}, Type {1}, Recorded {2}, Started {3}, Length {4}s, TreatRef {5}, Origin {6}"
                               , guid, type, deviceDateTime, started, length, treatRef, rhythm);

            // The event is only recorded when the caller asked for events by supplying a list.
            if (results.Events != null)
            {
                AddEvent(results, new EventSnapshot(
                    (int)results.ElapsedTime.TotalSeconds,
                    results.ElapsedTime.Milliseconds,
                    type));
            }

            if (results.Snapshots == null)
            {
                // Without a snapshot list the method stops here, so neither the trend for the
                // violation nor any waveform is processed.
                return;
            }

            var curSnapshot = new Snapshot(results.Second, results.Millisecond)
            {
                Id = guid,              // Guid aka xGUID
                Recorded = deviceDateTime,    // time the snapshot was recorded
                Started = started,     // time the snapshot presumably started 
                Length = TimeSpan.FromSeconds(length),
                Treatment = treatRef,
                SnapshotType = type,
                OriginatingRhythm = rhythm,
            };
            // The snapshot is added before its waveforms are filled in, so it is already in the
            // list while the loop below adds data to it.
            results.Snapshots.Add(curSnapshot);

            // The violation object, which may be null, is passed with the Snapshot origin and this
            // snapshot's Id.
            ProcessTrend(initialRhythmThresholdViolation,
                results,
                TrendOrigin.Snapshot,
                curSnapshot.Id);

            // Parsing trend related waveforms
            // Waveform amplitude, lead type..., simple version of DSF IWaveform
            oEvents.ForEach(REvent =>
            {
                // Each waveform entry is wrapped so its type, amplitude, lead and samples are read
                // in one place.
                ReadersWaveformDsf waveformDsf = new ReadersWaveformDsf(REvent);

                if (waveformDsf.isInvalid)
                {
                    // Inside the ForEach lambda this return only skips the current waveform, like
                    // continue in a loop.
                    return;
                }

                var iWave = curSnapshot.AddWaveform(waveformDsf.WaveformType,
                    waveformDsf.Amplitude,
                    waveformDsf.LeadType);

                // Samples are appended to the waveform object that AddWaveform returned for this
                // snapshot.
                iWave.WaveformData.AddRange(waveformDsf.SamplesOrValues);

            });
        }

        // Parse Numeric Trend Values

        private void ParseDataTrend(ReaderObject rDataTrend, ParseResults results)
        {
            if (rDataTrend == null)
            {
                // A null record leaves Trends and Numerics as they were.
                return;
            }

            var nData = new Numerics();

            // Trends is replaced on every call, so trends from an earlier periodic record are
            // dropped before this one is processed.
            results.Trends = new List<ITrend>();

            // The violation for periodic data is processed without a snapshot Id; the single trend
            // it adds is picked up at the end of this method.
            ProcessTrend(rDataTrend.ValueObject("initialRhythmThresholdViolation"),
                results,
                TrendOrigin.Periodic,
                null);

            // Scale factors are copied as raw integers; they are stored, not applied to any value
            // here.
            nData.AudioAlarmActive = rDataTrend.Value<bool>("AudioAlarmActive", false);
            nData.AudioAlarmTrigger = rDataTrend.Value<string>("AudioAlarmTrigger", false);
            nData.TdrRecVer = rDataTrend.Value<string>("TdrRecVer", false);
            nData.Spo2ScaleFactor = rDataTrend.Value<int>("Spo2ScaleFactor", false);
            nData.PIScaleFactor = rDataTrend.Value<int>("PIScaleFactor", false);
            nData.RespScaleFactor = rDataTrend.Value<int>("RespScaleFactor", false);
            nData.Temp1ScaleFactor = rDataTrend.Value<int>("Temp1ScaleFactor", false);
            nData.Co2ScaleFactor = rDataTrend.Value<int>("Co2ScaleFactor", false);
            nData.SpcoScaleFactor = rDataTrend.Value<int>("SpcoScaleFactor", false);
            nData.Ibp1ScaleFactor = rDataTrend.Value<int>("Ibp1ScaleFactor", false);
            nData.HrScaleFactor = rDataTrend.Value<int>("HrScaleFactor", false);
            nData.SpHbScaleFactor = rDataTrend.Value<int>("SpHbScaleFactor", false);
            nData.Ibp3ScaleFactor = rDataTrend.Value<int>("Ibp3ScaleFactor", false);
            nData.SpmetScaleFactor = rDataTrend.Value<int>("SpmetScaleFactor", false);
            nData.Ibp2ScaleFactor = rDataTrend.Value<int>("Ibp2ScaleFactor", false);
            nData.Temp2ScaleFactor = rDataTrend.Value<int>("Temp2ScaleFactor", false);
            nData.DeltatScaleFactor = rDataTrend.Value<int>("DeltatScaleFactor", false);
            nData.SpOCScaleFactor = rDataTrend.Value<int>("SpOCScaleFactor", false);
            nData.PVIScaleFactor = rDataTrend.Value<int>("PVIScaleFactor", false);
            nData.NibpScaleFactor = rDataTrend.Value<int>("NibpScaleFactor", false);

            // xid codes

            nData.Temp1Xid = GetXidCode(rDataTrend.Value<int>("Temp1Xid", true));
            // Each XID number is turned into its numeric code plus a description, with the
            // unknown-code text used when the number cannot be parsed as an XidCode.
            nData.HrXid = GetXidCode(rDataTrend.Value<int>("HrXid", true));
            nData.XidCode = GetXidCode(rDataTrend.Value<int>("XidCode", true));
            nData.Temp2Xid = GetXidCode(rDataTrend.Value<int>("Temp2Xid", true));
            nData.DeltatXid = GetXidCode(rDataTrend.Value<int>("DeltatXid", true));
            nData.Co2xid = GetXidCode(rDataTrend.Value<int>("Co2xid", true));
            nData.NibpXid = GetXidCode(rDataTrend.Value<int>("NibpXid", true));
            nData.Ibp2Xid = GetXidCode(rDataTrend.Value<int>("Ibp2Xid", true));
            nData.Ibp1Xid = GetXidCode(rDataTrend.Value<int>("Ibp1Xid", true));
            nData.Spo2Xid = GetXidCode(rDataTrend.Value<int>("Spo2Xid", true));
            nData.RespXid = GetXidCode(rDataTrend.Value<int>("RespXid", true));
            nData.Ibp3Xid = GetXidCode(rDataTrend.Value<int>("Ibp3Xid", true));

            // This relies on ProcessTrend having added exactly one trend since the list was
            // reset above.
            nData.Trend = results.Trends.Single();

            // The finished Numerics replaces any earlier one on results.
            results.Numerics = nData;
        }

        // Cherokee Alarms

        private void ParseNoBreathAlarm(ReaderObject rEvent, ParseResults results)
        {
            // A null alarm record adds no events and writes no diagnostics.
            if (rEvent == null) { return; }

            int xidCode = rEvent.Value<int>("XidCode", true);

            var noBreathActive = rEvent.ValueObject("NoBreathActive");
            var noBreathEnded = rEvent.ValueObject("NoBreathEnded");

            // The end of a no-breath period is added before its start, so when both are present in
            // one record the ended event enters the list first.
            if (noBreathEnded != null)
            {
                // Time is measured from the configuration's recorded time and cast to whole
                // seconds, e.g. 125.7 s becomes 125; the millisecond argument is always 0.
                var secondsDiff = noBreathEnded.Value<DateTime>("recorded", false) - results.DefibConfig.Recorded;

                AddEvent(results, new EventNoBreathAlarm((int)secondsDiff.TotalSeconds, 0, EventType.AlarmNoBreath, EnumNoBreathAlarm.None));
            }

            if (noBreathActive != null)
            {
                var secondsDiff = noBreathActive.Value<DateTime>("recorded", false) - results.DefibConfig.Recorded;

                // Only the two no-breath XID codes add an active event; any other code records
                // only the ended event, if present.
                switch ((XidCode)(xidCode))
                {
                    case XidCode.Co2NoBreathNrTckt:
                        {
                            AddEvent(results, new EventNoBreathAlarm((int)secondsDiff.TotalSeconds, 0, EventType.AlarmNoBreath, EnumNoBreathAlarm.NotResumed));

                            break;
                        }
                    case XidCode.Co2NoBreathRTckt:
                        {
                            AddEvent(results, new EventNoBreathAlarm((int)secondsDiff.TotalSeconds, 0, EventType.AlarmNoBreath, EnumNoBreathAlarm.Resumed));

                            break;
                        }
                }
            }

            DiagnosticsWriteLine("    T (C): XidCode {0} ({1})"
                               , xidCode, ((XidCode)xidCode).ToString());
        }

        /// <summary>
        /// Builds the code/message pair for an XID number: the number is parsed through its decimal
        /// text into XidCode, and on success the message is that value's description, otherwise the
        /// untranslated unknown-code text.
        /// </summary>
        private XSeriesXidCodePair GetXidCode(int xidCode)
        {
            bool xidCodeExists = Enum.TryParse(xidCode.ToString(), out XidCode xidName);
            var xid = new XSeriesXidCodePair
            {
                Code = xidCode,
                Message = xidCodeExists ? EnumUtils.Description(xidName, null) : Resource.NonTranslatedResources.XidCodeUnkown
            };

            return xid;
        }

        #endregion

        /// <summary>
        /// Maps a numeric channel type to a waveform type by parsing its invariant decimal text
        /// into ChannelType; any number the switch does not list falls to default and returns
        /// Unknown.
        /// </summary>
        private static WaveformType GetWaveFormType(short channelType)
        {
            if (!Enum.TryParse(channelType.ToString(CultureInfo.InvariantCulture), out ChannelType channel))
            {
                return WaveformType.Unknown;
            }

            switch (channel)
            {
                case ChannelType.EcgPads:
                    return WaveformType.TwelveLead_Lead_Pads;
                case ChannelType.LeadI:
                    return WaveformType.TwelveLead_Lead_I;
                case ChannelType.LeadIi:
                    return WaveformType.TwelveLead_Lead_II;
                case ChannelType.LeadIii:
                    return WaveformType.TwelveLead_Lead_III;
                case ChannelType.LeadAvr:
                    return WaveformType.TwelveLead_Lead_aVR;
                case ChannelType.LeadAvl:
                    return WaveformType.TwelveLead_Lead_aVL;
                case ChannelType.LeadAvf:
                    return WaveformType.TwelveLead_Lead_aVF;
                case ChannelType.LeadV:
                    return WaveformType.TwelveLead_Lead_V;
                case ChannelType.LeadV1:
                    return WaveformType.TwelveLead_Lead_V1;
                case ChannelType.LeadV2:
                    return WaveformType.TwelveLead_Lead_V2;
                case ChannelType.LeadV3:
                    return WaveformType.TwelveLead_Lead_V3;
                case ChannelType.LeadV4:
                    return WaveformType.TwelveLead_Lead_V4;
                case ChannelType.LeadV5:
                    return WaveformType.TwelveLead_Lead_V5;
                case ChannelType.LeadV6:
                    return WaveformType.TwelveLead_Lead_V6;
                // CO2 in mmHg, kPa and percent, as waveform or numeric channel, all map to the
                // single CO2 type, so the unit is not carried in the result.
                case ChannelType.Co2Mmhg:
                    return WaveformType.CO2;
                case ChannelType.Spo2:
                    return WaveformType.SpO2;
                case ChannelType.ImpedanceRespiration:
                    return WaveformType.ImpedanceRespiration;
                case ChannelType.Ibp1:
                    return WaveformType.IBP1;
                case ChannelType.Ibp2:
                    return WaveformType.IBP2;
                case ChannelType.Ibp3:
                    return WaveformType.IBP3;
                case ChannelType.FilteredEcg:
                    return WaveformType.FilteredECG;
                case ChannelType.PadsImpedance:
                    return WaveformType.PadsImpedance;
                case ChannelType.CprAcceleration:
                    return WaveformType.CPRAcceleration;
                case ChannelType.NumericAutoPulseLoadSignal:
                    return WaveformType.AutopulseLoadSignal;
                case ChannelType.NumericCo2Kpa:
                    return WaveformType.CO2;
                case ChannelType.NumericCo2Percent:
                    return WaveformType.CO2;
                case ChannelType.NumericNibpKpa:
                    return WaveformType.NIBP;
                case ChannelType.NumericIbpKpa:
                    return WaveformType.IBP;
                case ChannelType.NumericSpMet:
                    return WaveformType.SpMET;
                case ChannelType.NumericSpCo:
                    return WaveformType.SpCO;
                case ChannelType.NumericSpHb:
                    return WaveformType.SpHB;
                case ChannelType.IbpKpaRetired:
                    return WaveformType.IBP;
                case ChannelType.Ibp1Kpa:
                    return WaveformType.IBP1;
                case ChannelType.Ibp2Kpa:
                    return WaveformType.IBP2;
                case ChannelType.Ibp3Kpa:
                    return WaveformType.IBP3;
                case ChannelType.Co2Kpa:
                    return WaveformType.CO2;
                case ChannelType.Co2Percent:
                    return WaveformType.CO2;
                case ChannelType.NumericNipbMmhg:
                    return WaveformType.NIBP;
                case ChannelType.NumericCo2Mmhg:
                    return WaveformType.CO2;
                case ChannelType.NumericSpo2:
                    return WaveformType.SpO2;
                // Fahrenheit and Celsius temperature channels share one waveform type as well.
                case ChannelType.NumericTemperatureDegreesFahrenheit:
                    return WaveformType.Temperature;
                case ChannelType.NumericTemperatureDegreesCelsius:
                    return WaveformType.Temperature;
                default:
                    return WaveformType.Unknown;
            }
        }

        /// <summary>
        /// Returns the first snapshot whose Id equals the given GUID, or null when results, its
        /// snapshot list or a match is missing.
        /// </summary>
        private static ISnapshot FindSnapshotByGuid(Guid xGUID, ParseResults results)
        {
            if (results == null || results.Snapshots == null)
            {
                return null;
            }

            return results.Snapshots.FirstOrDefault(s => s.Id == xGUID);
        }

        /// <summary>
        /// Copies an XML document node by node to the output stream, replacing uniqueId and end
        /// text with GUIDs and blanking listed elements, until the input ends or Cancelled is set.
        /// </summary>
        private void AnonymizeXml(Stream originalFile, Stream anonymizedFile)
        {
            DiagnosticsWriteLine("Anonymize (XML) ...");

            var reader = new StreamReader(originalFile);
            var xElement = new System.Xml.XmlTextReader(reader);
            var xAnonymizedElement = new System.Xml.XmlTextWriter(new StreamWriter(anonymizedFile));
            // Maps each original end value to its replacement, so repeated values stay equal to
            // each other in the output.
            var endGUIDs = new Dictionary<string, string>();
            var currentName = string.Empty;

            while (!Cancelled && xElement.Read())
            {
                // report progress
                RaiseAnonymizeProgressEvent((int)(reader.BaseStream.Position * 100d / reader.BaseStream.Length));

                switch (xElement.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // The last element name seen decides how the next text node is treated; it
                        // is not reset when an element closes.
                        currentName = xElement.LocalName;

                        xAnonymizedElement.WriteStartElement(currentName);

                        if (xElement.HasAttributes)
                        {
                            // The second argument also writes attributes that come from schema
                            // defaults.
                            xAnonymizedElement.WriteAttributes(xElement, true);
                        }

                        if (xElement.IsEmptyElement)
                        {
                            // An empty element such as <a/> produces no EndElement node from the
                            // reader, so it must be closed here or the output nesting would be
                            // off.
                            xAnonymizedElement.WriteEndElement();
                        }

                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        xAnonymizedElement.WriteEndElement();

                        break;
                    case System.Xml.XmlNodeType.Text:
                        // Elements named in blankedElementNames have their text written as an empty string. The
                        // element itself is kept.
                        var removeValue = blankedElementNames.Contains(currentName);

                        if (currentName != null)
                        {
                            if (currentName == "uniqueId")
                            {
                                // Every uniqueId gets a new random GUID, so two equal originals no
                                // longer match after anonymizing.
                                xAnonymizedElement.WriteValue(Guid.NewGuid().ToString("D"));
                            }
                            else if (currentName == "end")
                            {
                                var fullGUID = xElement.Value;
                                string shortGUID;

                                // The first sighting of a value creates its replacement; later
                                // sightings reuse it, e.g. two "end" nodes holding the same value
                                // both receive the same new GUID.
                                if (endGUIDs.ContainsKey(fullGUID))
                                {
                                    shortGUID = endGUIDs[fullGUID];
                                }
                                else
                                {
                                    shortGUID = Guid.NewGuid().ToString("D");
                                    endGUIDs.Add(fullGUID, shortGUID);
                                }

                                xAnonymizedElement.WriteValue(shortGUID);
                            }
                            else
                            {
                                // Text of other elements is copied unchanged unless the name is in
                                // blankedElementNames.
                                xAnonymizedElement.WriteString(removeValue ? string.Empty : xElement.Value);
                            }
                        }
                        else
                        {
                            xAnonymizedElement.WriteString(removeValue ? string.Empty : xElement.Value);
                        }

                        if (removeValue)
                        {
                            // Only blanked elements are logged; replaced GUIDs are not.
                            DiagnosticsWriteLine("    Anonymize (XML) element {0}", currentName);
                        }

                        break;
                    case System.Xml.XmlNodeType.Whitespace:
                        xAnonymizedElement.WriteWhitespace(xElement.Value);

                        break;
                    default:
                        // Node types without a case, such as comments or the XML declaration, are
                        // only logged and are not written to the output.
                        DiagnosticsWriteLine("{0}: {1}", currentName, xElement.NodeType);
                        break;
                }
            }

            // Flushing makes buffered output reach the stream; it also runs after a cancel,
            // leaving a partial document.
            xAnonymizedElement.Flush();
        }

        /// <summary>
        /// Applies the same anonymizing rules as the XML version to a JSON stream token by token,
        /// with the same progress and cancel handling.
        /// </summary>
        private void AnonymizeJson(Stream originalFile, Stream anonymizedFile)
        {
            DiagnosticsWriteLine("Anonymize (JSON) ...");

            var reader = new StreamReader(originalFile);
            var jsonReader = new JsonTextReader(reader);
            // With date parsing off, date-like strings stay String tokens, so they reach the
            // string case below and are copied with their text unchanged.
            jsonReader.DateParseHandling = DateParseHandling.None;
            var jsonWriter = new JsonTextWriter(new StreamWriter(anonymizedFile));
            var currentName = string.Empty;
            var endGUIDs = new Dictionary<string, string>();

            while (!Cancelled && jsonReader.Read())
            {
                // report progress
                RaiseAnonymizeProgressEvent((int)(reader.BaseStream.Position * 100d / reader.BaseStream.Length));

                switch (jsonReader.TokenType)
                {
                    case JsonToken.PropertyName:
                        // The property name stays current for every value until the next name, so
                        // strings inside an array under uniqueId or end are replaced as well.
                        currentName = jsonReader.Value as string;
                        // Passing false writes only this token, not any nested content, because
                        // the loop itself visits every following token.
                        jsonWriter.WriteToken(jsonReader, false);
                        break;
                    case JsonToken.String:
                        if (currentName != null)
                        {
                            if (currentName == "uniqueId")
                            {
                                jsonWriter.WriteValue(Guid.NewGuid().ToString("D"));
                                // The break leaves the switch at once, so the blanking rule below
                                // never runs for uniqueId values.
                                break;
                            }
                            else if (currentName == "end")
                            {
                                var fullGUID = jsonReader.Value as string;
                                string shortGUID;

                                // Same mapping as in the XML path: equal original end values share
                                // one replacement GUID within a single call.
                                if (endGUIDs.ContainsKey(fullGUID))
                                {
                                    shortGUID = endGUIDs[fullGUID];
                                }
                                else
                                {
                                    shortGUID = Guid.NewGuid().ToString("D");
                                    endGUIDs.Add(fullGUID, shortGUID);
                                }

                                jsonWriter.WriteValue(shortGUID);
                                break;
                            }
                        }

                        // Strings of listed properties become empty; all other strings keep their
                        // original text.
                        jsonWriter.WriteValue(blankedElementNames.Contains(currentName)
                            ? string.Empty
                            : jsonReader.Value);

                        break;
                    default:
                        // Numbers, booleans, nulls and structure tokens are copied one at a time
                        // without change.
                        jsonWriter.WriteToken(jsonReader, false);
                        break;
                }
            }

            jsonWriter.Flush();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Streams a JSON file: each object whose first property is voiceMessage is decoded from
        /// Base64 and appended to the audio stream, and every other token is copied to the
        /// full-disclosure stream.
        /// </summary>
        public void SplitAudio(Stream originalFile, Stream fullDisclosureFile, Stream audioFile)
        {
            var originalReader = new JsonTextReader(new StreamReader(originalFile));
            var fullDisclosureWriter = new JsonTextWriter(new StreamWriter(fullDisclosureFile));

            while (originalReader.Read())
            {
                if (originalReader.TokenType == JsonToken.StartObject)
                {
                    // Reading ahead one token is how an object is checked for voiceMessage before
                    // anything is written for it.
                    originalReader.Read();
                    if (originalReader.TokenType == JsonToken.PropertyName && originalReader.Value as string == "voiceMessage")
                    {
                        // The property value is decoded from Base64; text that is not valid Base64
                        // makes Convert throw FormatException and ends the split.
                        var bytes = Convert.FromBase64String(originalReader.ReadAsString());
                        audioFile.Write(bytes, 0, bytes.Length);
                        // This consumes the token after the value; for an object holding only
                        // voiceMessage it is the EndObject, so nothing of that object reaches the
                        // full-disclosure output.
                        originalReader.Read();
                    }
                    else
                    {
                        // The StartObject that was held back while checking is written now,
                        // followed by the token that was read ahead.
                        fullDisclosureWriter.WriteStartObject();
                        fullDisclosureWriter.WriteToken(originalReader, false);
                    }
                }
                else
                {
                    fullDisclosureWriter.WriteToken(originalReader, false);
                }
            }

            // Both outputs are flushed so buffered data reaches the streams; neither stream is
            // closed here.
            fullDisclosureWriter.Flush();
            audioFile.Flush();
        }

        #endregion

        #region Debug Information

        /// <summary>
        /// Writes one CPR sample line: elapsed milliseconds shown as seconds, the raw and filtered
        /// values, and the valid flag as 1 or 0.
        /// </summary>
        private void WriteSampleDiagnostics(CprSample cpr)
        {
            DiagnosticsWriteLine("    CPR: {0: F3}, {1}, {2}, {3}",
                cpr.ElapsedMilliseconds / 1000d,
                cpr.Value,
                cpr.FilteredValue,
                cpr.Valid ? 1 : 0);
        }

        /// <summary>
        /// Writes one impedance sample line in the same layout, with "ZD" when a breath was
        /// detected and an empty field otherwise.
        /// </summary>
        private void WriteSampleDiagnostics(ImpedanceSample sample)
        {
            DiagnosticsWriteLine("    IMP: {0: F3}, {1}, {2}, {3}",
                sample.ElapsedMilliseconds / 1000d,
                sample.Value,
                sample.FilteredValue,
                sample.BreathDetected ? "ZD" : string.Empty);
        }

        #endregion
    }
}
