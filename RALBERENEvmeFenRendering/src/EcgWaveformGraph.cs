/*
 * Renders recorded defibrillator ECG traces, event markers and a vitals caption on an Iocomp plot
 * that scrolls to a chosen second of the incident. A Plot overload clears old data and then passes
 * each waveform through PlotDefib. PlotDefib stores the configuration, sets the incident start and
 * length, draws events, builds Measurements and attaches the samples to that waveform's
 * PlotCursor. The Second setter is the shared refresh path: it lays out the axes, recentres the
 * view on the requested time, replots through AppendSamples and rebuilds the vitals and mode
 * labels. Until a Plot call has stored a configuration, Second only records the value.
 */
using Iocomp.Classes;
using Iocomp.Instrumentation.Plotting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Provides an ECG waveform graph that is configurable.
    /// </summary>
    public class EcgWaveformGraph : BaseWaveformGraph
    {
        #region FIELDS, PROPERTIES

        /// <summary>
        /// The interval which the event label upper and lower boundaries are calculated from.
        /// </summary>
        private readonly TimeSpan EVENT_LABEL_RANGE = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The supported display modes and their maximum vital lengths.
        /// </summary>
        private readonly Dictionary<DisplayMode, Func<int>> DISPLAY_MODE_TO_MAX_VITAL_LENGTH = new Dictionary<DisplayMode, Func<int>>()
        {
            { DisplayMode.Zoomed, () => int.Parse(Resources.EcgWaveformGraphZoomedVitalMaxLineLength, CultureInfo.InvariantCulture) },
            { DisplayMode.Normal, () => int.Parse(Resources.EcgWaveformGraphNormalVitalMaxLineLength, CultureInfo.InvariantCulture) },
            { DisplayMode.Extended, () => int.Parse(Resources.EcgWaveformGraphExtendedVitalMaxLineLength, CultureInfo.InvariantCulture) },
            { DisplayMode.Tile, () => int.Parse(Resources.EcgWaveformGraphTileVitalMaxLineLength, CultureInfo.InvariantCulture) },
            { DisplayMode.StripsReport, () => int.Parse(Resources.EcgWaveformGraphStripsReportVitalMaxLineLength, CultureInfo.InvariantCulture) },
            { DisplayMode.SnapshotReport, () => int.Parse(Resources.EcgWaveformGraphSnpahotReportVitalMaxLineLength, CultureInfo.InvariantCulture) },
        };

        /// <summary>
        /// One cursor per waveform, holding its samples, the index and time reached so far, and the
        /// state used for missing stretches; ClearWaveforms resets these and PlotData reads them.
        /// </summary>
        private Dictionary<Waveform, PlotCursor> waveForms = new Dictionary<Waveform, PlotCursor>()
        {
            { Waveform.Ecg, new PlotCursor() },
            { Waveform.Ecg2, new PlotCursor() },
            { Waveform.Ecg3, new PlotCursor() },
            { Waveform.Ecg4, new PlotCursor() },
            { Waveform.FilteredEcg, new PlotCursor() }
        };

        /// <summary>
        /// Whether to show the gain.
        /// </summary>
        private bool ShowGainProperty = true;

        /// <summary>
        /// The defibrillator configuration.
        /// </summary>
        private IDefibConfig defibConfig;

        /// <summary>
        /// Measurements.
        /// </summary>
        private Measurements Measurements;

        /// <summary>
        /// The current second.
        /// </summary>
        private double second;

        /// <summary>
        /// Whether to show the values of the vitals.
        /// </summary>
        private bool showVitals;

        /// <summary>
        /// Whether to suppress the event text.
        /// </summary>
        private bool suppressEventText;

        /// <summary>
        /// Whether to suppress the event lines.
        /// </summary>
        private bool suppressEventLines;

        /// <summary>
        /// Whether the filtered ECG should be plotted.
        /// </summary>
        private bool isFilteredEcgPlotted;

        /// <summary>
        /// Whether the normal and zoomed ECG channels should render simultaneously, if both are available.
        /// </summary>
        private bool dualTrace;

        /// <summary>
        /// Whether to suppress the precase plotting.
        /// </summary>
        private bool suppressPrecasePlotting;

        /// <summary>
        /// The components of the control.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The plot.
        /// </summary>
        private Iocomp.Instrumentation.Plotting.Plot plot1;

        #endregion FIELDS, PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Instantiates an object of type <c>EcgWaveformGraph</c>.
        /// </summary>
        public EcgWaveformGraph()
        {
            // The plot and its named channels, axes and labels must exist before any property
            // below looks them up by name.
            this.InitializeComponent();

            // Hands the plot to the base class, whose code uses GraphControl.
            this.GraphControl = this.plot1;

            this.SuppressPrecasePlotting = false;
        }
        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// Clears the waveforms.
        /// </summary>
        protected override void ClearWaveforms()
        {
            // Rewinds every cursor to the first sample at the incident start, so the next PlotData
            // begins again from the start of the samples.
            foreach (var key in this.waveForms.Keys)
            {
                this.waveForms[key].sampleIndex = 0;
                this.waveForms[key].currentTime = this.IncidentStart;
                // The starting state for each waveform comes from the current configuration.
                this.waveForms[key].previousState = PlotUtils.GetWaveformState(this.defibConfig, key);
            }

            base.ClearWaveforms();
        }

        /// <summary>
        /// Gets and sets whether to suppress the event text
        /// </summary>
        public bool SuppressEventText
        {
            get => this.suppressEventText;
            // Setting the value also applies it at once to existing annotations; PlotDefib
            // reassigns it so that annotations created by PlotEvents get the same visibility.
            set
            {
                this.suppressEventText = value;
                // Only annotations whose names start with "Label" are affected, so VitalsLabel and
                // ModeLabel stay visible. Cast throws if an annotation is not a
                // PlotAnnotationText.
                this.GetLabels().ForEach(x => x.Visible = !value);
            }
        }

        /// <summary>
        /// Gets and/or sets whether the precase data will be suppressed.
        /// </summary>
        public bool SuppressPrecasePlotting
        {
            get => suppressPrecasePlotting;
            set => suppressPrecasePlotting = value;
        }

        /// <summary>
        /// Gets and/or sets whether to show the mode.
        /// </summary>
        public bool ShowMode
        {
            // Visibility of ModeLabel is managed by base helpers; UpdateVitalValues also reads
            // this value before writing the mode text.
            get => IsLabelShown("ModeLabel");
            set => ShowLabel("ModeLabel", value);
        }

        /// <summary>
        /// Gets and sets whether to suppress the event lines.
        /// </summary>
        public bool SuppressEventLines
        {
            get => suppressEventLines;
            set
            {
                suppressEventLines = value;
                // Only limit lines whose names start with "Limit" are hidden, so the CenterLine
                // limit is never affected by this setting.
                this.GetLimits().ForEach(x => x.Visible = !value);
            }
        }

        /// <summary>
        /// Gets the active ECG channel.
        /// </summary>
        public int ActiveEcgChannel
        {
            // Returns the first visible main trace in the fixed order Ecg, Ecg2, EcgZoomed, Ecg4,
            // numbered 1 to 4, or 0 when none is visible. Number 3 maps to the EcgZoomed channels,
            // which PlotData fills from Waveform.Ecg3.
            get
            {
                if (this.plot1.Channels["Ecg"].Visible)
                {
                    return 1;
                }

                if (this.plot1.Channels["Ecg2"].Visible)
                {
                    return 2;
                }

                if (this.plot1.Channels["EcgZoomed"].Visible)
                {
                    return 3;
                }

                if (this.plot1.Channels["Ecg4"].Visible)
                {
                    return 4;
                }

                return 0;
            }
            set
            {
                if (value < 1 || value > 4)
                {
                    throw new ArgumentOutOfRangeException(nameof(ActiveEcgChannel));
                }

                // Each trace has three channels: the main trace, its CompressedBackup and its
                // Baseline. For a value of 2, the three Ecg2 channels are shown and the other nine
                // are hidden. The filtered ECG channels are not touched here.
                var channelNames = new[] { "Ecg", "Ecg2", "EcgZoomed", "Ecg4" };
                for (var i = 0; i < channelNames.Length; i++)
                {
                    foreach (var suffix in new[] { string.Empty, "CompressedBackup", "Baseline" })
                    {
                        this.plot1.Channels[channelNames[i] + suffix].Visible = (i + 1) == value;
                    }
                }

                // Assigning the current value again runs the Second setter, which redraws the plot
                // and updates the vitals label for the new channel. Because the value does not
                // decrease, the cursors are not rewound.
                this.Second = this.second;
            }
        }

        [Browsable(false)]
        public override double Second
        {
            get => this.second;
            set
            {
                // Grid counts and ring buffer sizes are refreshed before anything else, so a
                // change of display mode or span is picked up on every assignment.
                this.SetXMinAndSpan();

                // Before any Plot call there is nothing to draw, so the time is only stored.
                if (this.defibConfig == null)
                {
                    this.second = value;
                    return;
                }

                // A move back in time rewinds the cursors, so the samples are appended again from
                // the start rather than onward from the later position.
                if (value < this.second)
                {
                    ClearWaveforms();
                }

                this.second = value;

                // The window is centred on the requested second. With a 6-second span and a value
                // of 10, the axes start at IncidentStart + 7 s and the centre line is at
                // IncidentStart + 10 s.
                var offset = TimeSpan.FromSeconds(this.XSpan.TotalSeconds / 2.0);
                var min = this.IncidentStart + TimeSpan.FromSeconds(this.second) - offset;

                // drawEnabled, which PlotDefib sets, forces the redraw even when the window start
                // has not moved.
                if (min != this.XMin || this.drawEnabled)
                {
                    foreach (PlotXAxis xAxis in this.plot1.XAxes)
                    {
                        // The Iocomp axes take OLE Automation dates, so the minimum is converted
                        // with ToOADate and the span is given in days.
                        xAxis.Min = min.ToOADate();
                        xAxis.Span = this.XSpan.TotalDays;
                    }

                    var centerTime = min + offset;
                    this.CenterLines.ForEach(x => x.XReference = centerTime.ToOADate());
                    this.PlotData();
                }

                // The labels are updated even when the redraw was skipped, so label-only settings
                // still take effect.
                this.UpdateVitalValues();
            }
        }

        /// <summary>
        /// Gets and sets whether to show the values of the vitals.
        /// </summary>
        public bool ShowVitals
        {
            get => this.showVitals;
            set
            {
                this.showVitals = value;
                // Reassigning Second rebuilds the vitals label, which is where showVitals is read.
                this.Second = this.second;
            }
        }

        /// <summary>
        /// Gets and/or sets whether to show the gain.
        /// </summary>
        public bool ShowGain
        {
            get => this.ShowGainProperty;
            set
            {
                this.ShowGainProperty = value;
                // Reassigning Second rebuilds the vitals label, which is where ShowGainProperty is
                // read.
                this.Second = this.second;
            }
        }

        /// <summary>
        /// Gets and/or sets whether the normal and zoomed ECG traces are rendered together.
        /// </summary>
        [Browsable(false)]
        public bool DualTrace
        {
            get => dualTrace;
            set => dualTrace = value;
        }

        /// <summary>
        /// Gets the event labels.
        /// </summary>
        private List<PlotAnnotationText> GetLabels()
        {
            // Each call returns a new list; Cast throws if any annotation is not a
            // PlotAnnotationText.
            return this.plot1.Annotations.Cast<PlotAnnotationText>().Where(x => x.Name.StartsWith("Label")).ToList();
        }

        /// <summary>
        /// Gets the limits.
        /// </summary>
        private List<PlotLimitLineX> GetLimits()
        {
            return this.plot1.Limits.Cast<PlotLimitLineX>().Where(x => x.Name.StartsWith("Limit")).ToList();
        }

        /// <summary>
        /// Causes the graph to set each axis.
        /// </summary>
        private void SetXMinAndSpan()
        {
            // A missing plot or an empty or negative span leaves the current axis setup unchanged.
            if (this.plot1 == null || this.XSpan.TotalSeconds <= 0)
            {
                return;
            }

            int majorX, midX, majorY, midY, yAxisMajor, yAxisMinor;
            // The span is truncated to whole seconds: a span of 6.8 s gives 6, which sets both the
            // tick counts below and the ring buffer size.
            var totalSeconds = (int)this.XSpan.TotalSeconds;
            var lineThickness = 1;
            // Picks tick counts per display mode. In the default modes, majorX is totalSeconds +
            // 1, so a 6-second span gives a major count of 7. Only Zoomed sets line thickness to
            // 3; all other modes use 1.
            switch (this.DisplayMode)
            {
                case DisplayMode.StripsReport:
                    majorX = 11;
                    midX = 4;
                    majorY = 3;
                    midY = 25;
                    yAxisMajor = 3;
                    yAxisMinor = 4;
                    break;
                case DisplayMode.Zoomed:
                    majorX = 11;
                    midX = 4;
                    majorY = 3;
                    midY = 4;
                    yAxisMajor = 6;
                    yAxisMinor = 4;
                    lineThickness = 3;
                    break;
                case DisplayMode.SnapshotReport:
                    majorX = totalSeconds + 1;
                    midX = 4;
                    majorY = 2;
                    midY = 0;
                    yAxisMajor = 3;
                    yAxisMinor = 4;
                    break;
                case DisplayMode.Normal:
                case DisplayMode.Extended:
                case DisplayMode.Tile:
                default:
                    majorX = totalSeconds + 1;
                    midX = 4;
                    majorY = majorX;
                    midY = midX;
                    yAxisMajor = 3;
                    yAxisMinor = 4;
                    break;
            }

            // Labels[0] is the vitals label, which InitializeComponent adds first.
            this.plot1.Labels[0].DockStartStyle = this.AlignTopLabelToDataViewOuter ? Iocomp.Types.PlotDockStartStopStyleDockableAll.DataViewOuter : Iocomp.Types.PlotDockStartStopStyleDockableAll.DataView;

            // Tick counts are applied by axis name: axes named with "Zoomed" take the X pair and
            // axes named with "Normal" take the Y pair.
            foreach (var xAxis in this.plot1.XAxes.Cast<PlotXAxis>().Where(x => x.Name.Contains("Zoomed")))
            {
                xAxis.ScaleDisplay.GeneratorFixed.MajorCount = majorX;
                xAxis.ScaleDisplay.GeneratorFixed.MinorCount = midX;
            }

            foreach (var xAxis in this.plot1.XAxes.Cast<PlotXAxis>().Where(x => x.Name.Contains("Normal")))
            {
                xAxis.ScaleDisplay.GeneratorFixed.MajorCount = majorY;
                xAxis.ScaleDisplay.GeneratorFixed.MinorCount = midY;
            }

            foreach (var xAxis in this.plot1.XAxes.Cast<PlotXAxis>().Where(x => x.Name.Contains("XAxisActionAndXAxisBase")))
            {
                xAxis.GridLines.Major.Thickness = lineThickness;
            }

            // The Y axis named "XAxisActionAndXAxisBase" receives the vertical tick counts and the
            // same grid line thickness.
            foreach (var yAxis in this.plot1.YAxes.Cast<PlotYAxis>().Where(x => x.Name.Contains("XAxisActionAndXAxisBase")))
            {
                yAxis.ScaleDisplay.GeneratorFixed.MajorCount = yAxisMajor;
                yAxis.ScaleDisplay.GeneratorFixed.MinorCount = yAxisMinor;
                yAxis.GridLines.Major.Thickness = lineThickness;
            }

            // The size is totalSeconds × 250 × 2, so a 6-second span gives each XY channel 3000
            // entries.
            foreach (var channel in this.plot1.Channels.OfType<PlotChannelTraceXY>())
            {
                // NOTE: Ring buffer count is crucial.  It must be at least 2 times the time span of the gridline span.
                // For safety, yet decenty frugal memory usage, multiply by 2x.
                channel.RingBufferCount = totalSeconds * 250 * 2;
            }
        }

        /// <summary>
        /// Plots the defibrillator data.
        /// </summary>
        /// <param name="defibConfig">The defibrillator configuration.</param>
        /// <param name="events">The events.</param>
        /// <param name="selectedEventTypes">The selected event types.</param>
        /// <param name="vitals">The vitals.</param>
        /// <param name="waveformEcg">The ECG waveform.</param>
        /// <param name="waveformEcg2">The ECG 2 waveform.</param>
        /// <param name="waveformEcg3">The ECG 3 waveform.</param>
        /// <param name="waveformEcg4">The ECG 4 waveform.</param>
        public void Plot(IDefibConfig defibConfig, List<IEvent> events, List<EventType> selectedEventTypes,
            List<IVital> vitals, List<IDataSample> waveformEcg, List<IDataSample> waveformEcg2,
            List<IDataSample> waveformEcg3, List<IDataSample> waveformEcg4, bool suppressEventText = false)
        {
            // Clears all cursors and the filtered flag before the four waveforms are loaded.
            this.ResetData();

            // Each PlotDefib call clears the plot, plots the events again and recomputes
            // IncidentLength from the samples it is given. After these four calls, IncidentLength
            // reflects the configuration length and waveformEcg4's last sample.
            this.PlotDefib(defibConfig, events, selectedEventTypes, vitals, Waveform.Ecg, waveformEcg, suppressEventText);
            this.PlotDefib(defibConfig, events, selectedEventTypes, vitals, Waveform.Ecg2, waveformEcg2, suppressEventText);
            this.PlotDefib(defibConfig, events, selectedEventTypes, vitals, Waveform.Ecg3, waveformEcg3, suppressEventText);
            this.PlotDefib(defibConfig, events, selectedEventTypes, vitals, Waveform.Ecg4, waveformEcg4, suppressEventText);

            // Setting Second to 0 lays out the axes, draws the samples around the incident start
            // and fills the labels.
            this.Second = 0;
        }

        /// <summary>
        /// Loads a single waveform. isFilteredEcgPlotted is set only when waveform is FilteredEcg,
        /// which then changes how UpdateVitalValues builds the caption.
        /// </summary>
        public void Plot(IDefibConfig defibConfig, List<IEvent> events, List<EventType> selectedEventTypes,
            List<IVital> vitals, Waveform waveform, IList<IDataSample> filteredEcgDataSamples, bool suppressEventText = false)
        {
            this.ResetData();
            this.PlotDefib(defibConfig, events, selectedEventTypes, vitals, waveform, filteredEcgDataSamples, suppressEventText);
            this.Second = 0;
        }

        #region Private Methods

        /// <summary>
        /// Plots the defibrillator data.
        /// </summary>
        /// <param name="events">The events.</param>
        /// <param name="selectedEventTypes">The selected event types.</param>
        /// <param name="vitals">The vitals.</param>
        private void PlotDefib(IDefibConfig defibConfig, List<IEvent> events, ICollection<EventType> selectedEventTypes,
            List<IVital> vitals, Waveform waveform, IList<IDataSample> waveformEcg, bool suppressEventText)
        {
            this.Clear();

            // The license check runs before the configuration or any samples are stored.
            RALBEREN.EvmeFen.License.License.RequireMinimumLicense(LicenseType.DisplayOnly);

            this.drawEnabled = true;

            this.defibConfig = defibConfig;

            // Must run before PlotEvents, which positions the events using IncidentStart and
            // IncidentLength.
            this.SetIncidentTimes(this.defibConfig, waveformEcg);

            // Plot Events
            this.PlotEvents(events, selectedEventTypes, vitals, suppressEventText);

            // Assigning each property to itself reapplies the current visibility to the labels and
            // limit lines that PlotEvents has just created.
            this.SuppressEventText = this.SuppressEventText;
            this.SuppressEventLines = this.SuppressEventLines;

            // UpdateVitalValues indexes Measurements by whole second to choose the vitals shown.
            this.Measurements = new Measurements(defibConfig, events, vitals);

            // Attaches the samples to the matching cursor, along with the state to use for missing
            // samples. An unknown waveform returns without storing samples.
            switch (waveform)
            {
                case Waveform.Ecg:
                    this.waveForms[Waveform.Ecg].Samples = waveformEcg;
                    this.waveForms[Waveform.Ecg].missingState = PlotUtils.GetWaveformState(defibConfig, Waveform.Ecg);
                    break;
                case Waveform.Ecg2:
                    this.waveForms[Waveform.Ecg2].Samples = waveformEcg;
                    this.waveForms[Waveform.Ecg2].missingState = PlotUtils.GetWaveformState(defibConfig, Waveform.Ecg2);
                    break;
                case Waveform.Ecg3:
                    this.waveForms[Waveform.Ecg3].Samples = waveformEcg;
                    this.waveForms[Waveform.Ecg3].missingState = PlotUtils.GetWaveformState(defibConfig, Waveform.Ecg3);
                    break;
                case Waveform.Ecg4:
                    this.waveForms[Waveform.Ecg4].Samples = waveformEcg;
                    this.waveForms[Waveform.Ecg4].missingState = PlotUtils.GetWaveformState(defibConfig, Waveform.Ecg4);
                    break;
                case Waveform.FilteredEcg:
                    this.isFilteredEcgPlotted = true;
                    this.waveForms[Waveform.FilteredEcg].Samples = waveformEcg;
                    this.waveForms[Waveform.FilteredEcg].missingState = PlotUtils.GetWaveformState(defibConfig, Waveform.FilteredEcg);
                    break;
                default:
                    return;
            }

        }

        /// <summary>
        /// Plots the events.
        /// </summary>
        /// <param name="events">The events.</param>
        /// <param name="selectedEventTypes">The selected event types.</param>
        /// <param name="vitals">The vitals.</param>
        private void PlotEvents(IEnumerable<IEvent> events, ICollection<EventType> selectedEventTypes, IEnumerable<IVital> vitals, bool suppressEventText)
        {
            // Event text is drawn only when suppressEventText is false; the configured label
            // range, event colour and incident window are passed through.
            PlotUtils.PlotEvents(this.plot1, events, vitals, !suppressEventText, selectedEventTypes, this.DualTrace, this.EVENT_LABEL_RANGE,
                this.EventColor, this.IncidentStart, this.IncidentLength);
        }

        /// <summary>
        /// Sets the incident times based upon the defibrillator configurations.
        /// </summary>
        private void SetIncidentTimes(IDefibConfig defibConfig, IList<IDataSample> waveformEcg)
        {
            // A case start time already set by the caller takes priority over the configuration's
            // time.
            if (string.IsNullOrEmpty(this.CaseStartTime))
            {
                this.CaseStartTime = defibConfig?.Time;
            }

            // Date and time are joined with a space and parsed with the current culture. If
            // parsing fails, including when there is no configuration, the current local time is
            // used as the start.
            if (!DateTime.TryParse(defibConfig?.Date + " " + this.CaseStartTime, out this.IncidentStart))
            {
                this.IncidentStart = DateTime.Now;
            }

            // A null configuration counts as a length of zero.
            var defibIncidentEnd = this.IncidentStart + TimeSpan.FromSeconds(defibConfig?.Length ?? 0);
            var incidentLengthEnd = defibIncidentEnd;

            // Account for waveforms whose samples might exceed the length of the defibrillator configuration.
            if (waveformEcg != null && waveformEcg.Count > 0)
            {
                var lastSample = waveformEcg.Last();
                // The last sample's offset is its Second plus its Millisecond.
                var waveformIncidentEnd = this.IncidentStart + TimeSpan.FromSeconds(lastSample.Second) + TimeSpan.FromMilliseconds(lastSample.Millisecond);

                // The longer of the two ends sets the length. With a configured length of 120 s
                // and a last sample at 125 s 500 ms, IncidentLength is 125.5 s.
                if (waveformIncidentEnd > defibIncidentEnd)
                {
                    incidentLengthEnd = waveformIncidentEnd;
                }
            }

            this.IncidentLength = incidentLengthEnd - this.IncidentStart;
        }

        /// <summary>
        /// Updates the vital values and the mode if applicable to its value.
        /// </summary>
        private void UpdateVitalValues()
        {
            // Without measurements the existing label text is left as it is.
            if (this.Measurements == null || !this.Measurements.Any())
            {
                return;
            }

            // Rounds toward zero and then clamps at zero: 3.9 gives 3, −0.7 gives 0 and −2.5 gives
            // −2, which then becomes 0.
            var miniSample = this.second < 0 ? (int)Math.Ceiling(this.second) : (int)Math.Floor(this.second);
            miniSample = miniSample < 0 ? 0 : miniSample;

            // Times past the last measured second show the last measurement.
            var data = miniSample >= this.Measurements.Count
                ? this.Measurements.Last()
                : this.Measurements[miniSample];

            var waveform = Waveform.Ecg;
            // Channel 1, or 0 when no channel is visible, falls through to Waveform.Ecg.
            switch (this.ActiveEcgChannel)
            {
                case 4:
                    waveform = Waveform.Ecg4;
                    break;
                case 3:
                    waveform = Waveform.Ecg3;
                    break;
                case 2:
                    waveform = Waveform.Ecg2;
                    break;
                default:
                    break;
            }

            int dataIndex;
            IEnumerable<object> waveFormData;
            // When the filtered ECG is loaded, its cursor provides the lead and gain data
            // whichever channel is active.
            if (!this.isFilteredEcgPlotted)
            {
                dataIndex = this.waveForms[waveform].sampleIndex;
                waveFormData= this.waveForms[waveform].Samples;
            }
            else
            {
                dataIndex = this.waveForms[Waveform.FilteredEcg].sampleIndex;
                waveFormData = this.waveForms[Waveform.FilteredEcg].Samples;
            }

            IEcgData ecgData = null;
            if (waveFormData != null)
            {
                // ToList copies the samples on each update, so the indexing below works on one
                // snapshot.
                var waveFormDataList = waveFormData.ToList();

                if (waveFormDataList.Count > 0)
                {
                    // A cursor index past the end of the list uses the last sample.
                    if (dataIndex >= waveFormDataList.Count)
                    {
                        ecgData = waveFormDataList.Last() as IEcgData;
                    }
                    else
                    {
                        var i = dataIndex;
                        var lastEcgData = waveFormDataList[i] as IDataSample;

                        // Skips forward over samples flagged Missing so that lead and gain come
                        // from real data; if every remaining sample is missing, ecgData stays
                        // null.
                        while (i < waveFormDataList.Count && (lastEcgData != null && lastEcgData.Missing))
                        {
                            i++;
                            lastEcgData = i < waveFormDataList.Count ? waveFormDataList[i] as IDataSample : null;
                        }

                        if (i < waveFormDataList.Count)
                        {
                            // The cast yields null for samples that are not IEcgData, which leads
                            // to the fallback caption below.
                            ecgData = waveFormDataList[i] as IEcgData;
                        }
                    }
                }
            }

            StringBuilder labelStringBuilder = new StringBuilder();

            // The filtered waveform's name always comes first in its caption.
            if (this.isFilteredEcgPlotted)
            {
                AppendToVitals(ref labelStringBuilder, EnumUtils.Description(Waveform.FilteredEcg));
            }

            if (this.showVitals || this.ShowGainProperty)
            {
                if (ecgData != null)
                {
                    // An unknown lead shows no lead or gain text. For unfiltered traces, the gain
                    // text follows the lead name.
                    if (ecgData.LeadType != LeadType.Unknown && !this.isFilteredEcgPlotted)
                    {
                        AppendToVitals(ref labelStringBuilder, EnumUtils.Description(ecgData.LeadType));

                        AppendToVitals(ref labelStringBuilder, string.Format(Resources.EventGain, EnumUtils.Description(ecgData.Gain)));
                    }

                    if (this.isFilteredEcgPlotted)
                    {
                        // Appended directly, without the three-space separator that AppendToVitals
                        // inserts.
                        labelStringBuilder.Append(string.Format(Resources.FilteredEcgEventGain, EnumUtils.Description(ecgData.Gain)));
                    }
                }
                else
                {
                    // Without usable ECG data, unfiltered traces are captioned with the Ecg
                    // waveform name.
                    if (!this.isFilteredEcgPlotted)
                    {
                        AppendToVitals(ref labelStringBuilder, EnumUtils.Description(Waveform.Ecg));
                    }
                }
            }
            else
            {
                if (!this.isFilteredEcgPlotted)
                {
                    AppendToVitals(ref labelStringBuilder, EnumUtils.Description(Waveform.Ecg));
                }
            }

            // Vitals are added in this fixed order; AppendToVitals drops null and invalid entries,
            // so absent vitals leave no gap.
            if (this.showVitals)
            {
                AppendToVitals(ref labelStringBuilder, data.HeartRate);
                AppendToVitals(ref labelStringBuilder, data.PaceRate);
                AppendToVitals(ref labelStringBuilder, data.PaceCurrent);
                AppendToVitals(ref labelStringBuilder, data.Spo2);
                AppendToVitals(ref labelStringBuilder, data.SpCo);
                AppendToVitals(ref labelStringBuilder, data.SpMet);
                AppendToVitals(ref labelStringBuilder, data.SpHb);
                AppendToVitals(ref labelStringBuilder, data.RespirationRate);
                AppendToVitals(ref labelStringBuilder, data.Etco2);
                AppendToVitals(ref labelStringBuilder, data.Fico2);
                AppendToVitals(ref labelStringBuilder, data.Ibp1);
                AppendToVitals(ref labelStringBuilder, data.Ibp2);
                AppendToVitals(ref labelStringBuilder, data.Ibp3);
                AppendToVitals(ref labelStringBuilder, data.Temperature);
                AppendToVitals(ref labelStringBuilder, data.SpOc);
                AppendToVitals(ref labelStringBuilder, data.PlethVariabilityIndex);
                AppendToVitals(ref labelStringBuilder, data.PerfusionIndex);
            }
            // The caption is split across two lines or placed on the second line to fit the width
            // allowed for the current display mode.
            this.plot1.Labels["VitalsLabel"].Text = this.AlignVitalsWithMarginOrNewline(labelStringBuilder);

            if (this.ShowMode && data.SystemMode != null)
            {
                this.plot1.Labels["ModeLabel"].Text = EnumUtils.Description(data.SystemMode.Mode);
            }
            else
            {
                // A single space, not an empty string, is written when the mode is hidden or
                // unknown.
                this.plot1.Labels["ModeLabel"].Text = " ";
            }
        }

        /// <summary>
        /// Appends a vital to the string that will be used as the label and/or defibrillator mode.
        /// </summary>
        /// <param name="labelStringBuilder">The string builder.</param>
        /// <param name="vital">The vital.</param>
        private void AppendToVitals(ref StringBuilder labelStringBuilder, IData vital)
        {
            // Skips the vital when there are no measurements, when the time is past the
            // measurement count, when the vital is null, or when an IVital is not Valid. With 100
            // measurements, a time of 100 still shows the vital and 100.5 hides it.
            if (this.Measurements == null || this.second > this.Measurements.Count || vital == null || (vital is IVital vitalRef && !vitalRef.Valid))
            {
                return;
            }

            AppendToVitals(ref labelStringBuilder, vital.ToString());
        }

        /// <summary>
        /// Appends a vital to the string that will be used as the label and/or defibrillator mode.
        /// </summary>
        /// <param name="labelStringBuilder">The string builder.</param>
        /// <param name="vitalString">The vital.</param>
        private static void AppendToVitals(ref StringBuilder labelStringBuilder, string vitalString)
        {
            // Entries are separated by three spaces, which AlignVitalsWithMarginOrNewline later
            // splits on.
            if (labelStringBuilder.Length > 0)
            {
                labelStringBuilder.Append("   ");
            }

            labelStringBuilder.Append(vitalString);
        }

        /// <summary>
        /// Plots the data.
        /// </summary>
        private void PlotData()
        {
            // y min, mid, max
            var y = this.plot1.YAxes["XAxisActionAndXAxisBase"].Mid;

            // Each waveform is appended to its own channel trio at the vertical middle of the Y
            // axis, which is 0 for the initial range of −2.5 to 2.5. Ecg3 is drawn on the
            // EcgZoomed channels.
            if (this.waveForms[Waveform.Ecg] != null)
            {
                this.AppendSamples(this.waveForms[Waveform.Ecg], this.plot1.Channels["Ecg"], this.plot1.Channels["EcgCompressedBackup"],
                    this.plot1.Channels["EcgBaseline"], 0, y, 1, 1.5, this.IncidentStart, this.second, this.XSpan, this.suppressPrecasePlotting);
            }
            if (this.waveForms[Waveform.Ecg2] != null)
            {
                this.AppendSamples(this.waveForms[Waveform.Ecg2], this.plot1.Channels["Ecg2"], this.plot1.Channels["Ecg2CompressedBackup"],
                    this.plot1.Channels["Ecg2Baseline"], 0, y, 1, 1.5, this.IncidentStart, this.second, this.XSpan, this.suppressPrecasePlotting);
            }
            if (this.waveForms[Waveform.Ecg3] != null)
            {
                this.AppendSamples(this.waveForms[Waveform.Ecg3], this.plot1.Channels["EcgZoomed"], this.plot1.Channels["EcgZoomedCompressedBackup"],
                    this.plot1.Channels["EcgZoomedBaseline"], 0, y, 1, 1.5, this.IncidentStart, this.second, this.XSpan, this.suppressPrecasePlotting);
            }
            if (this.waveForms[Waveform.Ecg4] != null)
            {
                this.AppendSamples(this.waveForms[Waveform.Ecg4], this.plot1.Channels["Ecg4"], this.plot1.Channels["Ecg4CompressedBackup"],
                    this.plot1.Channels["Ecg4Baseline"], 0, y, 1, 1.5, this.IncidentStart, this.second, this.XSpan, this.suppressPrecasePlotting);
            }
            if (this.waveForms[Waveform.FilteredEcg] != null)
            {
                // The three filtered channels are made visible on each redraw. The dashed
                // FilteredEcgChannel fills the backup slot, and the text-marker
                // FilteredEcgCompressedChannel fills the baseline slot.
                this.plot1.Channels["FilteredEcgZoomedChannel"].Visible = true;
                this.plot1.Channels["FilteredEcgChannel"].Visible = true;
                this.plot1.Channels["FilteredEcgCompressedChannel"].Visible = true;
                this.AppendSamples(this.waveForms[Waveform.FilteredEcg], this.plot1.Channels["FilteredEcgZoomedChannel"], this.plot1.Channels["FilteredEcgChannel"],
                    this.plot1.Channels["FilteredEcgCompressedChannel"], 0, y, 1, 1.5, this.IncidentStart, this.second, this.XSpan, this.suppressPrecasePlotting);
            }
        }

        /// <summary>
        /// Disposes of the resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                // Releases the designer components container before the base control is disposed.
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets the data.
        /// </summary>
        private void ResetData()
        {
            foreach (var key in this.waveForms.Keys)
            {
                // Detaching every sample list means a waveform not passed to the next Plot call
                // draws nothing.
                this.waveForms[key].Samples = null;
            }

            this.isFilteredEcgPlotted = false;

            // Rewinds the cursors and clears the base class's waveform state.
            this.ClearWaveforms();
        }

        /// <summary>
        /// Attempts to split the vitals into two lines, in case it exceeds the alloted space.
        /// </summary>
        /// <param name="vitalsStringBuilder">The vitals string builder.</param>
        /// <returns>The vitals on two lines.</returns>
        private string AlignVitalsWithMarginOrNewline(StringBuilder vitalsStringBuilder)
        {
            StringBuilder line1StringBuilder = new StringBuilder();
            StringBuilder line2StringBuilder = new StringBuilder();
            string splitToken;
            int maxLength;

            bool hasTwoLines;

            splitToken = "   ";
            // The limit for each display mode is read from resources and parsed with the invariant
            // culture. A display mode not in the table throws KeyNotFoundException.
            maxLength = this.DISPLAY_MODE_TO_MAX_VITAL_LENGTH[this.DisplayMode].Invoke();
            // Only text longer than the limit is split across two lines.
            hasTwoLines = vitalsStringBuilder.Length > maxLength;

            if (hasTwoLines)
            {
                foreach (var text in vitalsStringBuilder.ToString().Split(new[] { splitToken }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
                {
                    if (line1StringBuilder.Length == 0)
                    {
                        line1StringBuilder.Append(text);
                    }
                    else if (line1StringBuilder.Length < maxLength && line1StringBuilder.Length + text.Length < maxLength)
                    {
                        line1StringBuilder.AppendFormat("   {0}", text);
                    }
                    else
                    {
                        if (line2StringBuilder.Length == 0)
                        {
                            line2StringBuilder.Append(text);
                            continue;
                        }

                        line2StringBuilder.AppendFormat("   {0}", text);
                    }
                }

                if (line2StringBuilder.Length == 0)
                {
                    line2StringBuilder.Append(line1StringBuilder);
                    line1StringBuilder.Clear();
                }
            }
            else
            {
                // Short text goes on the second line with each three-space separator replaced by
                // nothing. This also modifies the builder that was passed in.
                line2StringBuilder = vitalsStringBuilder.Replace(splitToken, string.Empty);
            }

            return string.Format("{0}\r\n{1}", line1StringBuilder, line2StringBuilder);
        }

        /// <summary>
        /// Creates a trace channel of the plot.
        /// </summary>
        /// <param name="name">The name and title of the channel.</param>
        /// <param name="isBaseline">Whether the channel is a baseline channel drawn with text markers.</param>
        /// <param name="isDashed">Whether the trace is dashed.</param>
        /// <returns>The channel.</returns>
        private static PlotChannelTraceXY CreateChannel(string name, bool isBaseline, bool isDashed)
        {
            // Channels start disabled, are kept out of the legend and cannot be edited or focused;
            // visibility is controlled later by ActiveEcgChannel and PlotData.
            var channel = new PlotChannelTraceXY();
            channel.CanFocus = false;
            channel.Color = System.Drawing.Color.Black;
            channel.ContextMenuEnabled = false;
            channel.Enabled = false;
            channel.LegendName = string.Empty;
            // Baseline channels draw three-space text markers and do not set their trace visible;
            // other channels hide markers and show the trace.
            if (isBaseline)
            {
                channel.Markers.Style = Iocomp.Types.PlotMarkerStyle.Text;
                channel.Markers.Text = "   ";
            }
            else
            {
                channel.Markers.Visible = false;
            }

            channel.Name = name;
            channel.SendXAxisTrackingData = false;
            channel.SendYAxisTrackingData = false;
            channel.TitleText = name;
            // CompressedBackup channels and FilteredEcgChannel use a dashed trace.
            if (isDashed)
            {
                channel.Trace.Style = Iocomp.Types.PlotPenStyle.Dash;
            }

            if (!isBaseline)
            {
                channel.Trace.Visible = true;
            }

            channel.UserCanEdit = false;
            channel.VisibleInLegend = false;
            // Every channel is bound to the "XAxis" X axis and the Y axis named
            // "XAxisActionAndXAxisBase", which PlotData reads by name.
            channel.XAxisName = "XAxis";
            channel.YAxisName = "XAxisActionAndXAxisBase";
            return channel;
        }

        /// <summary>
        /// Lays out the plot, its channels, axes, labels and limits.
        /// </summary>
        private void InitializeComponent()
        {
            PlotDataView dataView = new PlotDataView();
            PlotLabelBasic vitalsLabel = new PlotLabelBasic();
            PlotLabelBasic modeLabel = new PlotLabelBasic();
            PlotLimitLineX centerLine = new PlotLimitLineX();
            PlotXAxis xAxis = new PlotXAxis();
            PlotXAxis xAxisTime = new PlotXAxis();
            PlotYAxis yAxis = new PlotYAxis();
            this.plot1 = new Iocomp.Instrumentation.Plotting.Plot();
            this.SuspendLayout();
            // 
            // plot1
            // 
            this.plot1.LoadingBegin();
            this.plot1.BackColor = System.Drawing.Color.White;
            this.plot1.Background.Style = Iocomp.Types.PlotBrushStyle.Solid;
            this.plot1.Background.Visible = true;
            this.plot1.Border.Margin = 0;
            this.plot1.Border.Style = Iocomp.Types.BorderStyleControl.None;
            this.plot1.Channels.Add(CreateChannel("Ecg", false, false));
            this.plot1.Channels.Add(CreateChannel("EcgCompressedBackup", false, true));
            this.plot1.Channels.Add(CreateChannel("EcgBaseline", true, false));
            this.plot1.Channels.Add(CreateChannel("Ecg2", false, false));
            this.plot1.Channels.Add(CreateChannel("Ecg2CompressedBackup", false, true));
            this.plot1.Channels.Add(CreateChannel("Ecg2Baseline", true, false));
            this.plot1.Channels.Add(CreateChannel("EcgZoomed", false, false));
            this.plot1.Channels.Add(CreateChannel("EcgZoomedCompressedBackup", false, true));
            this.plot1.Channels.Add(CreateChannel("EcgZoomedBaseline", true, false));
            this.plot1.Channels.Add(CreateChannel("Ecg4", false, false));
            this.plot1.Channels.Add(CreateChannel("Ecg4CompressedBackup", false, true));
            this.plot1.Channels.Add(CreateChannel("Ecg4Baseline", true, false));
            this.plot1.Channels.Add(CreateChannel("FilteredEcgZoomedChannel", false, false));
            this.plot1.Channels.Add(CreateChannel("FilteredEcgChannel", false, true));
            this.plot1.Channels.Add(CreateChannel("FilteredEcgCompressedChannel", true, false));
            this.plot1.ContextMenusEnabled = false;
            dataView.AxesControlEnabled = false;
            dataView.CanFocus = false;
            dataView.ContextMenuEnabled = false;
            dataView.DockDepthRatio = 54;
            dataView.DockMargin = 0;
            dataView.DockOrder = 3;
            dataView.Enabled = false;
            dataView.FillInside.Brush.Visible = true;
            dataView.FillInside.GridShowBottom = false;
            dataView.FillInside.GridShowLeft = false;
            dataView.FillInside.GridShowTop = false;
            dataView.FillOutside.Brush.Visible = true;
            dataView.FillOutside.Visible = false;
            dataView.Name = "XAxisActionAndXAxisBase";
            dataView.TitleText = "XAxisActionAndXAxisBase";
            dataView.UserCanEdit = false;
            this.plot1.DataViews.Add(dataView);
            this.plot1.DefaultGridLineColor = System.Drawing.Color.Red;
            this.plot1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plot1.Enabled = false;
            this.plot1.ForeColor = System.Drawing.Color.Black;
            vitalsLabel.ContextMenuEnabled = false;
            vitalsLabel.DockDataViewName = "XAxisActionAndXAxisBase";
            vitalsLabel.DockOrder = 2;
            vitalsLabel.DockStartDataViewName = "XAxisActionAndXAxisBase";
            vitalsLabel.DockStartStyle = Iocomp.Types.PlotDockStartStopStyleDockableAll.DataView;
            vitalsLabel.DockStyle = Iocomp.Types.PlotDockStyleAll.Auto;
            vitalsLabel.Enabled = false;
            vitalsLabel.Layer = 99;
            vitalsLabel.MarginOuter = 0;
            vitalsLabel.Name = "VitalsLabel";
            vitalsLabel.Text = "Vitals";
            vitalsLabel.TextLayout.AlignmentHorizontal.Margin = 0;
            vitalsLabel.TextLayout.AlignmentHorizontal.Style = System.Drawing.StringAlignment.Near;
            vitalsLabel.TextLayout.AlignmentVertical.Margin = 0;
            vitalsLabel.TextLayout.AlignmentVertical.Style = System.Drawing.StringAlignment.Near;
            vitalsLabel.TextLayout.LineLimit = true;
            vitalsLabel.TextLayout.MeasureTrailingSpaces = true;
            vitalsLabel.TextLayout.NoClip = true;
            vitalsLabel.TextLayout.NoWrap = true;
            vitalsLabel.TextLayout.Trimming = System.Drawing.StringTrimming.EllipsisPath;
            vitalsLabel.TitleText = "LabelTitle";
            vitalsLabel.UserCanEdit = false;
            modeLabel.ContextMenuEnabled = false;
            modeLabel.DockDataViewName = "XAxisActionAndXAxisBase";
            modeLabel.DockOrder = 3;
            modeLabel.DockSide = Iocomp.Types.AlignmentQuadSide.Bottom;
            modeLabel.DockStartDataViewName = "XAxisActionAndXAxisBase";
            modeLabel.DockStyle = Iocomp.Types.PlotDockStyleAll.Auto;
            modeLabel.Enabled = false;
            modeLabel.MarginOuter = 0;
            modeLabel.Name = "ModeLabel";
            modeLabel.Text = "Mode";
            modeLabel.TextLayout.AlignmentHorizontal.Margin = 0;
            modeLabel.TextLayout.AlignmentVertical.Margin = 0;
            modeLabel.TitleText = "LabelTitle";
            modeLabel.UserCanEdit = false;
            this.plot1.Labels.Add(vitalsLabel);
            this.plot1.Labels.Add(modeLabel);
            centerLine.CanFocus = false;
            centerLine.Color = System.Drawing.Color.CornflowerBlue;
            centerLine.ContextMenuEnabled = false;
            centerLine.Enabled = false;
            centerLine.Line.Thickness = 3;
            centerLine.Name = "CenterLine";
            centerLine.TitleText = "CenterLine";
            centerLine.UserCanEdit = false;
            centerLine.UserCanMove = false;
            centerLine.XAxisName = "XAxis";
            centerLine.XReference = 0;
            centerLine.YAxisName = "XAxisActionAndXAxisBase";
            this.plot1.Limits.Add(centerLine);
            this.plot1.Location = new System.Drawing.Point(0, 0);
            this.plot1.Margin = new System.Windows.Forms.Padding(0);
            this.plot1.Name = "plot1";
            this.plot1.PrintAdapter.ShowPrintDialog = false;
            this.plot1.Size = new System.Drawing.Size(319, 249);
            this.plot1.TabIndex = 0;
            this.plot1.UpdateFrameRate = 50;
            xAxis.CanFocus = false;
            xAxis.Color = System.Drawing.Color.Black;
            xAxis.ContextMenuEnabled = false;
            xAxis.ControlKeyToggleEnabled = false;
            xAxis.DockDataViewName = "XAxisActionAndXAxisBase";
            xAxis.DockOrder = 1;
            xAxis.DockSide = Iocomp.Types.AlignmentQuadSide.Top;
            xAxis.DockStackingEndsMargin = 0.5;
            xAxis.Enabled = false;
            xAxis.GridLines.Minor.Visible = true;
            xAxis.Name = "XAxis";
            xAxis.ScaleDisplay.Direction = Iocomp.Types.SideDirection.Reverse;
            xAxis.ScaleDisplay.GeneratorAuto.DesiredIncrement = 1.15740767796524E-05;
            xAxis.ScaleDisplay.GeneratorFixed.MajorCount = 7;
            xAxis.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            xAxis.ScaleDisplay.Margin = 0;
            xAxis.ScaleDisplay.TextFormatting.DateTimeFormat = "mm:ss";
            xAxis.ScaleDisplay.TextFormatting.Style = Iocomp.Types.TextFormatDoubleStyle.DateTime;
            xAxis.ScaleDisplay.TickMajor.Color = System.Drawing.Color.Red;
            xAxis.ScaleDisplay.TickMajor.Length = 7;
            xAxis.ScaleDisplay.TickMajor.TextMargin = 1;
            xAxis.ScaleDisplay.TickMajor.TextVisible = false;
            xAxis.ScaleDisplay.TickMid.Color = System.Drawing.Color.FromArgb(255, 128, 128);
            xAxis.ScaleDisplay.TickMid.TextVisible = false;
            xAxis.ScaleDisplay.TickMinor.Color = System.Drawing.Color.FromArgb(255, 128, 128);
            xAxis.ScaleDisplay.TickMinor.Length = 0;
            xAxis.ScaleRange.Span = 6.94444461259991E-05;
            xAxis.Title.Text = "XAxis";
            xAxis.Tracking.Enabled = false;
            xAxis.UserCanEdit = false;
            xAxisTime.CanFocus = false;
            xAxisTime.Color = System.Drawing.Color.Black;
            xAxisTime.ContextMenuEnabled = false;
            xAxisTime.ControlKeyToggleEnabled = false;
            xAxisTime.DockDataViewName = "XAxisActionAndXAxisBase";
            xAxisTime.DockOrder = 1;
            xAxisTime.DockStackingEndsMargin = 0.5;
            xAxisTime.Enabled = false;
            xAxisTime.GridLines.Major.Visible = false;
            xAxisTime.GridLines.Visible = false;
            xAxisTime.Name = "XAxisTime";
            xAxisTime.ScaleDisplay.GeneratorAuto.DesiredIncrement = 1.15740767796524E-05;
            xAxisTime.ScaleDisplay.GeneratorFixed.MajorCount = 7;
            xAxisTime.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            xAxisTime.ScaleDisplay.Margin = 0;
            xAxisTime.ScaleDisplay.TextFormatting.DateTimeFormat = "mm:ss";
            xAxisTime.ScaleDisplay.TextFormatting.Style = Iocomp.Types.TextFormatDoubleStyle.DateTime;
            xAxisTime.ScaleDisplay.TickMajor.Color = System.Drawing.Color.Red;
            xAxisTime.ScaleDisplay.TickMajor.Length = 7;
            xAxisTime.ScaleDisplay.TickMajor.TextMargin = 1;
            xAxisTime.ScaleDisplay.TickMid.Color = System.Drawing.Color.FromArgb(255, 128, 128);
            xAxisTime.ScaleDisplay.TickMinor.Color = System.Drawing.Color.FromArgb(255, 128, 128);
            xAxisTime.ScaleDisplay.TickMinor.Length = 0;
            xAxisTime.ScaleRange.Span = 6.94444461259991E-05;
            xAxisTime.Title.Text = "XAxisTime";
            xAxisTime.Tracking.Enabled = false;
            xAxisTime.UserCanEdit = false;
            this.plot1.XAxes.Add(xAxis);
            this.plot1.XAxes.Add(xAxisTime);
            yAxis.CanFocus = false;
            yAxis.Color = System.Drawing.Color.Black;
            yAxis.ContextMenuEnabled = false;
            yAxis.ControlKeyToggleEnabled = false;
            yAxis.DockDataViewName = "XAxisActionAndXAxisBase";
            yAxis.DockOrder = 0;
            yAxis.Enabled = false;
            yAxis.GridLines.Minor.Visible = true;
            yAxis.Name = "XAxisActionAndXAxisBase";
            yAxis.ScaleDisplay.GeneratorAuto.DesiredIncrement = 2.5;
            yAxis.ScaleDisplay.GeneratorFixed.MajorCount = 3;
            yAxis.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            yAxis.ScaleDisplay.Margin = 0;
            yAxis.ScaleDisplay.TickMajor.Color = System.Drawing.Color.FromArgb(255, 128, 128);
            yAxis.ScaleDisplay.TickMajor.ForeColor = System.Drawing.Color.White;
            yAxis.ScaleDisplay.TickMajor.Length = 5;
            yAxis.ScaleDisplay.TickMajor.TextMargin = 0;
            yAxis.ScaleDisplay.TickMid.Length = 0;
            yAxis.ScaleDisplay.TickMid.TextMargin = 0;
            yAxis.ScaleDisplay.TickMid.TextVisible = false;
            yAxis.ScaleDisplay.TickMinor.Color = System.Drawing.Color.FromArgb(255, 128, 128);
            yAxis.ScaleDisplay.TickMinor.Length = 0;
            yAxis.ScaleRange.Min = -2.5;
            yAxis.ScaleRange.Span = 5;
            yAxis.Title.Text = "XAxisActionAndXAxisBase";
            yAxis.UserCanEdit = false;
            this.plot1.YAxes.Add(yAxis);
            this.plot1.LoadingEnd();
            // 
            // EcgWaveformGraph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.plot1);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "EcgWaveformGraph";
            this.Size = new System.Drawing.Size(319, 249);
            this.ResumeLayout(false);
        }
        #endregion Private Methods
        #endregion METHODS
    }
}
