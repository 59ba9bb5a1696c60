/*
 * Visual for a map marker: a caption text box and an image. The control's own size is used to
 * place the marker so that its bottom center sits on the coordinate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace Telranor.eNet.Tracking
{
    /// <summary>
    /// Interaction logic for MarkerControl.xaml
    /// </summary>
    public partial class MarkerControl : UserControl
    {
        private readonly GMapMarker _gmapMarker;
        private string _imageName;
        public string Caption
        {
            get => _captionTextBox.Text;
            set => _captionTextBox.Text = value;
        }

        public string Image
        {
            get => _imageName;
            set
            {
                _imageName = value;
                // Loads the image as a resource from the eNet assembly; Marker passes paths of the
                // form Resources/Images/name.
                _image.Source = new BitmapImage(new Uri($"pack://application:,,,/eNet;component/{_imageName}"));
            }
        }

        public MarkerControl(GMapMarker gmapMarker)
        {
            InitializeComponent();
            _gmapMarker = gmapMarker;
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Freezing the loaded image makes it unmodifiable and lets WPF share it across
            // threads; the check skips sources that can't be frozen.
            if (_image.Source.CanFreeze)
            {
                _image.Source.Freeze();
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Shifts the marker left by half the width and up by the full height; e.g. a 40×60
            // control gets offset (-20, -60).
            _gmapMarker.Offset = new Point(-e.NewSize.Width/2, -e.NewSize.Height);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
