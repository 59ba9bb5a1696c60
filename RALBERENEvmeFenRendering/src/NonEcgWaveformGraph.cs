/*
 * Shows one non-ECG channel (EtCO2, flow, impedance, pressure, CPR compressions and the like) as a
 * time window that follows a playback position. One of the Plot overloads loads the samples into a
 * shared PlotCursor, fixes the incident start time and then sets Second to 0. The Second setter
 * moves the X axes to centre on that position and asks the base class to append samples through
 * UpdateWaveforms. ClearWaveforms rewinds the cursor so that a backward move redraws from the
 * incident start.
 */
namespace RALBEREN.EvmeFen.Rendering
{
    using Iocomp.Classes;
    using Iocomp.Instrumentation.Plotting;
    using Iocomp.Types;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using RALBEREN.EvmeFen.License;
    using RALBEREN.EvmeFen.Parser;
    using RALBEREN.EvmeFen.Resource;
    using RALBEREN.EvmeFen.Utils;

    public class NonEcgWaveformGraph : BaseWaveformGraph
    {
        /// <summary>
        /// Stays null until a Plot overload runs, and while it is null the Second setter only
        /// stores the position and draws nothing.
        /// </summary>
        private IDefibConfig defibConfig;
        /// <summary>
        /// Playback position in seconds after IncidentStart; the visible window is centred on it.
        /// </summary>
        private double second;
        /// <summary>
        /// Backing field of YSpanUnitLabelsHidden.
        /// </summary>
        private bool flat;
        private bool suppressPrecasePlotting;
        private string title;
        private object units;
        /// <summary>
        /// One cursor reused by every Plot call, holding the waveform, samples, read index, current
        /// time and gap state. A gapThreshold set by one call stays in place for waveforms whose
        /// case does not set it.
        /// </summary>
        private readonly PlotCursor data = new PlotCursor();
        ///<summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Built in InitializeComponent and handed to the base class as GraphControl in the
        /// constructor.
        /// </summary>
        private Plot plot;

        ///<summary>
        /// Public constructor
        /// </summary>
        public NonEcgWaveformGraph()
        {
            InitializeComponent();
            GraphControl = this.plot;
            // Default title text until an IBP sample supplies a label in the Second setter.
            Title = Resources.Unknown;
            SuppressPrecasePlotting = false;
        }

        public bool SuppressPrecasePlotting
        {
            get => suppressPrecasePlotting;
            set => suppressPrecasePlotting = value;
        }

        public string Title
        {
            get => title;
            set => title = value;
        }

        public object Units
        {
            get => units;
            set => units = value;
        }

        /// <summary>
        /// Whatever waveform the last Plot call stored in the cursor.
        /// </summary>
        public Waveform DisplayedWaveform => this.data.waveform;

        [Browsable(false)]
        public override double Second
        {
            get => this.second;
            set
            {
                // Tick counts and ring buffer sizes are refreshed on every move, so a changed
                // XSpan or DisplayMode takes effect before anything is drawn.
                this.UpdateSettings();

                if ((this.defibConfig == null) || (data.GetSamples() == null ||
                    !data.GetSamples().Any()))
                {
                    // Nothing to draw
                    this.second = value;
                    return;
                }

                // Determine if scroll or jump forward
                if (value < this.second) ClearWaveforms();
                this.second = value;

                try
                {
                    // Need to batch update graph to remove refresh issues
                    this.plot.BeginUpdate();
					
                    // Start of the window, half a span before the position. For example, with
                    // second = 10 and a 6 s XSpan the window starts 7 s after IncidentStart and
                    // shows 7 to 13 s.
                    var center = IncidentStart + TimeSpan.FromSeconds(this.second) - TimeSpan.FromSeconds(this.XSpan.TotalSeconds / 2);

                    // Update X-Axis mins and spans
                    if ((center == XMin && drawEnabled)
                        || center != XMin)
                    {
                        foreach (PlotXAxis ax in this.plot.XAxes)
                        {
                            ax.Min = center.ToOADate();
                            // Axis values are OLE Automation dates measured in days, so the span
                            // is given as TotalDays.
                            ax.Span = XSpan.TotalDays;
                        }

                        // The centre lines mark the current position itself (start plus half a
                        // span), which is 10 s in the example above.
                        CenterLines.ForEach(d => d.XReference = (center + TimeSpan.FromSeconds(XSpan.TotalSeconds / 2)).ToOADate());
                        UpdateWaveforms();
                    }

                    if (data.GetSamples() == null) return;

                    // The label is taken from the sample at the cursor's read index, or from the
                    // last sample once the index has run past the end. Only IBP samples change the
                    // title and units.
                    var samples = data.GetSamples().ToList();

                    var labelSample =
                        (data.sampleIndex < samples.Count
                            ? samples[data.sampleIndex]
                            : samples.Last()) as IDataSampleIbp;

                    if (labelSample != null)
                    {
                        Title = EnumUtils.Description(labelSample.Label);
                        Units = labelSample.Units;
                        var text = Units != null
                            ? string.Format(Resources.WaveformWithUnitsLabel, Title, ConvertUnit(Units))
                            : Title;
                        this.SetLabel("LabelTitle", text);
                    }
                }
                finally
                {
                    // End batch update
                    this.plot.EndUpdate();
                }
            }
        }

