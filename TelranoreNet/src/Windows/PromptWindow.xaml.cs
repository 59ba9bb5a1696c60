/*
 * A dialog that shows a message, an optional selectable text, a spinner and up to four answer
 * buttons. Callers set its properties before showing it. Window_Loaded then applies the Yes/No
 * images and texts and the selectable text, and starts an optional auto-close timer. Each answer
 * button, or Escape for Cancel, sets its Was…Clicked flag, raises the matching event and closes
 * the window. The window can also close when keyboard focus leaves it or when the timer fires.
 * Closing stops the timer, and Closed reactivates the owner.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TextAlignment = System.Windows.TextAlignment;
using Button = Telranor.Wpf.Button;

namespace Telranor.eNet.Windows
{
    #region Documentation

    /// <summary>
    /// Generic prompt window for general messaging
    /// Relevant Data Members:
    /// Text, Image, ShowOkButton, ShowCancelButton, ShowSpinner, CloseOnDeactivation, CloseWindowAfterTimeInSeconds,
    /// WasOkButtonClicked, WasCancelButtonClicked
    ///
    /// Relevant Events:
    /// OkButtonClicked, CancelButtonClicked
    /// </summary>

    #endregion

    public partial class PromptWindow : Window
    {
        #region Events

        public event EventHandler OkButtonClicked;
        public event EventHandler CancelButtonClicked;
        public event EventHandler YesButtonClicked;
        public event EventHandler NoButtonClicked;
        #endregion
        
        #region Properties

        /// <summary>
        /// Reads and writes the text block directly, so it can be used any time after construction.
        /// </summary>
        public string Text
        {
            get { return _messageTextBlock.Text; }
            set { _messageTextBlock.Text = value; }
        }

        public string SelectableText { get; set; }

        public string Image { get; set; } = "/Resources/Buttons/HighResImages/info_gray_64x64.png";
        public string SplashImage { get; set; }

        public bool ShowOkButton { get; set; }

        public bool ShowCancelButton { get; set; }

        public bool ShowYesButton { get; set; }

        public bool ShowNoButton { get; set; }

        public TextAlignment MessageAlignment { get; set; } = TextAlignment.Center;

        public bool WasOkButtonClicked { get; set; }

        public bool WasCancelButtonClicked { get; set; }

        public bool WasYesButtonClicked { get; set; }

        public bool WasNoButtonClicked { get; set; }

        /// <summary>
        /// These paths point into the eNet assembly: Window_Loaded prepends "/eNet;component",
        /// turning "/Resources/x.png" into "/eNet;component/Resources/x.png". They are read only at
        /// load, so they must be set before the window loads.
        /// </summary>
        public string YesButtonImage { get; set; } = "/Resources/Buttons/HighResImages/ok_gray_64x64.png";
        public string NoButtonImage { get; set; } = "/Resources/Buttons/HighResImages/close_gray_64x64.png";

        /// <summary>
        /// Copied into the buttons only in Window_Loaded, so changing them afterwards has no
        /// effect.
        /// </summary>
        public string YesButtonText { get; set; } = "Yes";
        public string NoButtonText { get; set; } = "No";

        /// <summary>
        /// Backed by the spinner's Visibility. false collapses the spinner, so it takes no layout
        /// space.
        /// </summary>
        public bool ShowSpinner
        {
            get { return _spinner.Visibility == Visibility.Visible; }
            set { _spinner.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool CloseOnDeactivation { get; set; }
        public bool ActivateOwnerOnClose { get; set; } = true;

        /// <summary>
        /// Zero or less means the window never closes on its own. The value is read only in
        /// Window_Loaded.
        /// </summary>
        public int CloseWindowAfterTimeInSeconds { get; set; }

        public bool IsClosed { get { return _isClosed; } }

        #endregion

        /// <summary>
        /// Set during Closing so that focus leaving the window while it closes doesn't call Close
        /// again. WPF throws InvalidOperationException on a Close call made while the window is
        /// closing.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Starts true and stays so until Window_Loaded runs, so a window that was never shown
        /// reports IsClosed.
        /// </summary>
        private bool _isClosed = true;
        private DispatcherTimer _closeTimer;

        public PromptWindow()
        {
            InitializeComponent();
            DataContext = this;
            Icon = Globals.Settings.GetIcon();
            Closing += OnClosing;
            Closed += PromptWindow_Closed;

            PreviewLostKeyboardFocus += OnPreviewLostKeyboardFocus;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _isClosing = true;
            // Stops any pending auto-close so the timer can't call Close on a window that is
            // already closing.
            _closeTimer?.Stop();
        }

        private void PromptWindow_Closed(object sender, EventArgs e)
        {
            if (Owner != null && ActivateOwnerOnClose)
            {
                Owner.Activate();
            }
        }

        private void OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_isClosing)
            {
                return;
            }

            // Focus moving to another element inside this window is not treated as deactivation.
            // Only focus leaving the window, or going to null, can close it.
            var newFocus = e.NewFocus as DependencyObject;
            if (newFocus != null && GetWindow(newFocus) == this)
            {
                return;
            }

            if (CloseOnDeactivation)
            {
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Button.SetImage(_yesButton, new BitmapImage(new Uri("/eNet;component" + YesButtonImage, UriKind.Relative)));
            Button.SetImage(_noButton, new BitmapImage(new Uri("/eNet;component" + NoButtonImage, UriKind.Relative)));

            _yesButton.Content = YesButtonText;
            _noButton.Content = NoButtonText;

            if (!string.IsNullOrEmpty(SelectableText))
            {
                _selectableTextBox.Text = SelectableText;
                _selectableTextBox.Visibility = Visibility.Visible;
            }
            
            _isClosed = false;
            
            if (CloseWindowAfterTimeInSeconds > 0)
            {
                // The timer is created once and reused if Loaded fires again. Its interval is
                // reset from CloseWindowAfterTimeInSeconds each time.
                if (_closeTimer == null)
                {
                    _closeTimer = new DispatcherTimer();
                    _closeTimer.Tick += CloseTimerOnTick;
                }
                _closeTimer.Interval = TimeSpan.FromSeconds(CloseWindowAfterTimeInSeconds);
                _closeTimer.Start(); 
            }
        }

        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Every answer button follows this order: set its flag, raise its event, then close.
        /// Because the flag is set first, event handlers can already read it.
        /// </summary>
        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            WasOkButtonClicked = true;
            if (OkButtonClicked != null)
            {
                OkButtonClicked(this, EventArgs.Empty);
            }

            Close();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            OnCancelButtonClicked();
        }

        /// <summary>
        /// Shared by the Cancel button and the Escape key, so both set WasCancelButtonClicked and
        /// raise CancelButtonClicked.
        /// </summary>
        private void OnCancelButtonClicked()
        {
            WasCancelButtonClicked = true;
            if (CancelButtonClicked != null)
            {
                CancelButtonClicked(this, EventArgs.Empty);
            }

            Close();
        }

        private void _yesButton_Click(object sender, RoutedEventArgs e)
        {
            WasYesButtonClicked = true;
            if (YesButtonClicked != null)
            {
                YesButtonClicked(this, EventArgs.Empty);
            }

            Close();
        }

        private void _noButton_Click(object sender, RoutedEventArgs e)
        {
            WasNoButtonClicked = true;
            if (NoButtonClicked != null)
            {
                NoButtonClicked(this, EventArgs.Empty);
            }

            Close();
        }

        /// <summary>
        /// Only Escape is marked handled. Other keys return early unhandled, so the focused
        /// controls still receive them.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                OnCancelButtonClicked();
            }
            else
            {
                return;
            }

            e.Handled = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        /// <summary>
        /// Closing runs OnClosing, which stops this timer, so it calls Close only once.
        /// </summary>
        private void CloseTimerOnTick(object sender, EventArgs eventArgs)
        {
            Close();
        }
    }
}
