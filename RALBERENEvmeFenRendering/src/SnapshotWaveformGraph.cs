/*
 * Builds a column of up to four waveform strips from one snapshot and labels the top one. Each
 * strip is a graph control in a one-column table panel. Plot clears the panel and adds one strip
 * per handled waveform type in display order. It then gives every strip the same centre time and
 * span and writes a header and subheader onto the first. The colour, monochrome and image members
 * read or write whichever strips the panel holds at the time of the call, so their effect depends
 * on being used after Plot.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Stacks up to four waveform strips from one snapshot in a single column and labels the top
    /// strip.
    /// </summary>
    public class SnapshotWaveformGraph : UserControl
    {
        /// <summary>
        /// Copied onto a CO2 strip only, and only when Plot creates it. Changing it later has no
        /// effect until the next Plot.
        /// </summary>
        public bool AlignFirstGraphTopLabelToDataViewOuter { get; set; }

        /// <summary>
        /// Read when Plot builds the subheader. A null or empty value drops the patient segment and
        /// its bullet.
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// Copies each strip's image and combines them in the order the panel holds its controls,
        /// which is the order they were added.
        /// </summary>
        public Image SnapShot => PlotUtils.CombineBitmaps(TableLayoutPanel.Controls.OfType<BaseWaveformGraph>().Select(x => new Bitmap(x.SnapShot)).ToList());

        /// <summary>
        /// Reads from the first strip and writes to all strips. A value set before Plot is lost,
        /// because Plot replaces the strips.
        /// </summary>
        public bool Monochrome
        {
            get { return this.FirstWaveformGraph().Monochrome; }
            set { this.ForEachWaveformGraph(x => x.Monochrome = value); }
        }

        /// <summary>
        /// Like Monochrome, the getter reads the first strip, or a new default graph when the panel
        /// holds none, and the setter writes every strip present now.
        /// </summary>
        public Color GridColorNormal
        {
            get { return this.FirstWaveformGraph().GridColorNormal; }
            set { this.ForEachWaveformGraph(x => x.GridColorNormal = value); }
        }

        public Color GridColorMonochrome
        {
            get { return this.FirstWaveformGraph().GridColorMonochrome; }
            set { this.ForEachWaveformGraph(x => x.GridColorMonochrome = value); }
        }

        public Color SubgridColorNormal
        {
            get { return this.FirstWaveformGraph().SubgridColorNormal; }
            set { this.ForEachWaveformGraph(x => x.SubgridColorNormal = value); }
        }

        public Color SubgridColorMonochrome
        {
            get { return this.FirstWaveformGraph().SubgridColorMonochrome; }
            set { this.ForEachWaveformGraph(x => x.SubgridColorMonochrome = value); }
        }

        /// <summary>
        /// Read-only and taken from the first strip, or from a new default graph when the panel is
        /// empty.
        /// </summary>
        public Color GridColor => this.FirstWaveformGraph().GridColor;

        public Color SubgridColor => this.FirstWaveformGraph().SubgridColor;

        /// <summary>
        /// Heights in pixels for newly created strips. They take effect on the next Plot.
        /// </summary>
        public int GraphHeightEcg { get; set; }

        /// <summary>
        /// Height for CO2, SpO2 and pressure strips made by Plot. ECG strips use GraphHeightEcg
        /// instead.
        /// </summary>
        public int GraphHeightNonEcg { get; set; }

        /// <summary>
        /// Pixels per second, used both for converting the snapshot length and for recovering the
        /// span.
        /// </summary>
        public int GraphWidthPerSecond { get; set; }

        /// <summary>
        /// Inserted verbatim into the top strip's subheader. It does not change any axis or
        /// scaling.
        /// </summary>
        public string HorizontalScale { get; set; }

        /// <summary>
        /// Like HorizontalScale, this is label text only and never alters the strips' time span.
        /// </summary>
        public string ChartSpeed { get; set; }

        public SnapshotWaveformGraph()
        {
            // Registers a licence key with the plotting library before InitializeComponent creates
            // the designer graphs.
            Iocomp.Licensing.IocompLicenseProvider.AddLicenseKey(typeof(Iocomp.Instrumentation.Plotting.Plot), "IOCOMP-LICENSE-KEY-PLACEHOLDER");
            // With these defaults a 10 s snapshot maps to 800 px and ECG strips stand 240 px tall.
            GraphHeightEcg = 240;
            GraphHeightNonEcg = 160;
            GraphWidthPerSecond = 80;
            HorizontalScale = "3:1";
            ChartSpeed = "3.125 mm/sec (.125 in/sec)";
            FontSize = 10;
            FontName = Resources.ReportDefaultFont;
            FontStyle = FontStyle.Regular;
            InitializeComponent();
        }

        /// <summary>
        /// Throws ArgumentNullException for a null config or snapshot, but only after the licence
        /// check passes. Returns with no change when the snapshot has no waveforms. Otherwise it
        /// disposes every strip in the panel and adds up to four new ones. It then sets their
        /// shared time window and labels the top strip.
        /// </summary>
        public void Plot(IDefibConfig defibConfig, ISnapshot snapshot)
        {
            // The licence check comes before the argument checks, so an unlicensed caller fails
            // the same way whatever it passes in.
            License.License.RequireMinimumLicense(LicenseType.Standard);

            if (defibConfig == null)
            {
                throw new ArgumentNullException(nameof(defibConfig));
            }

            if (snapshot == null)
            {
                throw new ArgumentNullException(nameof(snapshot));
            }

            // No waveforms leaves whatever strips are already shown untouched.
            if (snapshot.Waveforms == null || !snapshot.Waveforms.Any())
            {
                return;
            }

            // The finally block resumes layout even when a strip's Plot throws, so the control
            // never stays suspended.
            try
            {
                // Both the control and the panel are suspended, so the clear and the adds settle
                // in one layout pass when resumed.
                this.SuspendLayout();
                TableLayoutPanel.SuspendLayout();
                // Clearing drops the designer placeholder graphs as well as any strips from an
                // earlier call. Everything that follows reads only the strips added here.
                var removed = TableLayoutPanel.Controls.Cast<Control>().ToArray();
                // The controls are copied to an array first, so each can still be disposed after
                // Clear detaches it from the panel.
                TableLayoutPanel.Controls.Clear();
                foreach (var c in removed)
                {
                    c.Dispose();
                }

                // Counts the strips added so far and doubles as the row index for the next one.
                var order = 0;

                // The early return guarantees at least one loop pass, and the first pass always
                // overwrites this.
                var leadType = string.Empty;

                // Take(4) runs before the type switch, so a waveform of an unhandled type still
                // uses up one of the four slots and produces no strip.
                foreach (var waveform in snapshot.Waveforms.OrderBy(x => x.Value.DisplayOrder).Take(4))
                {
                    // The key picks the strip kind. The value supplies DisplayOrder for sorting
                    // and the sample data to plot.
                    var type = waveform.Key;

                    // order only advances when a strip is added. Until then the lead type is read
                    // again for each waveform, so it comes from the waveform that produced the
                    // first strip or from the last one skipped before it.
                    if (order == 0)
                    {
                        var lt = PlotUtils.FirstLeadType(waveform.Value.WaveformData);
                        leadType = lt.ToString();
                    }

                    // Types not listed below add no strip and leave order unchanged.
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
                            {
                                // ECG strips take GraphHeightEcg. Precase plotting is suppressed
                                // here as for every other strip type.
                                var g = new EcgWaveformGraph
                                {
                                    Height = GraphHeightEcg,
                                    SuppressPrecasePlotting = true
                                };

                                g.Plot(
                                    defibConfig,
                                    null,
                                    null,
                                    null,
                                    waveform.Value.WaveformData,
                                    null,
                                    null,
                                    null,
                                    true);

                                // order is bumped before use, so strips go into rows 1 to 4 and
                                // row 0 stays empty.
                                TableLayoutPanel.Controls.Add(g, 0, order = order + 1);
                                break;
                            }

                        // The unit comes from the config before Plot runs, whereas the pressure
                        // strips read theirs back from the graph afterwards.
                        case WaveformType.CO2:
                            {
                                var g = new NonEcgWaveformGraph
                                {
                                    Title = type.Description(),
                                    Units = defibConfig.Etco2,
                                    Height = GraphHeightNonEcg,
                                    AlignTopLabelToDataViewOuter = AlignFirstGraphTopLabelToDataViewOuter,
                                    SuppressPrecasePlotting = true,
                                };

                                g.Plot(defibConfig, Waveform.Etco2, waveform.Value.WaveformData);
                                // 100 when the unit is mmHg, 13.3 otherwise.
                                g.YSpan = defibConfig.Etco2 == Co2Units.Mmhg ? 100 : 13.3;
                                TableLayoutPanel.Controls.Add(g, 0, order = order + 1);
                                break;
                            }

                        // The window is fixed: a minimum of -200 and a span of 400 cover -200 to
                        // 200, with unit labels hidden.
                        case WaveformType.SpO2:
                            {
                                var g = new NonEcgWaveformGraph
                                {
                                    Title = type.Description(),
                                    YSpan = 400,
                                    YMinimum = -200,
                                    YSpanUnitLabelsHidden = true,
                                    Height = GraphHeightNonEcg,
                                    SuppressPrecasePlotting = true,
                                };

                                g.Plot(defibConfig, Waveform.Spo2, waveform.Value.WaveformData);
                                TableLayoutPanel.Controls.Add(g, 0, order = order + 1);
                                break;
                            }

                        // IBP and IBP1 both produce a strip plotted as the first pressure channel.
                        case WaveformType.IBP:
                        case WaveformType.IBP1:
                            {
                                var g = new NonEcgWaveformGraph
                                {
                                    Title = type.Description(),
                                    Height = GraphHeightNonEcg,
                                    SuppressPrecasePlotting = true,
                                };

                                g.Plot(defibConfig, Waveform.Ibp1, waveform.Value.WaveformData);
                                // Units is not set in the initializer, so it is read only after
                                // Plot. The span is 180 for mmHg and 24 otherwise.
                                g.YSpan = (PressureUnits)g.Units == PressureUnits.Mmhg ? 180 : 24;
                                TableLayoutPanel.Controls.Add(g, 0, order = order + 1);
                                break;
                            }

                        // Same steps as IBP1, but with the second channel. IBP3 below uses the
                        // third.
                        case WaveformType.IBP2:
                            {
                                var g = new NonEcgWaveformGraph
                                {
                                    Title = type.Description(),
                                    Height = GraphHeightNonEcg,
                                    SuppressPrecasePlotting = true,
                                };

                                g.Plot(defibConfig, Waveform.Ibp2, waveform.Value.WaveformData);
                                g.YSpan = (PressureUnits)g.Units == PressureUnits.Mmhg ? 180 : 24;
                                TableLayoutPanel.Controls.Add(g, 0, order = order + 1);
                                break;
                            }

                        case WaveformType.IBP3:
                            {
                                var g = new NonEcgWaveformGraph
                                {
                                    Title = type.Description(),
                                    Height = GraphHeightNonEcg,
                                    SuppressPrecasePlotting = true,
                                };

                                g.Plot(defibConfig, Waveform.Ibp3, waveform.Value.WaveformData);
                                g.YSpan = (PressureUnits)g.Units == PressureUnits.Mmhg ? 180 : 24;
                                TableLayoutPanel.Controls.Add(g, 0, order = order + 1);
                                break;
                            }

                    }
                }
                
                {
                    // Centre of the snapshot in seconds from the reference time. If it started 30
                    // s after the reference and runs 12 s, this gives 30 + 6 = 36. With no
                    // reference time the first term is 0, so the centre is just half the length.
                    var offset = (snapshot.Started - (defibConfig.ReferenceDateTime ?? snapshot.Started)).TotalSeconds + (snapshot.Length.TotalSeconds / 2);
                    // Length converted to pixels at GraphWidthPerSecond. With 80 px/s, a 12 s
                    // snapshot is 960 px, and dividing back below gives 12 s.
                    var xSpan = ToPixel(snapshot.Length);

                    // Only the first strip gets event markers. This runs before Second and XSpan
                    // are assigned.
                    this.ForFirstWaveformGraph(x => x.AlignAndPlotEventMarkers());

                    // Every strip gets the same centre and span so their time axes line up
                    // vertically.
                    this.ForEachWaveformGraph(x =>
                    {
                        // Receives the centre computed above, in seconds from the reference time.
                        x.Second = offset;
                        // The span is rebuilt from whole pixels, so it can come out shorter than
                        // the snapshot. Take 12.34 s at 80 px/s: that is 987.2 px, truncated to
                        // 987, and back to 12.3375 s. GraphWidthPerSecond must be non-zero. With 0
                        // the division gives NaN, which TimeSpan.FromSeconds rejects with an
                        // exception.
                        x.XSpan = TimeSpan.FromSeconds(xSpan / (double)GraphWidthPerSecond);
                    });

                    // The loop may add no strip, for example when every waveform type is
                    // unhandled. Then this is a new, unattached ECG graph, the header reads "ECG"
                    // and the label lands on a graph that is not displayed.
                    var bitmap = this.FirstWaveformGraph();
                    // The header names the type of the top strip only.
                    var headerText = bitmap is EcgWaveformGraph ? "ECG" : "Non-ECG";
                    // The patient segment and its bullet are left out when PatientId is null or
                    // empty.
                    var subheaderText = !string.IsNullOrEmpty(PatientId) ? string.Format(Resources.SnapshotPatientId, PatientId) + PlotChars.Bullet : string.Empty;
                    // Assembled as: patient, bullet, lead, bullet, scale, bullet, speed.
                    var extendedSubheaderText = subheaderText + leadType + PlotChars.Bullet + HorizontalScale + PlotChars.Bullet + ChartSpeed;
                    bitmap.SetLabel(headerText, extendedSubheaderText);
                }
            }
            finally
            {
                // Resumed in the reverse order of suspension, panel first, then this control. This
                // runs whether the try block finished or threw.
                TableLayoutPanel.ResumeLayout();
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// The cast truncates toward zero, so 0.99 s at 80 px/s gives 79.2 and becomes 79 px.
        /// </summary>
        int ToPixel(TimeSpan x) => (int)(x.TotalSeconds * GraphWidthPerSecond);

        /// <summary>
        /// Falls back to a new, unattached graph when there are no strips, so the colour getters
        /// still return defaults. The setters do nothing in that case.
        /// </summary>
        BaseWaveformGraph FirstWaveformGraph() => TableLayoutPanel.Controls.OfType<BaseWaveformGraph>().FirstOrDefault() ?? new EcgWaveformGraph();

        /// <summary>
        /// Runs the action on each strip currently in the panel. It does nothing when there are
        /// none.
        /// </summary>
        void ForEachWaveformGraph(Action<BaseWaveformGraph> x)
        {
            // OfType skips any panel child that is not a waveform graph. Strips are visited in the
            // order they were added.
            foreach (var g in TableLayoutPanel.Controls.OfType<BaseWaveformGraph>())
            {
                x(g);
            }
        }

        /// <summary>
        /// Unlike FirstWaveformGraph, this has no fallback. With no strip in the panel the action
        /// is not run at all.
        /// </summary>
        void ForFirstWaveformGraph(Action<BaseWaveformGraph> x)
        {
            var g = TableLayoutPanel.Controls.OfType<BaseWaveformGraph>().FirstOrDefault();

            if (g != null)
            {
                x(g);
            }
        }

        /// <summary>
        /// Set in the constructor to size 10, the report's default font and regular style.
        /// </summary>
        public float FontSize { get; set; }

        public string FontName { get; set; }

        public FontStyle FontStyle { get; set; }

        /// <summary>
        /// Disposes the designer's component container when disposing. The panel and its strips are
        /// child controls, so base.Dispose releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private IContainer components;
        /// <summary>
        /// The single column that holds the strips. Plot replaces every control in it.
        /// </summary>
        private TableLayoutPanel TableLayoutPanel;
        /// <summary>
        /// Design-time placeholders. The first Plot with waveforms disposes them along with
        /// everything else in the panel.
        /// </summary>
        private NonEcgWaveformGraph NonEcgWaveformGraph_3;
        private NonEcgWaveformGraph NonEcgWaveformGraph_2;
        private EcgWaveformGraph _ecgWaveformGraph1;
        private NonEcgWaveformGraph NonEcgWaveformGraph_1;

        /// <summary>
        /// Lays out a four-row panel with one ECG placeholder in row 0 and non-ECG placeholders in
        /// rows 1 to 3. They are added in the order 3, 2, 0, 1. So before any Plot, the first graph
        /// seen by FirstWaveformGraph, ForEachWaveformGraph and SnapShot is NonEcgWaveformGraph_3,
        /// not the one in row 0.
        /// </summary>
        private void InitializeComponent()
        {
            TableLayoutPanel = new TableLayoutPanel();
            NonEcgWaveformGraph_3 = new NonEcgWaveformGraph();
            NonEcgWaveformGraph_2 = new NonEcgWaveformGraph();
            _ecgWaveformGraph1 = new EcgWaveformGraph();
            NonEcgWaveformGraph_1 = new NonEcgWaveformGraph();
            TableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TableLayoutPanel
            // 
            TableLayoutPanel.AutoSize = true;
            TableLayoutPanel.ColumnCount = 1;
            TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            TableLayoutPanel.Controls.Add(NonEcgWaveformGraph_3, 0, 3);
            TableLayoutPanel.Controls.Add(NonEcgWaveformGraph_2, 0, 2);
            TableLayoutPanel.Controls.Add(_ecgWaveformGraph1, 0, 0);
            TableLayoutPanel.Controls.Add(NonEcgWaveformGraph_1, 0, 1);
            TableLayoutPanel.Dock = DockStyle.Fill;
            TableLayoutPanel.Location = new Point(0, 0);
            TableLayoutPanel.Name = "TableLayoutPanel";
            TableLayoutPanel.RowCount = 4;
            TableLayoutPanel.RowStyles.Add(new RowStyle());
            TableLayoutPanel.RowStyles.Add(new RowStyle());
            TableLayoutPanel.RowStyles.Add(new RowStyle());
            TableLayoutPanel.RowStyles.Add(new RowStyle());
            TableLayoutPanel.Size = new Size(540, 690);
            TableLayoutPanel.TabIndex = 0;
            // 
            // NonEcgWaveformGraph_3
            // 
            NonEcgWaveformGraph_3.BackColor = SystemColors.Control;
            NonEcgWaveformGraph_3.CenterlineColorMonochrome = Color.Gray;
            NonEcgWaveformGraph_3.CenterlineColorNormal = Color.CornflowerBlue;
            NonEcgWaveformGraph_3.CprDepthUnits = DepthUnits.Centimeters;
            NonEcgWaveformGraph_3.DisplayMode = DisplayMode.Zoomed;
            NonEcgWaveformGraph_3.EventColorMonochrome = Color.Black;
            NonEcgWaveformGraph_3.EventColorNormal = Color.Blue;
            NonEcgWaveformGraph_3.FontName = "Microsoft Sans Serif";
            NonEcgWaveformGraph_3.FontSize = 12F;
            NonEcgWaveformGraph_3.FontStyle = FontStyle.Regular;
            NonEcgWaveformGraph_3.GridColorMonochrome = Color.Black;
            NonEcgWaveformGraph_3.GridColorNormal = Color.FromArgb(255, 128, 128);
            NonEcgWaveformGraph_3.Location = new Point(0, 540);
            NonEcgWaveformGraph_3.Margin = new Padding(0);
            NonEcgWaveformGraph_3.Monochrome = false;
            NonEcgWaveformGraph_3.Name = "NonEcgWaveformGraph_3";
            NonEcgWaveformGraph_3.Second = 0D;
            NonEcgWaveformGraph_3.ShowCenterlineIndicator = false;
            NonEcgWaveformGraph_3.Size = new Size(540, 150);
            NonEcgWaveformGraph_3.SubgridColorMonochrome = Color.Black;
            NonEcgWaveformGraph_3.SubgridColorNormal = Color.FromArgb(255, 128, 128);
            NonEcgWaveformGraph_3.TabIndex = 3;
            NonEcgWaveformGraph_3.Title = "ECG";
            NonEcgWaveformGraph_3.Units = null;
            NonEcgWaveformGraph_3.XDesiredIncrement = 1.1574076779652367E-05;
            NonEcgWaveformGraph_3.XSpan = TimeSpan.Parse("00:00:15");
            NonEcgWaveformGraph_3.YMinimum = 0D;
            NonEcgWaveformGraph_3.YSpan = 100D;
            // 
            // NonEcgWaveformGraph_2
            // 
            NonEcgWaveformGraph_2.BackColor = SystemColors.Control;
            NonEcgWaveformGraph_2.CenterlineColorMonochrome = Color.Gray;
            NonEcgWaveformGraph_2.CenterlineColorNormal = Color.CornflowerBlue;
            NonEcgWaveformGraph_2.CprDepthUnits = DepthUnits.Centimeters;
            NonEcgWaveformGraph_2.DisplayMode = DisplayMode.Zoomed;
            NonEcgWaveformGraph_2.EventColorMonochrome = Color.Black;
            NonEcgWaveformGraph_2.EventColorNormal = Color.Blue;
            NonEcgWaveformGraph_2.FontName = "Microsoft Sans Serif";
            NonEcgWaveformGraph_2.FontSize = 12F;
            NonEcgWaveformGraph_2.FontStyle = FontStyle.Regular;
            NonEcgWaveformGraph_2.GridColorMonochrome = Color.Black;
            NonEcgWaveformGraph_2.GridColorNormal = Color.FromArgb(255, 128, 128);
            NonEcgWaveformGraph_2.Location = new Point(0, 390);
            NonEcgWaveformGraph_2.Margin = new Padding(0);
            NonEcgWaveformGraph_2.Monochrome = false;
            NonEcgWaveformGraph_2.Name = "NonEcgWaveformGraph_2";
            NonEcgWaveformGraph_2.Second = 0D;
            NonEcgWaveformGraph_2.ShowCenterlineIndicator = false;
            NonEcgWaveformGraph_2.Size = new Size(540, 150);
            NonEcgWaveformGraph_2.SubgridColorMonochrome = Color.Black;
            NonEcgWaveformGraph_2.SubgridColorNormal = Color.FromArgb(255, 128, 128);
            NonEcgWaveformGraph_2.TabIndex = 2;
            NonEcgWaveformGraph_2.Title = "ECG";
            NonEcgWaveformGraph_2.Units = null;
            NonEcgWaveformGraph_2.XDesiredIncrement = 1.1574076779652367E-05;
            NonEcgWaveformGraph_2.XSpan = TimeSpan.Parse("00:00:15");
            NonEcgWaveformGraph_2.YMinimum = 0D;
            NonEcgWaveformGraph_2.YSpan = 100D;
            // 
            // _ecgWaveformGraph1
            // 
            _ecgWaveformGraph1.ActiveEcgChannel = 1;
            _ecgWaveformGraph1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _ecgWaveformGraph1.BackColor = SystemColors.Control;
            _ecgWaveformGraph1.CenterlineColorMonochrome = Color.Gray;
            _ecgWaveformGraph1.CenterlineColorNormal = Color.CornflowerBlue;
            _ecgWaveformGraph1.CprDepthUnits = DepthUnits.Centimeters;
            _ecgWaveformGraph1.DisplayMode = DisplayMode.SnapshotReport;
            _ecgWaveformGraph1.DualTrace = false;
            _ecgWaveformGraph1.EventColorMonochrome = Color.Black;
            _ecgWaveformGraph1.EventColorNormal = Color.Blue;
            _ecgWaveformGraph1.FontName = "Microsoft Sans Serif";
            _ecgWaveformGraph1.FontSize = 12F;
            _ecgWaveformGraph1.FontStyle = FontStyle.Regular;
            _ecgWaveformGraph1.GridColorMonochrome = Color.Black;
            _ecgWaveformGraph1.GridColorNormal = Color.FromArgb(255, 128, 128);
            _ecgWaveformGraph1.Location = new Point(0, 0);
            _ecgWaveformGraph1.Margin = new Padding(0);
            _ecgWaveformGraph1.Monochrome = false;
            _ecgWaveformGraph1.Name = "_ecgWaveformGraph1";
            _ecgWaveformGraph1.Second = 0D;
            _ecgWaveformGraph1.ShowCenterlineIndicator = false;
            _ecgWaveformGraph1.ShowGain = false;
            _ecgWaveformGraph1.ShowMode = false;
            _ecgWaveformGraph1.ShowVitals = true;
            _ecgWaveformGraph1.Size = new Size(540, 240);
            _ecgWaveformGraph1.SubgridColorMonochrome = Color.Black;
            _ecgWaveformGraph1.SubgridColorNormal = Color.FromArgb(255, 128, 128);
            _ecgWaveformGraph1.SuppressEventLines = false;
            _ecgWaveformGraph1.SuppressEventText = false;
            _ecgWaveformGraph1.TabIndex = 0;
            _ecgWaveformGraph1.XDesiredIncrement = 1.1574076779652367E-05;
            _ecgWaveformGraph1.XSpan = TimeSpan.Parse("00:00:10");
            _ecgWaveformGraph1.YMinimum = -2.5D;
            _ecgWaveformGraph1.YSpan = 5D;
            // 
            // NonEcgWaveformGraph_1
            // 
            NonEcgWaveformGraph_1.BackColor = SystemColors.Control;
            NonEcgWaveformGraph_1.CenterlineColorMonochrome = Color.Gray;
            NonEcgWaveformGraph_1.CenterlineColorNormal = Color.CornflowerBlue;
            NonEcgWaveformGraph_1.CprDepthUnits = DepthUnits.Centimeters;
            NonEcgWaveformGraph_1.DisplayMode = DisplayMode.Zoomed;
            NonEcgWaveformGraph_1.EventColorMonochrome = Color.Black;
            NonEcgWaveformGraph_1.EventColorNormal = Color.Blue;
            NonEcgWaveformGraph_1.FontName = "Microsoft Sans Serif";
            NonEcgWaveformGraph_1.FontSize = 12F;
            NonEcgWaveformGraph_1.FontStyle = FontStyle.Regular;
            NonEcgWaveformGraph_1.GridColorMonochrome = Color.Black;
            NonEcgWaveformGraph_1.GridColorNormal = Color.FromArgb(255, 128, 128);
            NonEcgWaveformGraph_1.Location = new Point(0, 240);
            NonEcgWaveformGraph_1.Margin = new Padding(0);
            NonEcgWaveformGraph_1.Monochrome = false;
            NonEcgWaveformGraph_1.Name = "NonEcgWaveformGraph_1";
            NonEcgWaveformGraph_1.Second = 0D;
            NonEcgWaveformGraph_1.ShowCenterlineIndicator = false;
            NonEcgWaveformGraph_1.Size = new Size(540, 150);
            NonEcgWaveformGraph_1.SubgridColorMonochrome = Color.Black;
            NonEcgWaveformGraph_1.SubgridColorNormal = Color.FromArgb(255, 128, 128);
            NonEcgWaveformGraph_1.TabIndex = 1;
            NonEcgWaveformGraph_1.Title = "ECG";
            NonEcgWaveformGraph_1.Units = null;
            NonEcgWaveformGraph_1.XDesiredIncrement = 1.1574076779652367E-05;
            NonEcgWaveformGraph_1.XSpan = TimeSpan.Parse("00:00:15");
            NonEcgWaveformGraph_1.YMinimum = 0D;
            NonEcgWaveformGraph_1.YSpan = 100D;
            // 
            // SnapshotWaveformGraph
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = SystemColors.Control;
            this.Controls.Add(TableLayoutPanel);
            this.DoubleBuffered = true;
            this.Margin = new Padding(0);
            this.MinimumSize = new Size(100, 100);
            this.Name = "SnapshotWaveformGraph";
            this.Size = new Size(540, 690);
            TableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