        public bool YSpanUnitLabelsHidden
        {
            get => flat;
            set
            {
                flat = value;
                // Hiding only makes the major tick text of the first Y axis transparent. Clearing
                // the flag restores it to black.
                if (flat)
                    this.GraphControl.YAxes[0].ScaleDisplay.TickMajor.ForeColor = Color.Transparent;
                else
                    this.GraphControl.YAxes[0].ScaleDisplay.TickMajor.ForeColor = Color.Black;
            }
        }

        public void Plot(IDefibConfig defibConfig, Waveform waveform, List<IDataSample> samples)
        {
            // Resets the graph before loading, so a second call replaces the earlier data.
            this.Clear();

			RALBEREN.EvmeFen.License.License.RequireMinimumLicense(LicenseType.Pro);
            this.defibConfig = defibConfig;

            // The label uses the Title and Units already set. For IBP data, the Second = 0 call at
            // the end can replace them with values from the samples.
            var text = Units != null
                ? string.Format(Resources.WaveformWithUnitsLabel, Title, ConvertUnit(Units))
                : Title;
            this.SetLabel("LabelTitle", text);

            IEnumerable<object> useSamples = samples;

            // Only EtCO2 samples are converted, using the unit in defibConfig.Etco2. The listed
            // waveforms and EtCO2 get a 2 s gap threshold.
            switch (waveform)
            {
                case Waveform.Etco2:
                    data.gapThreshold = TimeSpan.FromSeconds(2);
                    switch (defibConfig.Etco2)
                    {
                        case Co2Units.Mmhg: 
                            useSamples = ConversionConstants.Etco2KpaToMmhg(samples); 
                            break;
                        case Co2Units.Kpa:
                            useSamples = ConversionConstants.Etco2MmhgToKpa(samples); 
                            break;
                        case Co2Units.Percent:
                            useSamples = ConversionConstants.Etco2MmhgToPercent(samples); 
                            break;
                    }
                    break;
                case Waveform.RespiratoryFlow:
                case Waveform.Impedance:
                case Waveform.Pressure:
                case Waveform.PressureVolume:
                    data.gapThreshold = TimeSpan.FromSeconds(2);
                    break;
            }

            this.data.waveform = waveform;
            this.data.SetSamples(useSamples);
            this.data.missingState = PlotUtils.GetWaveformState(defibConfig, this.DisplayedWaveform);

            // If no time stored, probably means record is too small, can't determine real case time, so use start time of defib
            if (string.IsNullOrEmpty(CaseStartTime))
            {
                CaseStartTime = defibConfig.Time;
            }

            // Date and time are joined with a space and parsed. If that fails, the current local
            // time is used, so the axes still have a start.
            if (!DateTime.TryParse(defibConfig.Date + @" " + CaseStartTime, out this.IncidentStart))
            {
                IncidentStart = DateTime.Now;
            }

            // Runs the Second setter, which sets up the axes and draws the first window.
            Second = 0.0;
        }

        public void Plot(IDefibConfig defibConfig, Waveform waveform, List<IVitalCprCompression> samples)
        {
             // Same sequence as the sample overload, but CPR compressions are stored unconverted
             // and the earlier gap threshold is kept.
             this.Clear();

			RALBEREN.EvmeFen.License.License.RequireMinimumLicense(LicenseType.Pro);
            this.defibConfig = defibConfig;

            var text = Units != null
                ? string.Format(Resources.WaveformWithUnitsLabel, Title, ConvertUnit(Units))
                : Title;
            this.SetLabel("LabelTitle", text);

            this.data.waveform = waveform;
            this.data.SetSamples(samples);
            this.data.missingState = PlotUtils.GetWaveformState(defibConfig, this.DisplayedWaveform);

            // If no time stored, probably means record is too small, can't determine real case time, so use start time of defib
            if (string.IsNullOrEmpty(CaseStartTime))
            {
                CaseStartTime = defibConfig.Time;
            }

            if (!DateTime.TryParse(defibConfig.Date + @" " + CaseStartTime, out this.IncidentStart))
            {
                IncidentStart = DateTime.Now;
            }

            Second = 0.0;
        }

