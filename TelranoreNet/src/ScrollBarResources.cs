using System.Windows;
using System.Windows.Media;

// ReSharper disable InconsistentNaming

namespace Telranor.eNet
{
    public static class ScrollBarResources
    {
        /// <summary>
        /// Must create scroll-bar resources dynamically; nested strings do not work as advertised
        /// </summary>
        /// <param name="scrollBarWidth">The width for the vertical scrollbar</param>
        public static void Register(double scrollBarWidth)
        {
            // Application.Current must already exist, so call this after the app is created.
            var res = Application.Current.Resources;

            // ScrollBar metrics
            res["ScrollBarWidth"] = scrollBarWidth;
            // The thumb is 6 narrower than the bar and never below 1. For example, a width of 16
            // gives 10, and a width of 4 gives 1.
            var thumbWidth = System.Math.Max(1, scrollBarWidth - 6);
            res["ScrollBarThumbWidth"] = thumbWidth;

            // Up/Down Buttons
            res["ScrollBarUpButtonData"] = Geometry.Parse(System.FormattableString.Invariant($"M 0 {thumbWidth} L {thumbWidth} {thumbWidth} L {thumbWidth / 2} 0 Z"));
            // Each arrow is a triangle filling a thumbWidth square, with its tip at the middle of
            // one edge. A thumb width of 10 puts the tip at 5.
            res["ScrollBarDownButtonData"] = Geometry.Parse(System.FormattableString.Invariant($"M 0 0 L {thumbWidth / 2} {thumbWidth} L {thumbWidth} 0 Z"));
            res["ScrollBarLeftButtonData"] = Geometry.Parse(System.FormattableString.Invariant($"M 0 {thumbWidth / 2} L {thumbWidth} {thumbWidth} L {thumbWidth} 0 Z"));
            res["ScrollBarRightButtonData"] = Geometry.Parse(System.FormattableString.Invariant($"M 0 0 L {thumbWidth} {thumbWidth / 2} L 0 {thumbWidth} Z"));
        }
    }
}
