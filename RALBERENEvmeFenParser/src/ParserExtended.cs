using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// ParserExtended provides parsing functionality and requires incoming objects to be pre-initialized before attempting a parse.
    /// </summary>
    public abstract class ParserExtended : Parser
    {
        /// <summary>
        /// Parses the given range of the file into the <paramref name="parseResults"/>.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">The data length.</param>
        /// <param name="parseResults">The parse results.</param>
        public abstract void Parse(string filePath, long dataStart, long dataLength, ref ParseResults parseResults);

        public ParserExtended()
        {
            // Copies the current culture so changing its calendar does not modify a read-only
            // shared instance.
            var culture = CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentCulture.ToString());
            // Use Gregorian calendar if the current calendar is not Gregorian. The C# Parser assumes that the calendar is Gregorian.
            if (!(culture.Calendar is GregorianCalendar))
            {
                culture.DateTimeFormat.Calendar = new GregorianCalendar();
                // Replaces the culture of the constructing thread only; parsing on another thread
                // keeps its own calendar.
                Thread.CurrentThread.CurrentCulture = culture;           
            }
        }
                
        /// <summary>
        /// Gets the audio file extension.
        /// </summary>
        /// <value>The audio file extension.</value>
        protected virtual string AudioFileExtension => string.Empty;

        /// <summary>
        /// Parses the case.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">The data length.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="runNumber">The run number.</param>
        /// <param name="lastName">Last name of the patient.</param>
        /// <param name="firstName">First name of the patient.</param>
        /// <param name="events">The events.</param>
        /// <param name="vitals">The vitals information.</param>
        public override void ParseCase(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals)
        {
            VerifyPath.File(filePath, Resources.Parser_CantFindCaseData);

            try
            {
                var parseResults = new ParseResults
                {
                    Events = new List<IEvent>(),
                    Vitals = new List<IVital>()
                };

                // Forwards generic progress into the case-specific event for the length of this
                // call; finally always detaches it.
                ParseProgress += RaiseParseCaseProgressEvent;

                this.Parse(filePath, dataStart, dataLength, ref parseResults);

                config = parseResults.DefibConfig;
                runNumber = parseResults.RunNumber;
                lastName = parseResults.LastName;
                firstName = parseResults.FirstName;
                // Events and Vitals are set before Parse, so ToArray cannot hit null unless the
                // implementation clears them.
                events = parseResults.Events.ToArray();
                vitals = parseResults.Vitals.ToArray();
            }
            finally
            {
                ParseProgress -= RaiseParseCaseProgressEvent;
            }
        }

        /// <summary>
        /// Parses the waveforms.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="dataStart">The data start.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="ecg">The electrocardiogram.</param>
        /// <param name="audioFile">The audio file.</param>
        public override void ParseWaveforms(string filePath, int dataStart, int dataLength, out IDefibConfig config, out IEcgData[] ecg, out string audioFile)
        {
            VerifyPath.File(filePath, Resources.Parser_CantFindCaseData);

            try
            {
                var parseResults = new ParseResults
                {
                    Ecg = new List<IDataSample>()
                };

                // Only formats with an audio extension get a temp target; the parser writes the
                // audio there.
                if (AudioFileExtension != string.Empty)
                {
                    parseResults.AudioFileTarget = SafeFileOperations.GetTempFileNameWithExtension(AudioFileExtension);
                }

                ParseProgress += RaiseParseWaveformsProgressEvent;

                this.Parse(filePath, dataStart, dataLength, ref parseResults);

                config = parseResults.DefibConfig;
                // Every ECG sample must implement IEcgData or the cast throws.
                ecg = parseResults.Ecg.Cast<IEcgData>().ToArray();
                // An empty string means no audio was produced, including when no target was set.
                audioFile = File.Exists(parseResults.AudioFileTarget) ? parseResults.AudioFileTarget : String.Empty;
            }
            finally
            {
                ParseProgress -= RaiseParseWaveformsProgressEvent;
            }
        }

        #region Exposed Methods
        /// <summary>
        /// Parses the case and retrieves all supported datatypes (when possible).
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="parseResults">The parse results.</param>
        public void Parse(string filePath, ref ParseResults parseResults)
        {
            var info = new FileInfo(filePath);
            // Files larger than int.MaxValue bytes overflow this cast to a wrong length.
            this.Parse(filePath, 0, (int)info.Length, ref parseResults);
        }
        #endregion // Exposed Methods

        #region Progress event handling
        /// <summary>
        /// Occurs when [parse progress].
        /// </summary>
        public event Progress ParseProgress;

        /// <summary>
        /// Raises the parse progress event.
        /// </summary>
        /// <param name="percent">The percent.</param>
        protected void RaiseParseProgressEvent(int percent)
        {
            var updateProgressEvent = ParseProgress;

            updateProgressEvent?.Invoke(percent);
        }

        /// <summary>
        /// Occurs when [anonymize progress].
        /// </summary>
        public event Progress AnonymizeProgress;

        /// <summary>
        /// Raises the anonymize progress event.
        /// </summary>
        /// <param name="percent">The percent.</param>
        protected void RaiseAnonymizeProgressEvent(int percent)
        {
            var updateProgressEvent = AnonymizeProgress;

            updateProgressEvent?.Invoke(percent);
        }
        #endregion //Progress event handling

        #region IParser Methods
        /// <summary>
        /// Anonymizes data files from the <paramref name="input"/> stream to the <paramref name="output"/> stream.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="output">The output.</param>
        public virtual void Anonymize(Stream input, Stream output)
        {
            // Reads Length once; the stream must be seekable for both Length and Position.
            long inputLength = input.Length;
            int tempInt32;
            while ((tempInt32 = input.ReadByte()) != -1)
            {
                // A cancelled copy returns with a partially written output and no exception.
                if (Cancelled)
                {
                    return;
                }

                output.WriteByte((byte)tempInt32);
                // Progress is raised per byte; e.g. after 512 of 1024 bytes it reports 50.
                RaiseAnonymizeProgressEvent((int)((input.Position / (double)inputLength) * 100d));
            }
        }
        #endregion // IParser Methods

        #region Overrides
        /// <summary>
        /// Allows an implementing type to perform additional initialization on the <paramref name="parseResults"/> instance.
        /// </summary>
        /// <param name="parseResults">The parse results.</param>
        protected virtual void InitializeParseResults(ParseResults parseResults)
        {
        }

        /// <summary>
        /// Uses a fresh results object, so anything the parse collects besides the returned fields
        /// is discarded.
        /// </summary>
        public override void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName)
        {
            ParseResults parseResults = new ParseResults();
            this.ParseInfo(filePath, dataStart, dataLength, out config, out runNumber, out lastName, out firstName, ref parseResults);
        }

        public override void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, ref ParseResults parseResults)
        {
            VerifyPath.File(filePath, Resources.Parser_CantFindCaseData);

            try
            {
                // Derived types prepare the results before Parse runs.
                InitializeParseResults(parseResults);

                ParseProgress += RaiseParseInfoProgressEvent;

                this.Parse(filePath, dataStart, dataLength, ref parseResults);

                config = parseResults.DefibConfig;
                runNumber = parseResults.RunNumber;
                lastName = parseResults.LastName;
                firstName = parseResults.FirstName;
            }
            finally
            {
                ParseProgress -= RaiseParseInfoProgressEvent;
            }
        }

        public override void ParseRealTime(string filePath, out ITrend[] trends, out IVitalTwl[] twelveLeads)
        {
            VerifyPath.File(filePath, Resources.Parser_CantFindCaseData);

            try
            {
                var parseResults = new ParseResults();

                InitializeParseResults(parseResults);

                // Set after InitializeParseResults, so any Trends or Vitals lists it created are
                // replaced.
                parseResults.Trends = new List<ITrend>();
                parseResults.Vitals = new List<IVital>();

                ParseProgress += RaiseParseRealTimeProgressEvent;

                this.Parse(filePath, ref parseResults);

                // Only twelve-lead vitals are returned; each must implement IVitalTwl or the
                // conversion throws.
                twelveLeads = parseResults.Vitals.ToList().FindAll(x => x.Type == VitalType.Twl).ConvertAll(o => (IVitalTwl)o).ToArray();
                trends = parseResults.Trends.ToArray();
            }
            finally
            {
                ParseProgress -= RaiseParseRealTimeProgressEvent;
            }
        }
        #endregion // Overrides

        #region Helper methods
        internal IEnumerable<IEvent> AddNibpVitalAsEvent(IEnumerable<IEvent> events, IEnumerable<IVital> vitals)
        {
            if (events == null)
            {
                // A null events list yields null rather than an empty list, even when vitals
                // exist.
                return null;
            }

            var newEvents = new List<IEvent>(events);

            if (vitals != null)
            {
                // Each NIBP vital becomes an event at the same time, with its text as the event
                // detail.
                newEvents.AddRange(vitals.OfType<IVitalNibp>().Select(o => new Event(o.Second, o.Millisecond, EventType.NibpMeasure, o.ToString())));
            }

            // The merged list is re-sorted so the added events fall in time order.
            return newEvents.ToStableSortedList();
        }

        #endregion // Helper methods

    } // end ParserExtended
}
