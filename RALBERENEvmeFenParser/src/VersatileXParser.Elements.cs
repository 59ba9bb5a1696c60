/*
 * Sets up the per-parse state for a parser of device record elements and routes each element to a
 * handler for its type. InitializeParseResults builds the default device configuration and an
 * InternalData object with per-channel scaling, and stores that object under InternalDataKey. The
 * header handler and the release and device configuration handlers read it back from
 * parseResults.InternalData with no null check. InternalParse first filters an element with
 * IsRelevant. Unless ShouldIgnoreStandardHeader says otherwise, it then runs the element's
 * standard header through ParseExtStandardHeader, so the elapsed time and device date-time are
 * current before the type-specific handler runs. The release, test, case type and device
 * configuration handlers fill in recorded time, patient identity, serial number and model,
 * firmware versions and protocol settings.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RALBEREN.EvmeFen.Utils;

    public partial class VersatileXParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        /// <summary>
        /// Has to run before any element is parsed, because the handlers below fetch the
        /// InternalData it stores instead of creating their own. It also sets the defaults in
        /// DefibConfig that later elements may overwrite: Model from the serial number,
        /// ContinuousEtco2 and ContinuousSpo2 from protocol settings, and Length and Recorded from
        /// the case type element.
        /// </summary>
        protected override void InitializeParseResults(ParseResults parseResults)
        {
            parseResults.SuppressHighWaterMode = true;

            // These values stay in effect only until matching elements arrive. For example, Model
            // stays XSeries unless a device configuration element supplies a serial number that
            // starts with XM or QM.
            parseResults.DefibConfig = new DefibConfig
            {
                Biphasic = true,
                ContinuousEtco2 = true,
                ContinuousSpo2 = true,
                Encrypted = false,
                Etco2 = Co2Units.Mmhg,
                Length = 0,
                Model = DefibType.XSeries,
                Pressure = PressureUnits.Mmhg,
                Temperature = TemperatureUnit.Fahrenheit,
                TwelveLeadPrint = TwelveLeadPrintFormat.Standard,
                TwelveLeadPrintAnalysis = true,
                TwelveLeadPrintMeasurements = true
            };

            // Each parse gets a new InternalData, so clock baselines, channel scalars and
            // compression flags never carry over from an earlier parse.
            var internalData = new InternalData();

            // The raw impedance sample list is created only when at least one of the two impedance
            // outputs on parseResults is non-null. Otherwise it keeps whatever InternalData gives
            // it by default.
            if (parseResults.Impedance != null || parseResults.ImpedanceVentilations != null)
            {
                internalData.RawImpedanceSamples = new List<RALBEREN.EvmeFen.Utilities.PostProcessing.ImpedanceSample>();
            }

            // Finds the highest numeric ChannelType value. Cast<short> unboxes each enum value
            // straight to short, which works only while ChannelType's underlying type is short.
            // Changing that underlying type would make this throw an InvalidCastException.
            short lastChannel =
                Enum.GetValues(typeof(ChannelType))
                    .Cast<short>()
                    .Max();

            // Adds one entry per channel value from 0 through lastChannel. Because the entries are
            // appended, the lists must start empty so that each list index equals the channel's
            // numeric value, which the indexed assignments below rely on.
            for (int channel = 0; channel <= lastChannel; channel++)
            {
                // default all the channels to a simple scaling mode by a factor of 1
                internalData.ChannelScalarTypes.Add(ScalarType.SimpleMultiplier);
                internalData.ChannelScalars.Add(1);
            }

            // ECG leads, the electrode channel and respiration impedance are switched to the
            // nanovolt type. For these channels the scalar below is a stored resolution that the
            // final loop turns into a reciprocal multiplier, not a direct factor.
            internalData.ChannelScalarTypes[(int)ChannelType.LeadI] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadIi] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadIii] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadAvl] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadAvr] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadAvf] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.EcgElectrode] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadV1] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadV2] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadV3] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadV4] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadV5] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.LeadV6] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.EcgV7] = ScalarType.NanovoltsPerStoredUnit;
            internalData.ChannelScalarTypes[(int)ChannelType.ImpedanceRespiration] = ScalarType.NanovoltsPerStoredUnit;

            // A scalar of 2500 on a nanovolt channel becomes a multiplier of 1,000,000 / 2500 =
            // 400 in the final loop.
            internalData.ChannelScalars[(int)ChannelType.LeadI] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadIi] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadIii] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadAvl] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadAvr] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadAvf] = 2500;
            internalData.ChannelScalars[(int)ChannelType.EcgElectrode] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadV1] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadV2] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadV3] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadV4] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadV5] = 2500;
            internalData.ChannelScalars[(int)ChannelType.LeadV6] = 2500;
            internalData.ChannelScalars[(int)ChannelType.EcgV7] = 2500;
            // CpcIcg keeps the SimpleMultiplier type, so its 10 is used directly as the
            // multiplier.
            internalData.ChannelScalars[(int)ChannelType.CpcIcg] = 10;
            // Respiration impedance uses the nanovolt type, so 400 becomes a multiplier of
            // 1,000,000 / 400 = 2500.
            internalData.ChannelScalars[(int)ChannelType.ImpedanceRespiration] = 400;

            // The SpO2 and spectra channels remain SimpleMultiplier, so each gets a direct
            // multiplier of 10.
            internalData.ChannelScalars[(int)ChannelType.Spo2PlethWave] = 10;
            internalData.ChannelScalars[(int)ChannelType.Spo2RedWave] = 10;
            internalData.ChannelScalars[(int)ChannelType.Spo2IrWave] = 10;
            internalData.ChannelScalars[(int)ChannelType.Spo2UnknownWave] = 10;
            internalData.ChannelScalars[(int)ChannelType.GreenSpectra] = 10;

            // The EtCO2 and raw pressure waves get a direct multiplier of 100, and the other
            // pressure and SpO2 waves get 10. Channels not named here keep the default multiplier
            // of 1.
            internalData.ChannelScalars[(int)ChannelType.Etco2Wave] = 100;
            internalData.ChannelScalars[(int)ChannelType.Etco2Wave0x14] = 100;
            internalData.ChannelScalars[(int)ChannelType.Spo2Wave] = 10;
            internalData.ChannelScalars[(int)ChannelType.Spo2Wave0x14] = 10;
            internalData.ChannelScalars[(int)ChannelType.PaedPressureWave] = 10;
            internalData.ChannelScalars[(int)ChannelType.PacpPressureWave] = 10;
            internalData.ChannelScalars[(int)ChannelType.ArterialPressureWave] = 10;
            internalData.ChannelScalars[(int)ChannelType.PaedRawPressureWave] = 100;
            internalData.ChannelScalars[(int)ChannelType.PacpRawPressureWave] = 100;

            // Turns each channel's type and scalar into the multiplier that InternalData applies.
            // The division is done in double, so a zero scalar on a nanovolt or micro-ohm channel
            // would give infinity rather than throw. None of the scalars set here is zero. Types
            // other than the three handled below leave the channel's multiplier unset by this
            // loop.
            for (int channel = 0; channel < internalData.ChannelScalars.Count; channel++)
            {
                ScalarType multiType = internalData.ChannelScalarTypes[channel];
                int scalar = internalData.ChannelScalars[channel];

                if (multiType == ScalarType.SimpleMultiplier)
                {
                    internalData.SetChannelMultiplier(channel, scalar);
                }
                else if (multiType == ScalarType.NanovoltsPerStoredUnit || multiType == ScalarType.MicroOhmsPerStoredUnit)
                {
                    // Worked example: LeadI has scalar 2500, so its multiplier is 1000000d / 2500
                    // = 400.0. MicroOhmsPerStoredUnit takes the same branch, though no channel is
                    // given that type above.
                    internalData.SetChannelMultiplier(channel, 1000000d / scalar);
                }
            }
            // Handlers retrieve this object with "as InternalData" under the same key, so the key
            // must not be reused for anything else.
            parseResults.InternalData[InternalDataKey] = internalData;
        }

        /// <summary>
        /// The root is expected to hold one element keyed by its type name. Only the first entry is
        /// examined and any other entries are ignored.
        /// </summary>
        private void InternalParse(ReaderObject root, ParseResults parseResults)
        {
            if (!IsRelevant(root))
            {
                return;
            }
            // Calling First is safe here because IsRelevant has already returned false for a null
            // or empty root.
            var firstChild = root.First();
            string elementName = firstChild.Key;
            // objectValue is null when the element's value is not a ReaderObject, for example a
            // String element whose value is plain text. In that case the header step is skipped.
            ReaderObject objectValue = firstChild.Value as ReaderObject;
            if (objectValue != null && !ShouldIgnoreStandardHeader(root))
            {
                // Only an annotation whose xid code is 1 is flagged. The flag makes
                // ParseExtStandardHeader rebase the relative clock on this element's event index.
                var annotation = elementName == StandardHeaderConstants.ElementTypeAnnotationEvt // for some weird reason annotations are in the standard header we are ignoring
                    && objectValue.Value<int>(StandardHeaderConstants.AnnotationEvtXidCode, true) == 1;
                // The header is processed before the switch, so each handler sees ElapsedTime and
                // DeviceDateTime already updated for its own element.
                ParseExtStandardHeader(objectValue.ValueObject(StandardHeaderConstants.ElementStandardHeader), parseResults, annotation);
            }

            // The case labels must match the relevant list in IsRelevant. A type added to only one
            // of the two is either filtered out before it gets here or accepted and then silently
            // dropped.
            if (elementName != null) switch (elementName)
                {
#pragma warning disable
                    case StandardHeaderConstants.ElementTypeAlarmEvt:
                        ParseAlarmEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeAnb12LdEvt:
                        ParseAnb12LdEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeAnnotationEvt:
                        ParseAnnotationEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeAudio:
                        ParseAudioElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeAutoEvt:
                        ParseAutoEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeAutoMid:
                        ParseAutoMidElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeCaseType:
                        ParseCaseTypeElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeCompEvt:
                        ParseCompEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeDeviceConfigEvt:
                        ParseDeviceConfigurationElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeDfbrillEvt:
                        ParseDfbrillEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeEcgMeasurement:
                        ParseEcgMeasurementElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeEraReportEvt:
                        ParseEraReportEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeEtco2Baseline:
                        ParseEtco2BaselineElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypemCprEvt:
                        ParsemCprEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeOps20Evt:
                        ParseOps20EvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeOps20Summary:
                        ParseOps20SummaryElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypePaceEvt:
                        ParsePaceEvtElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeParam:
                        ParseParamElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeRelease:
                        ParseReleaseElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeSorWave:
                        ParseSorWaveElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeTest:
                        ParseTestElement(objectValue, parseResults);
                        break;
                    // The three VSE-style element types share one parser, which is given the
                    // element name so it can tell them apart.
                    case StandardHeaderConstants.ElementTypeVse:
                    case StandardHeaderConstants.ElementTypeVseD:
                    case StandardHeaderConstants.ElementTypePrequelAnalysis:
                        VseParser.Parse(elementName, objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeString:
                        // A String element passes its raw string value back into the string
                        // overload of InternalParse rather than to a ReaderObject handler.
                        this.InternalParse(firstChild.Value as string, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeWave:
                        ParseWaveElement(objectValue, parseResults);
                        break;
                    case StandardHeaderConstants.ElementTypeRalberenCaseEvt:
                        ParseRalberenCaseEvtElement(objectValue, parseResults);
                        break;
#pragma warning restore
                }
        }

        /// <summary>
        /// OriginalCaseId is assigned from every such element. PreviousCaseId is assigned only when
        /// its key is present, so an element without that key leaves any earlier value in place.
        /// </summary>
        private void ParseRalberenCaseEvtElement(ReaderObject readerObject, ParseResults parseResults)
        {
            parseResults.OriginalCaseId = readerObject.Value<string>(StandardHeaderConstants.RalberenCaseEvtOriginalCaseID);
            if (readerObject.ContainsKey(StandardHeaderConstants.RalberenCaseEvtPreviousCaseID))
            {
                parseResults.PreviousCaseId = readerObject.Value<string>(StandardHeaderConstants.RalberenCaseEvtPreviousCaseID);
            }
        }

        /// <summary>
        /// Decides whether InternalParse should handle an element at all. It returns false for a
        /// null or empty object and for any first key not listed below, including a null key.
        /// </summary>
        internal static bool IsRelevant(ReaderObject readerObject)
        {
            if (readerObject == null || !readerObject.Any())
            {
                return false;
            }
            var firstChild = readerObject.First();
            string elementName = firstChild.Key;
            if (elementName != null) switch (elementName)
                {
#pragma warning disable
                    // An annotation is relevant unless its xid code is in
                    // annotationXidCodesToIgnore. An annotation whose value is not an object is
                    // always treated as relevant.
                    case StandardHeaderConstants.ElementTypeAnnotationEvt:
                        var annotation = firstChild.Value as ReaderObject;
                        if (annotation != null)
                        {
                            var xidCode = annotation.Value<int>(StandardHeaderConstants.AnnotationEvtXidCode, true);
                            return !annotationXidCodesToIgnore.Contains(xidCode);
                        }
                        return true;

                    case StandardHeaderConstants.ElementTypeAlarmEvt:
                    case StandardHeaderConstants.ElementTypeAnb12LdEvt:
                    case StandardHeaderConstants.ElementTypeAudio:
                    case StandardHeaderConstants.ElementTypeAutoEvt:
                    case StandardHeaderConstants.ElementTypeAutoMid:
                    case StandardHeaderConstants.ElementTypeCaseType:
                    case StandardHeaderConstants.ElementTypeCompEvt:
                    case StandardHeaderConstants.ElementTypeDeviceConfigEvt:
                    case StandardHeaderConstants.ElementTypeDfbrillEvt:
                    case StandardHeaderConstants.ElementTypeEcgMeasurement:
                    case StandardHeaderConstants.ElementTypeEraReportEvt:
                    case StandardHeaderConstants.ElementTypeEtco2Baseline:
                    case StandardHeaderConstants.ElementTypemCprEvt:
                    case StandardHeaderConstants.ElementTypeOps20Evt:
                    case StandardHeaderConstants.ElementTypeOps20Summary:
                    case StandardHeaderConstants.ElementTypePaceEvt:
                    case StandardHeaderConstants.ElementTypeParam:
                    case StandardHeaderConstants.ElementTypeRelease:
                    case StandardHeaderConstants.ElementTypeSorWave:
                    case StandardHeaderConstants.ElementTypeTest:
                    case StandardHeaderConstants.ElementTypeVse:
                    case StandardHeaderConstants.ElementTypeVseD:
                    case StandardHeaderConstants.ElementTypePrequelAnalysis:
                    case StandardHeaderConstants.ElementTypeString:
                    case StandardHeaderConstants.ElementTypeWave:
                    case StandardHeaderConstants.ElementTypeRalberenCaseEvt:
                        return true;
#pragma warning restore
                }
            return false;
        }

        /// <summary>
        /// Returns true when an element's standard header must not be processed. These five types
        /// either carry no header to read or must not move the clock. A null or empty object also
        /// returns true, but InternalParse only calls this after IsRelevant has already accepted
        /// the element.
        /// </summary>
        internal static bool ShouldIgnoreStandardHeader(ReaderObject readerObject)
        {
            if (readerObject == null || !readerObject.Any())
            {
                return true;
            }

            var firstChild = readerObject.First();
            string elementName = firstChild.Key;
            if (elementName != null)
            {
                if (elementName == StandardHeaderConstants.ElementTypeCaseType ||
                    elementName == StandardHeaderConstants.ElementTypeCompEvt ||
                    elementName == StandardHeaderConstants.ElementTypeSorWave ||
                    elementName == StandardHeaderConstants.ElementTypeString ||
                    elementName == StandardHeaderConstants.ElementTypeRalberenCaseEvt)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates DeviceDateTime and parseResults.ElapsedTime from an element's header, using one
        /// of two clock modes. In absolute mode, elapsed time is the device date-time minus the
        /// recorded time. In relative mode, elapsed time is the millisecond counter minus a
        /// baseline, plus an offset carried over from the last annotation.
        /// </summary>
        private void ParseExtStandardHeader(ReaderObject readerObject, ParseResults parseResults, bool isAnnotation)
        {
            InternalData internalData = parseResults.InternalData[InternalDataKey] as InternalData;

            // Any exception here ends header processing silently. Fields already assigned before
            // the throw keep their new values, and ElapsedTime keeps whatever it last held.
            try
            {
                long epochTimeMsec = readerObject.Value<long>(StandardHeaderConstants.ElementEpochTimeMsec);
                // DeviceDateTime is stored before the mode split, so both modes can use it and
                // ParseReleaseElement can later copy it into Recorded.
                var deviceDateTime = ParseDateTime(readerObject.Value<string>(StandardHeaderConstants.ElementDeviceDateTime));
                internalData.DeviceDateTime = deviceDateTime;
                uint eventIndex = readerObject.Value<uint>(StandardHeaderConstants.ElementEvtIndex);
                // Absolute mode subtracts DefibConfig.Recorded, so the elapsed time is only
                // meaningful once a case type or release element has set Recorded.
                if (internalData.UseAbsoluteTime)
                {
                    internalData.MsecTime = epochTimeMsec;
                    parseResults.ElapsedTime = internalData.DeviceDateTime.Value - parseResults.DefibConfig.Recorded;
                    DiagnosticsWriteLine(DebugConstants.AbsoluteElapsedTime, parseResults.ElapsedTime, internalData.MsecTime, internalData.DeviceDateTime.Value, eventIndex);
                }
                else
                {
                    // 1. calculate value
                    // 2. if no baseline, set it
                    // 3. subtract result by baseline
                    // 4. add new offset from cached time

                    // calculate value 
                    internalData.MsecInvalid = epochTimeMsec < 0 || epochTimeMsec >= int.MaxValue;
                    // A millisecond value that is negative or at least int.MaxValue is rejected.
                    // MsecTime then keeps the value from the previous valid header, and
                    // ElapsedTime is not recomputed below.
                    if (!internalData.MsecInvalid)
                    {
                        internalData.MsecTime = epochTimeMsec;
                    }

                    // For a flagged annotation, the event index is read as elapsed seconds and
                    // becomes the carried-over offset, and the baseline restarts at the current
                    // counter. Example: an index of 120 gives an offset of 120000 ms. A later
                    // header whose counter is baseline + 5000 then yields 125000 ms, which is
                    // 2:05.
                    if (isAnnotation)
                    {
                        long elapsedSeconds = readerObject.Value<long>(StandardHeaderConstants.ElementEvtIndex);
                        internalData.MsecTimePreviousElapsed = (long)TimeSpan.FromSeconds(elapsedSeconds).TotalMilliseconds;
                        internalData.MsecTimeBaseline = internalData.MsecTime;
                        DiagnosticsWriteLine(DebugConstants.AnnotationEvtBaseline, internalData.MsecTimeBaseline.Value, internalData.MsecTimePreviousElapsed);
                    }
                    // assign the time baseline if if hasn't been
                    if (!internalData.MsecTimeBaseline.HasValue)
                    {
                        internalData.MsecTimeBaseline = internalData.MsecTime; // set the baseline
                    }
                    // If the current value was invalid, ElapsedTime is left at its previous value
                    // rather than being computed from a stale counter.
                    if (!internalData.MsecInvalid)
                    {
                        parseResults.ElapsedTime = TimeSpan.FromMilliseconds(internalData.MsecTime - internalData.MsecTimeBaseline.Value + internalData.MsecTimePreviousElapsed);
                    }
                    DiagnosticsWriteLine(DebugConstants.RelativeElapsedTime, parseResults.ElapsedTime, internalData.MsecTime, internalData.DeviceDateTime.Value, eventIndex, internalData.MsecTimeBaseline.Value, internalData.MsecTimePreviousElapsed, internalData.MsecInvalid);
                }
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Sets Recorded from the most recent header's device date-time, but only when the config's
        /// RecordedTime string is empty. This depends on ParseExtStandardHeader having run for this
        /// element first.
        /// </summary>
        private void ParseReleaseElement(ReaderObject readerObject, ParseResults parseResults)
        {
            var internalData = parseResults.InternalData[InternalDataKey] as InternalData;
            if (string.IsNullOrEmpty(parseResults.DefibConfig.RecordedTime) && internalData.DeviceDateTime.HasValue)
            {
                parseResults.DefibConfig.Recorded = internalData.DeviceDateTime.Value;
            }

            // An empty or missing unit identifier leaves any earlier Identifier unchanged.
            string unitIdentifier = readerObject.Value<string>(StandardHeaderConstants.UnitIdentifier);
            if (!string.IsNullOrEmpty(unitIdentifier))
            {
                parseResults.DefibConfig.Identifier = unitIdentifier;
            }

            string uniqueIdentifier = readerObject.Value<string>(StandardHeaderConstants.UniqueUnitIdentifier);
            Guid parsedGuid;
            // UniqueIdentifier is set only when the text parses as a Guid. When it does not,
            // parsedGuid is Guid.Empty and is still written to the diagnostics line.
            if (Guid.TryParse(uniqueIdentifier, out parsedGuid))
            {
                parseResults.DefibConfig.UniqueIdentifier = parsedGuid;
            }

            DiagnosticsWriteLine(DebugConstants.ReleaseElement, uniqueIdentifier, unitIdentifier, parsedGuid);
        }

        /// <summary>
        /// Copies patient identity from the element's patient info. It returns early with nothing
        /// changed when that object is absent.
        /// </summary>
        private void ParseTestElement(ReaderObject readerObject, ParseResults parseResults)
        {
            var patient = readerObject.ValueObject(StandardHeaderConstants.PatientInfo);
            if (null == patient)
            {
                return;
            }

            string runNumber = patient.Value<string>(StandardHeaderConstants.RunNumber);
            // The run number is used as both the patient identifier and the run number.
            parseResults.PatientIdentifier = runNumber;
            parseResults.RunNumber = runNumber;
            parseResults.FirstName = patient.Value<string>(StandardHeaderConstants.FirstName);
            parseResults.LastName = patient.Value<string>(StandardHeaderConstants.LastName);
            parseResults.MiddleName = patient.Value<string>(StandardHeaderConstants.MiddleName);
            // Gender is reset to Unknown first, so a gender from an earlier element does not carry
            // over. Only code 1 (male) and code 2 (female) change it, and any other code or a
            // missing key leaves it Unknown.
            parseResults.Gender = TwelveLeadGender.Unknown;
            if (patient.ContainsKey(StandardHeaderConstants.Gender))
            {
                switch (patient.Value<int>(StandardHeaderConstants.Gender))
                {
                    case 1:
                        parseResults.Gender = TwelveLeadGender.Male;
                        break;

                    case 2:
                        parseResults.Gender = TwelveLeadGender.Female;
                        break;
                }
            }
            DiagnosticsWriteLine(DebugConstants.Test, parseResults.PatientIdentifier, parseResults.LastName, parseResults.FirstName, parseResults.MiddleName, parseResults.Gender.Description());
        }

        /// <summary>
        /// Sets Recorded from the date-time text and Length from the event index before the patient
        /// check, so these two are set even when the element has no patient info. The patient
        /// fields are then filled with the same rules as ParseTestElement.
        /// </summary>
        private void ParseCaseTypeElement(ReaderObject readerObject, ParseResults parseResults)
        {
            parseResults.DefibConfig.Recorded = ParseDateTime(readerObject.Value<string>(StandardHeaderConstants.DateTime));
            parseResults.DefibConfig.Length = readerObject.Value<int>(StandardHeaderConstants.ElementEvtIndex);

            var patient = readerObject.ValueObject(StandardHeaderConstants.PatientInfo);
            if (null == patient)
            {
                return;
            }

            string runNumber = patient.Value<string>(StandardHeaderConstants.RunNumber);
            parseResults.PatientIdentifier = runNumber;
            parseResults.RunNumber = runNumber;
            parseResults.FirstName = patient.Value<string>(StandardHeaderConstants.FirstName);
            parseResults.LastName = patient.Value<string>(StandardHeaderConstants.LastName);
            parseResults.MiddleName = patient.Value<string>(StandardHeaderConstants.MiddleName);
            parseResults.Gender = TwelveLeadGender.Unknown;
            if (patient.ContainsKey(StandardHeaderConstants.Gender))
            {
                switch (patient.Value<int>(StandardHeaderConstants.Gender))
                {
                    case 1:
                        parseResults.Gender = TwelveLeadGender.Male;
                        break;

                    case 2:
                        parseResults.Gender = TwelveLeadGender.Female;
                        break;
                }
            }
            DiagnosticsWriteLine(DebugConstants.CaseType, parseResults.DefibConfig.Recorded, parseResults.DefibConfig.Length, parseResults.PatientIdentifier, parseResults.LastName, parseResults.FirstName, parseResults.MiddleName, parseResults.Gender.Description());
        }

        /// <summary>
        /// Delegates the text-to-DateTime conversion to ConversionUtils.TryConvert and casts the
        /// result. The method is virtual so a derived parser can supply its own format handling.
        /// </summary>
        internal virtual DateTime ParseDateTime(string value)
        {
            return (DateTime)ConversionUtils.TryConvert<DateTime>(value);
        }

        /// <summary>
        /// Reads the serial number and derives the model only while no serial has been stored yet.
        /// After a non-empty serial is stored, later configuration elements cannot change the
        /// serial number, the full serial number or the model. The model is written both to
        /// DefibConfig and to the parser's own Model property.
        /// </summary>
        internal virtual void ParseDeviceConfigurationElement(ReaderObject readerObject, ParseResults parseResults)
        {
            if (string.IsNullOrEmpty(parseResults.DefibConfig.SerialNumber))
            {
                parseResults.DefibConfig.SerialNumber = readerObject.Value<string>(StandardHeaderConstants.ElementSerialNumber);
                parseResults.DefibConfig.FullSerialNumber = parseResults.DefibConfig.SerialNumber;
                parseResults.DefibConfig.Model = CalculateModelFromSerialNumber(parseResults.DefibConfig.SerialNumber);
                Model = parseResults.DefibConfig.Model;
            }

            int handleNumber = readerObject.Value<int>(StandardHeaderConstants.ElementHandleNumber);
            string defibType = readerObject.Value<string>(StandardHeaderConstants.ElementDefibType);
            string department = readerObject.Value<string>(StandardHeaderConstants.Department);
            // The asset ID is stored as UnitId. Handle number, defib type, building, city, on
            // time, cable status and battery counts are read only for the diagnostics line.
            string location = readerObject.Value<string>(StandardHeaderConstants.ElementAssetID);
            string building = readerObject.Value<string>(StandardHeaderConstants.Building);
            string city = readerObject.Value<string>(StandardHeaderConstants.City);
            int onFor = readerObject.Value<int>(StandardHeaderConstants.OnFor);
            int ecgCableStatus = readerObject.Value<int>(StandardHeaderConstants.EcgCableStatus);
            int batteryCapacity = readerObject.Value<int>(StandardHeaderConstants.BatteryCapacity);
            int batteryLowCount = readerObject.Value<int>(StandardHeaderConstants.BatteryLowCount);
            int batteryYellowCount = readerObject.Value<int>(StandardHeaderConstants.BatteryYellowCount);
            int batteryBadCount = readerObject.Value<int>(StandardHeaderConstants.BatteryBadCount);

            parseResults.DefibConfig.UnitId = location;
            parseResults.DefibConfig.Department = department;
            DiagnosticsWriteLine(DebugConstants.DeviceConfigurationElement,
                parseResults.DefibConfig.SerialNumber,
                parseResults.DefibConfig.UnitId,
                handleNumber,
                defibType,
                department,
                location,
                building,
                city,
                onFor,
                ecgCableStatus,
                batteryCapacity,
                batteryLowCount,
                batteryYellowCount,
                batteryBadCount);

            // Versions object
            var firmwareVersions = readerObject.ValueObject(StandardHeaderConstants.ElementSoftwareVersions);
            // Versions, Software and the compression flag are updated only when the element has a
            // software versions object.
            if (firmwareVersions != null)
            {
                string configurationVersion = firmwareVersions.Value<string>(StandardHeaderConstants.ElementConfigVersion);
                string softwareVersion = firmwareVersions.Value<string>(StandardHeaderConstants.ElementSwVersion);
                string bootControllerVersion = firmwareVersions.Value<string>(StandardHeaderConstants.ElementSwcVersion);
                string chargerVersion = firmwareVersions.Value<string>(StandardHeaderConstants.ElementSwchVersion);
                string guiVersion = firmwareVersions.Value<string>(StandardHeaderConstants.ElementGuiVersion);
                string additionalSoftwareVersion = firmwareVersions.Value<string>(StandardHeaderConstants.ElementAddSwVersion);

                parseResults.DefibConfig.Software = softwareVersion;

                parseResults.DefibConfig.Versions = new Dictionary<string, string>() {
                    { StandardHeaderConstants.VersionConfiguration,         configurationVersion                },
                    { StandardHeaderConstants.VersionSoftware,              softwareVersion                     },
                    { StandardHeaderConstants.VersionBootController,        bootControllerVersion               },
                    { StandardHeaderConstants.VersionCharger,               chargerVersion                      },
                    { StandardHeaderConstants.VersionGui,                   guiVersion                          },
                    { StandardHeaderConstants.VersionAdditionalSoftware,    additionalSoftwareVersion           }
                };

                var internalData = parseResults.InternalData[InternalDataKey] as InternalData;
                try
                {
                    var version = new Version(softwareVersion);
                    // Version compares its parts numerically. "2.6.7" and "2.6.10" give true, and
                    // "2.6.6" gives false. "2.6" also gives false, because its missing build
                    // number counts as lower than 7.
                    internalData.UseDefibBasedCompressions = version.CompareTo(new Version(2, 6, 7)) >= 0;
                }
                catch (Exception)
                {
                    // A null or unparseable version string makes the Version constructor throw,
                    // and that turns defib-based compressions off.
                    internalData.UseDefibBasedCompressions = false;
                }
                DiagnosticsWriteLine(DebugConstants.DeviceConfigurationFirmwareVersions,
                    configurationVersion,
                    softwareVersion,
                    bootControllerVersion,
                    chargerVersion,
                    guiVersion,
                    additionalSoftwareVersion);
            }

            // VsMgmt object
            var settings = readerObject.ValueObject(StandardHeaderConstants.ElementProtocolSettings);
            // Of the protocol settings, only the continuous EtCO2 and SpO2 flags are kept. They
            // replace the defaults of true set in InitializeParseResults, and the other settings
            // are only logged.
            if (settings != null)
            {
                bool beepOnSignal = settings.Value<bool>(StandardHeaderConstants.BeepOnSignal);
                bool socketYellowBadHandling = settings.Value<bool>(StandardHeaderConstants.SocketYellowBadHandling);
                bool anVto = settings.Value<bool>(StandardHeaderConstants.AnVto);
                bool vtIntervention = settings.Value<bool>(StandardHeaderConstants.VtIntervention);
                bool continuousSpO2 = settings.Value<bool>(StandardHeaderConstants.ContinuousSpO2);
                bool aPacExistingPatient = settings.Value<bool>(StandardHeaderConstants.APacExistingPatient);
                bool energyShock = settings.Value<bool>(StandardHeaderConstants.EnergyShock);
                bool readinessTest = settings.Value<bool>(StandardHeaderConstants.ReadinessTest);
                bool milestoneCprNumberBack = settings.Value<bool>(StandardHeaderConstants.MilestoneCprNumberBack);
                bool continuousEtco2 = settings.Value<bool>(StandardHeaderConstants.ContinuousEtco2);
                bool anAcceptAdultPads = settings.Value<bool>(StandardHeaderConstants.AnAcceptAdultPads);
                bool anRespiration = settings.Value<bool>(StandardHeaderConstants.AnRespiration);
                bool anContinuousSpO2 = settings.Value<bool>(StandardHeaderConstants.AnContinuousSpO2);
                bool anContinuousEtco2 = settings.Value<bool>(StandardHeaderConstants.AnContinuousEtco2);
                bool preCordialShock = settings.Value<bool>(StandardHeaderConstants.PreCordialShock);
                bool anDefibDetectsPaPad = settings.Value<bool>(StandardHeaderConstants.AnDefibDetectsPaPad);
                bool anAirQueueInCpr = settings.Value<bool>(StandardHeaderConstants.AnAirQueueInCpr);
                bool anTrAcquire = settings.Value<bool>(StandardHeaderConstants.AnTrAcquire);
                bool anTrAnalysis = settings.Value<bool>(StandardHeaderConstants.AnTrAnalysis);
                bool rrDisplayCoughCpr = settings.Value<bool>(StandardHeaderConstants.RrDisplayCoughCpr);

                parseResults.DefibConfig.ContinuousEtco2 = continuousEtco2;
                parseResults.DefibConfig.ContinuousSpo2 = continuousSpO2;

                DiagnosticsWriteLine(DebugConstants.DeviceConfigurationSettings,
                    beepOnSignal,
                    socketYellowBadHandling,
                    anVto,
                    vtIntervention,
                    continuousSpO2,
                    aPacExistingPatient,
                    energyShock,
                    readinessTest,
                    milestoneCprNumberBack,
                    continuousEtco2,
                    anAcceptAdultPads,
                    anRespiration,
                    anContinuousSpO2,
                    anContinuousEtco2,
                    preCordialShock,
                    anDefibDetectsPaPad,
                    anAirQueueInCpr,
                    anTrAcquire,
                    anTrAnalysis,
                    rrDisplayCoughCpr);
            }
        }

        /// <summary>
        /// Chooses the model from the first two characters of the serial number, ignoring case.
        /// "XM" gives PropaqM and "QM" gives PropaqMd. Any other prefix, a null value or a value
        /// shorter than two characters gives XSeries. For example, "xm12345" becomes "XM" and
        /// returns PropaqM.
        /// </summary>
        protected virtual DefibType CalculateModelFromSerialNumber(string value)
        {
            if (value != null && value.Length >= 2)
            {
                string key = value.Substring(0, 2).ToUpperInvariant();
                if (key != null)
                {
                    if (!(key == "XM"))
                    {
                        if (key == "QM")
                        {
                            return DefibType.PropaqMd;
                        }
                    }
                    else
                    {
                        return DefibType.PropaqM;
                    }
                }
            }

            return DefibType.XSeries; // Some value will need to be returned
        }

        /// <summary>
        /// Returns the field's own list rather than a copy, so any change a caller makes is seen by
        /// the parser.
        /// </summary>
        public List<string> AcuteStemiTargetStrings => this.acuteStemiTargetStrings;

        /// <summary>
        /// Returns the shared static list itself, so changes made through this property are seen by
        /// every parser instance.
        /// </summary>
        internal static List<string> StemiTargetStrings => VersatileXParser.stemiTargetStrings;
    }
}
