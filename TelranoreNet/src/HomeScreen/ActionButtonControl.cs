using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoTor.Config;
using Telranor.eNet.Workflow.Controls;
using NLog;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace Telranor.eNet.HomeScreen
{
    /// <summary>
    /// A home-screen button built from an ActionButton. Height and font size follow the general
    /// settings, including later changes raised through the settings events.
    /// </summary>
    public class ActionButtonControl : Button
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public ActionButton ActionButton { get; }

        public ActionButtonControl(ActionButton actionButton, string imageDirectoryPath)
        {
            ActionButton = actionButton;

            Style = Style = Helper.Get<Style>("HomeScreenButtonStyle");

            Height = Globals.Settings.General.HomeScreenButtonHeight;
            FontSize = Globals.Settings.General.HomeScreenFontSize;

            Globals.Settings.General.HomeScreenButtonHeightChanged += (height) => { Height = height; };
            Globals.Settings.General.HomeScreenFontSizeChanged += (fontSize) => { FontSize = fontSize; };

            // If the button has a background color, set it.
            if (actionButton.BackgroundColor.HasValue)
            {
                // BackgroundColor packs RGBA with red in the top byte and alpha in the low byte,
                // so the bytes are reordered for FromArgb. For example, 0xFF000080 gives r=255,
                // g=0, b=0, a=128: half-transparent red.
                var r =
                    (byte) ((actionButton.BackgroundColor & 0xff000000) >> 24);
                var g =
                    (byte) ((actionButton.BackgroundColor & 0x00ff0000) >> 16);
                var b =
                    (byte) ((actionButton.BackgroundColor & 0x0000ff00) >> 8);
                var a =
                    (byte) ((actionButton.BackgroundColor & 0x000000ff) >> 0);

                Background = new SolidColorBrush(Color.FromArgb(a, r, g, b));
                // A frozen brush is immutable and can be shared across threads.
                Background.Freeze();
            }

            // Set the image to be right-aligned.
            Telranor.Wpf.Button.SetImageColumn(this, 1);

            if (string.IsNullOrEmpty(actionButton.Text))
            {
                // If there is no text, center the image horizontally.
                Telranor.Wpf.Button.SetPanelHorizontalAlignment(this, HorizontalAlignment.Center);
            }
            else
            {
                // If there is text, show it and align the panel
                // to the left side of the button.
                Content = actionButton.Text.Replace("||", "\r\n");
                Telranor.Wpf.Button.SetPanelHorizontalAlignment(this, HorizontalAlignment.Left);
            }

            var imageSet = false;
            if (actionButton.ImageId != null)
            {
                // Does the image file exist?
                var imagePath =
                    $"{imageDirectoryPath}\\{actionButton.ImageId}.png";
                // A missing file or a failed load leaves imageSet false, which centres the text
                // and panel below.
                if (File.Exists(imagePath))
                {
                    try
                    {
                        // Set the image.
                        SetValue(Telranor.Wpf.Button.ImageProperty, LoadBitmapImage(imagePath));
                        imageSet = true;
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Error adding image: " + imagePath + "!");
                    }
                }
                // Align the text to the left side of the panel.
                Telranor.Wpf.Button.SetTextHorizontalAlignment(this, HorizontalAlignment.Left);
            }

            // Was the image not set?
            // Set the text horizontal alignment to the center of the button, so that the text
            // image are center aligned.
            if (!imageSet)
            {
                // This overrides the alignments set above. That includes the left text alignment
                // applied whenever ImageId is non-null, even if no image was loaded.
                Telranor.Wpf.Button.SetTextHorizontalAlignment(this, HorizontalAlignment.Center);
                Telranor.Wpf.Button.SetPanelHorizontalAlignment(this, HorizontalAlignment.Center);
            }
        }
        
        /// <summary>
        /// OnLoad reads the whole image during EndInit, so the stream can be closed right after.
        /// Without it, WPF would read lazily from the disposed stream and keep no copy of the file.
        /// </summary>
        private BitmapImage LoadBitmapImage(string imagePath)
        {
            var bitmap = new BitmapImage();
            using (var stream = File.OpenRead(imagePath))
            {
                bitmap.BeginInit();
                bitmap.StreamSource = stream;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
            }
            return bitmap;
        }
    }
}
