// Written for this build: one partial half of VersatileXParser is missing. These are the members
// its other halves call. Where the files show what a member does (a record handed on to the
// element dispatcher, a vital added to the results, a trend added and tied to its snapshot) it
// does that; the element layouts of the handlers below are in none of the files, so those
// elements are logged as not decoded (the README lists them).
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALBEREN.EvmeFen.Parser
{
    public partial class VersatileXParser
    {
        /// <summary>
        /// Key of the parser's InternalData in ParseResults.InternalData; the trend parser reads it
        /// under its literal "PARSE_VULCAN_DATA".
        /// </summary>
        private const string InternalDataKey = "PARSE_VULCAN_DATA";

        private static class ParseResultsInternalDataKeys
        {
            internal const string Hook = InternalDataKey;
        }

        private static class DictionaryKey
        {
            internal const string InternalData = InternalDataKey;
        }

        /// <summary>
        /// The channel of the main ECG: the switched inputs, multiplexed into one channel.
        /// </summary>
        private static readonly List<short> MainEcgChannelTypes = new List<short> { (short)ChannelType.EcgPads };

        /// <summary>
        /// STEMI target statements and the element names that anonymizing blanks are hidden
        /// strings of the missing half; they stay undecoded, so the lists are empty.
        /// </summary>
        private readonly List<string> acuteStemiTargetStrings = new List<string>();

        private static readonly List<string> stemiTargetStrings = new List<string>();

        private static readonly List<string> blankedElementNames = new List<string>();

        private VseElementParser VseParser => new VseElementParser(this);

        /// <summary>
        /// Handles the VSE, VSE-D and prequel-analysis elements, whose layout is in none of the
        /// files: each is logged as not decoded.
        /// </summary>
        private sealed class VseElementParser
        {
            private readonly VersatileXParser _parser;

            internal VseElementParser(VersatileXParser parser)
            {
                _parser = parser;
            }

            internal void Parse(string elementName, ReaderObject element, ParseResults parseResults)
            {
                _parser.ElementNotDecoded(elementName);
            }
        }

        /// <summary>
        /// Parses one record given as text, as the string elements carry it.
        /// </summary>
        private void InternalParse(string record, ParseResults parseResults)
        {
            if (string.IsNullOrEmpty(record))
            {
                return;
            }

            using (var reader = Reader.Create(record))
            {
                if (reader?.Read() is ReaderObject root)
                {
                    InternalParse(root, parseResults);
                }
            }
        }

        /// <summary>
        /// Hands one record of the file to the element dispatcher.
        /// </summary>
        private void ParseObject(ReaderObject record, ParseResults parseResults, bool recordedDateTime = false)
        {
            InternalParse(record, parseResults);
        }

        private void ParseHighlightsVital(ParseResults parseResults, IVital vital)
        {
            AddVital(parseResults, vital);
        }

        /// <summary>
        /// Steps of the trend parser whose record layouts are in none of the files: each is logged
        /// as not decoded and leaves the trend as it is.
        /// </summary>
        private void ProcessAlarmSilenceTime(ReaderObject root, ParseResults results, Trend trend, InternalData data) => ElementNotDecoded(nameof(ProcessAlarmSilenceTime));

        private void ProcessAlarmSilenceStatus(ReaderObject root, ParseResults results, Trend trend, InternalData data) => ElementNotDecoded(nameof(ProcessAlarmSilenceStatus));

        private void ProcessTrend(ReaderObject root, ParseResults results, Trend trend, InternalData data, bool nibpTriggered) => ElementNotDecoded(nameof(ProcessTrend));

        private void ProcessBatteryStatus(ReaderObject root, ParseResults results, Trend trend, InternalData data) => ElementNotDecoded(nameof(ProcessBatteryStatus));

        private void ProcessDisableStatus(ReaderObject root, ParseResults results, Trend trend, InternalData data) => ElementNotDecoded(nameof(ProcessDisableStatus));

        private void ProcessInstalledStatus(ReaderObject root, ParseResults results, Trend trend, InternalData data) => ElementNotDecoded(nameof(ProcessInstalledStatus));

        private void ProcessEventStatus(ReaderObject root, ParseResults results, Trend trend, InternalData data) => ElementNotDecoded(nameof(ProcessEventStatus));

        private void DebugForUnknownXidCode(int xidCode)
        {
            DiagnosticsWriteLine("Parser> Unknown xid code {0}", xidCode);
        }

        private static ReaderObject ReadPacerPulseData(ReaderObject record)
        {
            return record;
        }

        private void ChangePacerPulseState(ParseResults parseResults, ReaderObject pulseData, PACER_EVENT_TYPE eventType)
        {
            DiagnosticsWriteLine("Parser> Pacer pulse {0} not decoded", eventType);
        }

        private void IgnoreEvent(int xidCode)
        {
            DiagnosticsWriteLine("Parser> Ignored event {0}", xidCode);
        }

        private void ElementNotDecoded(string elementName)
        {
            DiagnosticsWriteLine("Parser> Element {0} not decoded", elementName);
        }

        private void ParseAlarmEvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeAlarmEvt));

        private void ParseAnb12LdEvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeAnb12LdEvt));

        private void ParseAudioElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeAudio));

        private void ParseAutoEvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeAutoEvt));

        private void ParseAutoMidElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeAutoMid));

        private void ParseCompEvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeCompEvt));

        private void ParseDfbrillEvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeDfbrillEvt));

        private void ParseEcgMeasurementElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeEcgMeasurement));

        private void ParseEraReportEvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeEraReportEvt));

        private void ParseEtco2BaselineElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeEtco2Baseline));

        private void ParsemCprEvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypemCprEvt));

        private void ParseOps20EvtElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeOps20Evt));

        private void ParseOps20SummaryElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeOps20Summary));

        private void ParseParamElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeParam));

        private void ParseSorWaveElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeSorWave));

        private void ParseWaveElement(ReaderObject element, ParseResults parseResults) => ElementNotDecoded(nameof(StandardHeaderConstants.ElementTypeWave));

        /// <summary>
        /// One waveform prior to a snapshot: its type from the channel id, its samples from the
        /// ECG data at the sample period. Amplitude and lead are not in the record's known fields.
        /// </summary>
        private sealed class ReadersWaveformDsf
        {
            internal ReadersWaveformDsf(ReaderObject record)
            {
                WaveformType = GetWaveFormType(record.Value<short>("waveformID", false));
                LeadType = LeadType.Unknown;
                SamplesOrValues = new List<IDataSample>();

                var samplePeriod = record.ValueObject("samplePeriodInMicroseconds");
                if (samplePeriod != null)
                {
                    var periodMicroseconds = samplePeriod.Value<int>("value", false);
                    var samples = samplePeriod.ValueArray<int>("ecgDatum") ?? new List<int>();
                    for (var i = 0; i < samples.Count; i++)
                    {
                        var at = TimeSpan.FromTicks(i * (long)periodMicroseconds * 10);
                        SamplesOrValues.Add(new DataSampleEcg((int)at.TotalSeconds, at.Milliseconds, (short)samples[i]));
                    }
                }
            }

            internal bool isInvalid => WaveformType == WaveformType.Unknown;

            internal WaveformType WaveformType { get; }

            internal double Amplitude { get; }

            internal LeadType LeadType { get; }

            internal List<IDataSample> SamplesOrValues { get; }
        }
    }
}
