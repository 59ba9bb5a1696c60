/*
 * Static helpers that draw ECG-style waveforms and event markers onto Iocomp plots and turn the
 * results into images. PlotSampleTransition works as a state machine driven by the caller's
 * previous and current SampleState: good samples go to the main channel, bad spans go to a
 * separate pace channel, and null points break the lines between them. PlotEvents gathers the
 * events, sorts them and hands each one to AnnotateEvent, passing by ref the stacking state that
 * carries over from one event to the next. ApplyPlotColors recolors the limit lines by the "Limit"
 * and "Annotation" name prefixes, the second of which AnnotateEvent assigns. CombineBitmaps stacks
 * images vertically.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Iocomp.Classes;
using Iocomp.Instrumentation.Plotting;
using Iocomp.Types;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    internal static class PlotUtils
    {
        /// <summary>
        /// Shift used when closing a pace-channel segment, so the gap lands just after the closing
        /// point and does not share its X value.
        /// </summary>
        public static readonly TimeSpan OneMillisecond = TimeSpan.FromMilliseconds(1);

        /// <summary>
        /// Returns Unknown for a null or empty list; otherwise the first sample must implement
        /// IEcgData, or the cast throws InvalidCastException.
        /// </summary>
        public static LeadType FirstLeadType(List<IDataSample> samples)
        {
            return samples == null || samples.Count == 0 ? LeadType.Unknown : ((IEcgData)samples[0]).LeadType;
        }

        /// <summary>
        /// Picks the state to plot where a waveform has no data. The result is Bad when the config
        /// says the waveform is recorded continuously, or for ECG leads on the four listed models;
        /// a null config, any other model and any unlisted waveform give Missing.
        /// </summary>
        public static SampleState GetWaveformState(IDefibConfig config, Waveform waveform)
        {
            if (config == null)
            {
                return SampleState.Missing;
            }

            switch (waveform)
            {
                case Waveform.Etco2:
                    return config.ContinuousEtco2 ? SampleState.Bad : SampleState.Missing;

                case Waveform.Spo2:
                    return config.ContinuousSpo2 ? SampleState.Bad : SampleState.Missing;

                case Waveform.Ecg:
                case Waveform.Ecg2:
                case Waveform.Ecg3:
                case Waveform.Ecg4:
                    switch (config.Model)
                    {
                        case DefibType.RSeries:
                        case DefibType.XSeries:
                        case DefibType.ESeries:
                        case DefibType.MSeries:
                            return SampleState.Bad;

                        default:
                            return SampleState.Missing;
                    }
            }

            return SampleState.Missing;
        }

        /// <summary>
        /// Adds nothing for a sample whose state equals the previous one, except for Good and spike
        /// samples. A run of Bad samples therefore becomes one straight pace-channel segment, drawn
        /// from the point added on entry to the point added on exit. The method keeps no state, so
        /// the caller must pass the previous sample's state as lastState.
        /// </summary>
        public static void PlotSampleTransition(DateTime time, double value, double paceOffset,
            double defaultOffset, PlotChannelBase channel, PlotChannelBase paceChannel, SampleState lastState,
            SampleState state)
        {
            switch (state)
            {
                case SampleState.Good:
                    switch (lastState)
                    {
                        case SampleState.Bad:
                            // Closes the bad span: the pace line ends at the pace level, drops to
                            // the trace level at the same X, and then breaks 1 ms later so the
                            // next bad span starts unconnected.
                            AddPoint(paceChannel, time, value + paceOffset);
                            AddPoint(paceChannel, time, value + defaultOffset);
                            AddGap(paceChannel, time + OneMillisecond);
                            break;
                    }

                    AddPoint(channel, time, value + defaultOffset);
                    break;

                case SampleState.ExternalPacingSpike:
                    switch (lastState)
                    {
                        case SampleState.Bad:
                            AddPoint(paceChannel, time, value + paceOffset);
                            AddPoint(channel, time, value + paceOffset);
                            AddGap(paceChannel, time + OneMillisecond);
                            break;
                    }

                    // Only the first sample of a spike run is lifted. With value 1.0 and
                    // defaultOffset 0, the first spike point sits at 1.5 and the following spike
                    // points sit at 1.0. The change applies only to this local parameter.
                    if (lastState != SampleState.ExternalPacingSpike)
                    {
                        defaultOffset = 0.5;
                    }

                    AddPoint(channel, time, value + defaultOffset);
                    break;

                case SampleState.Bad:
                    switch (lastState)
                    {
                        case SampleState.Good:
                        case SampleState.ExternalPacingSpike:
                            // The previous state was Good or spike, and both of those add a point
                            // to channel, so IndexLast refers to an existing point, provided the
                            // caller passes the same channel each time.
                            var nextValue = channel.GetY(channel.IndexLast);

                            AddPoint(paceChannel, time, nextValue);
                            AddPoint(paceChannel, time, value + paceOffset);
                            // Breaks the main trace so it does not join across the bad span to the
                            // next good sample.
                            AddGap(channel, time);
                            break;

                        case SampleState.Begin:
                        case SampleState.Missing:
                            // Opens a pace segment without a lead-in point, because the main
                            // channel has no preceding point to connect from.
                            AddPoint(paceChannel, time, value + paceOffset);
                            break;
                    }

                    break;

                case SampleState.Missing:
                    switch (lastState)
                    {
                        case SampleState.Good:
                        case SampleState.ExternalPacingSpike:
                            AddGap(channel, time);
                            break;

                        case SampleState.Bad:
                            AddPoint(paceChannel, time, value + paceOffset);
                            AddGap(paceChannel, time + OneMillisecond);
                            break;
                    }

                    break;

                case SampleState.End:
                    switch (lastState)
                    {
                        case SampleState.Bad:
                            // Ends an open bad span at the final time; no gap follows because
                            // nothing is plotted after End.
                            AddPoint(paceChannel, time, value + paceOffset);
                            break;
                    }

                    break;
            }
        }

        public static void AddPoint(PlotChannelBase channel, DateTime time, double value)
        {
            channel.AddXY(time, value);
        }

        public static void AddGap(PlotChannelBase channel, DateTime time)
        {
            // AddNull adds an empty point, which breaks the channel's line at this X.
            channel.AddNull(time);
        }

        /// <summary>
        /// The annotation stacking state is kept in locals here and passed by ref, so it carries
        /// across every event in this one call and starts fresh on each call.
        /// </summary>
        public static void PlotEvents(Plot report, IEnumerable<IEvent> events, IEnumerable<IVital> vitals,
            bool appendPaperSpeed, ICollection<EventType> highlightTypes, bool longText, TimeSpan zeroSampleTime,
            Color eventColor, DateTime startTime, TimeSpan xScroll)
        {
            var temp = new List<IEvent>();

            if (events != null)
            {
                temp.AddRange(events);
            }

            // The marker is added only when events is non-null and appendPaperSpeed is true.
            if (events != null && appendPaperSpeed)
            {
                // Example: an xScroll of 75.25 s gives (int)TotalSeconds = 75 and Milliseconds =
                // 250, so the marker sits at 75 s 250 ms.
                temp.Add(new TimeMarkerEvent((int)xScroll.TotalSeconds, xScroll.Milliseconds));
            }

            var prevTime = DateTime.MinValue;
            // Maximum number of labels stacked in one cluster before the overflow handling starts.
            var annotationCount = longText ? 8 : 6;
            var annotationTracker = 0;
            var annotationHeight = report.YAxes[0].Span / 10;
            // Stacking starts just below the top of the Y axis. Example: with Max 5 and span 10,
            // the height is 1 and the first label is at 4.5 for long text or 3.5 otherwise.
            var annotationOffset = report.YAxes[0].Max - (longText
                ? annotationHeight / 2
                : 3 * annotationHeight / 2);
            var annotationY = annotationOffset;
            var lastXInit = DateTime.MinValue;
            var didPlotMessage = false;

            // AnnotateEvent compares each event's time with the one before it, so the order
            // ToStableSortedList returns decides which events form a cluster.
            foreach (var e in temp.ToStableSortedList())
            {
                AnnotateEvent(report, e, ref prevTime, annotationCount, ref annotationTracker, annotationHeight,
                    annotationOffset, ref annotationY, ref lastXInit, ref didPlotMessage, appendPaperSpeed,
                    highlightTypes, zeroSampleTime, startTime, eventColor, longText);
            }
        }

        /// <summary>
        /// Draws one event. Events within zeroSampleTime of the previous annotated event are
        /// stacked downwards, one annotationHeight apart. Once maxAnnotations labels are stacked, a
        /// single "more events" label is drawn and the rest are dropped, until an event falls
        /// outside zeroSampleTime of the cluster's first event (lastXInit).
        /// </summary>
        private static void AnnotateEvent(Plot report, IEvent e, ref DateTime prevTime, int maxAnnotations,
            ref int annotationTracker, double annotationHeight, double annotationOffset, ref double annotationY,
            ref DateTime lastXInit, ref bool didPlotMessage, bool appendPaperSpeed, ICollection<EventType> highlightTypes,
            TimeSpan zeroSampleTime, DateTime startTime, Color eventColor, bool longText)
        {
            switch (e.Type)
            {
                case EventType.SamplingStopped:
                case EventType.SamplingResumed:
                    // Skipped events add no line or label and leave prevTime unchanged.
                    return;
            }

            var highlight = highlightTypes != null && highlightTypes.Contains(e.Type);

            var time = startTime + TimeSpan.FromSeconds(e.Second) + TimeSpan.FromMilliseconds(e.Millisecond);
            // Events sharing a timestamp share one dashed line. This check runs before the early
            // return below, so dropped events still get a line.
            if (time != prevTime)
            {
                var limit = new PlotLimitLineX
                {
                    Name = "Annotation",
                    XAxisName = report.XAxes[0].Name,
                    YAxisName = report.YAxes[0].Name,
                    XReference = time.ToOADate(),
                    Visible = true,
                    Enabled = false,
                    Line =
                    {
                        Color = eventColor,
                        Style = PlotPenStyle.Dash
                    },
                    Layer = 110
                };

                report.Limits.Add(limit);
            }

            if ((time - prevTime) < zeroSampleTime)
            {
                if (annotationTracker < maxAnnotations)
                {
                    // Short-text trace from the top O: the labels sit at O, O-h, O-2h and O-5h,
                    // because tracker 3 steps by 3h, and then at O-6h and O-7h. With long text,
                    // trackers 2 and 6 step by 2h, giving O, O-h, O-3h … O-6h, O-8h and O-9h.
                    var adjust = 1;
                    if (longText)
                    {
                        if (annotationTracker == 2 || annotationTracker == 6)
                        {
                            adjust = 2;
                        }
                    }
                    else if (annotationTracker == 3)
                    {
                        adjust = 3;
                    }

                    annotationY -= adjust * annotationHeight;
                    annotationTracker++;
                }
                else if ((time - lastXInit) < zeroSampleTime)
                {
                    // The first overflow event gets the "more events" label; every later overflow
                    // event returns here, and prevTime is not advanced for it.
                    if (!didPlotMessage)
                    {
                        didPlotMessage = true;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // The cluster has drifted more than zeroSampleTime past its first event, so
                    // this event starts a new stack at the top.
                    annotationY = annotationOffset;
                    annotationTracker = 1;
                    lastXInit = time;
                    didPlotMessage = false;
                }
            }
            else
            {
                // The first event always lands here because prevTime starts at DateTime.MinValue.
                annotationY = annotationOffset;
                annotationTracker = 1;
                lastXInit = time;
                didPlotMessage = false;
            }

            var annotation = new PlotAnnotationText
            {
                Name = "Annotation ",
                XAxisName = report.XAxes[0].Name,
                YAxisName = report.YAxes[0].Name,
                Text = e.ToString(),
                X = time.ToOADate(),
                Visible = appendPaperSpeed,
                Enabled = false,
                ForeColor = eventColor
            };

            annotation.TextLayout.AlignmentHorizontal.Style = StringAlignment.Far;
            annotation.TextLayout.AlignmentVertical.Style = StringAlignment.Center;
            annotation.Font = new Font(new FontFamily(Resources.ReportDefaultFont), 8F, highlight ? FontStyle.Bold : FontStyle.Regular);
            annotation.Height = .125;
            annotation.UnitTypeSize = PlotUnitType.Inch;
            annotation.Layer = 110;

            if (didPlotMessage)
            {
                annotation.Text = Resources.MoreEventsLogged;
                // The overflow label goes one height below the last stacked label.
                annotation.Y = annotationY - annotationHeight;
            }
            else
            {
                annotation.Y = annotationY;

                if (highlightTypes != null && highlightTypes.Contains(e.Type))
                {
                    var font = new Font(annotation.Font, FontStyle.Bold);
                    annotation.Font = font;
                }
            }

            report.Annotations.Add(annotation);

            // Updated only for events that were labelled, so stacking compares against the last
            // drawn event.
            prevTime = time;
        }

        /// <summary>
        /// Major ticks share the grid color and minor ticks use the tick color. Every text
        /// annotation gets the text color. Limit lines not named with either prefix keep their
        /// color.
        /// </summary>
        public static void ApplyPlotColors(Plot plot, Color grid, Color tick, Color text, Color limit)
        {
            plot.DefaultGridLineColor = grid;

            foreach (PlotXAxis xAxis in plot.XAxes)
            {
                xAxis.GridLines.Color = grid;
                xAxis.ScaleDisplay.TickMajor.Color = grid;
                xAxis.ScaleDisplay.TickMinor.Color = tick;
            }

            foreach (PlotYAxis yAxis in plot.YAxes)
            {
                yAxis.GridLines.Color = grid;
                yAxis.ScaleDisplay.TickMajor.Color = grid;
                yAxis.ScaleDisplay.TickMinor.Color = tick;
            }

            var annotations = plot.Annotations.OfType<PlotAnnotationText>();
            foreach (var annotation in annotations)
            {
                annotation.ForeColor = text;
            }

            var limits = plot.Limits.OfType<PlotLimitLineX>();
            foreach (var lim in limits)
            {
                if (lim.Name.StartsWith("Limit"))
                {
                    lim.Color = limit;
                    lim.Line.Color = limit;
                }
                else if (lim.Name.StartsWith("Annotation"))
                {
                    lim.Color = text;
                    lim.Line.Color = text;
                }
            }
        }

        /// <summary>
        /// Example: images of 800x100 and 600x200 give an 800x300 result with the second image at
        /// y=100, left-aligned on white. Returns null for a null or empty list. The input bitmaps
        /// are not disposed, and the caller owns the result.
        /// </summary>
        public static Image CombineBitmaps(List<Bitmap> images)
        {
            if (images == null || !images.Any())
            {
                return null;
            }

            var width = images.Max(b => b.Width);
            var height = images.Sum(b => b.Height);
            var img = new Bitmap(width, height);
            var g = Graphics.FromImage(img);

            try
            {
                g.Clear(Color.White);

                var top = 0;
                foreach (var image in images)
                {
                    g.DrawImage(image, new Rectangle(0, top, image.Width, image.Height));
                    top += image.Height;
                }
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
            }

            return img;
        }

        /// <summary>
        /// Writes the image to a temporary .png-named file and returns whatever SafeMove returns
        /// for the destination and extension.
        /// </summary>
        public static string SaveImageAndMove(Image image, string ext, string dest)
        {
            var file = SafeFileOperations.GetTempFileNameWithExtension(".png");
            image.Save(file);
            return SafeFileOperations.SafeMove(file, dest, ext);
        }

        /// <summary>
        /// A synthetic UpdatedPaperSpeed event that PlotEvents places at the scroll offset. It
        /// orders by second and then millisecond, and equals another item only if that item is also
        /// a TimeMarkerEvent with the same time.
        /// </summary>
        internal sealed class TimeMarkerEvent : IComparable<IData>, IEquatable<IData>, IData, IEvent
        {
            private readonly int _second;
            private readonly int _millisecond;
            private readonly TimeSpan _asTimeSpan;

            public TimeMarkerEvent(int second, int millisecond)
            {
                _second = second;
                _millisecond = millisecond;
                // The arguments are days, hours, minutes, seconds and milliseconds, so the span is
                // exactly the marker's offset.
                _asTimeSpan = new TimeSpan(0, 0, 0, Second, Millisecond);
            }

            public EventType Type
            {
                get { return EventType.UpdatedPaperSpeed; }
            }

            public int Second
            {
                get { return _second; }
            }

            public int Millisecond
            {
                get { return _millisecond; }
            }

            public TimeSpan AsTimeSpan
            {
                get { return _asTimeSpan; }
            }

            public int CompareTo(IData other)
            {
                var comparer = Second.CompareTo(other.Second);
                return comparer != 0 ? comparer : Millisecond.CompareTo(other.Millisecond);
            }

            public bool Equals(IData other)
            {
                return other is TimeMarkerEvent && CompareTo(other) == 0;
            }

            public override string ToString()
            {
                return Type.Description();
            }
        }
    }
}
