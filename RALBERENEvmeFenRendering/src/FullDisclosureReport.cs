/*
 * Builds a full disclosure report that covers a case's recording, from a start offset to an end
 * offset in seconds, as consecutive waveform strips spaced one graph span apart. BuildBody uses
 * this stepping to add strips to the document, and FormatSummary uses the same stepping to render
 * them as image files and return their names. When no range is set, the start is 0 and the end is
 * the configured recording length, or 0 when there is no configuration. GetReportTitle derives a
 * title from the range unless SetReportTitle has stored a non-empty one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Represents the full disclosure report
    /// </summary>
    internal sealed class FullDisclosureReport : WaveformReport
    {
        /// <summary>
        /// The title of the current report, when set explicitly
        /// </summary>
        private string _reportTitle;

        public FullDisclosureReport()
        {
        }

        /// <summary>
        /// Gets the name of the report
        /// </summary>
        public override string GetReportDisplayName()
        {
            return Resources.ReportNameFullDisclosure;
        }

        /// <summary>
        /// Gets the title of the report
        /// </summary>
        public override string GetReportTitle()
        {
            // A stored title takes priority, but an empty string counts as unset, so
            // SetReportTitle(String.Empty) brings back the derived title.
            if (!String.IsNullOrEmpty(_reportTitle))
            {
                return _reportTitle;
            }

            string model = String.Empty;

            TimeSpan begin = TimeSpan.FromSeconds(GetRangeStart() ?? 0);
            string beginTime, endTime;

            // With a configuration, the offsets become clock times: a start of 90 and a reference
            // time of 10:00:00 give a begin of 10:01:30, formatted with TimeFormat. When there is
            // no reference time, the recorded time is used instead.
            if ((GetCase() != null) && (GetCase().DefibConfig != null))
            {
                TimeSpan end = TimeSpan.FromSeconds(GetRangeEnd() ?? GetCase().DefibConfig.Length);
                // When a report name is set, it takes the place of the model description.
                model = GetReportName() ?? EnumUtils.Description(GetCase().DefibConfig.Model, (CultureInfo)null);

                DateTime beginDate = (GetCase().DefibConfig.ReferenceDateTime ?? GetCase().DefibConfig.Recorded) + begin;
                DateTime endDate = (GetCase().DefibConfig.ReferenceDateTime ?? GetCase().DefibConfig.Recorded) + end;

                beginTime = beginDate.ToString(Resources.TimeFormat);
                endTime = endDate.ToString(Resources.TimeFormat);
            }
            else
            {
                // Without a configuration, the model stays empty and the offsets are shown as
                // elapsed TimeSpan text, so 90 seconds appears as 00:01:30.
                TimeSpan end = TimeSpan.FromSeconds(GetRangeEnd() ?? 0);
                beginTime = begin.ToString();
                endTime = end.ToString();
            }

            return String.Format(Resources.ReportTitleFullDisclosure, model, beginTime, endTime);
        }

        /// <summary>
        /// Sets the title of the report
        /// </summary>
        public override void SetReportTitle(string value)
        {
            _reportTitle = value;
        }

        /// <summary>
        /// FullDisclosureReport render method
        /// </summary>
        protected override void BuildBody()
        {
            // Bail if there's no document
            if (GetCase() == null)
            {
                return;
            }

            int begin = GetRangeStart() ?? 0;
            int end = GetRangeEnd() ?? (GetCase().DefibConfig != null ? GetCase().DefibConfig.Length : 0);
            int clocktime = end - begin;

            bool hasResults = false;

            // The loop steps by one graph span and runs up to half a span past the end, so a
            // partial final strip is still drawn. With start 0, end 25 and span 10, strips are
            // drawn at 0, 10, 20 and 30, because 30 <= 25 + 5.
            for (int i = begin; i <= (end + (GetGraphSpanSeconds() / 2)); i += GetGraphSpanSeconds())
            {
                hasResults = true;

                this.AddWaveformImages(i);

                // Update the progress meter
                var percent = (int)((100.0 * (i - begin)) / (clocktime + 1));
                // The +1 keeps the divisor above zero when start equals end. Strips past the end
                // can exceed 100 percent (30 over 26 gives 115), which is why the value is
                // clamped.
                ReportStepProgress(percent > 100 ? 100 : percent, 2);
            }

            // This is reached only when the start lies more than half a span beyond the end, so
            // that no strip was added.
            if (!hasResults)
                GetDocument().LastSection.AddParagraph(Resources.ReportNoStrips);

            // Update the progress meter
            ReportStepProgress(100, 2);
        }


        /// <summary>
        /// Generates a FullDisclosureReport as images and returns their file names
        /// </summary>
        public override string[] FormatSummary(string format, string path)
        {
            // Bail if there's no document
            if (GetCase() == null)
            {
                // Null, rather than an empty array, signals that no case is loaded.
                return null;
            }

            int i;
            int begin = GetRangeStart() ?? 0;
            int end = GetRangeEnd() ?? (GetCase().DefibConfig != null ? GetCase().DefibConfig.Length : 0);
            int clocktime = end - begin;

            var tiles = new List<string>();

            // Waveforms without data are filtered out once, and the same list is reused for every
            // strip.
            List<Waveform> wfs = ((IEnumerable<Waveform>)GetWaveforms()).Where(HasWaveformData).ToList();

            for (i = begin; i <= (end + (GetGraphSpanSeconds() / 2)); i += GetGraphSpanSeconds())
            {
                // Each strip can produce several image files, and they are collected in strip
                // order.
                tiles.AddRange(this.RenderWaveformImages(i, format, path, wfs));

                // Update the progress meter
                var percent = (int)((100.0 * (i - begin)) / (clocktime + 1));
                ReportStepProgress(percent > 100 ? 100 : percent, 2);
            }

            // Update the progress meter
            ReportStepProgress(100, 2);

            return tiles.ToArray();
        }
    }
}
