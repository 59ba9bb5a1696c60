// Stand-in for Iocomp.Instrumentation.Plotting.Plot, the Iocomp plot control (not served by any
// registry): it holds the axes, channels, labels, limits and annotations the graphs set up, and
// draws grid, traces, lines and texts to the screen and, through SnapShot, to a bitmap of its size.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Iocomp.Classes;
using Iocomp.Types;

namespace Iocomp.Instrumentation.Plotting
{
    public class Plot : Control
    {
        private int updateDepth;

        private Control paintedParent;

        public Plot()
        {
            BackColor = Color.White;
        }

        public PlotCollection<PlotChannelBase> Channels { get; } = new PlotCollection<PlotChannelBase>();
        public PlotCollection<PlotXAxis> XAxes { get; } = new PlotCollection<PlotXAxis>();
        public PlotCollection<PlotYAxis> YAxes { get; } = new PlotCollection<PlotYAxis>();
        public PlotCollection<PlotLabelBase> Labels { get; } = new PlotCollection<PlotLabelBase>();
        public PlotCollection<PlotLimitBase> Limits { get; } = new PlotCollection<PlotLimitBase>();
        public PlotCollection<PlotAnnotationBase> Annotations { get; } = new PlotCollection<PlotAnnotationBase>();
        public PlotCollection<PlotDataView> DataViews { get; } = new PlotCollection<PlotDataView>();
        public PlotCollection<PlotLegendBasic> Legends { get; } = new PlotCollection<PlotLegendBasic>();
        public PlotCollection<PlotDataCursorXY> DataCursors { get; } = new PlotCollection<PlotDataCursorXY>();

        public Color DefaultGridLineColor { get; set; } = Color.FromArgb(255, 128, 128);
        public PlotBackground Background { get; } = new PlotBackground();
        public PlotBorder Border { get; } = new PlotBorder();
        public PlotPrintAdapter PrintAdapter { get; } = new PlotPrintAdapter();
        public bool ContextMenusEnabled { get; set; }
        public double UpdateFrameRate { get; set; }
        public PlotCopyToClipboardFormat CopyToClipboardFormat { get; set; }

        public void LoadingBegin() => updateDepth++;

        public void LoadingEnd() => EndUpdate();

        public void BeginUpdate() => updateDepth++;

        public void EndUpdate()
        {
            if (updateDepth > 0)
            {
                updateDepth--;
            }
            if (updateDepth == 0)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Removes the points of every channel.
        /// </summary>
        public void ClearAllData()
        {
            foreach (var channel in Channels)
            {
                channel.Clear();
            }
        }

        /// <summary>
        /// A new bitmap of the control's size with the plot drawn on it; the caller disposes it.
        /// </summary>
        public Image SnapShot
        {
            get
            {
                var bitmap = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1));
                using (var g = Graphics.FromImage(bitmap))
                {
                    Render(g, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                }
                return bitmap;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            foreach (var axis in XAxes)
            {
                axis.PixelLength = Width;
            }
            foreach (var axis in YAxes)
            {
                axis.PixelLength = Height;
            }
        }

        /// <summary>
        /// The plot also draws itself when its parent paints: Mono's DrawToBitmap paints the parent
        /// alone, and this puts the plot into the parent's image. On screen the parent's paint is
        /// clipped to exclude the plot, so nothing is drawn twice.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (paintedParent != null)
            {
                paintedParent.Paint -= OnParentPaint;
            }
            paintedParent = Parent;
            if (paintedParent != null)
            {
                paintedParent.Paint += OnParentPaint;
            }
        }

