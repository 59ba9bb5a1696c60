/*
 * Renders up to four ECG strips from one snapshot into a single Iocomp Plot hosted in this
 * WinForms control, and exposes the result as an image. InitializeComponent builds each strip from
 * a data view, a label, a Y axis, two X axes and a pair of channels: a solid one for valid samples
 * and a dashed one for invalid samples. All of these are wired together by name. Plot(defibConfig,
 * snapshot) first parses the case start into _caseStartTime, then resets the graph and sizes axes
 * and buffers to the snapshot length. It assigns the first four twelve-lead waveforms to the
 * strips and feeds each one through PlotWaveform, HandleDataStateTrans and PlotDatum. The colour
 * properties re-apply their values through SetColors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Iocomp.Classes;
using Iocomp.Instrumentation.Plotting;
using Iocomp.Licensing;
using Iocomp.Types;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Rendering
{
    [Obsolete("Use SnapshotWaveformGraph")]
    public class MagnifiedEcgGraph : UserControl
    {
        #region Enums
        /// <summary>
        /// States of the per-sample machine in PlotWaveform. Begin and End only mark the opening
        /// and closing calls of a run and never come from a sample; Good, Bad, Missing and
        /// ExternalPacingSpike come from each sample's flags.
        /// </summary>
        protected enum DataStateType
        {
            Begin,
            End,
            Good,
            Bad,
            Missing,
            ExternalPacingSpike
        }

        /// <summary>
        /// DisplayMode returns SnapshotReport whatever is assigned to it, so no other member of
        /// this enum is ever reported.
        /// </summary>
        [Serializable]
        public enum DisplayModeType
        {
            [Obsolete]
            Zoomed,

            [Obsolete]
            Normal,

            [Obsolete]
            Extended,

            [Obsolete]
            Tile,

            [Obsolete]
            StripsReport,

            SnapshotReport
        }
        #endregion Enums

        #region Entry names
        /// <summary>
        /// Pixel height given to each visible strip; Plot sums it over the shown strips, so three
        /// strips give 540 pixels.
        /// </summary>
        private const int ChartHeight = 180;

        /// <summary>
        /// One-millisecond step used to place a null just after a dashed segment's last point, so
        /// the dashed line is broken before the next invalid run can join it.
        /// </summary>
        private static readonly TimeSpan _timeOnePixel = TimeSpan.FromMilliseconds(1);

        /// <summary>
        /// Data view names of the four strips, looked up with the channel, axis and label names
        /// below by name, so lookups such as ShowWaveformEcg depend on these strings.
        /// </summary>
        private static readonly string WaveformEcgEntryName = StringDecoder.DecodeString(1904284184);
        private static readonly string WaveformEcg2EntryName = StringDecoder.DecodeString(1904284768);
        private static readonly string WaveformEcg3EntryName = StringDecoder.DecodeString(1904284781);
        private static readonly string WaveformEcg4EntryName = StringDecoder.DecodeString(1904284762);

        /// <summary>
        /// Each strip has two channels: the first of each pair is solid and takes valid samples,
        /// the second is created dashed and takes invalid ones.
        /// </summary>
        private static readonly string WaveformEcgTraceEntryName = StringDecoder.DecodeString(1904284891);
        private static readonly string WaveformEcgDotEntryName = StringDecoder.DecodeString(1904284871);
        private static readonly string WaveformEcg2TraceEntryName = StringDecoder.DecodeString(1904284876);
        private static readonly string WaveformEcg2DotEntryName = StringDecoder.DecodeString(1904284984);
        private static readonly string WaveformEcg3TraceEntryName = StringDecoder.DecodeString(1904284965);
        private static readonly string WaveformEcg3DotEntryName = StringDecoder.DecodeString(1904284945);
        private static readonly string WaveformEcg4TraceEntryName = StringDecoder.DecodeString(1904284958);
        private static readonly string WaveformEcg4DotEntryName = StringDecoder.DecodeString(1904284938);

        /// <summary>
        /// Each strip has two X axes: the first carries the grid and is the channels' X axis, the
        /// second shows the time labels.
        /// </summary>
        private static readonly string WaveformEcgXAxisName = StringDecoder.DecodeString(1904285047);
        private static readonly string WaveformEcgTimeAxisName = StringDecoder.DecodeString(1904285007);
        private static readonly string WaveformEcg2XAxisName = StringDecoder.DecodeString(1904285052);
        private static readonly string WaveformEcg2TimeAxisName = StringDecoder.DecodeString(1904285113);
        private static readonly string WaveformEcg3XAxisName = StringDecoder.DecodeString(1904285033);
        private static readonly string WaveformEcg3TimeAxisName = StringDecoder.DecodeString(1904285099);
        private static readonly string WaveformEcg4XAxisName = StringDecoder.DecodeString(1904285014);
        private static readonly string WaveformEcg4TimeAxisName = StringDecoder.DecodeString(1904285077);

        /// <summary>
        /// Applied as the DateTime format of every X axis scale, grid and time axes alike.
        /// </summary>
        private static readonly string TimeAxisDateTimeFormat = StringDecoder.DecodeString(1904284718);
        private static readonly string LabelTitleText = StringDecoder.DecodeString(1904284650);
        private static readonly string PlotControlName = StringDecoder.DecodeString(1904284995);
        private static readonly string ControlName = StringDecoder.DecodeString(1904285063);
        #endregion Entry names

        #region Properties
        /// <summary>
        /// Colour pairs chosen between by Monochrome; normal mode draws blue data on a light red
        /// grid, and monochrome draws everything black.
        /// </summary>
        private Color _coloredDataColorMonochrome = Color.Black;
        private Color _coloredDataColorNormal = Color.Blue;
        private Color _gridColorMonochrome = Color.Black;
        private Color _gridColorNormal = Color.FromArgb(255, 128, 128); // RGB (Light red)
        private Color _subgridColorMonochrome = Color.Black;
        private Color _subgridColorNormal = Color.FromArgb(255, 128, 128); // RGB (Light red)

        [Obsolete]
        public Color CenterlineColorMonochrome
        {
            get { return _centerlineColorMonochrome; }
            set { _centerlineColorMonochrome = value; }
        }

        private Color _centerlineColorMonochrome;

        [Obsolete]
        public Color CenterlineColorNormal
        {
            get { return _centerlineColorNormal; }
            set { _centerlineColorNormal = value; }
        }

        private Color _centerlineColorNormal;

        [Obsolete]
        public Color EventColorMonochrome
        {
            get { return _eventColorMonochrome; }
            set { _eventColorMonochrome = value; }
        }

        private Color _eventColorMonochrome;

        [Obsolete]
        public Color EventColorNormal
        {
            get { return _eventColorNormal; }
            set { _eventColorNormal = value; }
        }

        private Color _eventColorNormal;

        /// <summary>
        /// Set by Plot to the summed strip height; assigning it alone does not resize the plot.
        /// </summary>
        public int GraphHeight
        {
            get { return _graphHeight; }
            set { _graphHeight = value; }
        }

        private int _graphHeight;

        /// <summary>
        /// Set by Plot from the snapshot length at 65 pixels per second.
        /// </summary>
        public int GraphWidth
        {
            get { return _graphWidth; }
            set { _graphWidth = value; }
        }

        private int _graphWidth;

        [Obsolete]
        public TimeSpan GraphSpan
        {
            get { return _graphSpan; }
            set { _graphSpan = value; }
        }

        private TimeSpan _graphSpan;
        
        /// <summary>
        /// Always reports SnapshotReport; assignments are ignored.
        /// </summary>
        public DisplayModeType DisplayMode
        {
            get { return DisplayModeType.SnapshotReport; }
            set { } //nop. Always at SnapshotMode.
        }

        [Obsolete]
        public double Second
        {
            get { return _second; }
            set { _second = value; }
        }

        private double _second;

        [Obsolete]
        public bool ShowCenterlineIndicator
        {
            get { return _showCenterlineIndicator; }
            set { _showCenterlineIndicator = value; }
        }

        private bool _showCenterlineIndicator;

        [Obsolete]
        public bool ShowGain
        {
            get { return _showGain; }
            set { _showGain = value; }
        }

        private bool _showGain;

        [Obsolete]
        public bool ShowMode
        {
            get { return _showMode; }
            set { _showMode = value; }
        }

        private bool _showMode;

        /// <summary>
        /// If true, display the Vitals information above the graph to the user.
        /// </summary>
        [Obsolete]
        public bool ShowVitals
        {
            get { return _showVitals; }
            set { _showVitals = value; }
        }

        private bool _showVitals;

        [Obsolete]
        public int Spo2UnitlessGraphMin
        {
            get { return _spo2UnitlessGraphMin; }
            set { _spo2UnitlessGraphMin = value; }
        }

        private int _spo2UnitlessGraphMin;

        [Obsolete]
        public int Spo2UnitlessGraphSpan
        {
            get { return _spo2UnitlessGraphSpan; }
            set { _spo2UnitlessGraphSpan = value; }
        }

        private int _spo2UnitlessGraphSpan;

        /// <summary>
        /// Time-of-day text that Plot joins to defibConfig.Date. It is filled from defibConfig.Time
        /// when empty and reset to null by Clear.
        /// </summary>
        public string CaseStartTime { get; private set; }

        /// <summary>
        /// When not empty, Plot puts a patient line above the lead name in the Ecg1 label and in no
        /// other label.
        /// </summary>
        public string PatientId { get; set; }
        
        private bool _isPlotted;


        #region Plot members

        private IContainer components;

        /// <summary>
        /// Single Iocomp plot holding all four strips; it is created in InitializeComponent, so the
        /// constructor must call that before touching _graph.
        /// </summary>
        private Plot _graph;

        /// <summary>
        /// Returns the plot's own snapshot image, so it reflects whatever Plot or Clear last left
        /// in the graph.
        /// </summary>
        public Image SnapShot
        {
            get
            {
                return _graph.SnapShot;
            }
        }

        #endregion Plot members


        #endregion Properties

        #region Init
        /// <summary>
        /// Registers the Iocomp key for the Plot type before InitializeComponent creates the Plot,
        /// then applies the report font.
        /// </summary>
        public MagnifiedEcgGraph()
        {
            IocompLicenseProvider.AddLicenseKey(typeof(Plot), "YOUR-IOCOMP-LICENSE-KEY"); //IOCOMP License key for Plot (Instrumentation.Plotting.Plot.dll)

            InitializeComponent();

            // Report font at 8.25 points; set after InitializeComponent because _graph is null
            // until then.
            _graph.Font = new Font(Resources.ReportDefaultFont, 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        }

        /// <summary>
        /// Disposes the designer container when disposing and it exists. The UserControl base then
        /// disposes the child controls, including _graph.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the plot between LoadingBegin and LoadingEnd. Each strip gets its channels, data
        /// view, label, X axes and Y axis, linked through the names above and "Ecg1" to "Ecg4". The
        /// 1000 by 700 size lasts until Plot sets the real size.
        /// </summary>
        private void InitializeComponent()
        {
            _graph = new Plot();
            this.SuspendLayout();

            _graph.LoadingBegin();
            _graph.BackColor = Color.White;
            _graph.Background.Style = PlotBrushStyle.Solid;
            _graph.Background.Visible = true;
            _graph.Border.Style = BorderStyleControl.None;

            _graph.Channels.Add(CreateChannel(WaveformEcgTraceEntryName, false, WaveformEcgXAxisName, "Ecg1"));
            _graph.Channels.Add(CreateChannel(WaveformEcgDotEntryName, true, WaveformEcgXAxisName, "Ecg1"));
            _graph.Channels.Add(CreateChannel(WaveformEcg2TraceEntryName, false, WaveformEcg2XAxisName, "Ecg2"));
            _graph.Channels.Add(CreateChannel(WaveformEcg2DotEntryName, true, WaveformEcg2XAxisName, "Ecg2"));
            _graph.Channels.Add(CreateChannel(WaveformEcg3TraceEntryName, false, WaveformEcg3XAxisName, "Ecg3"));
            _graph.Channels.Add(CreateChannel(WaveformEcg3DotEntryName, true, WaveformEcg3XAxisName, "Ecg3"));
            _graph.Channels.Add(CreateChannel(WaveformEcg4TraceEntryName, false, WaveformEcg4XAxisName, "Ecg4"));
            _graph.Channels.Add(CreateChannel(WaveformEcg4DotEntryName, true, WaveformEcg4XAxisName, "Ecg4"));
            _graph.ContextMenusEnabled = false;

            _graph.DataViews.Add(CreateDataView(WaveformEcgEntryName, "Ecg1", 3));
            _graph.DataViews.Add(CreateDataView(WaveformEcg2EntryName, "Ecg2", 2));
            _graph.DataViews.Add(CreateDataView(WaveformEcg3EntryName, "Ecg3", 1));
            _graph.DataViews.Add(CreateDataView(WaveformEcg4EntryName, "Ecg4", 0));
            _graph.DefaultGridLineColor = Color.Red;
            _graph.Enabled = false;
            _graph.ForeColor = Color.Black;

            _graph.Labels.Add(CreateLabel(WaveformEcgEntryName, "Ecg1"));
            _graph.Labels.Add(CreateLabel(WaveformEcg2EntryName, "Ecg2"));
            _graph.Labels.Add(CreateLabel(WaveformEcg3EntryName, "Ecg3"));
            _graph.Labels.Add(CreateLabel(WaveformEcg4EntryName, "Ecg4"));
            _graph.Location = new Point(0, 0);
            _graph.Margin = new System.Windows.Forms.Padding(0);
            _graph.Name = PlotControlName;
            _graph.PrintAdapter.ShowPrintDialog = false;
            _graph.Size = new Size(1000, 700);
            _graph.TabIndex = 0;
            _graph.UpdateFrameRate = 50;

            _graph.XAxes.Add(CreateXAxis(WaveformEcgXAxisName, WaveformEcgEntryName, 1, true));
            _graph.XAxes.Add(CreateXAxis(WaveformEcgTimeAxisName, WaveformEcgEntryName, 1, false));
            _graph.XAxes.Add(CreateXAxis(WaveformEcg2XAxisName, WaveformEcg2EntryName, 0, true));
            _graph.XAxes.Add(CreateXAxis(WaveformEcg2TimeAxisName, WaveformEcg2EntryName, 0, false));
            _graph.XAxes.Add(CreateXAxis(WaveformEcg3XAxisName, WaveformEcg3EntryName, 0, true));
            _graph.XAxes.Add(CreateXAxis(WaveformEcg3TimeAxisName, WaveformEcg3EntryName, 0, false));
            _graph.XAxes.Add(CreateXAxis(WaveformEcg4XAxisName, WaveformEcg4EntryName, 0, true));
            _graph.XAxes.Add(CreateXAxis(WaveformEcg4TimeAxisName, WaveformEcg4EntryName, 0, false));

            _graph.YAxes.Add(CreateYAxis("Ecg1", WaveformEcgEntryName));
            _graph.YAxes.Add(CreateYAxis("Ecg2", WaveformEcg2EntryName));
            _graph.YAxes.Add(CreateYAxis("Ecg3", WaveformEcg3EntryName));
            _graph.YAxes.Add(CreateYAxis("Ecg4", WaveformEcg4EntryName));
            _graph.LoadingEnd();

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(_graph);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new Size(100, 100);
            this.Name = ControlName;
            this.Size = new Size(1000, 700);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Creates one non-interactive XY channel bound to its X and Y axes by name. The dashed
        /// flag selects the style used for invalid data. RingBufferCount is left for Plot to size
        /// from the snapshot length.
        /// </summary>
        private static PlotChannelTraceXY CreateChannel(string name, bool dashed, string xAxisName, string yAxisName)
        {
            PlotChannelTraceXY channel = new PlotChannelTraceXY();
            channel.CanFocus = false;
            channel.Color = Color.Black;
            channel.ContextMenuEnabled = false;
            channel.Enabled = false;
            channel.LegendName = string.Empty;
            channel.Markers.Visible = false;
            channel.Name = name;
            channel.SendXAxisTrackingData = false;
            channel.SendYAxisTrackingData = false;
            channel.TitleText = name;
            if (dashed)
            {
                channel.Trace.Style = PlotPenStyle.Dash;
            }
            channel.Trace.Visible = true;
            channel.UserCanEdit = false;
            channel.VisibleInLegend = false;
            channel.XAxisName = xAxisName;
            channel.YAxisName = yAxisName;
            return channel;
        }

        /// <summary>
        /// Creates one non-interactive strip. InitializeComponent passes dock order 3 for Ecg1 down
        /// to 0 for Ecg4, and that order fixes where each strip sits in the stack.
        /// </summary>
        private static PlotDataView CreateDataView(string name, string title, int dockOrder)
        {
            PlotDataView dataView = new PlotDataView();
            dataView.AxesControlEnabled = false;
            dataView.CanFocus = false;
            dataView.ContextMenuEnabled = false;
            dataView.DockMargin = 0;
            dataView.DockOrder = dockOrder;
            dataView.Enabled = false;
            // Top, left and bottom inner grid edges are turned off and the outside fill is hidden.
            dataView.FillInside.GridShowBottom = false;
            dataView.FillInside.GridShowLeft = false;
            dataView.FillInside.GridShowTop = false;
            dataView.FillOutside.Visible = false;
            dataView.Name = name;
            dataView.TitleText = title;
            dataView.UserCanEdit = false;
            return dataView;
        }

        /// <summary>
        /// Creates the strip's title label, docked in the margin of its data view; Plot later
        /// replaces its Text with the lead name.
        /// </summary>
        private static PlotLabelBasic CreateLabel(string dataViewName, string name)
        {
            PlotLabelBasic label = new PlotLabelBasic();
            label.ContextMenuEnabled = false;
            label.DockDataViewName = dataViewName;
            label.DockOrder = 4;
            label.DockStartDataViewName = name;
            label.DockStopDataViewName = name;
            label.DockStyle = PlotDockStyleAll.Margin;
            label.Enabled = false;
            label.MarginOuter = 0;
            label.Name = name;
            label.Text = name;
            label.TextLayout.AlignmentHorizontal.Style = StringAlignment.Near;
            label.TitleText = LabelTitleText;
            label.UserCanEdit = false;
            return label;
        }

        // The grid axis sits on top of the strip without labels; the time axis below shows the time labels.
        private static PlotXAxis CreateXAxis(string name, string dataViewName, int dockOrder, bool isGridAxis)
        {
            // Settings shared by both kinds of axis come first. The isGridAxis branches switch
            // between the top grid axis (reversed, 16 fixed majors, no tick text) and the time
            // axis (2 fixed majors, no minors, no grid lines). Plot later overwrites the major and
            // minor counts on every axis.
            PlotXAxis axis = new PlotXAxis();
            axis.CanFocus = false;
            axis.Color = Color.Black;
            axis.ContextMenuEnabled = false;
            axis.ControlKeyToggleEnabled = false;
            axis.DockDataViewName = dataViewName;
            axis.DockOrder = dockOrder;
            if (isGridAxis)
            {
                axis.DockSide = AlignmentQuadSide.Top;
            }
            axis.DockStackingEndsMargin = 0.5;
            axis.Enabled = false;
            if (isGridAxis)
            {
                axis.GridLines.Minor.Visible = true;
            }
            else
            {
                axis.GridLines.Major.Visible = false;
                axis.GridLines.Visible = false;
            }
            axis.Name = name;
            if (isGridAxis)
            {
                axis.ScaleDisplay.Direction = SideDirection.Reversed;
            }
            // Axis values are OLE Automation dates counted in days, as Plot sets them with
            // ToOADate; 1.1574e-05 day is about one second.
            axis.ScaleDisplay.GeneratorAuto.DesiredIncrement = 1.15740767796524E-05;
            if (isGridAxis)
            {
                axis.ScaleDisplay.GeneratorFixed.MajorCount = 16;
            }
            else
            {
                axis.ScaleDisplay.GeneratorFixed.MajorCount = 2;
                axis.ScaleDisplay.GeneratorFixed.MinorCount = 0;
            }
            axis.ScaleDisplay.GeneratorStyle = ScaleGeneratorStyle.Fixed;
            axis.ScaleDisplay.Margin = 0;
            axis.ScaleDisplay.TextFormatting.DateTimeFormat = TimeAxisDateTimeFormat;
            axis.ScaleDisplay.TextFormatting.Style = TextFormatDoubleStyle.DateTime;
            axis.ScaleDisplay.TickMajor.Color = Color.Red;
            axis.ScaleDisplay.TickMajor.Length = 7;
            axis.ScaleDisplay.TickMajor.TextMargin = 1;
            if (isGridAxis)
            {
                axis.ScaleDisplay.TickMajor.TextVisible = false;
            }
            axis.ScaleDisplay.TickMid.Color = Color.FromArgb(255, 128, 128);
            if (isGridAxis)
            {
                axis.ScaleDisplay.TickMid.TextVisible = false;
            }
            axis.ScaleDisplay.TickMinor.Color = Color.FromArgb(255, 128, 128);
            axis.ScaleDisplay.TickMinor.Length = 0;
            // Default span of about 15 seconds (0.0001736 day); Plot replaces it with the snapshot
            // length.
            axis.ScaleRange.Span = 0.00017361110803904;
            axis.Title.Text = name;
            axis.Tracking.Enabled = false;
            axis.UserCanEdit = false;
            return axis;
        }

        /// <summary>
        /// Each Y axis covers -2.5 to 2.5 with no tick text. Plot passes the axis Mid to
        /// PlotWaveform as the midline, where invalid samples are drawn.
        /// </summary>
        private static PlotYAxis CreateYAxis(string name, string dataViewName)
        {
            PlotYAxis axis = new PlotYAxis();
            axis.CanFocus = false;
            axis.Color = Color.Black;
            axis.ContextMenuEnabled = false;
            axis.ControlKeyToggleEnabled = false;
            axis.DockDataViewName = dataViewName;
            axis.DockOrder = 0;
            axis.Enabled = false;
            axis.GridLines.Minor.Visible = true;
            axis.Name = name;
            axis.ScaleDisplay.GeneratorAuto.DesiredIncrement = 2.5;
            axis.ScaleDisplay.Margin = 0;
            axis.ScaleDisplay.TickMajor.Color = Color.Red;
            axis.ScaleDisplay.TickMajor.Length = 5;
            axis.ScaleDisplay.TickMajor.TextMargin = 0;
            axis.ScaleDisplay.TickMajor.TextVisible = false;
            axis.ScaleDisplay.TickMid.Length = 0;
            axis.ScaleDisplay.TickMid.TextMargin = 0;
            axis.ScaleDisplay.TickMinor.Color = Color.FromArgb(255, 128, 128);
            axis.ScaleDisplay.TickMinor.Length = 0;
            axis.ScaleRange.Min = -2.5;
            axis.ScaleRange.Span = 5;
            axis.Title.Text = name;
            axis.UserCanEdit = false;
            return axis;
        }

        #endregion Init


        #region UI feedback properties

        /// <summary>
        /// Switching mode re-applies all plot colours at once through SetColors.
        /// </summary>
        public bool Monochrome
        {
            get { return _monochrome; }
            set
            {
                _monochrome = value;
                SetColors();
            }
        }
        private bool _monochrome;

        /// <summary>
        /// Every colour setter calls SetColors, so a change reaches the plot at once rather than at
        /// the next Plot call.
        /// </summary>
        public Color GridColorNormal
        {
            get { return _gridColorNormal; }
            set
            {
                _gridColorNormal = value;
                SetColors();
            }
        }

        public Color GridColorMonochrome
        {
            get { return _gridColorMonochrome; }
            set
            {
                _gridColorMonochrome = value;
                SetColors();
            }
        }

        public Color SubgridColorNormal
        {
            get { return _subgridColorNormal; }
            set
            {
                _subgridColorNormal = value;
                SetColors();
            }
        }

        public Color SubgridColorMonochrome
        {
            get { return _subgridColorMonochrome; }
            set
            {
                _subgridColorMonochrome = value;
                SetColors();
            }
        }

        /// <summary>
        /// Colours in effect for the current mode; SetColors reads these, not the raw fields.
        /// </summary>
        public Color GridColor
        {
            get { return Monochrome ? GridColorMonochrome : GridColorNormal; }
        }

        public Color SubgridColor
        {
            get { return Monochrome ? SubgridColorMonochrome : SubgridColorNormal; }
        }

        public Color DataColorNormal
        {
            get { return _coloredDataColorNormal; }
            set
            {
                _coloredDataColorNormal = value;
                SetColors();
            }
        }

        public Color DataColorMonochrome
        {
            get { return _coloredDataColorMonochrome; }
            set
            {
                _coloredDataColorMonochrome = value;
                SetColors();
            }
        }

        public Color DataColor
        {
            get { return Monochrome ? DataColorMonochrome : DataColorNormal; }
        }


        /// <summary>
        /// Pushes the active colours into every X axis, Y axis and channel. The dashed invalid-data
        /// channels get the same DataColor as the traces, so only the dash style tells them apart.
        /// SetColors runs only from the colour setters, so until one is assigned the plot keeps the
        /// colours from InitializeComponent: a red grid and black channels.
        /// </summary>
        protected virtual void SetColors()
        {
            _graph.DefaultGridLineColor = GridColor;
            foreach (PlotXAxis xAxis in _graph.XAxes)
            {
                xAxis.GridLines.Color = GridColor;
                // Major ticks follow the grid colour and minor ticks the subgrid colour, replacing
                // the red tones set in CreateXAxis and CreateYAxis.
                xAxis.ScaleDisplay.TickMajor.Color = GridColor;
                xAxis.ScaleDisplay.TickMinor.Color = SubgridColor;
            }

            foreach (PlotYAxis yAxis in _graph.YAxes)
            {
                yAxis.GridLines.Color = GridColor;
                yAxis.ScaleDisplay.TickMajor.Color = GridColor;
                yAxis.ScaleDisplay.TickMinor.Color = SubgridColor;
            }

            foreach (PlotChannelBase channel in _graph.Channels)
            {
                channel.Color = DataColor;
            }
        }

        #endregion UI feedback properties

        /// <summary>
        /// If true, display Ecg1 to the user.
        /// </summary>
        public bool ShowWaveformEcg
        {
            get
            {
                // Visibility of the Ecg1 data view itself; Plot overwrites it on every call,
                // depending on whether that strip received samples.
                return _graph.DataViews[WaveformEcgEntryName].Visible;
            }
            set
            {
                _graph.DataViews[WaveformEcgEntryName].Visible = value;
            }
        }

        /// <summary>
        /// If true, display Ecg2 to the user.
        /// </summary>
        public bool ShowWaveformEcg2
        {
            get
            {
                return _graph.DataViews[WaveformEcg2EntryName].Visible;
            }
            set
            {
                _graph.DataViews[WaveformEcg2EntryName].Visible = value;
            }
        }

        /// <summary>
        /// If true, display Ecg3 to the user.
        /// </summary>
        public bool ShowWaveformEcg3
        {
            get
            {
                return _graph.DataViews[WaveformEcg3EntryName].Visible;
            }
            set
            {
                _graph.DataViews[WaveformEcg3EntryName].Visible = value;
            }
        }

        /// <summary>
        /// If true, display Ecg4 to the user.
        /// </summary>
        public bool ShowWaveformEcg4
        {
            get
            {
                return _graph.DataViews[WaveformEcg4EntryName].Visible;
            }
            set
            {
                _graph.DataViews[WaveformEcg4EntryName].Visible = value;
            }
        }

        /// <summary>
        /// True gives black label text, false gives white.
        /// </summary>
        private void PlotLabelTextForeColor(string xLabelName, bool xColorBlackToWhite)
        {
            _graph.Labels[xLabelName].ForeColor = xColorBlackToWhite ? Color.Black : Color.White;
        }

        private bool PlotLabelGetTextBlackWhiteStateThatWorks(string xLabelName)
        {
            // Returns false only when the label text is exactly white; any other colour counts as
            // black.
            return _graph.Labels[xLabelName].ForeColor != Color.White;
        }

        /// <summary>
        /// If true, display Etco2 to the user.
        /// </summary>
        [Obsolete]
        public bool ShowWaveformEtco2
        {
            get { return false; }
            set { } // Not supported.
        }
        
        /// <summary>
        /// If true, display Spo2Sat to the user.
        /// </summary>
        [Obsolete]
        public bool ShowWaveformSpo2 
        {
            get { return false; }
            set { } // Not supported.
        }

        /// <summary>
        /// If true, display Etco2 to the user.
        /// </summary>
        [Obsolete]
        public bool ShowLabelEtco2
        {
            get { return false; }
            set { } // Not supported.
        }

        /// <summary>
        /// If true, display Spo2Sat to the user.
        /// </summary>
        [Obsolete]
        public bool ShowLabelSpo2
        {
            get { return false; }
            set { } // Not supported.
        }

        /// <summary>
        /// Parsed start of the case. PlotWaveform adds each sample's seconds and milliseconds to
        /// it, so Plot sets it before plotting.
        /// </summary>
        private DateTime _caseStartTime = DateTime.MinValue;

        #region Plot

        [Obsolete]
        public void Plot(IDefibConfig defibConfig, List<IEvent> events, List<EventType> selectedEventTypes, ISnapshot snapshot)
        {
            // Only defibConfig and snapshot are passed on to the overload.
            Plot(defibConfig, snapshot);
        }

        /// <summary>
        /// Plot the graphed data using the Iocomp Plot
        /// </summary>
        /// <param name="defibConfig">Configuration of the defib at plot time.</param>
        /// <param name="snapshot"></param>
        public void Plot(IDefibConfig defibConfig, ISnapshot snapshot)
        {
            // The licence check runs first, before any argument check.
            License.License.RequireMinimumLicense(LicenseType.BaseSdk);

            if (defibConfig == null)
            {
                throw new ArgumentNullException("defibConfig");
            }
            if (snapshot == null)
            {
                throw new ArgumentNullException("snapshot");
            }
            // A snapshot without waveforms returns without clearing, so the plot keeps whatever it
            // showed before.
            if (snapshot.Waveforms == null)
            {
                return;
            }

            // CaseStartTime is text. Once filled, it is joined to the config date with a space and
            // parsed as one string, and if parsing fails the current local time is used, so
            // samples are still placed relative to it.
            if (string.IsNullOrEmpty(this.CaseStartTime))
            {
                this.CaseStartTime = defibConfig.Time;
            }
            if (!DateTime.TryParse(defibConfig.Date + " " + this.CaseStartTime, out this._caseStartTime))
            {
                this._caseStartTime = DateTime.Now;
            }
            

            try
            {
                // BeginUpdate is paired with EndUpdate in finally, so an exception while plotting
                // still ends the update.
                _graph.BeginUpdate();
                // Clear also sets CaseStartTime back to null. _caseStartTime was already parsed
                // above, so this call is unaffected, but the next call reads defibConfig.Time
                // again.
                Clear();

                foreach (PlotXAxis xAxis in _graph.XAxes)
                {
                    // Every X axis starts at the snapshot start and spans its length in days; a
                    // 6-second snapshot gives 6/86400 day.
                    TimeSpan graphSpan = snapshot.Length;
                    xAxis.Span = graphSpan.TotalDays;
                    xAxis.Min = snapshot.Started.ToOADate();
                    // Axes whose name contains "Ecg" get one major tick per whole second plus one,
                    // with four minors between majors; 6.5 s truncates to 6 and gives 7 majors.
                    // Other axes get 2 majors and no minors.
                    var showMinorTick = xAxis.Name.Contains("Ecg");
                    xAxis.ScaleDisplay.GeneratorFixed.MajorCount = showMinorTick ? (int) snapshot.Length.TotalSeconds + 1 : 2;
                    xAxis.ScaleDisplay.GeneratorFixed.MinorCount = showMinorTick ? 4 : 0;
                }

                var ecg1Data = _graph.Channels.OfType<PlotChannelTraceXY>();
                foreach (PlotChannelTraceXY channel in ecg1Data)
                {
                    var graphSpan = snapshot.Length;
                    // Buffer size per channel is whole seconds × 250 × 2, so 10 s gives 5000
                    // points. The seconds are truncated first, so 10.9 s gives the same.
                    channel.RingBufferCount = ((int)graphSpan.TotalSeconds * 250 * 2); // Big enough to hold color change and gap indicators.
                }

                IList<IDataSample> waveformEcg = null;
                IList<IDataSample> waveformEcg2 = null;
                IList<IDataSample> waveformEcg3 = null;
                IList<IDataSample> waveformEcg4 = null;

                // Waveforms are taken in DisplayOrder. The first four twelve-lead ones fill Ecg1
                // to Ecg4 in that order; any further ones leave labelName empty and are dropped.
                // Other waveform types are skipped.
                foreach (var waveform in snapshot.Waveforms.OrderBy(x => x.Value.DisplayOrder))
                {
                    // Save the label for the respective waveform for later use.
                    var type = waveform.Key;
                    switch (type)
                    {
                        case WaveformType.TwelveLead_Lead_Pads:
                        case WaveformType.TwelveLead_Lead_I:
                        case WaveformType.TwelveLead_Lead_II:
                        case WaveformType.TwelveLead_Lead_III:
                        case WaveformType.TwelveLead_Lead_aVR:
                        case WaveformType.TwelveLead_Lead_aVL:
                        case WaveformType.TwelveLead_Lead_aVF:
                        case WaveformType.TwelveLead_Lead_V1:
                        case WaveformType.TwelveLead_Lead_V2:
                        case WaveformType.TwelveLead_Lead_V3:
                        case WaveformType.TwelveLead_Lead_V4:
                        case WaveformType.TwelveLead_Lead_V5:
                        case WaveformType.TwelveLead_Lead_V6:
                            StringBuilder stringBuilderLabel = new StringBuilder();

                            string labelName = string.Empty;
                            string leadName = string.Empty;

                            if(waveformEcg == null)
                            {
                                waveformEcg = waveform.Value.WaveformData;
                                // Only the first slot can carry the patient line, built from the
                                // SnapshotPatientId resource format.
                                if (!string.IsNullOrEmpty(this.PatientId))
                                {
                                    stringBuilderLabel.AppendFormat("\n{0}", string.Format(Resources.SnapshotPatientId, this.PatientId));
                                }
                                
                                leadName = GetLeadName(waveformEcg).ToString();
                                labelName = "Ecg1";

                            }
                            else if(waveformEcg2 == null)
                            {
                                waveformEcg2 = waveform.Value.WaveformData;
                                leadName = GetLeadName(waveformEcg2).ToString();
                                labelName = "Ecg2";

                            }
                            else if (waveformEcg3 == null)
                            {
                                waveformEcg3 = waveform.Value.WaveformData;
                                leadName = GetLeadName(waveformEcg3).ToString();
                                labelName = "Ecg3";
                            }
                            else if(waveformEcg4 == null)
                            {
                                waveformEcg4 = waveform.Value.WaveformData;
                                leadName = GetLeadName(waveformEcg4).ToString();
                                labelName = "Ecg4";
                            }

                            // Only a filled slot updates its label. The text is the optional
                            // patient line followed by the lead name, a space and two line breaks.
                            if (labelName != string.Empty)
                            {
                                stringBuilderLabel.AppendFormat("{0} {1}", leadName, "\n\n", StringDecoder.DecodeString(1904284905));
                                _graph.Labels[labelName].Text = stringBuilderLabel.ToString();
                            }
                            break;
                        default:
                            break;
                    }
                }

                // A sample more than 4 ms after the previous one counts as a gap: samples 4 ms
                // apart do not, 5 ms apart do.
                TimeSpan gapSpan = TimeSpan.FromMilliseconds(4);

                // A strip is shown only when its slot was filled and holds at least one sample;
                // hidden strips add no height below.
                ShowWaveformEcg = waveformEcg != null && waveformEcg.Any();
                if (ShowWaveformEcg)
                {
                    // yOrigin is 0 and the midline is the strip's Y axis Mid, so invalid samples
                    // are drawn at the axis centre.
                    PlotWaveform(waveformEcg,
                    _graph.Channels[WaveformEcgTraceEntryName],
                    _graph.Channels[WaveformEcgDotEntryName],
                    0,
                    _graph.YAxes["Ecg1"].Mid,
                    1,
                    gapSpan);
                }

                ShowWaveformEcg2 = waveformEcg2 != null && waveformEcg2.Any();
                if (ShowWaveformEcg2)
                {
                    PlotWaveform(waveformEcg2,
                    _graph.Channels[WaveformEcg2TraceEntryName],
                    _graph.Channels[WaveformEcg2DotEntryName],
                    0,
                    _graph.YAxes["Ecg2"].Mid,
                    1,
                    gapSpan);
                }

                ShowWaveformEcg3 = waveformEcg3 != null && waveformEcg3.Any();
                if (ShowWaveformEcg3)
                {
                    PlotWaveform(waveformEcg3,
                    _graph.Channels[WaveformEcg3TraceEntryName],
                    _graph.Channels[WaveformEcg3DotEntryName],
                    0,
                    _graph.YAxes["Ecg3"].Mid,
                    1,
                    gapSpan);
                }

                ShowWaveformEcg4 = waveformEcg4 != null && waveformEcg4.Any();
                if (ShowWaveformEcg4)
                {
                    PlotWaveform(waveformEcg4,
                    _graph.Channels[WaveformEcg4TraceEntryName],
                    _graph.Channels[WaveformEcg4DotEntryName],
                    0,
                    _graph.YAxes["Ecg4"].Mid,
                    1,
                    gapSpan);
                }

                // Each shown strip adds 180 pixels of height and each second of snapshot adds 65
                // pixels of width, so two strips over 10 s give 360 × 650.
                GraphHeight = (ShowWaveformEcg ? ChartHeight : 0) + (ShowWaveformEcg2 ? ChartHeight : 0) + (ShowWaveformEcg3 ? ChartHeight : 0) + (ShowWaveformEcg4 ? ChartHeight : 0);
                TimeSpan graphSpanInSec = snapshot.Length;
                GraphWidth = (int)(graphSpanInSec.TotalSeconds * 65);
                _graph.Height = this.GraphHeight;
                _graph.Width = this.GraphWidth;
            }
            finally
            {
                _graph.EndUpdate();
            }
        }

        private static LeadType GetLeadName(IList<IDataSample> xIDataSampleList)
        {
            // An empty or null list yields LeadType.Unknown instead of reading index 0.
            if (xIDataSampleList == null || xIDataSampleList.Count == 0)
            {
                return LeadType.Unknown;
            }

            // Reads the lead from the first sample only through an explicit cast, so a first
            // sample that is not IEcgData throws InvalidCastException.
            return ((IEcgData)xIDataSampleList[0]).LeadType;
        }

        #region Plot helpers

        // Give proper amount plot point for a valid data point and add data point to graph.
        private void PlotWaveform(IEnumerable<IDataSample> data, PlotChannelBase good, PlotChannelBase bad, double yOrigin, double yMidline, double scaleFactor, TimeSpan gapSpan)
        {
            // Walks the samples in order as a state machine. Each sample's state and time are
            // compared with the previous ones, and HandleDataStateTrans decides which points or
            // nulls go onto the solid (good) and dashed (bad) channels. The run opens with a call
            // from Begin and closes with a transition to End.
            DataStateType prevState;
            DateTime prevTime = DateTime.MinValue, lastPlotTime = prevTime;

            // The opening call passes Begin as the current state and Good as the new one. It
            // therefore goes through the Good case and adds one good point at DateTime.MinValue
            // with y equal to yOrigin.
            prevState = DataStateType.Good;
            HandleDataStateTrans(prevTime, yOrigin, yMidline, 0, good, bad, DataStateType.Begin, prevState);

            DataStateType currentState;
            foreach (var datum in data)
            {
                currentState = DataStateType.Good;
                // Sample time is the case start plus the sample's seconds and milliseconds; Second
                // 2 and Millisecond 8 place it 2.008 s after _caseStartTime.
                lastPlotTime = _caseStartTime + TimeSpan.FromSeconds(datum.Second) + TimeSpan.FromMilliseconds(datum.Millisecond);

                // Because prevTime starts at DateTime.MinValue, the first sample always takes this
                // branch, so each run begins with a Missing transition that puts a null on the
                // good channel.
                if (lastPlotTime - prevTime > gapSpan)
                {
                    HandleDataStateTrans(prevTime, yOrigin, yMidline, 0, good, bad, prevState, DataStateType.Missing);
                    prevState = DataStateType.Missing;
                }

                // Invalid takes precedence over missing. A high-slew sample not flagged noisy
                // becomes a pacing spike whatever the other flags say.
                if (!datum.Valid)
                {
                    currentState = DataStateType.Bad;
                }
                else if (datum.Missing)
                {
                    currentState = DataStateType.Missing;
                }

                var ecgData = datum as IEcgData;
                if (ecgData != null && ecgData.HighSlew && !ecgData.HighSlewNoisy)
                {
                    currentState = DataStateType.ExternalPacingSpike;
                }

                // Invalid samples take the midline value. Missing ones keep their value, but the
                // Missing case never plots it.
                var dataValue = datum.Valid ? datum.Value : yMidline;
                HandleDataStateTrans(lastPlotTime, yOrigin, yMidline, dataValue, good, bad, prevState, currentState);

                prevState = currentState;
                prevTime = lastPlotTime;
            }

            // The closing transition to End adds a point only when the last state was Bad, which
            // finishes the dashed line at the midline.
            HandleDataStateTrans(lastPlotTime, yOrigin, yMidline, 0, good, bad, prevState, DataStateType.End);
        }

        public void Clear()
        {
            // Drops all channel data, annotations and limits, but keeps axes, labels and strip
            // visibility.
            _graph.ClearAllData();
            _graph.Annotations.Clear();
            _graph.Limits.Clear();
            // Resetting this makes the next Plot call take the time from its own config.
            CaseStartTime = null;
        }

        /// <summary>
        /// Adds points for a change from currentState to newState at currentPlotTime. Good and
        /// pacing values go on the good channel. A run of Bad samples is drawn on the bad channel
        /// as a flat line at yOrigin + yMidline, from where the run starts to where it ends, and
        /// nulls break each channel where the other takes over.
        /// </summary>
        protected void HandleDataStateTrans(DateTime currentPlotTime, double yOrigin, double yMidline, double yOffset, PlotChannelBase good, PlotChannelBase bad, DataStateType currentState, DataStateType newState)
        {
            switch (newState)
            {
                case DataStateType.Good:
                    // Leaving a Bad run: the dashed line is finished at the midline and drops to
                    // the new value. It is broken 1 ms later so it cannot join the next Bad run.
                    if (currentState == DataStateType.Bad)
                    {
                        PlotDatum(bad, currentPlotTime, yOrigin + yMidline);
                        PlotDatum(bad, currentPlotTime, yOrigin + yOffset);
                        PlotDatum(bad, currentPlotTime + _timeOnePixel);
                    }
                    PlotDatum(good, currentPlotTime, yOrigin + yOffset);
                    break;
                case DataStateType.ExternalPacingSpike:
                    // Leaving Bad into a spike: both channels meet at the midline before the
                    // dashed line is broken.
                    if (currentState == DataStateType.Bad)
                    {
                        PlotDatum(bad, currentPlotTime, yOrigin + yMidline);
                        PlotDatum(good, currentPlotTime, yOrigin + yMidline);
                        PlotDatum(bad, currentPlotTime + _timeOnePixel);
                    }

                    // The first sample of a spike run is drawn at a fixed offset of 0.5 above
                    // yOrigin instead of its value; later samples in the same run use their own
                    // values.
                    if (currentState != DataStateType.ExternalPacingSpike)
                    {
                        yOffset = .5;
                    }

                    PlotDatum(good, currentPlotTime, yOrigin + yOffset);
                    break;
                case DataStateType.Bad:
                    switch (currentState)
                    {
                        case DataStateType.Good:
                        case DataStateType.ExternalPacingSpike:
                            // Entering Bad from the trace: the dashed line starts at the trace's
                            // last Y so the two lines join, then drops to the midline. The trace
                            // gets a null so it stops here.
                            var previousPlotValue = good.GetY(good.IndexLast);
                            PlotDatum(bad, currentPlotTime, previousPlotValue);
                            PlotDatum(bad, currentPlotTime, yOrigin + yMidline);
                            PlotDatum(good, currentPlotTime);
                            break;
                        case DataStateType.Missing:
                        // After a gap or at the start, the dashed line simply starts at the
                        // midline. Bad followed by Bad adds nothing, so the flat line only gets
                        // its end point when the run ends.
                        case DataStateType.Begin:
                            PlotDatum(bad, currentPlotTime, yOrigin + yMidline);
                            break;
                        case DataStateType.Bad:
                        case DataStateType.End:
                            break;
                    }
                    break;
                case DataStateType.Missing:
                    switch (currentState)
                    {
                        // A gap after trace data breaks the trace with a null. From Bad, it ends
                        // the dashed line at the midline and breaks it 1 ms later. A second
                        // Missing in a row adds nothing.
                        case DataStateType.Good:
                        case DataStateType.ExternalPacingSpike:
                            PlotDatum(good, currentPlotTime);
                            break;
                        case DataStateType.Bad:
                            PlotDatum(bad, currentPlotTime, yOrigin + yMidline);
                            PlotDatum(bad, currentPlotTime + _timeOnePixel);
                            break;
                        case DataStateType.Missing:
                            break;
                    }
                    break;
                case DataStateType.End:
                    // Only a trailing Bad run needs a closing point; every other final state ends
                    // as it stands.
                    if (currentState == DataStateType.Bad)
                    {
                        PlotDatum(bad, currentPlotTime, yOrigin + yMidline);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every point write goes through these two overloads: this one adds a real point, and the
        /// one without y adds a null that breaks the line at x.
        /// </summary>
        protected void PlotDatum(PlotChannelBase channel, DateTime x, double y)
        {
            channel.AddXY(x, y);
        }

        protected void PlotDatum(PlotChannelBase channel, DateTime x)
        {
            channel.AddNull(x);
        }

        #endregion Plot helpers

        #endregion Plot
    }
}