        private static object ConvertUnit(object x)
        {
            // Known unit enums are shown by their description text and anything else by ToString.
            // Callers only pass a non-null value.
            if (x is Co2Units) return EnumUtils.Description((Co2Units)x);
            if (x is PressureUnits) return EnumUtils.Description((PressureUnits)x);
            if (x is DepthUnits) return EnumUtils.Description((DepthUnits)x);
            return x.ToString();
        }

        private void UpdateWaveforms()
        {
            // CPR compressions are drawn as bars on the BarCurrentTime channel. All other
            // waveforms go to the two trace channels, plotCh1 and plotCh2.
            if (data.waveform == Waveform.CprCompression)
            {
                this.AppendSamples(data, plot.Channels["BarCurrentTime"],
                    null,
                    null,
                    0, plot.YAxes["ChannelPacerY"].Mid, 1, 0,
                    IncidentStart, second, XSpan, this.SuppressPrecasePlotting);
            }
            else
            {
                this.AppendSamples(data, plot.Channels["plotCh1"], plot.Channels["plotCh2"],
                    null,
                    0, plot.YAxes["ChannelPacerY"].Mid, 1, 0,
                    IncidentStart, second, XSpan, this.SuppressPrecasePlotting);

            }

        }

        protected override void ClearWaveforms()
        {
            // The read index and current time go back to the incident start, and the gap state is
            // reloaded from the config. The next append therefore starts at the first sample.
            this.data.sampleIndex = 0;
            this.data.currentTime = IncidentStart;
            this.data.previousState = PlotUtils.GetWaveformState(defibConfig, this.DisplayedWaveform);
            base.ClearWaveforms();
        }

        private void UpdateSettings()
        {
            // Skipped before the plot exists or while the span is zero or negative.
            if (plot == null || XSpan.TotalSeconds <= 0) return;

            int majorCount, minorCount, layoutMajorCount, layoutMinorCount;
            // The span is truncated to whole seconds. For example, 6.9 s becomes 6, giving
            // majorCount 7 in the default and snapshot modes.
            var seconds = (int)XSpan.TotalSeconds;

            switch (this.DisplayMode)
            {
                case DisplayMode.StripsReport:
                    {
                        majorCount = 11;
                        minorCount = 4;
                        layoutMajorCount = 3;
                        layoutMinorCount = 25;
                    }
                    break;

                case DisplayMode.SnapshotReport:
                    {
                        majorCount = seconds + 1;
                        minorCount = 4;
                        layoutMajorCount = 2;
                        layoutMinorCount = 0;
                    }
                    break;

                default:
                    {
                        majorCount = seconds + 1;
                        minorCount = 4;
                        // In the default mode both kinds of X axis get the same tick counts.
                        layoutMajorCount = majorCount;
                        layoutMinorCount = minorCount;
                    }
                    break;
            }

            // The title label docks to the outer top edge or to the top of the data view, as
            // AlignTopLabelToDataViewOuter selects.
            this.plot.Labels[0].DockStartStyle = AlignTopLabelToDataViewOuter ? PlotDockStartStopStyleDockableAll.StartTopOuter : PlotDockStartStopStyleDockableAll.StartTopDataView;

            foreach (var x in this.plot.XAxes)
            {
                // Axes whose name contains ChannelPacerX use the first pair of counts, and all
                // other X axes use the layout pair.
                var portrait = x.Name.Contains("ChannelPacerX");
                x.ScaleDisplay.GeneratorFixed.MajorCount = portrait ? majorCount : layoutMajorCount;
                x.ScaleDisplay.GeneratorFixed.MinorCount = portrait ? minorCount : layoutMinorCount;
            }

            // Change pen number values
            foreach (var channel in plot.Channels.OfType<PlotChannelTraceXY>())
            {
                // Buffer size grows with the span. For example, a 6 s span gives 6 * 250 * 2 =
                // 3000 points for each trace channel.
                channel.RingBufferCount = seconds * 250 * 2;
            }
        }