        private void OnParentPaint(object sender, PaintEventArgs e)
        {
            if (!Visible)
            {
                return;
            }
            var state = e.Graphics.Save();
            e.Graphics.TranslateTransform(Left, Top);
            e.Graphics.IntersectClip(new Rectangle(0, 0, Width, Height));
            Render(e.Graphics, new Rectangle(0, 0, Width, Height));
            e.Graphics.Restore(state);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Render(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// This stub paints only the background, grid lines of the first X and Y axis, X limit
        /// lines, channel traces, text annotations and labels. It draws no axis scales with tick
        /// labels and no legends, unlike Iocomp's Plot, which shows its axes and legends.
        /// </summary>
        private void Render(Graphics g, Rectangle area)
        {
            using (var background = new SolidBrush(BackColor))
            {
                g.FillRectangle(background, area);
            }
            if (area.Width <= 1 || area.Height <= 1)
            {
                return;
            }
            var xAxis = XAxes.FirstOrDefault();
            var yAxis = YAxes.FirstOrDefault();
            if (xAxis != null && xAxis.GridLines.Visible)
            {
                DrawGrid(g, area, xAxis, true);
            }
            if (yAxis != null && yAxis.GridLines.Visible)
            {
                DrawGrid(g, area, yAxis, false);
            }
            foreach (var limit in Limits.OfType<PlotLimitLineX>().Where(x => x.Visible))
            {
                var axis = XAxis(limit.XAxisName);
                if (axis == null || axis.Span == 0)
                {
                    continue;
                }
                var x = ToPixel(limit.XReference, axis, area.Left, area.Width, false);
                using (var pen = MakePen(limit.Line.Color, limit.Line.Thickness, limit.Line.Style))
                {
                    g.DrawLine(pen, x, area.Top, x, area.Bottom);
                }
            }
            foreach (var channel in Channels.Where(x => x.Visible && x.Trace.Visible))
            {
                DrawChannel(g, area, channel);
            }
            foreach (var annotation in Annotations.OfType<PlotAnnotationText>().Where(x => x.Visible && !string.IsNullOrEmpty(x.Text)))
            {
                var ax = XAxis(annotation.XAxisName);
                var ay = YAxis(annotation.YAxisName);
                if (ax == null || ay == null || ax.Span == 0 || ay.Span == 0)
                {
                    continue;
                }
                using (var brush = new SolidBrush(annotation.ForeColor))
                {
                    g.DrawString(annotation.Text, annotation.Font ?? Font, brush,
                        ToPixel(annotation.X, ax, area.Left, area.Width, false),
                        ToPixel(annotation.Y, ay, area.Top, area.Height, true));
                }
            }
            var top = (float)area.Top;
            foreach (var label in Labels.Where(x => x.Visible && !string.IsNullOrEmpty(x.Text)))
            {
                var font = label.Font ?? Font;
                using (var brush = new SolidBrush(label.ForeColor))
                {
                    g.DrawString(label.Text, font, brush, area.Left, top);
                }
                top += g.MeasureString(label.Text, font).Height;
            }
        }

        private void DrawGrid(Graphics g, Rectangle area, PlotAxis axis, bool vertical)
        {
            var major = Math.Max(axis.ScaleDisplay.GeneratorFixed.MajorCount, 2);
            var minor = axis.GridLines.Minor.Visible ? Math.Max(axis.ScaleDisplay.GeneratorFixed.MinorCount, 0) + 1 : 1;
            var steps = (major - 1) * minor;
            var color = axis.GridLines.Color.IsEmpty ? DefaultGridLineColor : axis.GridLines.Color;
            using (var majorPen = new Pen(color, Math.Max(axis.GridLines.Major.Thickness, 1)))
            using (var minorPen = new Pen(Color.FromArgb(96, color), 1))
            {
                for (var i = 0; i <= steps; i++)
                {
                    var pen = i % minor == 0 ? majorPen : minorPen;
                    if (vertical)
                    {
                        var x = area.Left + (area.Width - 1) * i / (float)steps;
                        g.DrawLine(pen, x, area.Top, x, area.Bottom);
                    }
                    else
                    {
                        var y = area.Top + (area.Height - 1) * i / (float)steps;
                        g.DrawLine(pen, area.Left, y, area.Right, y);
                    }
                }
            }
        }

        private void DrawChannel(Graphics g, Rectangle area, PlotChannelBase channel)
        {
            var ax = XAxis(channel.XAxisName);
            var ay = YAxis(channel.YAxisName);
            if (ax == null || ay == null || ax.Span == 0 || ay.Span == 0)
            {
                return;
            }
            using (var pen = MakePen(channel.Color, channel.Trace.Thickness, channel.Trace.Style))
            {
                PointF? last = null;
                for (var i = 0; i < channel.Count; i++)
                {
                    if (channel.GetNull(i))
                    {
                        last = null;
                        continue;
                    }
                    var point = new PointF(ToPixel(channel.GetX(i), ax, area.Left, area.Width, false),
                        ToPixel(channel.GetY(i), ay, area.Top, area.Height, true));
                    if (channel is PlotChannelBar)
                    {
                        g.DrawLine(pen, point.X, ToPixel(ay.Min, ay, area.Top, area.Height, true), point.X, point.Y);
                    }
                    else if (last.HasValue)
                    {
                        g.DrawLine(pen, last.Value, point);
                    }
                    last = point;
                }
            }
        }

        private PlotXAxis XAxis(string name) => XAxes[name ?? string.Empty] ?? XAxes.FirstOrDefault();

        private PlotYAxis YAxis(string name) => YAxes[name ?? string.Empty] ?? YAxes.FirstOrDefault();

        private static float ToPixel(double value, PlotAxis axis, int start, int length, bool inverted)
        {
            var fraction = (value - axis.Min) / axis.Span;
            var pixel = (float)(fraction * (length - 1));
            // Far outside values are clamped so GDI+ is not handed huge coordinates.
            pixel = Math.Max(-length, Math.Min(2 * length, pixel));
            return inverted ? start + length - 1 - pixel : start + pixel;
        }

        private static Pen MakePen(Color color, int thickness, PlotPenStyle style)
        {
            var pen = new Pen(color, Math.Max(thickness, 1));
            if (style == PlotPenStyle.Dash)
            {
                pen.DashStyle = DashStyle.Dash;
            }
            else if (style == PlotPenStyle.Dot)
            {
                pen.DashStyle = DashStyle.Dot;
            }
            return pen;
        }
    }
}
