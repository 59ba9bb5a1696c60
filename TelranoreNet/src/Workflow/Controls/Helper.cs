/*
 * Static WPF helpers for the workflow controls: copying text to the clipboard with retries,
 * building styled buttons with a bitmap or FontAwesome icon, looking up application resources, and
 * converting degrees to radians. Get<T> is the shared lookup that supplies the button styles and
 * the default icon brush.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FontAwesome6;
using NLog;

namespace Telranor.eNet.Workflow.Controls
{
    public static class Helper
    {
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One converter instance is shared by every FontAwesome button.
        /// </summary>
        private static readonly FontAwesome6.Fonts.Converters.ImageSourceConverter _fontAwesomeImageSourceConverter = new FontAwesome6.Fonts.Converters.ImageSourceConverter();

        /// <summary>
        /// Copies text to the clipboard. Retries on failure.
        /// </summary>
        public static bool CopyToClipboardWithRetry(string text, int retries = 3, int backoffMs = 100)
        {
            text = text ?? string.Empty; // never set null

            // Put as both UNICODE and TEXT formats to maximize compatibility
            var data = new DataObject();
            data.SetData(DataFormats.UnicodeText, text);
            data.SetData(DataFormats.Text, text);

            // Each attempt tries a persistent copy, then a non-persistent one, and only waits when
            // both throw. With the defaults that is up to six SetDataObject calls and about 300 ms
            // of sleeping before returning false. If retries is 0, nothing is tried and the result
            // is false.
            for (var attempt = 0; attempt < retries; attempt++)
            {
                try
                {
                    // 'true' means the data stays on the clipboard after the process exits
                    Clipboard.SetDataObject(data, true);
                    return true;
                }
                catch (Exception ex1)
                {
                    // Fall back to non-persistent copy if that's all we can do
                    _logger.Debug(ex1, $"Clipboard copy (persistent) failed (attempt {attempt + 1}/{retries}); trying non-flush");
                    
                    try
                    {
                        Clipboard.SetDataObject(data, false);
                        return true;
                    }
                    catch (Exception ex2)
                    {
                        _logger.Error(ex2, $"Clipboard copy failed - both persistent and non-flush modes (attempt {attempt + 1}/{retries})");

                        // Blocks the calling thread, including after the last failed attempt.
                        Thread.Sleep(backoffMs);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// With no image name, the image area is hidden; otherwise a bitmap is loaded from the
        /// relative resource path. Empty text hides the text area.
        /// </summary>
        public static Button CreateButton(string text, string imageName = null, string style = "CaseButtonStyle")
        {
            var button = new Button
            {
                Content = text,
                Style = Get<Style>(style)
            };

            if (string.IsNullOrEmpty(imageName))
            {
                Telranor.Wpf.Button.SetImageVisibility(button, Visibility.Collapsed);
            }
            else
            {
                var image = new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/" + imageName, UriKind.Relative));
                Telranor.Wpf.Button.SetImage(button, image);
            }

            if (string.IsNullOrEmpty(text))
            {
                Telranor.Wpf.Button.SetTextVisibility(button, Visibility.Collapsed);
            }

            return button;
        }

        public static Button CreateButton(string text, EFontAwesomeIcon icon, Brush iconBrush = null, string style = "CaseButtonStyle")
        {
            var button = new Button
            {
                Content = text,
                Style = Get<Style>(style)
            };

            // Uses the given brush first, then the TextBrush resource, then white.
            var brush = iconBrush ?? Get<Brush>("TextBrush") ?? Brushes.White;
            var image = (ImageSource)_fontAwesomeImageSourceConverter.Convert(icon, typeof(ImageSource), brush, CultureInfo.CurrentCulture);

            // Unlike the bitmap overload, an icon image is always set.
            Telranor.Wpf.Button.SetImage(button, image);

            // remove the text by default from FontAwesome buttons        
            if (string.IsNullOrEmpty(text))
            {
                Telranor.Wpf.Button.SetTextVisibility(button, Visibility.Collapsed);
            }

            return button;
        }        
        
        public static Button CreateHelpButton()
        {
            // Passing null text makes CreateButton hide the text, leaving only the question-mark
            // image.
            var helpButton = CreateButton(null, "question_gray_64x64_96dpi.png");
            helpButton.Margin = new Thickness(5);
            return helpButton;
        }

        /// <summary>
        /// Returns null when there is no running Application, when the resource is missing, or when
        /// it is not a T.
        /// </summary>
        public static T Get<T>(string resourceName) where T : class
        {
            if (Application.Current == null)
            {
                return default(T);
            }
            return Application.Current.TryFindResource(resourceName) as T;
        }

        /// <summary> Convert angle from degrees to radians. </summary>
        public static double DegreesToRadians(double degrees)
        {
            // For example, 180 gives π and 90 gives π/2.
            double radians = Math.PI * degrees / 180.0;
            return radians;
        }
    }
}
