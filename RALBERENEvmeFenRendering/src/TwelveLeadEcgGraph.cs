// Written for this build: the control was missing. It draws a whole 12-lead the way
// TwelveLeadFullEcgGraph draws one lead: each lead's samples (500 per second, times the paper
// speed) on its own row of one plot, with the lead's name, a title line above, and the extended
// ECG's lead as a last row when asked for.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Iocomp.Classes;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// A 12-lead ECG on one image.
    /// </summary>
    public class TwelveLeadEcgGraph : UserControl
    {
        /// <summary>
        /// Pixel height for each row. The control is one row taller than the lead rows, so 12 leads
        /// give 80 × 13 = 1040 and adding the extended lead gives 1120.
        /// </summary>
        private const int RowHeight = 80;
        /// <summary>
        /// Sample index i is drawn at i × multiplier / 500 seconds, so at multiplier 1 sample 2500
        /// lands at 5 s.
        /// </summary>
        private const double SamplesPerSecond = 500;

        /// <summary>
        /// Row order from top to bottom. Each member's int value also indexes a sample set's Leads
        /// array, so the enum values must match that array's layout.
        /// </summary>
        private static readonly TwelveLeadType[] Leads =
        {
            TwelveLeadType.I, TwelveLeadType.II, TwelveLeadType.III, TwelveLeadType.AVR, TwelveLeadType.AVL, TwelveLeadType.AVF,
            TwelveLeadType.V1, TwelveLeadType.V2, TwelveLeadType.V3, TwelveLeadType.V4, TwelveLeadType.V5, TwelveLeadType.V6
        };

        private readonly Iocomp.Instrumentation.Plotting.Plot plot = new Iocomp.Instrumentation.Plotting.Plot();
        private readonly PlotXAxis xAxis = new PlotXAxis { Name = "XAxis" };
        private readonly PlotYAxis yAxis = new PlotYAxis { Name = "YAxis" };
        private readonly PlotChannelTraceXY channel = new PlotChannelTraceXY { Name = "Ecg", XAxisName = "XAxis", YAxisName = "YAxis" };
        private readonly PlotLabelBasic titleLabel = new PlotLabelBasic { Name = "LabelTitle" };
        /// <summary>
        /// Read only when Plot builds the title. SetTrend has to come before Plot for the heart
        /// rate to appear, and a later SetTrend has no effect until the next Plot.
        /// </summary>
        private ITrend trend;
        private bool monochrome;

        public TwelveLeadEcgGraph()
        {
            Iocomp.Licensing.IocompLicenseProvider.AddLicenseKey(typeof(Iocomp.Instrumentation.Plotting.Plot), "IOCOMP_LICENSE_KEY_PLACEHOLDER");
            Width = 1518;
            plot.Dock = DockStyle.Fill;
            plot.Font = new Font(Resources.ReportDefaultFont, 12F);
            plot.XAxes.Add(xAxis);
            plot.YAxes.Add(yAxis);
            plot.Channels.Add(channel);
            plot.Labels.Add(titleLabel);
            xAxis.GridLines.Minor.Visible = true;
            yAxis.GridLines.Minor.Visible = true;
            Controls.Add(plot);
            // Goes through the setter so the colors are applied once at construction, not only
            // when a caller sets the property.
            Monochrome = false;
        }

        public bool ShowExtendedEcg { get; set; }

        public TwelveLeadType ExtendedEcgLead { get; set; }

        public double? PaperSpeedMultiplier { get; set; }

        public bool ShowLeadFaultLabel { get; set; }

        public bool Monochrome
        {
            get { return monochrome; }
            set
            {
                monochrome = value;
                PlotUtils.ApplyPlotColors(plot, value ? Color.Black : Color.Red,
                    value ? Color.Gray : Color.FromArgb(255, 128, 128), Color.Black, Color.Black);
            }
        }

        /// <summary>
        /// The trend taken with the 12-lead; its heart rate, where valid, is shown after the title.
        /// </summary>
        public void SetTrend(ITrend value)
        {
            trend = value;
        }

        /// <summary>
        /// Draws the 12-lead's leads, one row each, under the title.
        /// </summary>
        public void Plot(IVitalTwl twl, string title)
        {
            if (twl == null)
            {
                throw new ArgumentNullException(nameof(twl));
            }
            // Changes are batched until EndUpdate. EndUpdate sits in the finally block, so it
            // still runs if reading the samples throws.
            plot.BeginUpdate();
            try
            {
                // Clearing first lets Plot run again on the same control without earlier traces or
                // labels piling up. The title label is overwritten instead of cleared.
                channel.Clear();
                plot.Annotations.Clear();
                titleLabel.Text = trend == null || trend.HeartRateStatus != TrendValueStatus.Valid
                    ? title
                    : title + "   " + trend.HeartRate + " " + Resources.UnitsBpm;

                // All twelve rows share the same Ecg data and differ only in the lead index used
                // later. The anonymous type must keep the same shape here and at the extended row
                // so that row can be added to this list.
                var rows = Leads.Select(lead => new { Lead = lead, Data = twl.Ecg }).ToList();
                if (ShowExtendedEcg && twl.ExtendedEcg != null)
                {
                    rows.Add(new { Lead = ExtendedEcgLead, Data = twl.ExtendedEcg });
                }

                var multiplier = PaperSpeedMultiplier ?? 1.0;
                // The longest sample count across rows sets the x span. A null Data or SampleSets
                // counts as 0.
                var longest = rows.Max(r => r.Data?.SampleSets?.Length ?? 0);
                var start = DateTime.FromOADate(0);
                xAxis.Min = start.ToOADate();
                // Axis values are OLE dates, so the span is in days. Math.Max keeps the span
                // non-zero when there are no samples; 5000 samples at multiplier 1 give 10 s,
                // about 0.000116 days.
                xAxis.Span = TimeSpan.FromSeconds(Math.Max(longest, 1) * multiplier / SamplesPerSecond).TotalDays;
                // One major division per 0.2 s plus one: 5000 samples at multiplier 1 give 10 /
                // 0.2 = 50, so 51 ticks.
                xAxis.ScaleDisplay.GeneratorFixed.MajorCount = (int)Math.Ceiling(longest * multiplier / SamplesPerSecond / 0.2) + 1;
                // With 12 rows the axis runs from -0.5 to 12.5, with 14 major ticks one unit
                // apart.
                yAxis.Min = -0.5;
                yAxis.Span = rows.Count + 1;
                yAxis.ScaleDisplay.GeneratorFixed.MajorCount = rows.Count + 2;
                Height = RowHeight * (rows.Count + 1);

                IVitalTwlEnumNames names = new VitalTwlEnumNames();
                for (var row = 0; row < rows.Count; row++)
                {
                    // Baselines sit at half-units counted from the bottom: with 12 rows, row 0
                    // gets 11.5 and row 11 gets 0.5, so each row has its own one-unit band.
                    var offset = rows.Count - row - 0.5;
                    // A row with no data gets an empty array, so it still gets its name label but
                    // no points.
                    var sets = rows[row].Data?.SampleSets ?? new IVitalTwlEcgDataSampleSet[0];
                    plot.Annotations.Add(new PlotAnnotationText
                    {
                        Name = "Lead",
                        XAxisName = xAxis.Name,
                        YAxisName = yAxis.Name,
                        Text = names.LeadName(rows[row].Lead),
                        X = start.ToOADate(),
                        Y = offset + 0.45
                    });
                    var faultLabelAdded = false;
                    for (var i = 0; i < sets.Length; i++)
                    {
                        var time = start + TimeSpan.FromSeconds(i * multiplier / SamplesPerSecond);
                        // The sample value is added to the row baseline, so sample values share
                        // units with the row spacing.
                        var sample = sets[i].Leads[(int)rows[row].Lead];
                        // A leads-off or invalid sample becomes a null point, which breaks the
                        // trace instead of drawing a line across the gap.
                        if (sample.LeadsOff || sample.Invalid)
                        {
                            channel.AddNull(time);
                            // At most one fault label per row, placed at the time of the first
                            // faulty sample.
                            if (ShowLeadFaultLabel && !faultLabelAdded)
                            {
                                plot.Annotations.Add(new PlotAnnotationText
                                {
                                    Name = "LeadFault",
                                    XAxisName = xAxis.Name,
                                    YAxisName = yAxis.Name,
                                    Text = Resources.TwelveLeadEcgGraphLeadFaultLabel,
                                    X = time.ToOADate(),
                                    Y = offset + 0.4
                                });
                                faultLabelAdded = true;
                            }
                            continue;
                        }
                        channel.AddXY(time, offset + sample.Value);
                    }
                    // All rows share one channel. A null point after each row stops the last point
                    // of one row from being joined to the first point of the next.
                    channel.AddNull(start);
                }
            }
            finally
            {
                plot.EndUpdate();
            }
        }

        /// <summary>
        /// A new image of the plotted 12-lead; the caller disposes it.
        /// </summary>
        public Image SnapShot
        {
            get { return plot.SnapShot; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The plot is disposed only on the disposing path, before the base control's own
                // cleanup.
                plot.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
