/*
 * Provides a WinForms user control base that wraps an Iocomp Plot for waveform graphs. It holds
 * display settings such as normal and monochrome colors, fonts, axis ranges and CPR depth units,
 * and pushes them onto the plot. Subclasses assign GraphControl, and the members then read or
 * write its axes, labels, limits and annotations; X values are OLE Automation dates counted in
 * days. AppendSamples feeds parsed samples into good, bad and QRS channels through
 * PlotUtils.PlotSampleTransition, using a PlotCursor to keep its place so one waveform can be
 * appended over several calls. Clear and ClearWaveforms reset the plotted data, with Clear keeping
 * the centerline limits.
 */
namespace RALBEREN.EvmeFen.Rendering {
    using Iocomp.Classes;
    using Iocomp.Instrumentation.Plotting;
    using Iocomp.Licensing;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using RALBEREN.EvmeFen.Parser;
    using RALBEREN.EvmeFen.Resource;
    using RALBEREN.EvmeFen.Utils;
    
    
    public partial class BaseWaveformGraph : UserControl {
        /// <summary>
        /// Chooses between the Normal and Monochrome color sets in the GridColor, SubgridColor,
        /// EventColor and CenterlineColor getters.
        /// </summary>
        private bool monochrome;

        private Plot graphControl;

        private double second;

        private TimeSpan incidentLength;

        private string caseStartTime;

        private DisplayMode displayMode;

        private double etco2Multiplier;

        private DepthUnits cprDepthUnits;

        private float fontSize = 12F;

        private string fontName = Resources.ReportDefaultFont;

        internal bool drawEnabled = true;

        private FontStyle fontStyle;

        private bool alignTopLabelToDataViewOuter;

        private System.Drawing.Color centerlineColorMonochrome = System.Drawing.Color.Gray;

        private System.Drawing.Color centerlineColorNormal = System.Drawing.Color.CornflowerBlue;

        private System.Drawing.Color eventColorMonochrome = System.Drawing.Color.Black;

        private System.Drawing.Color eventColorNormal = System.Drawing.Color.Blue;

        private System.Drawing.Color gridColorMonochrome = System.Drawing.Color.Black;

        private System.Drawing.Color gridColorNormal = System.Drawing.Color.FromArgb(((int)(255)), ((int)(128)), ((int)(128)));

        private System.Drawing.Color subgridColorMonochrome = System.Drawing.Color.Black;

        private System.Drawing.Color subgridColorNormal = System.Drawing.Color.FromArgb(((int)(255)), ((int)(128)), ((int)(128)));

        protected DateTime IncidentStart = DateTime.MinValue;

        protected BaseWaveformGraph() {
            // Registers the Iocomp license key for the Plot type while the control is built,
            // before any subclass constructor body runs.
            IocompLicenseProvider.AddLicenseKey(typeof(Plot), StringDecoder.DecodeString(1904283894));
        }
        
        /// <summary>
        /// Set by subclasses; members that use it without a null check, such as SetLabel, Clear,
        /// ClearWaveforms, the font setters and XMin, throw until it is assigned.
        /// </summary>
        protected Plot GraphControl {
            get {
                return this.graphControl;
            }
            set {
                this.graphControl = value;
            }
        }
        
