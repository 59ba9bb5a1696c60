/*
 * Maps a Flag's state to the relative URI of a 32x32 status icon for one-way binding; a null flag
 * or any state not listed keeps the red cross default.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Messenger
{
  [ValueConversion(typeof(int), typeof(Uri))]
  public class FlagToImageSourceConverter : IValueConverter
  {
    #region IValueConverter Members

    /// <summary>
    /// The value must be a Flag or null; any other type makes this cast throw.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Get the Flag object from the binding.
      Flag flag = (Flag)value;
      string path = "/Resources/Buttons/GradientImages/cross_red_32x32.png";
      if (flag != null)
      {
        if (flag.State == Flag.States.Set)
        {
          path = "/Resources/Buttons/GradientImages/check_green_32x32.png";
        }
        else if (flag.State == Flag.States.SetPending)
        {
          // Both pending states share the hourglass, so a set and a clear in progress look the
          // same.
          path = "/Resources/Buttons/GradientImages/hourglass_orange_32x32.png";
        }
        else if (flag.State == Flag.States.ClearPending)
        {
          path = "/Resources/Buttons/GradientImages/hourglass_orange_32x32.png";
        }
        else if (flag.State == Flag.States.NotApplicable)
        {
          path = "/Resources/Buttons/GradientImages/minus_gray_32x32.png";
        }
      }

      return new Uri(path, UriKind.Relative);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Binding back is not supported, so the converter is one-way only.
      throw new NotSupportedException();
    }

    #endregion
  }
}
