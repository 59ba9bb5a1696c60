// Stand-in for Iocomp.Classes, the parts of the Iocomp plot controls (not served by any registry):
// axes, channels, labels, limits, annotations and their settings, with only the members the graphs
// use. Channels keep their points so that Plot can draw them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Iocomp.Types;

namespace Iocomp.Classes
{
    /// <summary>
    /// What every part of a plot has: a name, visibility, and its place in the layout.
    /// </summary>
    public abstract class PlotObject
    {
        /// <summary>
        /// Holds plot settings as plain properties with fixed defaults, and setting one stores the
        /// value without laying out, validating or redrawing anything. An axis keeps Min and Span,
        /// and its ScaleRange reads and writes those same two properties rather than a copy. A
        /// channel keeps x values, y values and null flags in three parallel lists that are added
        /// to, trimmed and cleared together. Once RingBufferCount is above zero and exceeded, the
        /// oldest points are dropped from the front. The returned index then counts from the
        /// trimmed list.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        public string TitleText { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool CanFocus { get; set; }
        public bool ContextMenuEnabled { get; set; }
        public bool UserCanEdit { get; set; }
        public int Layer { get; set; }
        public Color Color { get; set; } = Color.Black;
        public Font Font { get; set; }
        public string XAxisName { get; set; }
        public string YAxisName { get; set; }
        public string DockDataViewName { get; set; }
        public string DockStartDataViewName { get; set; }
        public string DockStopDataViewName { get; set; }
        public int DockOrder { get; set; }
        public AlignmentQuadSide DockSide { get; set; }
        public PlotDockStyleAll DockStyle { get; set; }
        public PlotDockStartStopStyleDockableAll DockStartStyle { get; set; }
        public double DockStackingEndsMargin { get; set; }
        public double DockDepthRatio { get; set; }
        public double DockMargin { get; set; }
        public double MarginOuter { get; set; }
    }

    /// <summary>
    /// A collection of plot parts, found by position or by name (null where no part has the name).
    /// </summary>
    public class PlotCollection<T> : IEnumerable<T> where T : PlotObject
    {
        private readonly List<T> items = new List<T>();

        public T this[int index] => items[index];

        public T this[string name] => items.FirstOrDefault(x => x.Name == name);

        public int Count => items.Count;

        public int Add(T item)
        {
            items.Add(item);
            return items.Count - 1;
        }

        public void Remove(T item) => items.Remove(item);

        public void Clear() => items.Clear();

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class PlotPen
    {
        public Color Color { get; set; } = Color.Black;
        public PlotPenStyle Style { get; set; }
        public bool Visible { get; set; } = true;
        public int Thickness { get; set; } = 1;
    }

    public class PlotBrush
    {
        public bool Visible { get; set; } = true;
        public Color SolidColor { get; set; } = Color.White;
        public PlotBrushStyle Style { get; set; }
    }

    public class PlotFill
    {
        public PlotBrush Brush { get; } = new PlotBrush();
        public PlotPen Pen { get; } = new PlotPen();
        public bool Visible { get; set; } = true;
        public bool GridShowBottom { get; set; } = true;
        public bool GridShowLeft { get; set; } = true;
        public bool GridShowTop { get; set; } = true;
    }

