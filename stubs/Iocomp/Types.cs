// Stand-in for Iocomp.Types, the enums of the Iocomp plot controls (not served by any registry):
// only the members the graphs name.
namespace Iocomp.Types
{
    public enum PlotPenStyle { Solid, Dash, Dot }

    public enum PlotBrushStyle { Solid }

    public enum PlotMarkerStyle { Text, Square }

    public enum BorderStyleControl { None }

    public enum AlignmentQuadSide { Left, Top, Right, Bottom }

    public enum SideDirection { Normal, Reverse, Reversed, Left }

    public enum ScaleGeneratorStyle { Auto, Fixed }

    public enum TextFormatDoubleStyle { Number, DateTime, DateTimeAbsolute }

    public enum PlotDockStartStopStyleDockableAll { DataView, DataViewOuter, StartTopOuter, StartTopDataView }

    public enum PlotDockStyleAll { Auto, DockTop, Margin }

    public enum PlotUnitType { Value, Inch }

    public enum MagnitudeStyle { Scaled }

    public enum PlotCopyToClipboardFormat { Bitmap }
}