        public bool Monochrome {
            get {
                return this.monochrome;
            }
            set {
                this.monochrome = value;
                // Re-applies all four effective colors, so the plot switches between the Normal
                // and Monochrome sets at once.
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color GridColorNormal {
            get {
                return this.gridColorNormal;
            }
            set {
                this.gridColorNormal = value;
                // Every color setter stores its value and then pushes the currently effective set,
                // so a Monochrome color changed while Monochrome is false is kept but not shown
                // until Monochrome is turned on.
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color GridColorMonochrome {
            get {
                return this.gridColorMonochrome;
            }
            set {
                this.gridColorMonochrome = value;
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color SubgridColorNormal {
            get {
                return this.subgridColorNormal;
            }
            set {
                this.subgridColorNormal = value;
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color SubgridColorMonochrome {
            get {
                return this.subgridColorMonochrome;
            }
            set {
                this.subgridColorMonochrome = value;
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        /// <summary>
        /// Effective grid color: the Monochrome variant when Monochrome is true, else the Normal
        /// one; the subgrid, event and centerline colors follow the same rule.
        /// </summary>
        public System.Drawing.Color GridColor {
            get {
                if ((this.Monochrome == false)) {
                    return this.GridColorNormal;
                }
                return this.GridColorMonochrome;
            }
        }
        
        public System.Drawing.Color SubgridColor {
            get {
                if ((this.Monochrome == false)) {
                    return this.SubgridColorNormal;
                }
                return this.SubgridColorMonochrome;
            }
        }
        
        public System.Drawing.Color EventColorNormal {
            get {
                return this.eventColorNormal;
            }
            set {
                this.eventColorNormal = value;
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color EventColorMonochrome {
            get {
                return this.eventColorMonochrome;
            }
            set {
                this.eventColorMonochrome = value;
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color EventColor {
            get {
                if ((this.Monochrome == false)) {
                    return this.EventColorNormal;
                }
                return this.EventColorMonochrome;
            }
        }
        
        public System.Drawing.Color CenterlineColorNormal {
            get {
                return this.centerlineColorNormal;
            }
            set {
                this.centerlineColorNormal = value;
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color CenterlineColorMonochrome {
            get {
                return this.centerlineColorMonochrome;
            }
            set {
                this.centerlineColorMonochrome = value;
                PlotUtils.ApplyPlotColors(this.GraphControl, this.GridColor, this.SubgridColor, this.EventColor, this.CenterlineColor);
            }
        }
        
        public System.Drawing.Color CenterlineColor {
            get {
                if ((this.Monochrome == false)) {
                    return this.CenterlineColorNormal;
                }
                return this.CenterlineColorMonochrome;
            }
        }

        public bool ShowCenterlineIndicator {
            get {
                if ((this.CenterLines == null)) {
                    return true;
                }
                // Reports the visibility of the first centerline only; with no centerlines it
                // returns false.
                PlotLimitLineX firstLine = this.CenterLines.FirstOrDefault();
                return (firstLine != null && firstLine.Visible);
            }
            set {
                // Sets every centerline alike; with no plot the list is empty and nothing changes.
                foreach (PlotLimitLineX x in this.CenterLines) {
                    x.Visible = value;
                }
            }
        }

        public Image SnapShot {
            get {
                if ((this.GraphControl == null)) {
                    return null;
                }
                return this.GraphControl.SnapShot;
            }
        }

        protected System.Collections.Generic.List<PlotLimitLineX> CenterLines {
            get {
                if ((this.GraphControl != null)) {
                    // Centerlines are the limits whose Name starts with a decoded prefix. The list
                    // is built fresh on each read, so adding to or removing from it does not reach
                    // the plot, though changes to the line objects do. Cast throws
                    // InvalidCastException if any limit is not a PlotLimitLineX.
                    return this.GraphControl.Limits.Cast<PlotLimitLineX>().Where(n => n.Name.StartsWith(StringDecoder.DecodeString(1904283813))).ToList();
                }
                return new System.Collections.Generic.List<PlotLimitLineX>();
            }
        }

        /// <summary>
        /// Virtual so a subclass can act when it is set; the XSpan setter relies on this by
        /// assigning it to itself.
        /// </summary>
        public virtual double Second {
            get {
                return this.second;
            }
            set {
                this.second = value;
            }
        }
        
        public System.TimeSpan IncidentLength {
            get {
                return this.incidentLength;
            }
            protected set {
                this.incidentLength = value;
            }
        }
        
        protected string CaseStartTime {
            get {
                return this.caseStartTime;
            }
            set {
                this.caseStartTime = value;
            }
        }

        public double YMinimum {
            get {
                if ((this.GraphControl != null)) {
                    // Only the first Y axis is read and written; with no plot the getter gives 0
                    // and the setter does nothing. YSpan works the same way.
                    return this.GraphControl.YAxes[0].Min;
                }
                return 0;
            }
            set {
                if ((this.GraphControl != null)) {
                    this.GraphControl.YAxes[0].Min = value;
                }
            }
        }

        public double YSpan {
            get {
                if ((this.GraphControl != null)) {
                    return this.GraphControl.YAxes[0].Span;
                }
                return 0;
            }
            set {
                if ((this.GraphControl != null)) {
                    this.GraphControl.YAxes[0].Span = value;
                }
            }
        }

        public double XDesiredIncrement {
            get {
                if ((this.GraphControl != null)) {
                    // Read from the first X axis but written to every X axis.
                    return this.GraphControl.XAxes[0].ScaleDisplay.GeneratorAuto.DesiredIncrement;
                }
                return 0;
            }
            set {
                if ((this.GraphControl == null)) {
                    return;
                }
                foreach (PlotAxis axis in this.GraphControl.XAxes) {
                    axis.ScaleDisplay.GeneratorAuto.DesiredIncrement = value;
                }
            }
        }
        
        public DisplayMode DisplayMode {
            get {
                return this.displayMode;
            }
            set {
                this.displayMode = value;
            }
        }
        
        public System.TimeSpan XSpan {
            get {
                if ((this.GraphControl != null)) {
                    // X axis values are OLE Automation dates, so Span is in days: a 10 second span
                    // is 10 / 86400, about 0.0001157.
                    return TimeSpan.FromDays(this.GraphControl.XAxes[0].Span);
                }
                return TimeSpan.Zero;
            }
            set {
                if ((this.GraphControl == null)) {
                    return;
                }
                foreach (PlotAxis axis in this.GraphControl.XAxes) {
                    axis.Span = value.TotalDays;
                }
                // Data plotted for the old span is dropped, then Second is reassigned to itself so
                // its virtual setter runs again and an override can redraw the new window; the
                // base setter only stores the same value.
                this.ClearWaveforms();
                this.Second = this.Second;
            }
        }
        
        public DateTime XMin {
            get {
                // Turns the first X axis minimum from an OLE Automation date back into a DateTime;
                // unlike the other axis members it has no null check.
                return DateTime.FromOADate(this.GraphControl.XAxes[0].Min);
            }
        }
        
        [Obsolete()]
        [Browsable(false)]
        public double Etco2Multiplier {
            get {
                return this.etco2Multiplier;
            }
            protected set {
                this.etco2Multiplier = value;
            }
        }

        /// <summary>
        /// Read by AppendSamples to decide whether CPR compression depths are used as read or
        /// converted.
        /// </summary>
        public DepthUnits CprDepthUnits {
            get {
                return this.cprDepthUnits;
            }
            set {
                this.cprDepthUnits = value;
            }
        }

        public void SetLabel(string name, string value) {
            this.GraphControl.Labels[name].Text = value;
        }
        
        /// <summary>
        /// Hides a label by painting its text White and shows it by painting it Black, rather than
        /// toggling visibility; the cast assumes the label is a PlotLayoutFill.
        /// </summary>
        public void ShowLabel(string name, bool value) {
            ((PlotLayoutFill)(this.GraphControl.Labels[name])).ForeColor = (value ? System.Drawing.Color.Black : System.Drawing.Color.White);
        }
        
        /// <summary>
        /// Infers visibility from the color ShowLabel sets: any ForeColor but White counts as
        /// shown, and a missing label counts as hidden.
        /// </summary>
        public bool IsLabelShown(string name) {
            PlotLabelBase label = this.GraphControl.Labels[name];
            return (label != null && ((PlotLayoutFill)(label)).ForeColor != System.Drawing.Color.White);
        }
        
        public void Clear() {
            // The centerlines are captured before Limits is cleared so they can be added back;
            // every other limit and all annotations are dropped.
            var centerLines = this.CenterLines;
            this.ClearWaveforms();
            this.GraphControl.Annotations.Clear();
            this.GraphControl.Limits.Clear();
            centerLines.ForEach(this.AddLimit);
        }

        /// <summary>
        /// Plots items from the cursor's data at offset into goodChannel or badChannel, resuming
        /// where the cursor left off, until the data runs out or the last plotted time passes start
        /// + seconds + lookahead. Each item's time is start plus its Second and Millisecond. When
        /// continuation is true the opening Begin transition is skipped.
        /// </summary>
        internal void AppendSamples(PlotCursor cursor, PlotChannelBase goodChannel, PlotChannelBase badChannel, PlotChannelBase qrsChannel, double offset, double invalidValue, double qrsMarkerHeight, double qrsMarkerScale, DateTime start, double seconds, TimeSpan lookahead, bool continuation) {
            SampleState state;
            double value;
            
            // With no data at all nothing is plotted, not even the Begin or End transitions.
            if (((cursor.GetData() == null) || ! cursor.GetData().Any())) {
                return;
            }
            // Index 0 marks a cursor that has not plotted yet; currentTime is seeded from the
            // first item only while it is still DateTime.MinValue, so a preset time is kept.
            if ((cursor.sampleIndex == 0)) {
                IData first = (cursor.GetData().First() as IData);
                if ((cursor.currentTime == DateTime.MinValue) && (first != null)) {
                    cursor.currentTime = start + TimeSpan.FromSeconds(first.Second) + TimeSpan.FromMilliseconds(first.Millisecond);
                }
                if (continuation == false) {
                    PlotUtils.PlotSampleTransition(cursor.currentTime, offset, invalidValue, 0, goodChannel, badChannel, SampleState.Begin, cursor.previousState);
                }
                // previousTime starts at currentTime so the first sample is not measured against
                // DateTime.MinValue in the gap test.
                cursor.previousTime = cursor.currentTime;
            }
            System.Collections.Generic.List<object> items = cursor.GetData().ToList();
            // The limit is tested against the time of the last plotted item, so the first item
            // past it is still drawn: with samples every second, seconds 10 and no lookahead, the
            // 11 s sample is plotted and the loop then stops.
            while (((cursor.sampleIndex < items.Count) && (cursor.currentTime <= (start + TimeSpan.FromSeconds(seconds) + lookahead)))) {
                state = SampleState.Good;
                value = 0;
                IData data = (items[cursor.sampleIndex] as IData);
                if (data == null) {
                    // A null or non-IData item ends the call at once, without the End transition
                    // below, and leaves sampleIndex on that item.
                    return;
                }
                cursor.currentTime = start + TimeSpan.FromSeconds(data.Second) + TimeSpan.FromMilliseconds(data.Millisecond);
                if (data is IDataSample) {
                    IDataSample sample = (data as IDataSample);
                    // A jump longer than gapThreshold (4 seconds by default) adds a transition
                    // into missingState at the previous item's time, marking the gap before the
                    // new sample.
                    if (((cursor.currentTime - cursor.previousTime) 
                                > cursor.gapThreshold)) {
                        PlotUtils.PlotSampleTransition(cursor.previousTime, offset, invalidValue, 0, goodChannel, badChannel, cursor.previousState, cursor.missingState);
                        cursor.previousState = cursor.missingState;
                    }
                    state = SampleState.Good;
                    // Invalid wins over Missing: a sample that is both is Bad.
                    if ((sample.Valid == false)) {
                        state = SampleState.Bad;
                    }
                    else if (sample.Missing) {
                        state = cursor.missingState;
                    }
                    value = 0;
                    // Only the four ECG leads read IEcgData for pacing spikes and QRS markers; any
                    // other waveform plots sample.Value.
                    if (((cursor.waveform == Waveform.EcgI)
                                || ((cursor.waveform == Waveform.EcgII)
                                || ((cursor.waveform == Waveform.EcgIII)
                                || (cursor.waveform == Waveform.EcgDefibAnterior))))) {
                        IEcgData ecg = (data as IEcgData);
                        if (ecg != null) {
                            // A high-slew sample that is not flagged noisy becomes
                            // ExternalPacingSpike, replacing any Bad or Missing state set above.
                            if (ecg.HighSlew && ! ecg.HighSlewNoisy) {
                                state = SampleState.ExternalPacingSpike;
                            }
                            if (ecg.QRS && qrsChannel!=null) {
                                // QRS markers go to their own channel at offset + qrsMarkerScale *
                                // qrsMarkerHeight, e.g. offset 2, scale 0.5 and height 1 give 2.5;
                                // they are skipped when no qrsChannel is given.
                                qrsChannel.AddXY(cursor.currentTime, (offset + (qrsMarkerScale * qrsMarkerHeight)));
                            }
                            value = ecg.Value;
                        }
                    }
                    else {
                            value = sample.Value;
                    }
                    // Applied last, so an invalid sample plots invalidValue whatever the ECG
                    // branch read.
                    if ((sample.Valid == false)) {
                        value = invalidValue;
                    }
                }
                else if (data is IVitalCprCompression) {
                    // Compressions carry no Missing flag, so the state is only Good or Bad.
                    IVitalCprCompression compression = (data as IVitalCprCompression);
                    state = (compression.Valid ? SampleState.Good : SampleState.Bad);
                    // With Centimeters the depth is used as read; any other unit sends it through
                    // ConversionConstants.InchesToCentimeters.
                    if ((CprDepthUnits == DepthUnits.Centimeters)) {
                        value = (compression.Valid ? compression.Depth : invalidValue);
                    }
                    else {
                        value = ((compression.Valid) 
                                    ? ConversionConstants.InchesToCentimeters(compression.Depth) 
                                    : invalidValue);
                    }
                }
                // Items that are neither samples nor compressions arrive here as Good with value
                // 0. Each item is drawn as a transition from the previous state and then becomes
                // the new previous point.
                PlotUtils.PlotSampleTransition(cursor.currentTime, offset, invalidValue, value, goodChannel, badChannel, cursor.previousState, state);
                cursor.previousTime = cursor.currentTime;
                cursor.previousState = state;
                cursor.sampleIndex++;
            }
            // Closes the trace with an End transition at the last time reached; the cursor keeps
            // its index, time and state for the next call.
            PlotUtils.PlotSampleTransition(cursor.currentTime, offset, invalidValue, 0, goodChannel, badChannel, cursor.previousState, SampleState.End);
        }
        
        protected virtual void ClearWaveforms() {
            // BeginUpdate and EndUpdate bracket the clear so the plot updates once; virtual so a
            // subclass can clear more.
            this.GraphControl.BeginUpdate();
            this.GraphControl.ClearAllData();
            this.GraphControl.EndUpdate();
        }

        private void ApplyFont() {
            // Builds one point-sized font from the three font properties and gives that same
            // instance to the plot and every label; each font setter calls this, so it needs
            // GraphControl set.
            this.GraphControl.Font = new System.Drawing.Font(this.FontName, this.FontSize, this.FontStyle, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            foreach (PlotLabelBase item in this.GraphControl.Labels) {
                item.Font = this.GraphControl.Font;
            }
        }
        
        public float FontSize {
            get {
                return this.fontSize;
            }
            set {
                this.fontSize = value;
                this.ApplyFont();
            }
        }
        
        public string FontName {
            get {
                return this.fontName;
            }
            set {
                this.fontName = value;
                this.ApplyFont();
            }
        }
        
        public FontStyle FontStyle {
            get {
                return this.fontStyle;
            }
            set {
                this.fontStyle = value;
                this.ApplyFont();
            }
        }

        public bool AlignTopLabelToDataViewOuter {
            get {
                return this.alignTopLabelToDataViewOuter;
            }
            set {
                this.alignTopLabelToDataViewOuter = value;
            }
        }

        /// <summary>
        /// Lines the top label up with the outer edge of the data view, as the first graph of a
        /// stack has it, and shows the event texts that the plot holds.
        /// </summary>
        internal void AlignAndPlotEventMarkers() {
            this.AlignTopLabelToDataViewOuter = true;
            // Only text annotations are made visible; other annotation kinds keep their state.
            foreach (PlotAnnotationText annotation in this.GraphControl.Annotations.OfType<PlotAnnotationText>()) {
                annotation.Visible = true;
            }
        }

        private void AddLimit(PlotLimitLineX limit) {
            // Used by Clear to put the saved centerlines back.
            GraphControl.Limits.Add(limit);
        }

        internal sealed partial class PlotCursor {
            /// <summary>
            /// Items to plot, read through GetData; AppendSamples copies them to a list on each
            /// call and indexes it with sampleIndex.
            /// </summary>
            private System.Collections.Generic.IEnumerable<object> data;
            
            /// <summary>
            /// Index of the next item to plot; 0 means AppendSamples has not started this cursor.
            /// </summary>
            public int sampleIndex;
            
            public Waveform waveform;
            
            /// <summary>
            /// State of the last plotted point, used as the from-state of the next transition.
            /// </summary>
            public SampleState previousState = SampleState.Good;
            
            /// <summary>
            /// State given to samples flagged Missing and to gaps longer than gapThreshold.
            /// </summary>
            public SampleState missingState = SampleState.Missing;
            
            public System.TimeSpan gapThreshold = System.TimeSpan.FromSeconds(4);
            
            public DateTime previousTime = DateTime.MinValue;
            
            /// <summary>
            /// Time of the last plotted item; DateTime.MinValue until AppendSamples seeds it from
            /// the first item.
            /// </summary>
            public DateTime currentTime = DateTime.MinValue;
            
            public override string ToString() {
                // Formats the waveform, index, current time as an OLE Automation date and both
                // states with a decoded format string.
                return string.Format(StringDecoder.DecodeString(1904283796), this.waveform, this.sampleIndex, this.currentTime.ToOADate(), this.previousState, this.missingState);
            }
        }
    }
}
