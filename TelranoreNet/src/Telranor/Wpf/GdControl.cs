/*
 * Registers two attached boolean properties, HasError and IsHighlighted, with the static Get and
 * Set pairs that let XAML styles and triggers set and read them on any element.
 */
using System.Windows;

namespace Telranor.Wpf
{
  public class GdControl
  {
    /// <summary>
    /// The metadata default is false, so an element that never sets HasError reads as false.
    /// </summary>
    public static readonly DependencyProperty HasErrorProperty =
      DependencyProperty.RegisterAttached("HasError", typeof(bool), typeof(GdControl), new UIPropertyMetadata(false));
    public static bool GetHasError(DependencyObject obj) 
    {
      return (bool)obj.GetValue(HasErrorProperty); 
    }
    public static void SetHasError(DependencyObject obj, bool value) 
    {
      obj.SetValue(HasErrorProperty, value); 
    }
    /// <summary>
    /// The metadata default is false here as well, so IsHighlighted reads as false until it is set.
    /// </summary>
    public static readonly DependencyProperty IsHighlightedProperty =
      DependencyProperty.RegisterAttached("IsHighlighted", typeof(bool), typeof(GdControl), new UIPropertyMetadata(false));
    public static bool GetIsHighlighted(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsHighlightedProperty);
    }
    public static void SetIsHighlighted(DependencyObject obj, bool value)
    {
      obj.SetValue(IsHighlightedProperty, value);
    }
  }
}