        ///<summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only on an explicit dispose, then lets the base
            // class finish.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Iocomp.Classes.PlotChannelTraceXY plotChannelTraceXY1 = new Iocomp.Classes.PlotChannelTraceXY();
            Iocomp.Classes.PlotChannelTraceXY plotChannelTraceXY2 = new PlotChannelTraceXY();
            Iocomp.Classes.PlotChannelBar plotChannelBar1 = new Iocomp.Classes.PlotChannelBar();
            Iocomp.Classes.PlotDataView plotDataView1 = new PlotDataView();
            Iocomp.Classes.PlotLabelBasic plotLabelBasic1 = new PlotLabelBasic();
            Iocomp.Classes.PlotLimitLineX plotLimitLineX1 = new Iocomp.Classes.PlotLimitLineX();
            Iocomp.Classes.PlotXAxis axis1 = new PlotXAxis();
            Iocomp.Classes.PlotXAxis axis2 = new PlotXAxis();
            Iocomp.Classes.PlotYAxis axis3 = new PlotYAxis();
            this.plot = new Plot();
            this.SuspendLayout();
            this.plot.LoadingBegin();
            // 
            // plot
            // 
            this.plot.BackColor = System.Drawing.Color.White;
            this.plot.Background.Style = Iocomp.Types.PlotBrushStyle.Solid;
            this.plot.Background.Visible = true;
            this.plot.Border.Margin = 0;
            this.plot.Border.Style = Iocomp.Types.BorderStyleControl.None;
            plotChannelTraceXY1.CanFocus = false;
            plotChannelTraceXY1.Color = System.Drawing.Color.Black;
            plotChannelTraceXY1.ContextMenuEnabled = false;
            plotChannelTraceXY1.Enabled = false;
            plotChannelTraceXY1.LegendName = string.Empty;
            plotChannelTraceXY1.Markers.Visible = false;
            plotChannelTraceXY1.Name = "plotCh1";
            plotChannelTraceXY1.SendXAxisTrackingData = false;
            plotChannelTraceXY1.SendYAxisTrackingData = false;
            plotChannelTraceXY1.TitleText = "plotCh1";
            plotChannelTraceXY1.Trace.Visible = true;
            plotChannelTraceXY1.UserCanEdit = false;
            plotChannelTraceXY1.VisibleInLegend = false;
            plotChannelTraceXY1.XAxisName = "ChannelPacerX";
            plotChannelTraceXY1.YAxisName = "ChannelPacerY";
            plotChannelTraceXY2.CanFocus = false;
            plotChannelTraceXY2.Color = System.Drawing.Color.Black;
            plotChannelTraceXY2.ContextMenuEnabled = false;
            plotChannelTraceXY2.Enabled = false;
            plotChannelTraceXY2.LegendName = string.Empty;
            plotChannelTraceXY2.Markers.Visible = false;
            plotChannelTraceXY2.Name = "plotCh2";
            plotChannelTraceXY2.SendXAxisTrackingData = false;
            plotChannelTraceXY2.SendYAxisTrackingData = false;
            plotChannelTraceXY2.TitleText = "plotCh2";
            plotChannelTraceXY2.Trace.Style = Iocomp.Types.PlotPenStyle.Dash;
            plotChannelTraceXY2.Trace.Visible = true;
            plotChannelTraceXY2.UserCanEdit = false;
            plotChannelTraceXY2.VisibleInLegend = false;
            plotChannelTraceXY2.XAxisName = "ChannelPacerX";
            plotChannelTraceXY2.YAxisName = "ChannelPacerY";
            plotChannelBar1.CanFocus = false;
            plotChannelBar1.Color = System.Drawing.Color.Blue;
            plotChannelBar1.ContextMenuEnabled = false;
            plotChannelBar1.Enabled = false;
            plotChannelBar1.Layer = 99;
            plotChannelBar1.LegendName = string.Empty;
            plotChannelBar1.Name = "BarCurrentTime";
            plotChannelBar1.SendXAxisTrackingData = false;
            plotChannelBar1.SendYAxisTrackingData = false;
            plotChannelBar1.TitleText = "BarCurrentTime";
            plotChannelBar1.UserCanEdit = false;
            plotChannelBar1.VisibleInLegend = false;
            plotChannelBar1.WidthStyle = Iocomp.Types.MagnitudeStyle.Scaled;
            plotChannelBar1.XAxisName = "ChannelPacerX";
            plotChannelBar1.YAxisName = "ChannelPacerY";
            this.plot.Channels.Add(plotChannelTraceXY1);
            this.plot.Channels.Add(plotChannelTraceXY2);
            this.plot.Channels.Add(plotChannelBar1);
            this.plot.ContextMenusEnabled = false;
            plotDataView1.AxesControlEnabled = false;
            plotDataView1.CanFocus = false;
            plotDataView1.ContextMenuEnabled = false;
            plotDataView1.DockDepthRatio = 23D;
            plotDataView1.DockMargin = 0;
            plotDataView1.DockOrder = -2;
            plotDataView1.Enabled = false;
            plotDataView1.FillInside.Brush.Visible = true;
            plotDataView1.FillOutside.Brush.SolidColor = System.Drawing.Color.RosyBrown;
            plotDataView1.FillOutside.Brush.Visible = true;
            plotDataView1.FillOutside.Visible = false;
            plotDataView1.Name = "Dataview";
            plotDataView1.TitleText = "Dataview";
            plotDataView1.UserCanEdit = false;
            this.plot.DataViews.Add(plotDataView1);
            this.plot.DefaultGridLineColor = System.Drawing.Color.Red;
            this.plot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plot.Enabled = false;
            this.plot.ForeColor = System.Drawing.Color.Black;
            plotLabelBasic1.ContextMenuEnabled = false;
            plotLabelBasic1.DockDataViewName = "Dataview";
            plotLabelBasic1.DockOrder = 4;
            plotLabelBasic1.DockStartDataViewName = "Dataview";
            plotLabelBasic1.DockStyle = Iocomp.Types.PlotDockStyleAll.DockTop;
            plotLabelBasic1.Enabled = false;
            plotLabelBasic1.MarginOuter = 0D;
            plotLabelBasic1.Name = "LabelTitle";
            plotLabelBasic1.Text = "Waveform";
            plotLabelBasic1.TextLayout.AlignmentHorizontal.Style = System.Drawing.StringAlignment.Near;
            plotLabelBasic1.TitleText = "LabelTitle";
            plotLabelBasic1.UserCanEdit = false;
            this.plot.Labels.Add(plotLabelBasic1);
            plotLimitLineX1.CanFocus = false;
            plotLimitLineX1.Color = System.Drawing.Color.CornflowerBlue;
            plotLimitLineX1.ContextMenuEnabled = false;
            plotLimitLineX1.Enabled = false;
            plotLimitLineX1.Line.Thickness = 3;
            plotLimitLineX1.Name = "LimitLineCenterTime";
            plotLimitLineX1.TitleText = "LimitLineCenterTime";
            plotLimitLineX1.UserCanEdit = false;
            plotLimitLineX1.UserCanMove = false;
            plotLimitLineX1.XAxisName = "ChannelPacerX";
            plotLimitLineX1.XReference = 0D;
            plotLimitLineX1.YAxisName = "ChannelPacerY";
            this.plot.Limits.Add(plotLimitLineX1);
            this.plot.Location = new System.Drawing.Point(0, 0);
            this.plot.Margin = new System.Windows.Forms.Padding(0);
            this.plot.Name = "plotBottom";
            this.plot.PrintAdapter.ShowPrintDialog = false;
            this.plot.Size = new System.Drawing.Size(323, 242);
            this.plot.TabIndex = 0;
            this.plot.UpdateFrameRate = 50D;
            axis1.CanFocus = false;
            axis1.Color = System.Drawing.Color.Black;
            axis1.ContextMenuEnabled = false;
            axis1.ControlKeyToggleEnabled = false;
            axis1.DockDataViewName = "Dataview";
            axis1.DockOrder = 0;
            axis1.DockSide = Iocomp.Types.AlignmentQuadSide.Bottom;
            axis1.DockStackingEndsMargin = 0.5D;
            axis1.Enabled = false;
            axis1.GridLines.Major.Visible = false;
            axis1.GridLines.Visible = false;
            axis1.Name = "ChannelPacerX";
            axis1.ScaleDisplay.Direction = Iocomp.Types.SideDirection.Left;
            axis1.ScaleDisplay.GeneratorAuto.DesiredIncrement = 1.1574076779652397E-05D;
            axis1.ScaleDisplay.GeneratorFixed.MajorCount = 7;
            axis1.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            axis1.ScaleDisplay.Margin = 0;
            axis1.ScaleDisplay.TextFormatting.DateTimeFormat = "mm:ss";
            axis1.ScaleDisplay.TextFormatting.Style = Iocomp.Types.TextFormatDoubleStyle.DateTimeAbsolute;
            axis1.ScaleDisplay.TickMajor.Color = System.Drawing.Color.Red;
            axis1.ScaleDisplay.TickMajor.Length = 7;
            axis1.ScaleDisplay.TickMajor.TextMargin = 1;
            axis1.ScaleDisplay.TickMajor.TextVisible = false;
            axis1.ScaleDisplay.TickMid.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            axis1.ScaleDisplay.TickMinor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            axis1.ScaleDisplay.TickMinor.Length = 0;
            axis1.ScaleRange.Span = 6.9444446125999107E-05D;
            axis1.Title.Text = "ChannelPacerX";
            axis1.UserCanEdit = false;
            axis2.CanFocus = false;
            axis2.Color = System.Drawing.Color.Black;
            axis2.ContextMenuEnabled = false;
            axis2.ControlKeyToggleEnabled = false;
            axis2.DockDataViewName = "Dataview";
            axis2.DockOrder = 0;
            axis2.DockStackingEndsMargin = 0.5D;
            axis2.Enabled = false;
            axis2.GridLines.Major.Visible = false;
            axis2.GridLines.Visible = false;
            axis2.Name = "ChannelPacerY";
            axis2.ScaleDisplay.GeneratorAuto.DesiredIncrement = 1.1574076779652397E-05D;
            axis2.ScaleDisplay.GeneratorFixed.MajorCount = 7;
            axis2.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            axis2.ScaleDisplay.Margin = 0;
            axis2.ScaleDisplay.TextFormatting.DateTimeFormat = "mm:ss";
            axis2.ScaleDisplay.TextFormatting.Style = Iocomp.Types.TextFormatDoubleStyle.DateTimeAbsolute;
            axis2.ScaleDisplay.TickMajor.Color = System.Drawing.Color.Red;
            axis2.ScaleDisplay.TickMajor.Length = 7;
            axis2.ScaleDisplay.TickMajor.TextMargin = 1;
            axis2.ScaleDisplay.TickMid.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            axis2.ScaleDisplay.TickMid.TextVisible = false;
            axis2.ScaleDisplay.TickMinor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            axis2.ScaleDisplay.TickMinor.Length = 0;
            axis2.ScaleRange.Span = 6.9444446125999107E-05D;
            axis2.Title.Text = "ChannelPacerY";
            axis2.UserCanEdit = false;
            this.plot.XAxes.Add(axis1);
            this.plot.XAxes.Add(axis2);
            axis3.CanFocus = false;
            axis3.Color = System.Drawing.Color.Black;
            axis3.ContextMenuEnabled = false;
            axis3.ControlKeyToggleEnabled = false;
            axis3.DockDataViewName = "Dataview";
            axis3.DockOrder = 0;
            axis3.Enabled = false;
            axis3.GridLines.Major.Visible = false;
            axis3.GridLines.Visible = false;
            axis3.Name = "ChannelPacerY";
            axis3.ScaleDisplay.GeneratorAuto.DesiredIncrement = 100D;
            axis3.ScaleDisplay.GeneratorAuto.MinorCount = 0;
            axis3.ScaleDisplay.GeneratorFixed.MajorCount = 2;
            axis3.ScaleDisplay.GeneratorFixed.MinorCount = 0;
            axis3.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            axis3.ScaleDisplay.Margin = 0;
            axis3.ScaleDisplay.TickMajor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            axis3.ScaleDisplay.TickMajor.Length = 5;
            axis3.ScaleDisplay.TickMajor.TextMargin = 0;
            axis3.ScaleDisplay.TickMid.Length = 0;
            axis3.ScaleDisplay.TickMid.TextMargin = 0;
            axis3.ScaleDisplay.TickMid.TextVisible = false;
            axis3.ScaleDisplay.TickMinor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            axis3.ScaleDisplay.TickMinor.Length = 0;
            axis3.Title.Text = "ChannelPacerY";
            axis3.UserCanEdit = false;
            this.plot.YAxes.Add(axis3);
            this.plot.LoadingEnd();
            // 
            // NonEcgWaveformGraph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.plot);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NonEcgWaveformGraph";
            this.Size = new System.Drawing.Size(323, 242);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
