/*
 * Registers an attached Visibility property named ToggleImageVisibility, defaulting to Visible,
 * with the static Get and Set pair that WPF needs to set it from XAML.
 */
using System.Windows;

namespace Telranor.Wpf
{
  public class Expander
  {
    public static readonly DependencyProperty ToggleImageVisibilityProperty =
      DependencyProperty.RegisterAttached("ToggleImageVisibility", typeof(Visibility), typeof(Expander), new UIPropertyMetadata(Visibility.Visible));
    public static Visibility GetToggleImageVisibility(DependencyObject obj)
    {
      return (Visibility)obj.GetValue(ToggleImageVisibilityProperty);
    }
    public static void SetToggleImageVisibility(DependencyObject obj, Visibility value)
    {
      obj.SetValue(ToggleImageVisibilityProperty, value);
    }
  }
}
