/*
 * Builds a waveform report from a caller-supplied list of clock times, drawing one strip centred
 * on each time. TimePoints must be set before BuildBody or FormatSummary runs, because both
 * iterate over it. Each clock time is checked against the recording length, and any time out of
 * range aborts the report with an ArgumentException. BuildBody adds the strips to the document
 * with a note on skipped time between them, while FormatSummary renders the same strips as image
 * files and returns their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Provides a waveform report of strips centered on selected clock times
    /// </summary>
    internal sealed class TimePointReport : WaveformReport
    {
        /// <summary>
        /// Collection of clock times where strips were requested
        /// </summary>
        private List<int> _strips;

        public TimePointReport()
        {
        }

        /// <summary>
        /// Gets the list of ClockTimes to render
        /// </summary>
        public List<int> TimePoints()
        {
            // Returns the stored list itself, so changes made through it affect later rendering.
            return _strips;
        }

        /// <summary>
        /// Sets the list of ClockTimes to render
        /// </summary>
        public void TimePoints(List<int> value)
        {
            _strips = value;
        }

        /// <summary>
        /// Gets the name of the report
        /// </summary>
        public override string GetReportDisplayName()
        {
            return Resources.ReportNameFullDisclosure;
        }

        /// <summary>
        /// TimePointReport render method
        /// </summary>
        protected override void BuildBody()
        {
            // Bail if there's no document
            if (GetCase() == null)
            {
                return;
            }

            int startClockTime = Int32.MinValue;
            // The gap notes use this compact 10 point style, derived from heading2 with its
            // paragraph format cleared.
            Style style = GetDocument().Styles.AddStyle("time", "heading2");
            style.Font.Size = Unit.FromPoint(10);
            style.ParagraphFormat.ClearAll();
            double progress = 0;
            int count = TimePoints().Count();

            // Loop through ClockTimes specified
            if (count == 0)
            {
                GetDocument().LastSection.AddParagraph(Resources.ReportNoStrips);
            }
            else
            {
                // Progress is reported before each strip, so four times give 0, 25, 50 and 75,
                // followed by 100 after the loop.
                foreach (int ClockTime in TimePoints())
                {
                    // Check for Out of range of an invalid ClockTime
                    if (ClockTime < 0 || ClockTime > GetCase().DefibConfig.Length)
                    {
                        // Times from 0 through the recording length inclusive are accepted; any
                        // other value stops the whole report.
                        throw new ArgumentException(Resources.InvalidTimeRange);
                    }

                    // Update the progress meter
                    ReportStepProgress((int)((100.0 * progress++) / count), 2);

                    // This is the start of the strip centred on the current time.
                    int begin = ClockTime - (GetGraphSpanSeconds() / 2);

                    // startClockTime holds the end of the previous strip, so the first strip never
                    // gets a gap note. With span 10 and times 20 then 50, the first strip ends at
                    // 25 and the second begins at 45, giving a 20 second gap note. Strips that
                    // overlap or touch get no note.
                    if (startClockTime > Int32.MinValue && begin > startClockTime)
                    {
                        GetDocument().LastSection.AddParagraph(String.Format(Resources.TimeGap, begin - startClockTime), style.Name);
                        // An empty centred paragraph follows each gap note.
                        GetDocument().LastSection.AddParagraph().Format.Alignment = ParagraphAlignment.Center;
                    }

                    AddWaveformImages(ClockTime);

                    startClockTime = begin + GetGraphSpanSeconds();
                }
            }
                
            // Update the progress meter
            ReportStepProgress(100, 2);
        }

        /// <summary>
        /// Generates a TimePointReport as images and returns their file names
        /// </summary>
        /// <param name="format">The format to render into</param>
        /// <param name="path">Directory to write the image to</param>
        public override string[] FormatSummary(string format, string path)
        {
            // Bail if there's no document
            if (GetCase() == null)
            {
                // Null, rather than an empty array, signals that no case is loaded.
                return null;
            }

            double progress = 0;
            var tiles = new List<string>();

            int count = TimePoints().Count();
            // Waveforms without data are filtered out once and reused for every time point.
            List<Waveform> wfs = ((IEnumerable<Waveform>)GetWaveforms()).Where(HasWaveformData).ToList();

            // Loop through ClockTimes specified
            foreach (int ClockTime in TimePoints())
            {
                // Check for Out of range of an invalid ClockTime
                if (ClockTime < 0 || ClockTime > GetCase().DefibConfig.Length)
                {
                    throw new ArgumentException(Resources.InvalidTimeRange);
                }

                // Update the progress meter
                ReportStepProgress((int)((100.0 * progress++) / count), 2);

                // No gap notes are produced here, and an empty list simply returns an empty array.
                tiles.AddRange(this.RenderWaveformImages(ClockTime, format, path, wfs));
            }

            // Update the progress meter
            ReportStepProgress(100, 2);

            return tiles.ToArray();
        }
    }
}
