using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// The interface is dispatch-only and has a fixed Guid, so COM clients bind to it late by name;
    /// renaming a method or changing its parameters breaks those clients.
    /// </summary>
    [Guid("25EFA956-99CC-49ad-8119-B565AC2AF124"),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDefibParserEvents
    {
        void Progress(int percent);

        void Log(string text, LogLevel log_level);
    }

    /// <summary>
    /// The real time (trend and 12-lead) part of a parser; every IDefibParser is one.
    /// </summary>
    public interface ITrendParser
    {
        #region Data Parser Events

        event Utils.Progress ParseRealTimeProgress;

        /// <summary>
        /// Parses the real time data.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="trends">The trends.</param>
        /// <param name="twelveLeads">The twelve leads.</param>
        void ParseRealTime(string filePath, out ITrend[] trends, out IVitalTwl[] twelveLeads);

        #endregion
    }

    public interface IDefibParser : ITrendParser
    {
        DefibType Model { get; }

        #region Control Flow & Logging & Progress

        /// <summary>
        /// Log and the Utils.Progress events let a caller follow a parse as it runs, and Cancel is
        /// the caller's way to stop a parse that is already running.
        /// </summary>
        event Log LogInfo;
        void Cancel();

        /// <summary>
        /// Gets or sets the encryption key.
        /// </summary>
        /// <value>The encryption key.</value>
        byte[] EncryptionKey { get; set; }

        #endregion

        #region Images
        event Utils.Progress ImageToFilesProgress;

        /// <summary>
        /// Images all the case files to separate files.
        /// </summary>
        /// <param name="crdPath">The DEFIB path.</param>
        /// <param name="directory">The output directory.</param>
        /// <returns>An array of file names, written to the specified output directory.</returns>
        string[] ImageToFiles(string crdPath, string directory);

        #endregion

        #region Configuration Parsing

        event Utils.Progress ParseInfoProgress;

        /// <summary>
        /// Parses the DEFIB card/drive, and fills in all the data that is passed by the
        /// reference, to be used by the caller
        /// </summary>
        void ParseInfo(string filePath, out IDefibConfig config, out string runNumber, out string lastName,
                       out string firstName);

        /// <summary>
        /// Parses the info with the data start and the data length.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="runNumber">The run number.</param>
        /// <param name="lastName">Name of the last.</param>
        /// <param name="firstName">Name of the first.</param>
        void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber,
                       out string lastName, out string firstName);

        /// <summary>
        /// Parses the info with the data start and the data length.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="runNumber">The run number.</param>
        /// <param name="lastName">Name of the last.</param>
        /// <param name="firstName">Name of the first.</param>
        /// <param name="parseResults">The parse results.</param>
        void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber,
                       out string lastName, out string firstName, ref ParseResults parseResults);

        #endregion

        #region Parsing Information Events

        event Utils.Progress ParseCaseProgress;

        /// <summary>
        /// Parses the case.
        /// </summary>
        void ParseCase(string filePath, out IDefibConfig config, out string runNumber,
                       out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals);

        /// <summary>
        /// Parses the case.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <param name="config">The config.</param>
        /// <param name="runNumber">The run number.</param>
        /// <param name="lastName">The last name.</param>
        /// <param name="firstName">The first name.</param>
        /// <param name="events">The events.</param>
        /// <param name="vitals">The vitals.</param>
        void ParseCase(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber,
                       out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals);

        #endregion

        #region Parsing Waveform Events

        event Utils.Progress ParseWaveformsProgress;

        /// <summary>
        /// Parses the waveforms.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="config">The config.</param>
        /// <param name="ecg">The ecg.</param>
        /// <param name="audioFile">The audio file.</param>
        void ParseWaveforms(string filePath, out IDefibConfig config, out IEcgData[] ecg, out string audioFile);

        /// <summary>
        /// Parses the waveforms with the file path, data start and the data length.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <param name="config">The config.</param>
        /// <param name="ecg">The ecg.</param>
        /// <param name="audioFile">The audio file.</param>
        void ParseWaveforms(string filePath, int dataStart, int dataLength, out IDefibConfig config,
                            out IEcgData[] ecg, out string audioFile);

        #endregion

        #region ECG Status

        event Utils.Progress EcgStatusProgress;

        /// <summary>
        /// Gets the ECG status.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The array of filtered and unfiltered lead statuses</returns>
        IEcgData[] GetEcgStatus(string filePath);

        /// <summary>
        /// Gets the ECG status.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <returns>The array of filtered and unfiltered lead statuses</returns>
        IEcgData[] GetEcgStatus(string filePath, int dataStart, int dataLength);

        #endregion

        /// <summary>
        /// IsRealtimeFile lets a caller route a file to ParseRealTime instead of the case parsers.
        /// </summary>
        bool IsRealtimeFile(string filePath);
    }

    /// <summary>
    /// Every extended parser must also implement IAnonymize, so any parser that can read a file can
    /// also write out an anonymized copy of it.
    /// </summary>
    public interface IDefibParserExtended : IAnonymize
    {
        /// <summary>
        /// Used to report the parsing progress.
        /// </summary>
        event Utils.Progress ParseProgress;

        /// <summary>
        /// Parses the given file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="parseResults">The parse results.</param>
        void Parse(string filePath, ref ParseResults parseResults);

        void Parse(string filePath, long dataStart, long dataLength, ref ParseResults parseResults);

        /// <summary>
        /// The DiagnosticsWriter is settable, and the caller supplies the writer that diagnostics
        /// go to.
        /// </summary>
        StreamWriter DiagnosticsWriter { get; set; }
    }

    public interface IAccuVentParser
    {
        /// <summary>
        /// Unlike IDefibParserExtended.Parse, parseResults is passed by value here, so the parser
        /// can fill the caller's object but cannot swap it for a new one.
        /// </summary>
        void Parse(string record, Dictionary<string, object> readerObject, ParseResults parseResults);
    }

    public interface IAnonymize
    {
        /// <summary>
        /// Sent when the anonymize task progress changes.
        /// </summary>
        event Utils.Progress AnonymizeProgress;

        /// <summary>
        /// Anonymizes the data in a stream and writes it to the output stream.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="output">The output.</param>
        void Anonymize(Stream input, Stream output);
    }
}
