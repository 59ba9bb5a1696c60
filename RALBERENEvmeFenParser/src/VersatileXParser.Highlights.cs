/*
 * Turns the highlight records of a defibrillator data stream into numeric trend values on a Trend
 * and into vital entries on the parse results. Each vital method follows the same path: it finds
 * its sub-object and builds InternalTrendData from it with ParseHighlightsTrendObject.
 * ParseHighlightsTrend then checks channel state, data status and reading, scales the raw integer
 * by the channel multiplier and picks an alarm direction from the high alarm limit. Last, the
 * method writes the trend fields and adds a vital stamped with parseResults.Second and
 * Millisecond. InternalData is the shared state: it supplies alarm limits and channel multipliers,
 * and it keeps per-channel IBP zero statuses across calls. The CPR methods mostly write
 * diagnostics, and two of them pass compression data on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RALBEREN.EvmeFen.Parser
{
    public partial class VersatileXParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        #region Private Methods - Parse Highlights

        /// <param name="readerObject">Input record JSON</param>
        /// <param name="parseResults">Output result</param>
        /// <param name="internalData">Multi-purpose storage of custom, internal data that is used to validate intermediate stages of parsing</param>
        private void ParseHighlightsHeartRate(ReaderObject readerObject, ParseResults parseResults, Trend trend, InternalData internalData)
        {
            // When the record has no "heart-rate" object, the method returns at once, so the
            // trend's heart rate fields are not written and no vital is added.
            var heartRateObject = readerObject.ValueObject("heart-rate");
            if (null == heartRateObject)
                return;

            // Starts a diagnostics line with only the vital type; ParseHighlightsTrendObject
            // finishes the same line with DiagnosticsAppendLine.
            DiagnosticsWrite(VitalType.HeartRate + " ", new object[] { });

            var internalTrendData = ParseHighlightsTrendObject(heartRateObject, parseResults, VitalType.HeartRate);

            TrendValueStatus status;
            double reading;
            VitalAlarm alarm;
            // Heart rate is scaled with the multiplier of channel 0. It is checked against the
            // heart rate high limit, cast to int. For example, raw 720 with multiplier 10 gives
            // 72.0.
            ParseHighlightsTrend(internalTrendData, (int)internalData.HighAlarmLimit(AlarmType.HeartRate), internalData.GetChannelMultiplier(0), out status, out reading, out alarm);

            trend.HeartRateStatus = status;
            // The cast to short truncates any fraction, so 72.9 becomes 72. A reading rejected by
            // ParseHighlightsTrend stays -1 here and keeps the Invalid status.
            trend.HeartRate = (short)reading;

            // Maps the numeric source code to a HeartRateSource. Codes 1 to 6 are mapped, and any
            // other code, 0 included, becomes Unspecified.
            switch (internalTrendData.Source)
            {
                case 1:
                    trend.HeartRateSource = HeartRateSource.Ecg;
                    break;

                case 2:
                    trend.HeartRateSource = HeartRateSource.Ibp1;
                    break;

                case 3:
                    trend.HeartRateSource = HeartRateSource.Spo2;
                    break;

                case 4:
                    trend.HeartRateSource = HeartRateSource.Ibp2;
                    break;

                case 5:
                    trend.HeartRateSource = HeartRateSource.Ibp3;
                    break;

                case 6:
                    trend.HeartRateSource = HeartRateSource.Nibp;
                    break;

                default:
                    trend.HeartRateSource = HeartRateSource.Unspecified;
                    break;
            }

            // The vital carries the parse position's Second and Millisecond, not the reading's own
            // downloadTimestamp. It gets the truncated short reading and the source chosen above.
            ParseHighlightsVital(parseResults, new VitalHeartRate(parseResults.Second, parseResults.Millisecond, (short)reading, alarm, trend.HeartRateSource));
        }

        /// <param name="readerObject">Input record JSON</param>
        /// <param name="parseResults">Output result</param>
        /// <param name="internalData">Multi-purpose storage of custom, internal data that is used to validate intermediate stages of parsing</param>
        private void ParseHighlightsRespirationRate(ReaderObject readerObject, ParseResults parseResults, Trend trend, InternalData internalData)
        {
            // Absent "respiration-rate" means no trend fields and no vital, as for heart rate.
            var respirationRateObject = readerObject.ValueObject("respiration-rate");
            if (null == respirationRateObject)
                return;

            DiagnosticsWrite(VitalType.RespirationRate + " ", new object[] { });

            var internalTrendData = ParseHighlightsTrendObject(respirationRateObject, parseResults, VitalType.RespirationRate);

            TrendValueStatus status;
            double reading;
            VitalAlarm alarm;
            // Like heart rate, respiration uses the multiplier of channel 0, with the respiration
            // high alarm limit.
            ParseHighlightsTrend(internalTrendData, (int)internalData.HighAlarmLimit(AlarmType.Respiration), internalData.GetChannelMultiplier(0), out status, out reading, out alarm);

            trend.RespirationRateStatus = status;
            trend.RespirationRate = (short)reading;

            // Here source 0 is CO2 and 1 is impedance respiration, and every other code is
            // Unspecified. These source codes are read differently from the heart rate codes
            // above.
            switch (internalTrendData.Source)
            {
                case 0:
                    trend.RespirationSource = RespirationSource.CO2;
                    break;

                case 1:
                    trend.RespirationSource = RespirationSource.ImpedenceRespiration;
                    break;

                default:
                    trend.RespirationSource = RespirationSource.Unspecified;
                    break;
            }

            ParseHighlightsVital(parseResults, new VitalRespirationRate(parseResults.Second, parseResults.Millisecond, (short)reading, alarm, trend.RespirationSource));
        }

        /// <param name="readerObject">Input record JSON</param>
        /// <param name="parseResults">Output result</param>
        /// <param name="internalData">Multi-purpose storage of custom, internal data that is used to validate intermediate stages of parsing</param>
        private void ParseHighlightsSpo2(ReaderObject readerObject, ParseResults parseResults, Trend trend, InternalData internalData)
        {
            // The "spo2" key is tried first, and "spo2+" is read only when "spo2" is absent. After
            // that both are handled the same way.
            var spo2Object = readerObject.ValueObject("spo2") ?? readerObject.ValueObject("spo2+");
            if (null == spo2Object)
                return;

            var vitalType = VitalType.Spo2;
            var alarmType = AlarmType.Spo2;
            var alarm = VitalAlarm.None;

            DiagnosticsWrite(vitalType + " ", new object[] { });

            var internalTrendData = ParseHighlightsTrendObject(spo2Object, parseResults, vitalType);

            // The SpO2 channel state is kept and is later forced onto each sub-parameter, so a
            // sub-object's own "state" value does not decide whether its reading is accepted.
            var dataChannelState = internalTrendData.CurrentChannelState;
            // SpO2 counts as installed only when the state is exactly On.
            trend.Spo2Installed = dataChannelState == DataChannelState.On;

            TrendValueStatus valueStatus;
            double reading;
            // The multiplier comes from the SpO2 numeric channel type, cast to short as the
            // channel key.
            ParseHighlightsTrend(internalTrendData, (int)internalData.HighAlarmLimit(alarmType), internalData.GetChannelMultiplier((short)ChannelType.NumericSpo2), out valueStatus, out reading, out alarm);

            trend.Spo2Status = valueStatus;
            // SpO2 is stored truncated to short, while the sub-parameters below are stored as
            // double without truncation.
            trend.Spo2 = (short)reading;

            ParseHighlightsVital(parseResults, new VitalSpo2(parseResults.Second, parseResults.Millisecond, alarm, trend.Spo2));

            // Each optional sub-key is handled on its own and in a fixed order, and the same
            // vitalType, alarmType, valueStatus, reading and alarm variables are reused each time.
            // Its installed flag copies Spo2Installed, so a sub-parameter present while the SpO2
            // channel is not On is marked not installed.
            var tag = "spco";
            if (spo2Object.ContainsKey(tag) == true)
            {
                trend.SpCoInstalled = trend.Spo2Installed;

                vitalType = VitalType.SpCo;
                alarmType = AlarmType.SpCo;

                DiagnosticsWrite(vitalType + " ", new object[] { });

                var spCoInternalTrendData = ParseHighlightsTrendObject(spo2Object.ValueObject(tag), parseResults, vitalType);
                // Overrides whatever state the sub-object carried with the parent SpO2 state, so
                // an Off SpO2 channel makes the sub-reading Invalid in ParseHighlightsTrend.
                spCoInternalTrendData.CurrentChannelState = dataChannelState;

                ParseHighlightsTrend(spCoInternalTrendData, (int)internalData.HighAlarmLimit(alarmType), internalData.GetChannelMultiplier((short)ChannelType.NumericSpCo), out valueStatus, out reading, out alarm);

                trend.SpCoStatus = valueStatus;
                // Kept as a double, so a scaled fraction such as 2.5 survives.
                trend.SpCo = reading;

                ParseHighlightsVital(parseResults, new VitalSpCo(parseResults.Second, parseResults.Millisecond, alarm, trend.SpCo));
            }

            // Methemoglobin follows the same steps as SpCo, with its own alarm limit and channel
            // multiplier.
            tag = "spmet";
            if (spo2Object.ContainsKey(tag) == true)
            {
                trend.SpMetInstalled = trend.Spo2Installed;

                vitalType = VitalType.SpMet;
                alarmType = AlarmType.SpMet;

                DiagnosticsWrite(vitalType + " ", new object[] { });

                var spMetInternalTrendData = ParseHighlightsTrendObject(spo2Object.ValueObject(tag), parseResults, vitalType);
                spMetInternalTrendData.CurrentChannelState = dataChannelState;

                ParseHighlightsTrend(spMetInternalTrendData, (int)internalData.HighAlarmLimit(alarmType), internalData.GetChannelMultiplier((short)ChannelType.NumericSpMet), out valueStatus, out reading, out alarm);

                trend.SpMetStatus = valueStatus;
                trend.SpMet = reading;

                ParseHighlightsVital(parseResults, new VitalSpMet(parseResults.Second, parseResults.Millisecond, alarm, trend.SpMet));
            }

            // Hemoglobin follows the same steps, with the SpHb alarm limit and multiplier.
            tag = "sphb";
            if (spo2Object.ContainsKey(tag) == true)
            {
                trend.SpHbInstalled = trend.Spo2Installed;

                vitalType = VitalType.SpHb;
                alarmType = AlarmType.SpHb;

                DiagnosticsWrite(vitalType + " ", new object[] { });

                var spHbInternalTrendData = ParseHighlightsTrendObject(spo2Object.ValueObject(tag), parseResults, vitalType);
                spHbInternalTrendData.CurrentChannelState = dataChannelState;

                ParseHighlightsTrend(spHbInternalTrendData, (int)internalData.HighAlarmLimit(alarmType), internalData.GetChannelMultiplier((short)ChannelType.NumericSpHb), out valueStatus, out reading, out alarm);

                trend.SpHbStatus = valueStatus;
                trend.SpHb = reading;

                ParseHighlightsVital(parseResults, new VitalSpHb(parseResults.Second, parseResults.Millisecond, alarm, trend.SpHb));
            }

            // Oxygen content follows the same steps, with the SpOc alarm limit and multiplier.
            tag = "spoc";
            if (spo2Object.ContainsKey(tag) == true)
            {
                trend.SpOcInstalled = trend.Spo2Installed;

                vitalType = VitalType.SpOc;
                alarmType = AlarmType.SpOc;

                DiagnosticsWrite(vitalType + " ", new object[] { });

                var spOcInternalTrendData = ParseHighlightsTrendObject(spo2Object.ValueObject(tag), parseResults, vitalType);
                spOcInternalTrendData.CurrentChannelState = dataChannelState;

                ParseHighlightsTrend(spOcInternalTrendData, (int)internalData.HighAlarmLimit(alarmType), internalData.GetChannelMultiplier((short)ChannelType.NumericSpOc), out valueStatus, out reading, out alarm);

                trend.SpOcStatus = valueStatus;
                trend.SpOc = reading;

                ParseHighlightsVital(parseResults, new VitalSpOc(parseResults.Second, parseResults.Millisecond, alarm, trend.SpOc));
            }

            // This key is matched in upper case, unlike the other sub-keys. Its result goes to the
            // perfusion index fields.
            tag = "PI";
            if (spo2Object.ContainsKey(tag) == true)
            {
                trend.PerfusionIndexInstalled = trend.Spo2Installed;

                vitalType = VitalType.PerfusionIndex;
                alarmType = AlarmType.PerfusionIndex;

                DiagnosticsWrite(vitalType + " ", new object[] { });

                var spOcInternalTrendData = ParseHighlightsTrendObject(spo2Object.ValueObject(tag), parseResults, vitalType);
                spOcInternalTrendData.CurrentChannelState = dataChannelState;

                ParseHighlightsTrend(spOcInternalTrendData, (int)internalData.HighAlarmLimit(alarmType), internalData.GetChannelMultiplier((short)ChannelType.NumericPi), out valueStatus, out reading, out alarm);

                trend.PerfusionIndexStatus = valueStatus;
                trend.PerfusionIndex = reading;

                ParseHighlightsVital(parseResults, new VitalPerfusionIndex(parseResults.Second, parseResults.Millisecond, alarm, trend.PerfusionIndex));
            }

            // The pleth variability index uses the same steps, with the NumericPvi multiplier.
            tag = "pvi";
            if (spo2Object.ContainsKey(tag) == true)
            {
                trend.PlethVariabilityIndexiInstalled = trend.Spo2Installed;

                vitalType = VitalType.PlethVariabilityIndex;
                alarmType = AlarmType.PlethVariabilityIndex;

                DiagnosticsWrite(vitalType + " ", new object[] { });

                var spOcInternalTrendData = ParseHighlightsTrendObject(spo2Object.ValueObject(tag), parseResults, vitalType);
                spOcInternalTrendData.CurrentChannelState = dataChannelState;

                ParseHighlightsTrend(spOcInternalTrendData, (int)internalData.HighAlarmLimit(alarmType), internalData.GetChannelMultiplier((short)ChannelType.NumericPvi), out valueStatus, out reading, out alarm);

                trend.PlethVariabilityIndexStatus = valueStatus;
                trend.PlethVariabilityIndex = reading;

                ParseHighlightsVital(parseResults, new VitalPlethVariabilityIndex(parseResults.Second, parseResults.Millisecond, alarm, trend.PlethVariabilityIndex));
            }
        }

        /// <param name="readerObject">Input record JSON</param>
        /// <param name="parseResults">Output result</param>
        /// <param name="internalData">Multi-purpose storage of custom, internal data that is used to validate intermediate stages of parsing</param>
        private void ParseHighlightsIbp(ReaderObject readerObject, ParseResults parseResults, Trend trend, InternalData internalData)
        {
            // The flag is collected over all IBP channels and is true once any component of any
            // channel is On. An empty or missing array leaves it false, so IbpInstalled is then
            // set false.
            var instalbed = false;
            // Each array element describes one IBP channel, with systolic, diastolic and mean
            // sub-objects.
            foreach (var ibpObject in readerObject.ValueArray<ReaderObject>("ibp-arr"))
            {
                DiagnosticsWrite(VitalType.Ibp + " ", new object[] { });

                // Returns one InternalTrendData per pressure component. All three share the
                // channel's state and source, and the channel number comes back through the out
                // argument.
                var internalTrendData = ParseHighlightsTrendObject(ibpObject, parseResults, VitalType.Ibp, out var channel);

                // All components carry the same channel state, so this check is in effect whether
                // this channel is On.
                if (internalTrendData.Any(it => it.Value.CurrentChannelState == DataChannelState.On))
                    instalbed = true;

                ChannelType channelType;
                var component = PressureComponent.Systolic;
                // Units are taken from the systolic component only: 1 means kPa and any other
                // value mmHg. IbpUnits is shared by all channels, so the last channel in the array
                // sets it.
                if (internalTrendData[component].UnitsOfMeasure == 1)
                {
                    trend.IbpUnits = PressureUnits.Kpa;
                    channelType = ChannelType.NumericIbpKpa;
                }
                else
                {
                    trend.IbpUnits = PressureUnits.Mmhg;
                    channelType = ChannelType.NumericIbpMmhg;
                }

                // The label comes from the systolic source, which equals the channel source
                // because the overload copies it onto every component.
                var ibpLabel = ParseHighlightsIbpLabel(internalTrendData[component].Source, channel);
                // The multiplier depends on the units, so kPa and mmHg readings are scaled
                // differently. One multiplier serves all three components.
                var channelMultiplier = internalData.GetChannelMultiplier((short)channelType);

                IbpDisplayFormat displayFormat;
                // Codes 2, 3 and 4 choose a specific order, and every other code, 0 and 1
                // included, falls back to SystolicDiastolicMean.
                switch (internalTrendData[component].DisplayFormat)
                {
                    case 2:
                        displayFormat = IbpDisplayFormat.SystolicDiastolic;
                        break;

                    case 3:
                        displayFormat = IbpDisplayFormat.MeanSystolicDiastolic;
                        break;

                    case 4:
                        displayFormat = IbpDisplayFormat.Mean;
                        break;

                    default:
                        displayFormat = IbpDisplayFormat.SystolicDiastolicMean;
                        break;
                }

                // These initial values are replaced by the out arguments of ParseHighlightsTrend.
                // Invalid, -1 and None are what remain for a rejected component.
                var systolicAlarm = VitalAlarm.None;
                var systolicStatus = TrendValueStatus.Invalid;
                double systolicReading = 0;
                var diastolicAlarm = VitalAlarm.None;
                var diastolicStatus = TrendValueStatus.Invalid;
                double diastolicReading = 0;
                var meanAlarm = VitalAlarm.None;
                var meanStatus = TrendValueStatus.Invalid;
                double meanReading = 0;

                var alarmType = AlarmType.IbpSystolic;
                // Each component is checked against its own high alarm limit, but all three share
                // the channel multiplier.
                ParseHighlightsTrend(internalTrendData[PressureComponent.Systolic], (int)internalData.HighAlarmLimit(alarmType), channelMultiplier, out systolicStatus, out systolicReading, out systolicAlarm);

                alarmType = AlarmType.IbpDiastolic;
                ParseHighlightsTrend(internalTrendData[PressureComponent.Diastolic], (int)internalData.HighAlarmLimit(alarmType), channelMultiplier, out diastolicStatus, out diastolicReading, out diastolicAlarm);

                alarmType = AlarmType.IbpMean;
                ParseHighlightsTrend(internalTrendData[PressureComponent.Mean], (int)internalData.HighAlarmLimit(alarmType), channelMultiplier, out meanStatus, out meanReading, out meanAlarm);

                // The first time a channel number is seen, it gets a NotZeroed entry. The
                // dictionary lives in InternalData, so entries last across records.
                if (internalData.InvasiveBloodPressureZeroStatuses.ContainsKey(channel) == false)
                    internalData.InvasiveBloodPressureZeroStatuses[channel] = ZeroStatus.NotZeroed;

                // Any component that is not Invalid, alarm statuses included, marks the channel
                // Zeroed. Nothing here sets it back to NotZeroed later.
                if (systolicStatus != TrendValueStatus.Invalid || diastolicStatus != TrendValueStatus.Invalid || meanStatus != TrendValueStatus.Invalid)
                {
                    internalData.InvasiveBloodPressureZeroStatuses[channel] = ZeroStatus.Zeroed;
                }

                // Only channels 1 to 3 update the trend. Any other channel number still reaches
                // the vital below.
                switch (channel)
                {
                    case 1:
                        trend.Ibp1Label = ibpLabel;
                        trend.Ibp1Systolic = systolicReading;
                        trend.Ibp1SystolicStatus = systolicStatus;
                        trend.Ibp1Diastolic = diastolicReading;
                        trend.Ibp1DiastolicStatus = diastolicStatus;
                        trend.Ibp1Mean = meanReading;
                        trend.Ibp1MeanStatus = meanStatus;
                        break;

                    case 2:
                        trend.Ibp2Label = ibpLabel;
                        trend.Ibp2Systolic = systolicReading;
                        trend.Ibp2SystolicStatus = systolicStatus;
                        trend.Ibp2Diastolic = diastolicReading;
                        trend.Ibp2DiastolicStatus = diastolicStatus;
                        trend.Ibp2Mean = meanReading;
                        trend.Ibp2MeanStatus = meanStatus;
                        break;

                    case 3:
                        trend.Ibp3Label = ibpLabel;
                        trend.Ibp3Systolic = systolicReading;
                        trend.Ibp3SystolicStatus = systolicStatus;
                        trend.Ibp3Diastolic = diastolicReading;
                        trend.Ibp3DiastolicStatus = diastolicStatus;
                        trend.Ibp3Mean = meanReading;
                        trend.Ibp3MeanStatus = meanStatus;
                        break;
                }

                // The vital's zero flag is read from the per-channel dictionary. It becomes true
                // once any earlier or current record for this channel had a component that was not
                // Invalid.
                ParseHighlightsVital(parseResults, new VitalIbp(parseResults.Second, parseResults.Millisecond, systolicReading, diastolicReading, meanReading, -1, systolicAlarm, diastolicAlarm, meanAlarm, ibpLabel, channel, internalData.InvasiveBloodPressureZeroStatuses[channel] == ZeroStatus.Zeroed, trend.IbpUnits, displayFormat));
            }

            // Assigned after the loop, so it reflects every channel in this record, not only the
            // last one.
            trend.IbpInstalled = instalbed;
        }

        /// <param name="readerObject">Input record JSON</param>
        /// <param name="parseResults">Output result</param>
        /// <param name="internalData">Multi-purpose storage of custom, internal data that is used to validate intermediate stages of parsing</param>
        /// <param name="parseVital">
        ///     Determines if this instance is allowed to construct a listing of IVitals; typically user-input sets this value to 
        ///     <c>True</c> while defib input sets this value to <c>False</c>
        /// </param>
        private void ParseHighlightsNibp(ReaderObject readerObject, ParseResults parseResults, Trend trend, InternalData internalData, bool parseVital)
        {
            // A missing "nibp" object returns before any NIBP trend field is written, the
            // timestamp included.
            var nibpReaderObject = readerObject.ValueObject("nibp");
            if (null == nibpReaderObject)
                return;

            var vitalType = VitalType.Nibp;
            DiagnosticsWrite(vitalType + " ", new object[] { });

            // The measurement time is read as a string so that the null-timestamp text can be
            // compared before parsing.
            var nibpAgeString = nibpReaderObject.Value<string>("age@timestamp", false);
            // The pressure overload reads channel, state and source from the nibp object and
            // copies state and source onto each component.
            var internalTrendData = ParseHighlightsTrendObject(nibpReaderObject, parseResults, VitalType.Nibp, out var nibpChannel);
            // The timestamp is set only when the string differs from the XmlConvert text of
            // XDateTimeNull and DateTime.TryParse accepts it. This happens before the
            // channel-state check, so it is set even for an inactive channel.
            if (nibpAgeString != XmlConvert.ToString(XDateTime.XDateTimeNull) && DateTime.TryParse(nibpAgeString, out var nibpTimestamp))
                trend.NibpTimeStamp = nibpTimestamp;

            // When no component is On, the method returns, leaving the NIBP values, statuses,
            // units and NibpInstalled unwritten for this record.
            if (internalTrendData.Any(it => it.Value.CurrentChannelState == DataChannelState.On) == false)
                return;

            PressureComponent component = PressureComponent.Systolic;
            ChannelType channelType;
            // As for IBP, a systolic UnitsOfMeasure of 1 means kPa and anything else mmHg, and the
            // choice also selects the multiplier channel.
            if (internalTrendData[component].UnitsOfMeasure == 1)
            {
                trend.NibpUnits = PressureUnits.Kpa;
                channelType = ChannelType.NumericNibpKpa;
            }
            else
            {
                trend.NibpUnits = PressureUnits.Mmhg;
                channelType = ChannelType.NumericNipbMmhg;
            }

            var channelMultiplier = internalData.GetChannelMultiplier((short)channelType);

            var systolicAlarm = VitalAlarm.None;
            var systolicStatus = TrendValueStatus.Invalid;
            double systolicReading = 0;
            var diastolicAlarm = VitalAlarm.None;
            var diastolicStatus = TrendValueStatus.Invalid;
            double diastolicReading = 0;
            var meanAlarm = VitalAlarm.None;
            var meanStatus = TrendValueStatus.Invalid;
            double meanReading = 0;

            var alarmType = AlarmType.NibpSystolic;
            // The three components are run through ParseHighlightsTrend in turn, each with its own
            // NIBP alarm limit and the shared multiplier.
            ParseHighlightsTrend(internalTrendData[component], (int)internalData.HighAlarmLimit(alarmType), channelMultiplier, out systolicStatus, out systolicReading, out systolicAlarm);

            component = PressureComponent.Diastolic;
            alarmType = AlarmType.NibpDiastolic;
            ParseHighlightsTrend(internalTrendData[component], (int)internalData.HighAlarmLimit(alarmType), channelMultiplier, out diastolicStatus, out diastolicReading, out diastolicAlarm);

            component = PressureComponent.Mean;
            alarmType = AlarmType.NibpMean;
            ParseHighlightsTrend(internalTrendData[component], (int)internalData.HighAlarmLimit(alarmType), channelMultiplier, out meanStatus, out meanReading, out meanAlarm);

            trend.NibpSystolic = systolicReading;
            trend.NibpSystolicStatus = systolicStatus;
            trend.NibpDiastolic = diastolicReading;
            trend.NibpDiastolicStatus = diastolicStatus;
            trend.NibpMean = meanReading;
            trend.NibpMeanStatus = meanStatus;
            // The artifact flag is set false here rather than read from the record.
            trend.NibpArtifact = false;

            // Set only after the early return for an inactive channel, so it is true only when a
            // component is On.
            trend.NibpInstalled = true;

            // The trend is updated either way, but the vital is added only when parseVital is
            // true.
            if (parseVital)
                ParseHighlightsVital(parseResults, new VitalNibp(parseResults.Second, parseResults.Millisecond, trend.NibpSystolic, trend.NibpDiastolic, trend.NibpMean, -1, systolicAlarm, diastolicAlarm, meanAlarm, trend.NibpArtifact, -1, -1, trend.NibpUnits));
        }

        /// <param name="readerObject">Input record JSON</param>
        /// <param name="parseResults">Output result</param>
        /// <param name="internalData">Multi-purpose storage of custom, internal data that is used to validate intermediate stages of parsing</param>
        private void ParseHighlightsFico2(ReaderObject readerObject, ParseResults parseResults, Trend trend, InternalData internalData)
        {
            // An absent "fico2" object returns with no trend change and no vital.
            var fico2Object = readerObject.ValueObject("fico2");
            if (null == fico2Object)
                return;

            var vitalType = VitalType.Fico2;

            DiagnosticsWrite(vitalType + " ", new object[] { });

            var internalTrendData = ParseHighlightsTrendObject(fico2Object, parseResults, vitalType);
            // Any state other than Off sets CapnoInstalled. The flag is shared with EtCO2 and is
            // only ever set true here, never false.
            if (internalTrendData.CurrentChannelState != DataChannelState.Off)
                trend.CapnoInstalled = true;

            ChannelType channelType;
            // Units code 1 is kPa, 5 is percent, and any other code is mmHg. The units also select
            // which CO2 channel multiplier is used.
            switch (internalTrendData.UnitsOfMeasure)
            {
                case 1:
                    trend.Fico2Units = Co2Units.Kpa;
                    channelType = ChannelType.NumericCo2Kpa;
                    break;

                case 5:
                    trend.Fico2Units = Co2Units.Percent;
                    channelType = ChannelType.NumericCo2Percent;
                    break;

                default:
                    trend.Fico2Units = Co2Units.Mmhg;
                    channelType = ChannelType.NumericCo2Mmhg;
                    break;
            }

            TrendValueStatus valueStatus;
            double reading;
            VitalAlarm alarm;
            // The reading is scaled by the multiplier of the CO2 channel type chosen above and
            // checked against the FiCO2 high limit.
            ParseHighlightsTrend(internalTrendData, (int)internalData.HighAlarmLimit(AlarmType.Fico2), internalData.GetChannelMultiplier((short)channelType), out valueStatus, out reading, out alarm);

            trend.Fico2Status = valueStatus;
            trend.Fico2 = reading;

            ParseHighlightsVital(parseResults, new VitalFico2(parseResults.Second, parseResults.Millisecond, trend.Fico2, trend.Fico2Units, alarm));
        }

        /// <param name="readerObject">Input record JSON</param>
        /// <param name="parseResults">Output result</param>
        /// <param name="internalData">Multi-purpose storage of custom, internal data that is used to validate intermediate stages of parsing</param>
        private void ParseHighlightsEtco2(ReaderObject readerObject, ParseResults parseResults, Trend trend, InternalData internalData)
        {
            // EtCO2 follows the FiCO2 steps, with its own key, alarm limit and unit fields.
            var etco2Object = readerObject.ValueObject("etco2");
            if (null == etco2Object)
                return;

            var vitalType = VitalType.Etco2;

            DiagnosticsWrite(vitalType + " ", new object[] { });

            var internalTrendData = ParseHighlightsTrendObject(etco2Object, parseResults, vitalType);
            // Either EtCO2 or FiCO2 can set the shared CapnoInstalled flag.
            if (internalTrendData.CurrentChannelState != DataChannelState.Off)
                trend.CapnoInstalled = true;

            ChannelType channelType;
            // The units codes are read the same way as for FiCO2: 1 kPa, 5 percent, anything else
            // mmHg.
            switch (internalTrendData.UnitsOfMeasure)
            {
                case 1:
                    trend.Etco2Units = Co2Units.Kpa;
                    channelType = ChannelType.NumericCo2Kpa;
                    break;

                case 5:
                    trend.Etco2Units = Co2Units.Percent;
                    channelType = ChannelType.NumericCo2Percent;
                    break;

                default:
                    trend.Etco2Units = Co2Units.Mmhg;
                    channelType = ChannelType.NumericCo2Mmhg;
                    break;
            }

            TrendValueStatus valueStatus;
            double reading;
            VitalAlarm alarm;
            ParseHighlightsTrend(internalTrendData, (int)internalData.HighAlarmLimit(AlarmType.Etco2), internalData.GetChannelMultiplier((short)channelType), out valueStatus, out reading, out alarm);

            // Use this setting to interpret the readings on the Etco2 page
            parseResults.DefibConfig.Etco2 = trend.Etco2Units;

            // The status and reading are written after the units are copied into DefibConfig, so
            // the config is updated even when the reading is Invalid.
            trend.Etco2Status = valueStatus;
            trend.Etco2 = reading;

            ParseHighlightsVital(parseResults, new VitalEtco2(parseResults.Second, parseResults.Millisecond, trend.Etco2, trend.Etco2Units, alarm));
        }

        /// <summary>
        /// This is the shared check and scale step for every numeric vital. Outputs start as
        /// Invalid, -1 and None and change only when the channel is On, the data status is not
        /// Invalid and the raw reading is not -1.
        /// </summary>
        private static void ParseHighlightsTrend(InternalTrendData internalTrendData, int alarm, double multiplier, out TrendValueStatus valueStatus, out double reading, out VitalAlarm vitalAlarm)
        {
            valueStatus = TrendValueStatus.Invalid;
            reading = -1;
            vitalAlarm = VitalAlarm.None;

            // All three conditions must hold. An Off channel, an Invalid status or a raw -1 leaves
            // the defaults in place.
            if (internalTrendData.CurrentChannelState == DataChannelState.On && internalTrendData.CurrentDataStatus != DataStatus.Invalid && internalTrendData.Reading != -1)
            {
                // A nonzero alarm value triggers an alarm, and its direction comes only from the
                // high limit. With limit 120, raw 130 gives High and raw 40 gives Low. The raw,
                // unscaled reading is compared, so the limit must be on the same scale. An alarm
                // value of 0 gives None.
                if (internalTrendData.Alarm != 0)
                    vitalAlarm = (internalTrendData.Reading > alarm) ? VitalAlarm.High : VitalAlarm.Low;

                // A Test data status also turns the result Invalid at this point, even after the
                // earlier checks passed.
                valueStatus = MapReadingToValidity(internalTrendData.Reading, internalTrendData.CurrentDataStatus, vitalAlarm);
                if (valueStatus != TrendValueStatus.Invalid)
                    reading = (double)internalTrendData.Reading / multiplier;
            }
        }

        /// <summary>
        /// Turns a data status and an alarm direction into a trend status. Invalid and Test
        /// statuses give Invalid. Otherwise Low maps to AlarmLow, High to AlarmHigh, and None to
        /// Valid.
        /// </summary>
        private static TrendValueStatus MapReadingToValidity(double reading, DataStatus dataStatus, VitalAlarm vitalAlarm)
        {
            if (dataStatus == DataStatus.Invalid || dataStatus == DataStatus.Test)
                return TrendValueStatus.Invalid;

            if (dataStatus == DataStatus.Invalid || Math.Abs(reading - -1) < 0)
                return TrendValueStatus.Invalid;

            switch (vitalAlarm)
            {
                case VitalAlarm.Low: return TrendValueStatus.AlarmLow;
                case VitalAlarm.High: return TrendValueStatus.AlarmHigh;
                default: return TrendValueStatus.Valid;
            }
        }

        /// <summary>
        /// Builds one InternalTrendData from a sub-object. Each key that is missing leaves that
        /// field at the type's default. A null object returns a fresh default instance, which
        /// ParseHighlightsTrend treats as not On.
        /// </summary>
        private InternalTrendData ParseHighlightsTrendObject(ReaderObject readerObject, ParseResults parseResults, VitalType vitalType)
        {
            var internalTrendData = new InternalTrendData();
            if (null == readerObject)
                return internalTrendData;

            // State and source are read only when their keys are present. The pressure overload
            // overwrites both afterwards.
            if (readerObject.ContainsKey("state") == true)
                internalTrendData.CurrentChannelState = readerObject.Value<DataChannelState>("state");

            if (readerObject.ContainsKey("source") == true)
                internalTrendData.Source = readerObject.Value<int>("source");

            // The data status, value, timestamp and alarm are read only when a "reading" object
            // exists. When a "reading" object is present, its "downloadTimestamp" object is read
            // as well.
            var readingObject = readerObject.ValueObject("reading");
            if (null != readingObject)
            {
                internalTrendData.CurrentDataStatus = readingObject.Value<DataStatus>("dataStatus");
                internalTrendData.Reading = readingObject.Value<int>("value");

                var downloadTimestampObject = readingObject.ValueObject("downloadTimestamp");
                internalTrendData.Timestamp = downloadTimestampObject.Value<int>("seconds");
                internalTrendData.Milliseconds = downloadTimestampObject.Value<int>("milliseconds");
                internalTrendData.Alarm = readingObject.Value<int>("alarm");
            }

            // Finishes the diagnostics line that the caller began with DiagnosticsWrite. The alarm
            // value is printed twice.
            DiagnosticsAppendLine("State = {0}, Source = {1}, DataStatus = {2}, Alarm = {3}, Reading = {4}, Timestamp = {5}, Alarm = {6}", new object[] { internalTrendData.CurrentChannelState, internalTrendData.Source, internalTrendData.CurrentDataStatus, internalTrendData.Alarm, internalTrendData.Reading, internalTrendData.Timestamp, internalTrendData.Alarm });
            return internalTrendData;
        }

        /// <summary>
        /// Reads a blood pressure object into systolic, diastolic and mean entries keyed by
        /// PressureComponent. A null object gives an empty dictionary and channel -1, and callers
        /// that index it would then find no keys.
        /// </summary>
        private Dictionary<PressureComponent, InternalTrendData> ParseHighlightsTrendObject(ReaderObject readerObject, ParseResults parseResults, VitalType vitalType, out short channel)
        {
            var result = new Dictionary<PressureComponent, InternalTrendData>();
            channel = -1;

            if (null == readerObject)
                return result;

            // Channel, state and source are read from the parent object. They take the place of
            // anything the component sub-objects hold for state and source.
            channel = readerObject.Value<short>("channel");
            var state = readerObject.Value<DataChannelState>("state");
            var source = readerObject.Value<int>("source");
            // The label logged here is computed the same way as the IBP label, even when the
            // caller is NIBP.
            DiagnosticsAppendLine("Channel = {0}, State = {1}, Source = {2}, IbpLabel = {3}", new object[] { channel, state, source, ParseHighlightsIbpLabel(source, channel) });

            var tag = "systolic";
            var component = PressureComponent.Systolic;
            DiagnosticsWrite("Pressure " + component.ToString() + " ", new object[] { });
            var internalTrendData = ParseHighlightsTrendObject(readerObject.ValueObject(tag), parseResults, vitalType);
            internalTrendData.CurrentChannelState = state;
            internalTrendData.Source = source;
            // Each component key is added exactly once, so the dictionary always has all three
            // entries when the object is not null.
            result.Add(component, internalTrendData);

            tag = "diastolic";
            component = PressureComponent.Diastolic;
            DiagnosticsWrite("Pressure " + component.ToString() + " ", new object[] { });
            internalTrendData = ParseHighlightsTrendObject(readerObject.ValueObject(tag), parseResults, vitalType);
            internalTrendData.CurrentChannelState = state;
            internalTrendData.Source = source;
            result.Add(component, internalTrendData);

            tag = "mean";
            component = PressureComponent.Mean;
            DiagnosticsWrite("Pressure " + component.ToString() + " ", new object[] { });
            internalTrendData = ParseHighlightsTrendObject(readerObject.ValueObject(tag), parseResults, vitalType);
            internalTrendData.CurrentChannelState = state;
            internalTrendData.Source = source;
            result.Add(component, internalTrendData);

            return result;
        }

        /// <summary>
        /// Maps an IBP source code to a display label. Code 7 picks a generic label by channel: 2
        /// gives P2, 3 gives P3, and any other channel gives P1. Codes outside 0 to 13 give
        /// Unspecified.
        /// </summary>
        private static IbpLabel ParseHighlightsIbpLabel(int source, short channel)
        {
            switch (source)
            {
                case 0: return IbpLabel.None;
                case 1: return IbpLabel.Abp;
                case 2: return IbpLabel.Art;
                case 3: return IbpLabel.Ao;
                case 4: return IbpLabel.Cvp;
                case 5: return IbpLabel.Icp;
                case 6: return IbpLabel.Lap;
                case 7: return (channel == 2) ? IbpLabel.P2 : (channel == 3) ? IbpLabel.P3 : IbpLabel.P1;
                case 8: return IbpLabel.Pap;
                case 9: return IbpLabel.Rap;
                case 10: return IbpLabel.Uap;
                case 11: return IbpLabel.Uvp;
                case 12: return IbpLabel.Bap;
                case 13: return IbpLabel.Fap;
                default: return IbpLabel.Unspecified;
            }
        }

        /// <summary>
        /// Reads the CPR feedback summary and its coaching events for diagnostics only. Nothing is
        /// written to parseResults or the trend.
        /// </summary>
        private void ParseHighlightsCprFeedback(ReaderObject readerObject, ParseResults parseResults)
        {
            if (null == readerObject)
                return;

            var releaseVelocityAverage = readerObject.Value<int>("releaseVelocityAverage");
            var averageRateFeedbackResult = readerObject.Value<string>("averageRateFeedbackResult");
            var rescuerId = readerObject.Value<int>("rescuerId");
            var compressionCount = readerObject.Value<int>("compressionCount");
            // Each coaching event is logged on its own line, before the summary line below. A
            // missing array is handed to ValueArray as is.
            readerObject.ValueArray<ReaderObject>("coaching-events").ToList().ForEach(new Action<ReaderObject>((readerObject_i) =>
                {
                    var eventType = readerObject_i.Value<int>("eventType");
                    var currentState = readerObject_i.Value<string>("currentState");
                    var timeInCurrentState = readerObject_i.Value<int>("timeInCurrentState");
                    var currentStateModifier = readerObject_i.Value<int>("currentStateModifier");
                    DiagnosticsWriteLine("Event Type = {0}, CurrentState = {1}, TimeInCurrentState = {2}, CurrentStateModifier = {3}", new object[] { eventType, currentState, timeInCurrentState, currentStateModifier });
                }));
            DiagnosticsWriteLine("ReleaseVelocityAverage = {0}, AverageRateFeedbackResult = {1}, RescuerId = {2}, CompressionCount = {3}", new object[] { releaseVelocityAverage, averageRateFeedbackResult, rescuerId, compressionCount });
        }

        /// <summary>
        /// Reads the same summary fields as CPR feedback, but logs only the type and state of each
        /// coaching event, and writes nothing to the results.
        /// </summary>
        private void ParseHighlightsCprCoaching(ReaderObject readerObject, ParseResults parseResults)
        {
            if (null == readerObject)
                return;

            var releaseVelocityAverage = readerObject.Value<int>("releaseVelocityAverage");
            var averageRateFeedbackResult = readerObject.Value<string>("averageRateFeedbackResult");
            var rescuerId = readerObject.Value<int>("rescuerId");
            var compressionCount = readerObject.Value<int>("compressionCount");
            readerObject.ValueArray<ReaderObject>("coaching-events").ToList().ForEach(new Action<ReaderObject>((coachingEventObject) =>
                {
                    var eventType = coachingEventObject.Value<int>("eventType");
                    var currentState = coachingEventObject.Value<string>("currentState");
                    DiagnosticsWriteLine("Coaching Event Type = {0}, CurrentState = {1}", new object[] { eventType, currentState });
                }));
            DiagnosticsWriteLine("Coaching (ReleaseVelocityAverage = {0}, AverageRateFeedbackResult = {1}, RescuerId = {2}, CompressionCount = {3})", new object[] { releaseVelocityAverage, averageRateFeedbackResult, rescuerId, compressionCount });
        }

        /// <summary>
        /// Returns without work unless both the record and parseResults.Cpr exist, so compression
        /// samples are processed only once a CPR container is present.
        /// </summary>
        private void ParseHighlightsCompressions(ReaderObject readerObject, ParseResults parseResults)
        {
            if (null == readerObject || null == parseResults.Cpr)
                return;

            var compressionsObject = readerObject.ValueObject("compressions");
            if (null == compressionsObject)
                return;

            // Fixed sample spacing, passed on as a 4 millisecond TimeSpan.
            const short samplePeriod = 4;
            var sequenceNumber = compressionsObject.Value<int>("sequenceNumber");
            var channel = compressionsObject.Value<short>("channel");
            var duration = compressionsObject.Value<int>("duration");
            var sampleCount = compressionsObject.Value<int>("sampleCount");
            // Non-positive durations and sample counts are rejected, as are sample counts above
            // short.MaxValue. Rejected blocks are logged and skipped.
            if (sampleCount <= 0 || sampleCount > short.MaxValue || duration <= 0 || duration > int.MaxValue)
            {
                DiagnosticsWriteLine("Compressions ignored: invalid duration or sample count", new object[] { });
                return;
            }

            DiagnosticsWriteLine("SequenceNumber = {0}, Channel = {1}, Duration = {2}, SampleCount = {3}, SamplePeriod = {4}", new object[] { sequenceNumber, channel, duration, sampleCount, samplePeriod });
            // Only channel 30 is passed on for sample parsing. Blocks on any other channel are
            // logged only.
            if (channel == 30)
            {
                // The InternalData instance is found in parseResults.InternalData under the
                // "PARSE_VULCAN_DATA" key. The raw CPR samples are added to its RawCprSamples
                // together with the elapsed time and the channel's multiplier.
                var internalData = parseResults.InternalData["PARSE_VULCAN_DATA"] as InternalData;
                ParseCprEvtElement(compressionsObject, internalData.RawCprSamples, TimeSpan.FromMilliseconds(samplePeriod), parseResults.ElapsedTime, internalData.GetChannelMultiplier(channel));
            }
        }

        /// <summary>
        /// Reads one compression's metrics. A vital is added only when InternalData enables
        /// defib-based compressions, and every value read is logged.
        /// </summary>
        private void ParseHighlightsCprCompression(ReaderObject readerObject, ParseResults parseResults)
        {
            if (null == readerObject)
                return;

            var compressionCount = readerObject.Value<int>("compressionCount");
            var rate = readerObject.Value<int>("rate");
            var depth = readerObject.Value<int>("depth");
            var releaseVelocity = readerObject.Value<int>("releaseVelocity");
            var zeroDepth = readerObject.Value<int>("zeroDepth");
            var leakDepth = readerObject.Value<int>("leakDepth");
            var hands = readerObject.Value<int>("hands");
            var compressingDepthMin = readerObject.Value<int>("compressingDepthMin");
            var compressingDepthMax = readerObject.Value<int>("compressingDepthMax");
            // The type stays Manual unless the record has a "compressionDepth" key. When present,
            // that key's value is read as a CompressionType.
            var compressionType = CompressionType.Manual;
            if (readerObject.ContainsKey("compressionDepth") == true)
                compressionType = readerObject.Value<CompressionType>("compressionDepth");
            // Depth is divided by 1000 and release velocity by 100 before the vital is built. For
            // example, depth 52000 gives 52.0 and release velocity 350 gives 3.5. The rate is
            // narrowed to short.
            if ((parseResults.InternalData["PARSE_VULCAN_DATA"] as InternalData).UseDefibBasedCompressions == true)
                ParseHighlightsVital(parseResults, new VitalCprCompression(parseResults.Second, parseResults.Millisecond, (float)depth / 1000, (short)rate, (float)releaseVelocity / 100, compressionType));

            // Logged whether or not a vital was added, including fields that the vital does not
            // use.
            DiagnosticsWriteLine("compressionCount = {0}, rate = {1}, depth = {2}, releaseVelocity = {3}, zeroDepth = {4}, leakDepth = {5}, hands = {6}, compressingDepthMin = {7}, compressingDepthMax = {8}", new object[] { compressionCount, rate, depth, releaseVelocity, zeroDepth, leakDepth, hands, compressingDepthMin, compressingDepthMax });
        }
        #endregion
    }
}