    public class PlotMarkers
    {
        public PlotMarkerStyle Style { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
        public int Size { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
    }

    public class PlotGridLine
    {
        public bool Visible { get; set; } = true;
        public int Thickness { get; set; } = 1;
        public Color Color { get; set; }
    }

    public class PlotGridLines
    {
        public Color Color { get; set; } = Color.FromArgb(255, 128, 128);
        public bool Visible { get; set; } = true;
        public PlotGridLine Major { get; } = new PlotGridLine();
        public PlotGridLine Mid { get; } = new PlotGridLine { Visible = false };
        public PlotGridLine Minor { get; } = new PlotGridLine { Visible = false };
    }

    public class PlotTick
    {
        public Color Color { get; set; } = Color.Black;
        public Color ForeColor { get; set; } = Color.Black;
        public int Length { get; set; }
        public int TextMargin { get; set; }
        public bool TextVisible { get; set; } = true;
        public int Thickness { get; set; } = 1;
    }

    public class PlotScaleGeneratorAuto
    {
        public double DesiredIncrement { get; set; }
        public int MinorCount { get; set; }
    }

    public class PlotScaleGeneratorFixed
    {
        public int MajorCount { get; set; } = 2;
        public int MinorCount { get; set; }
    }

    public class PlotTextFormatting
    {
        public string DateTimeFormat { get; set; }
        public TextFormatDoubleStyle Style { get; set; }
    }

    public class PlotScaleDisplay
    {
        public SideDirection Direction { get; set; }
        public PlotScaleGeneratorAuto GeneratorAuto { get; } = new PlotScaleGeneratorAuto();
        public PlotScaleGeneratorFixed GeneratorFixed { get; } = new PlotScaleGeneratorFixed();
        public ScaleGeneratorStyle GeneratorStyle { get; set; }
        public bool LineInnerVisible { get; set; }
        public int Margin { get; set; }
        public PlotTextFormatting TextFormatting { get; } = new PlotTextFormatting();
        public PlotTick TickMajor { get; } = new PlotTick();
        public PlotTick TickMid { get; } = new PlotTick();
        public PlotTick TickMinor { get; } = new PlotTick();
        public bool Visible { get; set; } = true;
    }

    public class PlotText
    {
        public string Text { get; set; }
    }

    public class PlotTracking
    {
        public bool Enabled { get; set; }
    }

    public class PlotScaleRange
    {
        private readonly PlotAxis axis;

        internal PlotScaleRange(PlotAxis axis)
        {
            this.axis = axis;
        }

        public double Min { get => axis.Min; set => axis.Min = value; }

        public double Span { get => axis.Span; set => axis.Span = value; }
    }

    /// <summary>
    /// An axis: the range Min to Min + Span that its channels are drawn against.
    /// </summary>
    public abstract class PlotAxis : PlotObject
    {
        protected PlotAxis()
        {
            ScaleRange = new PlotScaleRange(this);
        }

        public double Min { get; set; }
        public double Span { get; set; } = 100;

        /// <summary>
        /// The axis' length on screen; the plot sets it to its width or height.
        /// </summary>
        internal int PixelLength { get; set; } = 100;

        /// <summary>
        /// The span of values that the given number of pixels covers.
        /// </summary>
        public double PixelSpanToValue(double pixels) => pixels * Span / System.Math.Max(PixelLength, 1);
        public double Max => Min + Span;
        public double Mid => Min + Span / 2;
        public bool ControlKeyToggleEnabled { get; set; }
        public PlotScaleRange ScaleRange { get; }
        public PlotScaleDisplay ScaleDisplay { get; } = new PlotScaleDisplay();
        public PlotGridLines GridLines { get; } = new PlotGridLines();
        public PlotText Title { get; } = new PlotText();
        public PlotTracking Tracking { get; } = new PlotTracking();
    }

    public class PlotXAxis : PlotAxis
    {
    }

    public class PlotYAxis : PlotAxis
    {
    }

    public class PlotDataView : PlotObject
    {
        public bool AxesControlEnabled { get; set; }
        public PlotFill FillInside { get; } = new PlotFill();
        public PlotFill FillOutside { get; } = new PlotFill();
    }

    /// <summary>
    /// A channel's points in the order added; a null point breaks the line.
    /// </summary>
    public abstract class PlotChannelBase : PlotObject
    {
        private readonly List<double> xs = new List<double>();
        private readonly List<double> ys = new List<double>();
        private readonly List<bool> nulls = new List<bool>();

        public string LegendName { get; set; }
        public bool VisibleInLegend { get; set; }
        public bool SendXAxisTrackingData { get; set; }
        public bool SendYAxisTrackingData { get; set; }
        public int Capacity { get; set; }
        public int RingBufferCount { get; set; }
        public PlotMarkers Markers { get; } = new PlotMarkers();
        public PlotPen Trace { get; } = new PlotPen();

        public int Count => xs.Count;

        public int IndexLast => xs.Count - 1;

        public double GetX(int index) => xs[index];

        public double GetY(int index) => ys[index];

        public bool GetNull(int index) => nulls[index];

        public int AddXY(DateTime x, double y) => Add(x.ToOADate(), y, false);

        public int AddXY(double x, double y) => Add(x, y, false);

        public int AddNull(DateTime x) => Add(x.ToOADate(), 0, true);

        public int AddNull(double x) => Add(x, 0, true);

        public void Clear()
        {
            xs.Clear();
            ys.Clear();
            nulls.Clear();
        }

        private int Add(double x, double y, bool isNull)
        {
            xs.Add(x);
            ys.Add(y);
            nulls.Add(isNull);
            // A ring buffer keeps only its newest points.
            if (RingBufferCount > 0 && xs.Count > RingBufferCount)
            {
                var excess = xs.Count - RingBufferCount;
                xs.RemoveRange(0, excess);
                ys.RemoveRange(0, excess);
                nulls.RemoveRange(0, excess);
            }
            return xs.Count - 1;
        }
    }

    public class PlotChannelTraceXY : PlotChannelBase
    {
    }

    public class PlotChannelBar : PlotChannelBase
    {
        public MagnitudeStyle WidthStyle { get; set; }
    }

    public class PlotAlignment
    {
        public int Margin { get; set; }
        public StringAlignment Style { get; set; }
    }

    public class PlotTextLayout
    {
        public PlotAlignment AlignmentHorizontal { get; } = new PlotAlignment();
        public PlotAlignment AlignmentVertical { get; } = new PlotAlignment();
        public bool LineLimit { get; set; }
        public bool MeasureTrailingSpaces { get; set; }
        public bool NoClip { get; set; }
        public bool NoWrap { get; set; }
        public StringTrimming Trimming { get; set; }
    }

    public abstract class PlotLayoutFill : PlotObject
    {
        public Color ForeColor { get; set; } = Color.Black;
    }

    public abstract class PlotLabelBase : PlotLayoutFill
    {
        public string Text { get; set; }
        public PlotTextLayout TextLayout { get; } = new PlotTextLayout();
    }

    public class PlotLabelBasic : PlotLabelBase
    {
    }

    public class PlotLegendBasic : PlotLayoutFill
    {
    }

    public class PlotHint
    {
        public PlotFill Fill { get; } = new PlotFill();
    }

    public class PlotDataCursorXY : PlotObject
    {
        public PlotHint Hint { get; } = new PlotHint();
    }

    public abstract class PlotLimitBase : PlotObject
    {
        public bool UserCanMove { get; set; }
        public PlotPen Line { get; } = new PlotPen();
    }

    /// <summary>
    /// A vertical line at XReference.
    /// </summary>
    public class PlotLimitLineX : PlotLimitBase
    {
        public double XReference { get; set; }
    }

    public abstract class PlotAnnotationBase : PlotObject
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Height { get; set; }
        public PlotUnitType UnitTypeSize { get; set; }
        public PlotUnitType UnitTypeAll { get; set; }
        public bool FixedSize { get; set; }
    }

    /// <summary>
    /// A text placed at X, Y on its axes.
    /// </summary>
    public class PlotAnnotationText : PlotAnnotationBase
    {
        public string Text { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
        public PlotTextLayout TextLayout { get; } = new PlotTextLayout();
    }

    public class PlotBackground
    {
        public PlotBrushStyle Style { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class PlotBorder
    {
        public int Margin { get; set; }
        public BorderStyleControl Style { get; set; }
    }

    public class PlotPrintAdapter
    {
        public bool ShowPrintDialog { get; set; }
    }
}
