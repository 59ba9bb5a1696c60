// Written for this build: the AED parser base was missing. It holds the layout values and block
// handlers that Aed3Parser and AedProParser set and override, and the block skip that they call.
// The AED block loop (which block id goes to which handler) and the record search of an image are
// in none of the files, so parsing an AED recording or splitting its image reports the format as
// not decoded; so does a handler that a model does not override.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Base of the parsers of the AED models' event data.
    /// </summary>
    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    public abstract class AedParser : ParserExtended, IDefibParser, IDefibParserExtended
    {
        /// <summary>
        /// Length of a header record, or -1 where the header block gives its own length.
        /// </summary>
        protected int HeaderLength { get; set; }

        /// <summary>
        /// Bytes of the timestamp that opens each timed block.
        /// </summary>
        protected int TimestampLength { get; set; }

        protected int SamplesPerBlockCpr { get; set; }

        protected int SamplesPerSecondCpr { get; set; }

        protected int ShockCount { get; set; }

        public string[] ImageToFiles(string crdPath, string directory)
        {
            throw NotDecoded();
        }

        public override void Parse(string filePath, long dataStart, long dataLength, ref ParseResults parseResults)
        {
            throw NotDecoded();
        }

        /// <summary>
        /// Skips a block that is not decoded: its length byte, then that many bytes.
        /// </summary>
        protected void SeekOverBlock(BinaryReader br, byte blockId, ref int runningTime, ref int rolloverCount, ParseResults parseResults)
        {
            var blockLength = br.ReadByte();
            if (IsCorrupt(br, blockLength))
                return;

            DiagnosticsWriteLine("Block 0x{0:X2} skipped, {1} bytes @ {2}", blockId, blockLength, br.BaseStream.Position);
            br.BaseStream.Seek(blockLength, SeekOrigin.Current);
        }

        protected virtual void CheckPadsStatus(ElectrodeType electrodeType)
        {
            throw NotDecoded();
        }

        protected virtual int GetAudioPromptBlockLength()
        {
            throw NotDecoded();
        }

        protected virtual AudioPrompt RawValueToAudioPrompt(byte value)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessHeaderBlock(BinaryReader br, out DateTime startDate, out string serialNo, out string softwareVersion, out string unitId)
        {
            throw NotDecoded();
        }

        protected virtual string ExtractRecordFile(BinaryReader image, long recordLength, string directory)
        {
            throw NotDecoded();
        }

        protected virtual int ReadTime(BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessDefibShockBlock(BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessCprCompressionBlock(BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, ref int lastIndex, IList<IVital> vitals)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessElectrodeStatusBlock(BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, ref bool electrodeValid, ref bool isEcgThreeLead)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessAudioBlock(BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, Stream wavFileOut)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessTimeZoneBlock(BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, out TimeSpan caseStartOffset)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessUploadBlock(BinaryReader br, ref int time, ref int rolloverCount, ParseResults parseResults, out bool valid)
        {
            throw NotDecoded();
        }

        protected virtual void ProcessAnalysisSegmentsBlock(BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, int ecgSampleCount, int ecgSampleTime, IList<IEvent> events)
        {
            throw NotDecoded();
        }

        private static ParserException NotDecoded()
        {
            return new ParserException(Resources.UnknownDataFormat, ExceptionCode.UnknownDataFormat);
        }
    }
}
