// Written for this build: the M-series parser was missing. It is the base of EParser and holds the
// block handlers that EParser overrides. The M-series block loop (block ids, their order, the
// handlers' M-series layouts, the SpO2 sample spacing) is in none of the files, so parsing an
// M-series or E-series recording reports the format as not decoded.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// This class will parse an M Series Data File.
    /// </summary>
    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    public class MParser : Parser, IDefibParser
    {
        public MParser()
        {
            Model = DefibType.MSeries;
        }

        /// <summary>
        /// Milliseconds between two SpO2 waveform samples; set by the series' block loop.
        /// </summary>
        protected int MillisecondsPerSampleSpo2 { get; set; }

        public string[] ImageToFiles(string crdPath, string directory)
        {
            throw NotDecoded();
        }

        public override void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName)
        {
            throw NotDecoded();
        }

        public override void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, ref ParseResults parseResults)
        {
            throw NotDecoded();
        }

        public override void ParseCase(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals)
        {
            throw NotDecoded();
        }

        public override void ParseWaveforms(string filePath, int dataStart, int dataLength, out IDefibConfig config, out IEcgData[] ecg, out string audioFile)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessShockBlock(BinaryReader br, int runningMs, ref short shockCount, bool isBiphasic, ICollection<IEvent> events)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessConfigBlock(BinaryReader br, IDefibConfig defib)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessWaveformSpo2Block(BinaryReader br, ref int runningMs,
            IList<IDataSample> data, ref byte count, uint firstEcgCatalogue, uint currentSpo2Catalogue,
            uint lastSpo2Catalogue, ref uint lastChatterGapSpo2Catalogue)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessPaddleBlock(BinaryReader br, string softwareVersion, int runningMs, ICollection<IEvent> events)
        {
            throw NotDecoded();
        }

        /// <summary>
        /// Carries whole seconds out of the milliseconds: second 12, millisecond 1250 becomes
        /// second 13, millisecond 250.
        /// </summary>
        protected static void Normalize(ref int second, ref int millisecond)
        {
            second += millisecond / 1000;
            millisecond %= 1000;
        }

        private static ParserException NotDecoded()
        {
            return new ParserException(Resources.UnknownDataFormat, ExceptionCode.UnknownDataFormat);
        }
    }
}
