using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Rendering
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;

    using RALBEREN.EvmeFen.Parser;

    public partial class TwelveLeadFullEcgGraph
    {
        private readonly static TimeSpan OneMillisecondFullEcg = TimeSpan.FromMilliseconds(1);

        private TimeSpan squareSizeFull = TimeSpan.FromSeconds(2.52);

        private readonly static System.Drawing.Size fullSize = new System.Drawing.Size(1518, 207);
        private readonly static System.Drawing.Size compressedSize = new System.Drawing.Size(1518, 172);

        private System.ComponentModel.IContainer components = null;

        private Iocomp.Instrumentation.Plotting.Plot plot;

        private Label labelGraphInfo;

        private Label labelGridInfo;

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        public float FontSize
        {
            get { return this.fontSize; } set { this.fontSize = value; }
        }

        /// <summary>
        /// Gets or sets the font name.
        /// </summary>
        public string FontName
        {
            get { return this.fontName; } set { this.fontName = value; }
        }

        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        public System.Drawing.FontStyle FontStyle
        {
            get { return this.fontStyle; } set { this.fontStyle = value; }
        }

        /// <summary>
        /// Gets or sets the show graph information.
        /// </summary>
        public bool ShowGraphInfo
        {
            get { return this.showGraphInfo; } set { this.showGraphInfo = value; }
        }

        /// <summary>
        /// Gets or sets the paper speed multiplier.
        /// </summary>
        public double? PaperSpeedMultiplier
        {
            get { return this.paperSpeedMultiplier; } set { this.paperSpeedMultiplier = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show lead fault label.
        /// </summary>
        public bool ShowLeadFaultLabel
        {
            get { return this.showLeadFaultLabel; } set { this.showLeadFaultLabel = value; }
        }


        #region -=-=-=-=-=-=-=-=-=- :   UI   -=-=-=-=-=-=-=-=-=-

        /// <summary>
        /// The plot.
        /// </summary>
        /// <param name="twl">
        /// The twelve lead vital.
        /// </param>
        /// <param name="leadType">
        /// The lead type.
        /// </param>
        public void Plot(IVitalTwl twl, TwelveLeadType leadType)
        {
            foreach (Label label in this.Controls.OfType<Label>())
            {
                label.Font = new System.Drawing.Font(this.FontName, this.FontSize, this.FontStyle);
            }

            this.Clear();


            if (this.ShowGraphInfo)
            {
                CultureInfo culture = null;
                double paperSpeed = this.PaperSpeedMultiplier ?? 1;
                if (twl.PatientInfo != null)
                {
                    var graphInfoString = string.Format(
                        Resources.TwelveLeadPaperSpeedVariable,
                        25 * paperSpeed,
                        twl.PatientInfo.ResponseFilterRangeLowHz,
                        twl.PatientInfo.ResponseFilterRangeHighHz,
                        1
                    );


                    this.labelGraphInfo.Text = graphInfoString;

                    culture = twl.PatientInfo.Culture;
                }

                var gridFormat = Resources.ResourceManager.GetString(nameof(Resources.GridSizeTwl), culture)
                                 ?? Resources.GridSizeTwl;


                var horizSeconds = 0.2 / (this.PaperSpeedMultiplier ?? 1.0);
                this.labelGridInfo.Text = string.Format(
                    gridFormat, horizSeconds.ToString(culture), (0.5).ToString(culture)
                );

                this.labelGridInfo.Height = this.labelGraphInfo.Height;
            }
            else
            {
                foreach (Label label in this.Controls.OfType<Label>())
                {
                    label.Visible = false;
                }

                this.Size = compressedSize;
            }


            this.plot.Font = new System.Drawing.Font(this.FontName, this.FontSize, this.FontStyle);


            IVitalTwlEnumNames names = new VitalTwlEnumNames();
            int i = default(int);
            double channelOffset = 1;
            Iocomp.Classes.PlotChannelBase dataChannel = this.plot.Channels[0];
            Iocomp.Classes.PlotChannelBase markerChannel = this.plot.Channels[1];
            LeadState renderState = LeadState.Clear;
            bool leadFaultLabelAdded = false;
            double multiplier = this.PaperSpeedMultiplier ?? 1.0;

            int sampleSetCount = twl.ExtendedEcg?.SampleSets.Length ?? 0;
            TimeSpan offset = default(TimeSpan);
            TimeSpan maxOffset = TimeSpan.FromSeconds(10);
            TimeSpan dotSize = TimeSpan.FromSeconds(10);

            DateTime xMin = DateTime.FromOADate(this.plot.XAxes[0].Min);
            DateTime startTime = DateTime.FromOADate(xMin.ToOADate() + this.squareSize.TotalDays + 0 * this.squareSizeFull.TotalDays);

            #region -=-=- Setup Data and Plot Areas-=-=-

            // Lead name above the trace
            this.AddTextAnnotation(
                this.plot,
                names.LeadName(leadType),
                startTime,
                channelOffset
            );


            // Calibration pulse ahead of the trace
            this.AddCalibrationPulse(
                dataChannel,
                xMin,
                channelOffset
            );
            #endregion




            int limit = sampleSetCount;

            for (i = 0; i < limit; ++i)
            {
                offset = TimeSpan.FromDays(i * multiplier / 5000 * dotSize.TotalDays);
                if (offset > maxOffset)
                {
                    break;
                }

                IVitalTwlEcgDataSampleSet sampleSet = twl.ExtendedEcg.SampleSets[i];

                renderState = this.AddXyChannelValue(
                    sampleSet.Leads[(int)leadType],
                    startTime + offset,
                    channelOffset,
                    dataChannel,
                    markerChannel,
                    renderState,
                    false
                );

                if (!this.ShowLeadFaultLabel || renderState != LeadState.Marker || leadFaultLabelAdded)
                {
                    continue;
                }

                this.AddTextAnnotation(
                    this.plot,
                    Resources.TwelveLeadEcgGraphLeadFaultLabel,
                    startTime + offset,
                    channelOffset - 0.5
                );

                leadFaultLabelAdded = true;
            }

            this.AddXyChannelValue(
                startTime + offset,
                channelOffset,
                0,
                dataChannel,
                markerChannel,
                renderState,
                LeadState.End
            );

            this.AdjustGridChannel(this.plot);
        }

        /// <summary>
        /// The snapshot.
        /// </summary>
        /// <returns>
        /// The image.
        /// </returns>
        public System.Drawing.Image Snapshot()
        {
            var snapshot = new System.Drawing.Bitmap(this.Width, this.Height);

            this.DrawToBitmap(snapshot, new System.Drawing.Rectangle(0, 0, this.Width, this.Height));

            return snapshot;
        }


        private void AddTextAnnotation(Iocomp.Instrumentation.Plotting.Plot plot, string text, DateTime x, double y)
        {
            DateTime ax = x + this.circleSize;
            double ay = y + 1;

            Iocomp.Classes.PlotAnnotationText annotation = new Iocomp.Classes.PlotAnnotationText
            {
                XAxisName = "XAxisScale",
                YAxisName = "YAxisScale",

                X = ax.ToOADate(),
                Y = ay,
                UnitTypeAll = Iocomp.Types.PlotUnitType.Value,

                Text = text,
                FixedSize = true,
                Font = this.plot.Font,
            };

            annotation.TextLayout.AlignmentHorizontal.Style = System.Drawing.StringAlignment.Far;
            annotation.TextLayout.AlignmentVertical.Style = System.Drawing.StringAlignment.Center;

            plot.Annotations.Add(annotation);
        }


        private void AddCalibrationPulse(Iocomp.Classes.PlotChannelBase dataChannel, DateTime currentTime, double channelOffset)
        {
            AddChannelValue(dataChannel, currentTime, channelOffset + 0);
            AddChannelValue(dataChannel, currentTime + TimeSpan.FromDays(this.squareSize.TotalDays / 2), channelOffset + 0);
            AddChannelValue(dataChannel, currentTime + TimeSpan.FromDays(this.squareSize.TotalDays / 2), channelOffset + 1);
            AddChannelValue(dataChannel, currentTime + this.squareSize, channelOffset + 1);
            AddChannelValue(dataChannel, currentTime + this.squareSize, channelOffset + 0);
        }

        private static void AddChannelValue(Iocomp.Classes.PlotChannelBase dataChannel, DateTime currentTime, double channelOffset)
        {
            dataChannel.AddXY(currentTime, channelOffset);
        }

        private static void AddChannelValue(Iocomp.Classes.PlotChannelBase dataChannel, DateTime currentTime)
        {
            dataChannel.AddNull(currentTime);
        }





        private LeadState AddXyChannelValue(IVitalTwlEcgDataSample twlSamaple, DateTime currentTime, double channelOffset, Iocomp.Classes.PlotChannelBase dataChannel, Iocomp.Classes.PlotChannelBase markerChannel, LeadState renderState, bool millivoltsElevated)
        {
            LeadState state = LeadState.Clear;
            if (twlSamaple.LeadsOff || twlSamaple.PacePulse || twlSamaple.Invalid)
            {
                state = LeadState.Marker;
            }

            double yValue = twlSamaple.Value * (millivoltsElevated ? -1 : 1);
            this.AddXyChannelValue(
                currentTime,
                channelOffset,
                yValue,
                dataChannel,
                markerChannel,
                renderState,
                state
            );
            return state;
        }

        private void AddXyChannelValue(DateTime currentTime, double channelOffset, double channelValue, Iocomp.Classes.PlotChannelBase dataChannel, Iocomp.Classes.PlotChannelBase markerChannel, LeadState renderState, LeadState nextSampleState)
        {
            switch (nextSampleState)
            {
                case LeadState.Clear:
                    switch (renderState)
                    {
                        case LeadState.Marker:
                            AddChannelValue(markerChannel, currentTime, channelOffset + 0.075);
                            AddChannelValue(dataChannel, currentTime, channelOffset + 0.075);
                            AddChannelValue(markerChannel, currentTime + OneMillisecondFullEcg);
                            break;
                        case LeadState.LeadsOffStop:
                            break;
                    }
                    AddChannelValue(dataChannel, currentTime, channelOffset + channelValue);
                    break;
                case LeadState.Marker:
                    switch (renderState)
                    {
                        case LeadState.Clear:
                            AddChannelValue(dataChannel, currentTime);
                            AddChannelValue(markerChannel, currentTime, channelOffset + 0.075);
                            break;
                        case LeadState.LeadsOffStop:
                            AddChannelValue(markerChannel, currentTime, channelOffset + 0.075);
                            break;
                    }
                    break;
                case LeadState.LeadsOffStop:
                    switch (renderState)
                    {
                        case LeadState.Clear:
                            AddChannelValue(dataChannel, currentTime);
                            break;
                        case LeadState.Marker:
                            AddChannelValue(markerChannel, currentTime - OneMillisecondFullEcg, channelOffset + 0.075);
                            AddChannelValue(markerChannel, currentTime);
                            break;
                    }
                    break;
                case LeadState.End:
                    if (renderState == LeadState.Marker)
                    {
                        AddChannelValue(markerChannel, currentTime, channelOffset + 0.075);
                    }
                    break;
            }
        }

        private void AdjustGridChannel(Iocomp.Instrumentation.Plotting.Plot plot)
        {
            Iocomp.Classes.PlotXAxis x = plot.XAxes["XAxisScale"];
            Iocomp.Classes.PlotYAxis y = plot.YAxes["YAxisScale"];
            Iocomp.Classes.PlotChannelBase channel = plot.Channels["GridSizePlot"];
            plot.SnapShot.Dispose();
            var oneMillivoltPixel = x.PixelSpanToValue(1);
            var oneSquareAxis = TimeSpan.FromMilliseconds(40).TotalDays;
            for (int i = 0; i <= 270; ++i)
            {
                if (i % 5 == 0)
                {
                    continue;
                }
                var currentX = x.Min + i * oneSquareAxis;
                for (int j = 0; j < 80; ++j)
                {
                    if (j % 5 == 0)
                    {
                        continue;
                    }

                    var currentY = y.Min + j * 0.1;
                    channel.AddXY(currentX, currentY);
                    channel.AddXY(currentX + oneMillivoltPixel, currentY);
                    channel.AddNull(currentX + oneMillivoltPixel);
                }
            }
        }






        public void Clear()
        {
            foreach (Label label in this.Controls.OfType<Label>())
            {
                label.Visible = true;
            }

            foreach (Label label in this.Controls.OfType<Label>())
            {
                label.Font = new System.Drawing.Font(this.FontName, this.FontSize, this.FontStyle);
            }
            this.Size = fullSize;

            this.plot.ClearAllData();
            this.plot.Annotations.Clear();
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Iocomp.Classes.PlotChannelTraceXY ecgChannel = new Iocomp.Classes.PlotChannelTraceXY();
            Iocomp.Classes.PlotChannelTraceXY markerTraceChannel = new Iocomp.Classes.PlotChannelTraceXY();
            Iocomp.Classes.PlotChannelTraceXY gridChannel = new Iocomp.Classes.PlotChannelTraceXY();
            Iocomp.Classes.PlotDataCursorXY dataCursor = new Iocomp.Classes.PlotDataCursorXY();
            Iocomp.Classes.PlotDataView dataView = new Iocomp.Classes.PlotDataView();
            Iocomp.Classes.PlotLegendBasic legend = new Iocomp.Classes.PlotLegendBasic();
            Iocomp.Classes.PlotXAxis xAxisScale = new Iocomp.Classes.PlotXAxis();
            Iocomp.Classes.PlotXAxis xAxisTop = new Iocomp.Classes.PlotXAxis();
            Iocomp.Classes.PlotXAxis xAxisGrid = new Iocomp.Classes.PlotXAxis();
            Iocomp.Classes.PlotYAxis yAxisScale = new Iocomp.Classes.PlotYAxis();
            Iocomp.Classes.PlotYAxis yAxisRight = new Iocomp.Classes.PlotYAxis();
            Iocomp.Classes.PlotYAxis yAxisGrid = new Iocomp.Classes.PlotYAxis();
            this.plot = new Iocomp.Instrumentation.Plotting.Plot();
            this.labelGraphInfo = new System.Windows.Forms.Label();
            this.labelGridInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // plot
            // 
            this.plot.LoadingBegin();
            this.plot.BackColor = System.Drawing.Color.White;
            this.plot.Background.Style = Iocomp.Types.PlotBrushStyle.Solid;
            this.plot.Border.Style = Iocomp.Types.BorderStyleControl.None;
            ecgChannel.CanFocus = false;
            ecgChannel.Capacity = 1250;
            ecgChannel.Color = System.Drawing.Color.Black;
            ecgChannel.ContextMenuEnabled = false;
            ecgChannel.Enabled = false;
            ecgChannel.Markers.Visible = false;
            ecgChannel.Name = "EcgChannel";
            ecgChannel.SendXAxisTrackingData = false;
            ecgChannel.SendYAxisTrackingData = false;
            ecgChannel.TitleText = "EcgChannel";
            ecgChannel.Trace.Thickness = 2;
            ecgChannel.Trace.Visible = true;
            ecgChannel.UserCanEdit = false;
            ecgChannel.VisibleInLegend = false;
            ecgChannel.XAxisName = "XAxisScale";
            ecgChannel.YAxisName = "YAxisScale";
            markerTraceChannel.CanFocus = false;
            markerTraceChannel.Capacity = 1250;
            markerTraceChannel.Color = System.Drawing.Color.Black;
            markerTraceChannel.ContextMenuEnabled = false;
            markerTraceChannel.Enabled = false;
            markerTraceChannel.Markers.Visible = false;
            markerTraceChannel.Name = "MarkerChannel";
            markerTraceChannel.SendXAxisTrackingData = false;
            markerTraceChannel.SendYAxisTrackingData = false;
            markerTraceChannel.TitleText = "MarkerChannel";
            markerTraceChannel.Trace.Style = Iocomp.Types.PlotPenStyle.Dot;
            markerTraceChannel.Trace.Thickness = 2;
            markerTraceChannel.Trace.Visible = true;
            markerTraceChannel.UserCanEdit = false;
            markerTraceChannel.VisibleInLegend = false;
            markerTraceChannel.XAxisName = "XAxisScale";
            markerTraceChannel.YAxisName = "YAxisScale";
            gridChannel.CanFocus = false;
            gridChannel.Capacity = 1000000;
            gridChannel.Color = System.Drawing.Color.FromArgb(255, 0, 0);
            gridChannel.ContextMenuEnabled = false;
            gridChannel.Enabled = false;
            gridChannel.Layer = 101;
            gridChannel.Markers.ForeColor = System.Drawing.Color.FromArgb(255, 0, 0);
            gridChannel.Markers.Size = 1;
            gridChannel.Markers.Style = Iocomp.Types.PlotMarkerStyle.Square;
            gridChannel.Markers.Visible = false;
            gridChannel.Name = "GridSizePlot";
            gridChannel.SendXAxisTrackingData = false;
            gridChannel.SendYAxisTrackingData = false;
            gridChannel.TitleText = "GridSizePlot";
            gridChannel.Trace.Visible = true;
            gridChannel.UserCanEdit = false;
            gridChannel.VisibleInLegend = false;
            gridChannel.XAxisName = "XAxisScale";
            gridChannel.YAxisName = "YAxisScale";
            this.plot.Channels.Add(ecgChannel);
            this.plot.Channels.Add(markerTraceChannel);
            this.plot.Channels.Add(gridChannel);
            this.plot.CopyToClipboardFormat = Iocomp.Types.PlotCopyToClipboardFormat.Bitmap;
            dataCursor.Hint.Fill.Pen.Color = System.Drawing.SystemColors.InfoText;
            dataCursor.Name = "DataCursor";
            dataCursor.TitleText = "DataCursor";
            this.plot.DataCursors.Add(dataCursor);
            dataView.AxesControlEnabled = false;
            dataView.CanFocus = false;
            dataView.ContextMenuEnabled = false;
            dataView.Enabled = false;
            dataView.FillInside.Pen.Visible = false;
            dataView.FillInside.Visible = false;
            dataView.Name = "DataView";
            dataView.TitleText = "DataView";
            dataView.UserCanEdit = false;
            this.plot.DataViews.Add(dataView);
            this.plot.DefaultGridLineColor = System.Drawing.Color.FromArgb(255, 0, 0);
            this.plot.ForeColor = System.Drawing.Color.Black;
            legend.CanFocus = false;
            legend.ContextMenuEnabled = false;
            legend.DockOrder = 0;
            legend.Enabled = false;
            legend.Name = "Legend";
            legend.TitleText = "Legend";
            legend.UserCanEdit = false;
            legend.Visible = false;
            this.plot.Legends.Add(legend);
            this.plot.Location = new System.Drawing.Point(0, 0);
            this.plot.Margin = new System.Windows.Forms.Padding(0);
            this.plot.MinimumSize = new System.Drawing.Size(300, 144);
            this.plot.Name = "plot";
            this.plot.PrintAdapter.ShowPrintDialog = false;
            this.plot.Size = new System.Drawing.Size(1518, 172);
            this.plot.TabIndex = 2;
            this.plot.UpdateFrameRate = 50D;
            xAxisScale.CanFocus = false;
            xAxisScale.Color = System.Drawing.Color.FromArgb(255, 0, 0);
            xAxisScale.ContextMenuEnabled = false;
            xAxisScale.ControlKeyToggleEnabled = false;
            xAxisScale.DockOrder = 0;
            xAxisScale.Enabled = false;
            xAxisScale.GridLines.Minor.Visible = true;
            xAxisScale.Name = "XAxisScale";
            xAxisScale.ScaleDisplay.GeneratorAuto.DesiredIncrement = 1.15740767796524E-05D;
            xAxisScale.ScaleDisplay.GeneratorFixed.MajorCount = 10;
            xAxisScale.ScaleDisplay.Margin = 0;
            xAxisScale.ScaleDisplay.TextFormatting.Style = Iocomp.Types.TextFormatDoubleStyle.DateTime;
            xAxisScale.ScaleDisplay.TickMajor.TextVisible = false;
            xAxisScale.ScaleDisplay.TickMid.TextVisible = false;
            xAxisScale.ScaleDisplay.TickMinor.Length = 0;
            xAxisScale.ScaleRange.Span = 0.000120370372314937D;
            xAxisScale.Title.Text = "";
            xAxisScale.Tracking.Enabled = false;
            xAxisScale.UserCanEdit = false;
            xAxisTop.CanFocus = false;
            xAxisTop.Color = System.Drawing.Color.FromArgb(255, 0, 0);
            xAxisTop.ContextMenuEnabled = false;
            xAxisTop.ControlKeyToggleEnabled = false;
            xAxisTop.DockOrder = 0;
            xAxisTop.DockSide = Iocomp.Types.AlignmentQuadSide.Top;
            xAxisTop.Enabled = false;
            xAxisTop.GridLines.Major.Visible = false;
            xAxisTop.GridLines.Minor.Color = System.Drawing.Color.FromArgb(255, 192, 192);
            xAxisTop.GridLines.Visible = false;
            xAxisTop.Name = "XAxisTop";
            xAxisTop.ScaleDisplay.Direction = Iocomp.Types.SideDirection.Reversed;
            xAxisTop.ScaleDisplay.GeneratorAuto.DesiredIncrement = 1.15740767796524E-05D;
            xAxisTop.ScaleDisplay.GeneratorFixed.MajorCount = 10;
            xAxisTop.ScaleDisplay.Margin = 0;
            xAxisTop.ScaleDisplay.TextFormatting.Style = Iocomp.Types.TextFormatDoubleStyle.DateTime;
            xAxisTop.ScaleDisplay.TickMajor.TextVisible = false;
            xAxisTop.ScaleDisplay.TickMid.Length = 0;
            xAxisTop.ScaleDisplay.TickMid.TextVisible = false;
            xAxisTop.ScaleDisplay.TickMid.Thickness = 0;
            xAxisTop.ScaleDisplay.TickMinor.Length = 0;
            xAxisTop.ScaleRange.Span = 0.000120370372314937D;
            xAxisTop.Title.Text = "";
            xAxisTop.UserCanEdit = false;
            xAxisGrid.CanFocus = false;
            xAxisGrid.Color = System.Drawing.Color.FromArgb(255, 0, 0);
            xAxisGrid.ContextMenuEnabled = false;
            xAxisGrid.ControlKeyToggleEnabled = false;
            xAxisGrid.DockOrder = 3;
            xAxisGrid.Enabled = false;
            xAxisGrid.GridLines.Color = System.Drawing.Color.FromArgb(255, 192, 192);
            xAxisGrid.GridLines.Major.Visible = false;
            xAxisGrid.GridLines.Minor.Visible = true;
            xAxisGrid.Layer = 99;
            xAxisGrid.Name = "GridAxis";
            xAxisGrid.ScaleDisplay.GeneratorFixed.MajorCount = 53;
            xAxisGrid.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            xAxisGrid.ScaleDisplay.LineInnerVisible = false;
            xAxisGrid.ScaleDisplay.TickMajor.TextVisible = false;
            xAxisGrid.ScaleDisplay.TickMid.TextVisible = false;
            xAxisGrid.ScaleDisplay.Visible = false;
            xAxisGrid.ScaleRange.Span = 0.000120370372314937D;
            xAxisGrid.Title.Text = "";
            xAxisGrid.UserCanEdit = false;
            xAxisGrid.Visible = false;
            this.plot.XAxes.Add(xAxisScale);
            this.plot.XAxes.Add(xAxisTop);
            this.plot.XAxes.Add(xAxisGrid);
            yAxisScale.CanFocus = false;
            yAxisScale.Color = System.Drawing.Color.FromArgb(255, 0, 0);
            yAxisScale.ContextMenuEnabled = false;
            yAxisScale.ControlKeyToggleEnabled = false;
            yAxisScale.DockOrder = 0;
            yAxisScale.Enabled = false;
            yAxisScale.GridLines.Minor.Visible = true;
            yAxisScale.Name = "YAxisScale";
            yAxisScale.ScaleDisplay.GeneratorAuto.DesiredIncrement = 0.5D;
            yAxisScale.ScaleDisplay.GeneratorAuto.MinorCount = 1;
            yAxisScale.ScaleDisplay.GeneratorFixed.MinorCount = 0;
            yAxisScale.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            yAxisScale.ScaleDisplay.TickMajor.TextMargin = 0;
            yAxisScale.ScaleDisplay.TickMajor.TextVisible = false;
            yAxisScale.ScaleDisplay.TickMid.Length = 0;
            yAxisScale.ScaleDisplay.TickMid.TextVisible = false;
            yAxisScale.ScaleDisplay.TickMinor.Length = 0;
            yAxisScale.ScaleDisplay.Visible = false;
            yAxisScale.ScaleRange.Span = 2.5D;
            yAxisScale.Title.Text = "YAxisScale";
            yAxisScale.Tracking.Enabled = false;
            yAxisScale.UserCanEdit = false;
            yAxisRight.CanFocus = false;
            yAxisRight.Color = System.Drawing.Color.FromArgb(255, 0, 0);
            yAxisRight.ContextMenuEnabled = false;
            yAxisRight.ControlKeyToggleEnabled = false;
            yAxisRight.DockOrder = 0;
            yAxisRight.DockSide = Iocomp.Types.AlignmentQuadSide.Right;
            yAxisRight.Enabled = false;
            yAxisRight.GridLines.Major.Visible = false;
            yAxisRight.GridLines.Visible = false;
            yAxisRight.Name = "YAxisRight";
            yAxisRight.ScaleDisplay.Direction = Iocomp.Types.SideDirection.Normal;
            yAxisRight.ScaleDisplay.GeneratorAuto.DesiredIncrement = 0.5D;
            yAxisRight.ScaleDisplay.GeneratorAuto.MinorCount = 1;
            yAxisRight.ScaleDisplay.GeneratorFixed.MajorCount = 2;
            yAxisRight.ScaleDisplay.GeneratorFixed.MinorCount = 0;
            yAxisRight.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            yAxisRight.ScaleDisplay.Margin = 0;
            yAxisRight.ScaleDisplay.TickMajor.Length = 0;
            yAxisRight.ScaleDisplay.TickMajor.TextVisible = false;
            yAxisRight.ScaleDisplay.TickMid.Length = 0;
            yAxisRight.ScaleDisplay.TickMid.TextVisible = false;
            yAxisRight.ScaleDisplay.TickMinor.Length = 0;
            yAxisRight.ScaleRange.Span = 2.5D;
            yAxisRight.Title.Text = "YAxisRight";
            yAxisRight.Tracking.Enabled = false;
            yAxisRight.UserCanEdit = false;
            yAxisGrid.CanFocus = false;
            yAxisGrid.Color = System.Drawing.Color.FromArgb(255, 192, 192);
            yAxisGrid.ContextMenuEnabled = false;
            yAxisGrid.ControlKeyToggleEnabled = false;
            yAxisGrid.DockOrder = 1;
            yAxisGrid.Enabled = false;
            yAxisGrid.GridLines.Color = System.Drawing.Color.FromArgb(255, 192, 192);
            yAxisGrid.GridLines.Major.Visible = false;
            yAxisGrid.GridLines.Mid.Visible = true;
            yAxisGrid.GridLines.Minor.Visible = true;
            yAxisGrid.Layer = 99;
            yAxisGrid.Name = "GridAxis";
            yAxisGrid.ScaleDisplay.GeneratorFixed.MinorCount = 5;
            yAxisGrid.ScaleDisplay.GeneratorStyle = Iocomp.Types.ScaleGeneratorStyle.Fixed;
            yAxisGrid.ScaleDisplay.LineInnerVisible = false;
            yAxisGrid.ScaleDisplay.TickMajor.TextVisible = false;
            yAxisGrid.ScaleDisplay.TickMid.TextVisible = false;
            yAxisGrid.ScaleDisplay.Visible = false;
            yAxisGrid.ScaleRange.Span = 2.5D;
            yAxisGrid.Title.Text = "GridAxis";
            yAxisGrid.Tracking.Enabled = false;
            yAxisGrid.UserCanEdit = false;
            yAxisGrid.Visible = false;
            this.plot.YAxes.Add(yAxisScale);
            this.plot.YAxes.Add(yAxisRight);
            this.plot.YAxes.Add(yAxisGrid);
            this.plot.LoadingEnd();
            // 
            // labelGraphInfo
            // 
            this.labelGraphInfo.AutoSize = true;
            this.labelGraphInfo.Location = new System.Drawing.Point(4, 176);
            this.labelGraphInfo.Name = "labelGraphInfo";
            this.labelGraphInfo.Size = new System.Drawing.Size(63, 13);
            this.labelGraphInfo.TabIndex = 3;
            this.labelGraphInfo.Text = "Graph info";
            // 
            // labelGridInfo
            // 
            this.labelGridInfo.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelGridInfo.Location = new System.Drawing.Point(1166, 176);
            this.labelGridInfo.Name = "labelGridInfo";
            this.labelGridInfo.Size = new System.Drawing.Size(349, 13);
            this.labelGridInfo.TabIndex = 4;
            this.labelGridInfo.Text = "Grid info";
            this.labelGridInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TwelveLeadFullEcgGraph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.labelGridInfo);
            this.Controls.Add(this.labelGraphInfo);
            this.Controls.Add(this.plot);
            this.Name = "TwelveLeadFullEcgGraph";
            this.Size = new System.Drawing.Size(1518, 207);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
