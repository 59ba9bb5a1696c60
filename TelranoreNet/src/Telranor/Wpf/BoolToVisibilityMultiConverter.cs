/*
 * Two Visibility specializations of BooleanMultiConverter: the first passes Visible then Collapsed
 * to the base constructor, and the inverted one passes them in reverse order.
 */
using System.Windows;

namespace Telranor.Wpf
{
 public sealed class BoolToVisibilityMultiConverter : BooleanMultiConverter<Visibility>
 {
  public BoolToVisibilityMultiConverter()
   : base(Visibility.Visible, Visibility.Collapsed)
  {
  }
 }
 public sealed class InvertedBoolToVisibilityMultiConverter : BooleanMultiConverter<Visibility>
 {
  public InvertedBoolToVisibilityMultiConverter()
   : base(Visibility.Collapsed, Visibility.Visible)
  {
  }
 }
}
