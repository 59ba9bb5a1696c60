using System;
using System.Collections.Generic;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;
using MigraDocCore.Rendering;
using Resources = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Report listing the strips of the selected events.
    /// </summary>
    internal sealed partial class ReportStripsEventSummary : WaveformReport
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportStripsEventSummary"/> class.
        /// </summary>
        public ReportStripsEventSummary()
            : base()
        {
        }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        /// <returns>The name.</returns>
        public override string GetReportDisplayName()
        {
            return Resources.ReportNameEventSummary;
        }

        /// <summary>
        /// Generates document...
        /// </summary>
        protected override void BuildBody()
        {
            #region Report

            // Exit if no case is loaded
            if (GetCase() == null)
                return;

            // Set data range
            int startPeriod = GetRangeStart() ?? 0;
            // Without a range end, the range runs to the length of DefibConfig, or to 0 without one.
            int endPeriod   = GetRangeEnd()  ?? (GetCase().DefibConfig != null ? GetCase().DefibConfig.Length : 0);

            // int.MinValue marks that no strip has been placed yet. The first event always passes
            // the sec >= prev test, and the gap check below skips it.
            int prev = int.MinValue;

            Style s = GetDocument().Styles.AddStyle(StringDecoder.DecodeString(1904287023), StringDecoder.DecodeString(1904285304));
            s.Font.Size = Unit.FromPoint(10);
            s.ParagraphFormat.ClearAll();

            // Only events within the range are kept, in the order they appear in Events. The
            // overlap skip compares each event only against the last strip placed.
            List<int> qSeconds = GetCase().Events.Where(x => IsEventSelected(x, startPeriod, endPeriod)).Select(x => x.Second).ToList();
            double event_count = 0;

            if (qSeconds.Count == 0)
            {
                // With no strips, this placeholder is written, but the event type list below is
                // still added.
                GetDocument().LastSection.AddParagraph(Resources.ReportNoStrips);
            }
            else
            {
                foreach (int sec in qSeconds)
                {
                    // Generate event loop progress report.
                    ReportStepProgress((int)(100d * event_count++ / qSeconds.Count), 2);

                    // Event is not earlier than the end of the previous strip.
                    if (sec >= prev)
                    {
                        // Start of the strip centered at sec.
                        int center = sec - GetGraphSpanSeconds() / 2;

                        // Time gap exists.
                        if (prev > int.MinValue && center > prev)
                        {
                            // The gap is the number of seconds between the end of the previous
                            // strip and the start of this one.
                            GetDocument().LastSection.AddParagraph(string.Format(Resources.TimeGap, center - prev), s.Name);
                            GetDocument().LastSection.AddParagraph().Format.Alignment = ParagraphAlignment.Center;
                        }

                        // Create header row (information) for a strip.
                        AddWaveformImages(sec);
                        // prev holds the end of the strip just placed. For example, with a 10 s
                        // span and an event at 100, the strip starts at 95 and prev becomes 105.
                        // An event at 103 is then skipped because it lies inside that strip. An
                        // event at 120 starts a strip at 115, so a 10 s gap is noted.
                        prev = center + GetGraphSpanSeconds();
                    }
                }
            }

            AddEventTypeCount();
            ReportStepProgress(100, 2);

            #endregion
        }

        /// <summary>
        /// Renders the strips of the selected events of the loaded case.
        /// </summary>
        /// <param name="entireReport">The first text passed to the strip rendering.</param>
        /// <param name="command">The second text passed to the strip rendering.</param>
        /// <returns>The rendered strips.</returns>
        public override string[] FormatSummary(string entireReport, string command)
        {
            #region Report

            // Exit if no case is loaded
            if (GetCase() == null)
                return null;

            // Set data range
            int startPeriod = GetRangeStart() ?? 0;
            int endPeriod = GetRangeEnd() ?? (GetCase().DefibConfig != null ? GetCase().DefibConfig.Length : 0);

            int prev = int.MinValue;
            
            List<int> qSeconds = this.GetCase().Events.Where(x => IsEventSelected(x, startPeriod, endPeriod)).Select(x => x.Second).ToList();
            double event_count = 0;

            // Create list of rendered strips.
            List<string> commands = new List<string>();

            foreach (int sec in qSeconds)
            {
                // Generate event loop progress report.
                ReportStepProgress((int)(100d * event_count++ / qSeconds.Count), 2);

                // Event is not earlier than the end of the previous strip.
                if (sec >= prev)
                {
                    // Start of the strip centered at sec.
                    int center = sec - GetGraphSpanSeconds() / 2;

                    // Create header row (information) for a strip.
                    List<Waveform> qWaveforms = GetWaveforms().Where(this.HasWaveformData).ToList();
                    commands.AddRange(RenderWaveformImages(sec, entireReport, command, qWaveforms));
                    prev = center + GetGraphSpanSeconds();
                }
            }

            ReportStepProgress(100, 2);
            // This returns an empty array when no events are selected, but null when no case is
            // loaded.
            return commands.ToArray();
            #endregion
        }

        /// <summary>
        /// Adds the list of selected event types to the document.
        /// </summary>
        private void AddEventTypeCount()
        {
            // Style
            Style sLeft = GetDocument().Styles.AddStyle(StringDecoder.DecodeString(1904287001), StringDecoder.DecodeString(1904285304));

            sLeft.ParagraphFormat.ClearAll();

            // The tab stops sit at half and at full content width, which splits each line into two
            // equal columns.
            float width = (float)GetContentWidth(GetDocument().LastSection) / 2f;
            sLeft.ParagraphFormat.AddTabStop(width).Alignment = TabAlignment.Left;
            sLeft.ParagraphFormat.AddTabStop(width * 2).Alignment = TabAlignment.Left;

            // Style
            Style s = GetDocument().Styles.AddStyle(StringDecoder.DecodeString(1904286984), StringDecoder.DecodeString(1904285304));
            s.Font.Bold = true;
            Queue<string> qLeft, qRight;

            // Style
            Style typeStyle = GetDocument().Styles.AddStyle(StringDecoder.DecodeString(1904287079), StringDecoder.DecodeString(1904287001));

            // The event type list always starts on a new page.
            GetDocument().LastSection.AddPageBreak();
            MigraDocCore.DocumentObjectModel.Paragraph p = GetDocument().LastSection.AddParagraph();
            p.Style = s.Name;
            if (UsesDefaultCulture())
            {
                // An extra leading line break is added only under the default culture.
                p.AddLineBreak();
            }
            p.AddText(Resources.EventsSelectedForReport);

            if (GetEventTypes() != null)
            {
                // The left column takes the extra item when the count is odd: 5 types give 3 on
                // the left and 2 on the right. The loop is therefore driven by the left queue.
                int halfCount = (int)Math.Ceiling(GetEventTypes().Count / 2d);

                // Get queue of all event types
                List<string> qTypes = GetEventTypes().Select(delegate (EventType x) { return EnumUtils.Description(x, null); }).ToList();
                qLeft = new Queue<string>(qTypes.Where((x, i) => i < halfCount));
                qRight = new Queue<string>(qTypes.Where((x, i) => i >= halfCount));

                p = GetDocument().LastSection.AddParagraph();
                p.Style = typeStyle.Name;

                while (qLeft.Count > 0)
                {
                    p.AddText(qLeft.Dequeue());
                    if (qRight.Count > 0)
                    {
                        p.AddTab();
                        p.AddText(qRight.Dequeue());
                    }
                    p.AddLineBreak();
                }
            }
        }
    }
}
