/*
 * Shows one message for reading in a WPF control and turns the user's actions on it into events
 * for the host. Setting Message fills in the priority, acknowledgement and tracking controls,
 * works out whether the call buttons show, and raises OnOpenedMessage. Reply, forward, resend,
 * acknowledge and delete each log the click and raise their own event. Closing is also just an
 * event that the host must act on. Delete first asks for confirmation and, if the password has
 * timed out, for a password. Attachments open through a popup and the assigned AttachmentManager,
 * and calls dial the device that the last call-button check cached.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Video.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telranor.eNet.Windows;
using NLog;

namespace Telranor.eNet.Messenger
{
    public partial class ReadMessageControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances; every click log line carries the message's TransactionId, or
        /// its Id when that is null.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept so a second Delete click brings the open prompt to the front instead of stacking
        /// another; a new prompt is built only once IsClosed is true.
        /// </summary>
        private PromptWindow _deleteMessagePrompt;
        private PasswordWindow _passwordWindow;
        /// <summary>
        /// Kept so a click on an attachment while the popup is open closes it rather than opening a
        /// second one.
        /// </summary>
        private AttachmentPopupWindow _attachmentPopupWindow;
        /// <summary>
        /// Set only through the write-only AttachmentManager property, and used without a null
        /// check when an attachment is opened, so the host must assign it first.
        /// </summary>
        private AttachmentManager _attachmentManager;

        /// <summary>
        /// Found by resource key in the constructor; StartBlinkingAcknowledge calls Begin and Stop
        /// on it without a null check, so the resource must exist.
        /// </summary>
        private readonly Storyboard _blinkingStoryboard;
        private Message _message;
        private readonly Telranor.eNet.Authorization.AuthService _authService;
        private readonly IVideoService _videoService;
        private readonly IMainWindow _mainWindow;
        private readonly DeviceService _deviceService;
        /// <summary>
        /// Written by GetDeviceToCall and read by DialSenderOrRecipient; null means there is no
        /// callable device.
        /// </summary>
        private Device _deviceToCall;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by Close; the control never hides itself, so the host decides what closing means.
        /// </summary>
        public event EventHandler OnCloseButtonClicked;
        public event MessageEventHandler OnAcknowledgeMessage;
        public event MessageEventHandler OnReplyToMessage;
        public event MessageEventHandler OnForwardMessage;
        public event MessageEventHandler OnResendMessage;
        public event MessageEventHandler OnDeleteMessage;
        /// <summary>
        /// Raised at the end of SetMessage, after every control reflects the new message.
        /// </summary>
        public event MessageEventHandler OnOpenedMessage;

        public AttachmentManager AttachmentManager { set { _attachmentManager = value; } }

        /// <summary>
        /// The setter needs a non-null value, because SetMessage reads message.Id straight away for
        /// logging.
        /// </summary>
        public Message Message
        {
            get { return _message; }
            set
            {
                // The state is stored before the change is announced, so bindings that react to
                // "Message" read the new value.
                SetMessage(value);
                NotifyPropertyChanged("Message");
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ReadMessageControl(AuthService authService, IVideoService videoService, IMainWindow mainWindow, DeviceService deviceService)
        {
            InitializeComponent();
            _authService = authService;
            _videoService = videoService;
            _mainWindow = mainWindow;
            _deviceService = deviceService;

            // XAML bindings resolve against this control, so Message and the other properties here
            // can be bound directly.
            DataContext = this;

            // Runs only here, so the settings that switch reply, forward and delete on or off are
            // read once per control instance.
            ShowEnabledButtons();

            _blinkingStoryboard = (Storyboard) TryFindResource("_blinkAnimation");

            // handledEventsToo is true because the ListBox marks mouse-down as handled while
            // selecting, and a normal handler would never see item clicks.
            _attachmentListBox.AddHandler(MouseDownEvent, new MouseButtonEventHandler(_attachmentListBox_MouseButtonDown), true);
        }

        private void ShowEnabledButtons()
        {
            _replyButton.Visibility = Globals.Settings.Misc.EnableReplyToMessageButton ? Visibility.Visible : Visibility.Collapsed;
            _forwardButton.Visibility = Globals.Settings.Misc.EnableForwardMessageButton ? Visibility.Visible : Visibility.Collapsed;
            _deleteMessageButton.Visibility = Globals.Settings.Misc.EnableDeleteMessageButton ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetMessage(Message message)
        {
            _logger.Info($"Opened read message window: message id: {message.Id}, transaction id: {message.TransactionId}");

            _message = message;

            _lowPriorityRadioButton.IsChecked = message.Priority == Priorities.Low;
            _mediumPriorityRadioButton.IsChecked = message.Priority == Priorities.Medium;
            _highPriorityRadioButton.IsChecked = message.Priority == Priorities.High;

            // The blinking is stopped first and restarted only for an unacknowledged incoming
            // message. So after an unacknowledged message, loading an acknowledged or outgoing one
            // leaves the animation stopped.
            _acknowledgedCheckBox.IsChecked = (message.Acknowledged.State == Flag.States.Set);
            _acknowledgedCheckBox.Content = "Acknowledged";
            StartBlinkingAcknowledge(false);
            if ((message.Direction == Directions.Incoming) && (message.Acknowledged.State != Flag.States.Set))
            {
                _acknowledgedCheckBox.Content = "Acknowledge";
                StartBlinkingAcknowledge(true);
            }

            // An outgoing message can never be acknowledged here; an incoming one can be
            // acknowledged only until its flag is Set.
            if (message.Direction == Directions.Outgoing)
            {
                _acknowledgedCheckBox.IsEnabled = false;
            }
            else
            {
                _acknowledgedCheckBox.IsEnabled = (message.Acknowledged.State != Flag.States.Set);
            }

            _trackingCheckBox.IsChecked = message.IsTracking;

            // Also refreshes _deviceToCall, which the call buttons depend on.
            ShowCallButtons();

            OnOpenedMessage?.Invoke(message);
        }

        private void StartBlinkingAcknowledge(bool blink)
        {
            if (blink)
            {
                _blinkingStoryboard.Begin();
            }
            else
            {
                _blinkingStoryboard.Stop();
            }
        }

        /// <summary>
        /// Clicks on the grid can only check the box, never uncheck it. The event is always marked
        /// handled so the checkbox never toggles itself, even when disabled or already checked.
        /// </summary>
        private void _acknowledgedGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_acknowledgedCheckBox.IsEnabled)
            {
                if (_acknowledgedCheckBox.IsChecked != true)
                {
                    _acknowledgedCheckBox.IsChecked = true;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Also fires when SetMessage checks the box for a message that is already acknowledged;
        /// the flag test below stops OnAcknowledgeMessage from being raised again in that case.
        /// </summary>
        private void _acknowledgedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _logger.Info("'Acknowledged' checkbox checked inside Read Message window ({0})", Message?.TransactionId ?? Message?.Id);

            _acknowledgedCheckBox.IsEnabled = false;

            StartBlinkingAcknowledge(false);

            if (_message.Acknowledged.State != Flag.States.Set)
            {
                OnAcknowledgeMessage?.Invoke(_message);
            }
        }

        /// <summary>
        /// Reply and forward close before raising their event, while resend and delete raise their
        /// event before closing.
        /// </summary>
        private void _replyButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Reply' button");

            Close();

            OnReplyToMessage?.Invoke(_message);
        }

        private void LogClick(string objectName)
        {
            _logger.Info("{0} clicked inside Read Message window ({1})", objectName, Message?.TransactionId ?? Message?.Id);
        }

        private void _forwardButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Forward' button");

            Close();

            OnForwardMessage?.Invoke(_message);
        }

        private void _sendButton_Click(object sender, RoutedEventArgs e)
        {
            // Logged as 'Retry', the label this button carries for resending.
            LogClick("'Retry' button");

            OnResendMessage?.Invoke(_message);

            Close();
        }

        private void _deleteMessageButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Delete' button");

            ShowDeleteMessagePrompt();
        }

        private void _closeButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Close' button");

            Close();
        }

        private void _showDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDetails(true);
        }

        private void _hideDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDetails(false);
        }

        /// <summary>
        /// The Sent and Received pairs are switched together, and in each pair only one of Show and
        /// Hide is visible. When showing, the ID panels appear only if left Ctrl is held at that
        /// moment. For example, a Ctrl+click on Show reveals both the transaction ID and the
        /// message ID.
        /// </summary>
        private void ShowDetails(bool show)
        {
            _hideDetailsSentButton.Visibility = (show ? Visibility.Visible : Visibility.Collapsed);
            _showDetailsSentButton.Visibility = (show ? Visibility.Collapsed : Visibility.Visible);
            _hideDetailsReceivedButton.Visibility = (show ? Visibility.Visible : Visibility.Collapsed);
            _showDetailsReceivedButton.Visibility = (show ? Visibility.Collapsed : Visibility.Visible);
            _detailsDockPanel.Visibility = (show ? Visibility.Visible : Visibility.Collapsed);

            if (show)
            {
                bool leftControlPressed = false;
                if (Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    leftControlPressed = true;
                }

                _transactionIdStackPanel.Visibility = (leftControlPressed ? Visibility.Visible : Visibility.Collapsed);
                _messageIdStackPanel.Visibility = (leftControlPressed ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        private void Close()
        {
            OnCloseButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        private void _attachmentListBox_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = GetClickedItem(e.OriginalSource);
            if (item != null)
            {
                LogClick("Attachment");

                // The position relative to this control is turned into screen coordinates and then
                // passed through Utilities.Dpi.Scale before being used as the popup's position.
                Point clickPoint = Utilities.Dpi.Scale(PointToScreen(e.GetPosition(this)));

                ShowAttachmentPopup(clickPoint);
            }

        }

        /// <summary>
        /// Clearing the selection means the next click on an item selects it again, and the popup's
        /// Open handler reads that selection.
        /// </summary>
        private void _attachmentListBox_LostFocus(object sender, RoutedEventArgs e)
        {
            _attachmentListBox.SelectedItems.Clear();
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element. It stops at the first ListBoxItem or
        /// at the ListBox itself, so a click on empty list space or the scrollbar returns null and
        /// opens no popup.
        /// </summary>
        private ListBoxItem GetClickedItem(object originalSource)
        {
            DependencyObject parent = (DependencyObject)originalSource;

            while (parent != null && !(parent is ListBoxItem) && !(parent is ListBox))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent != null && parent is ListBoxItem)
            {
                return parent as ListBoxItem;
            }

            return null;
        }

        /// <summary>
        /// Works as a toggle: the first item click opens the popup at the click point, the next
        /// click anywhere on an item closes it, and a third opens it again at the new point.
        /// </summary>
        private void ShowAttachmentPopup(Point clickPoint)
        {
            if (_attachmentPopupWindow == null || _attachmentPopupWindow.IsClosed)
            {
                _attachmentPopupWindow = new AttachmentPopupWindow(false);
                _attachmentPopupWindow.Owner = Window.GetWindow(this);
                _attachmentPopupWindow.Position = clickPoint;
                _attachmentPopupWindow.OnOpenButtonClicked += _attachmentPopupWindow_OnOpenButtonClicked;
                _attachmentPopupWindow.Show();
            }
            else
            {
                _attachmentPopupWindow.Close();
            }
        }

        private void _attachmentPopupWindow_OnOpenButtonClicked(object sender, EventArgs e)
        {
            // The popup is closed before the attachment opens. The attachment is taken from the
            // ListBox's current selection, made by the mouse-down that opened the popup.
            _attachmentPopupWindow.Close();

            Attachment attachment = (Attachment)_attachmentListBox.SelectedItem;

            OpenAttachment(attachment);
        }

        private void OpenAttachment(Attachment attachment)
        {
            _attachmentManager.OpenAttachment(attachment);
        }

        private void ShowDeleteMessagePrompt()
        {
            if (_deleteMessagePrompt == null || _deleteMessagePrompt.IsClosed)
            {
                _deleteMessagePrompt = new PromptWindow();
                _deleteMessagePrompt.Owner = Window.GetWindow(this);
                _deleteMessagePrompt.Title = "Delete Message";
                _deleteMessagePrompt.Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png";
                _deleteMessagePrompt.Text = "Are you sure you want to delete this message?";
                _deleteMessagePrompt.ShowYesButton = true;
                _deleteMessagePrompt.ShowNoButton = true;
                _deleteMessagePrompt.YesButtonClicked += _deleteMessagePrompt_YesButtonClicked;
                _deleteMessagePrompt.Show();
            }
            else
            {
                _deleteMessagePrompt.Activate();
            }
        }

        /// <summary>
        /// When the password has timed out, deleting waits for the password window; otherwise the
        /// message is deleted straight away.
        /// </summary>
        private void _deleteMessagePrompt_YesButtonClicked(object sender, EventArgs e)
        {
            if (Globals.PasswordManager.IsPasswordTimedOut)
            {
                ShowPasswordWindow();
            }
            else
            {
                DeleteMessage();
            }
        }

        private void ShowPasswordWindow()
        {
            if (_passwordWindow == null || _passwordWindow.IsClosed)
            {
                _passwordWindow = new PasswordWindow();
                _passwordWindow.Owner = Window.GetWindow(this);
                _passwordWindow.OnAuthorized += _passwordWindow_OnAuthorized;
                _passwordWindow.Show();
            }
            else
            {
                _passwordWindow.Activate();
            }
        }

        private void _passwordWindow_OnAuthorized(PasswordManager.AuthorizationLevels level)
        {
            // Any level other than NotAuthorized is enough to delete; a failed or cancelled
            // authorization does nothing.
            if (level != PasswordManager.AuthorizationLevels.NotAuthorized)
            {
                DeleteMessage();
            }
        }

        private void DeleteMessage()
        {
            OnDeleteMessage?.Invoke(_message);

            Close();
        }

        private void _trackingGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the checkbox and the log change here; no event tells the host that tracking was
            // toggled.
            _trackingCheckBox.IsChecked = !_trackingCheckBox.IsChecked;

            _logger.Info("'Tracking' checkbox {0} inside Read Message window ({1})", _trackingCheckBox.IsChecked == true ? "checked" : "unchecked", Message?.TransactionId ?? Message?.Id);
        }

        private void ShowCallButtons()
        {
            // If the logged-in device cannot use SIP, the call buttons keep their current
            // visibility and _deviceToCall is not refreshed.
            if (!_authService.LoggedInStandardOrParentAccount.Device.IsSipEnabled)
            {
                return;
            }

            // A null device counts as not callable, so both buttons are hidden.
            bool callButtonsEnabled = GetDeviceToCall()?.IsSipEnabled ?? false;

            if (callButtonsEnabled)
            {
                _videoCallButton.Visibility = Visibility.Visible;
                _audioCallButton.Visibility = Visibility.Visible;
            }
            else
            {
                _videoCallButton.Visibility = Visibility.Collapsed;
                _audioCallButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Picks the other party: the recipient of an outgoing message or the sender of an incoming
        /// one. Any other direction returns null without touching _deviceToCall. The logged-in
        /// device itself and custom devices are cleared to null. For example, an incoming message
        /// from device 7, read while logged in as device 7, gives null and hides the buttons.
        /// </summary>
        private Device GetDeviceToCall()
        {
            int deviceId;
            if (_message?.Direction == Directions.Outgoing)
            {
                deviceId = _message.Recipient.Id;
            }
            else if (_message?.Direction == Directions.Incoming)
            {
                deviceId = _message.Sender.Id;
            }
            else
            {
                return null;
            }

            _deviceToCall = _deviceService.GetDeviceById(deviceId);

            if ((_deviceToCall?.Id == _authService.LoggedInStandardOrParentAccount.Device.Id) || (_deviceToCall?.IsCustom ?? false))
            {
                _deviceToCall = null;
            }

            return _deviceToCall;
        }

        private void _videoCallButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Video Call' button");

            DialSenderOrRecipient(false);
        }

        private void _audioCallButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Audio Call' button");

            DialSenderOrRecipient(true);
        }

        private void DialSenderOrRecipient(bool isAudioOnlyCall)
        {
            if (_deviceToCall == null)
            {
                return;
            }

            // The main window switches to the VideoCall tab before dialing, with a reason that
            // tells audio and video requests apart.
            _mainWindow.SelectTab(TabPages.VideoCall, isAudioOnlyCall ? SelectTabReason.ReadMessageAudioCall : SelectTabReason.ReadMessageVideoCall);

            // The window hosting this control is minimized so the call view is not covered by it.
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }

            // Dials a single contact built from the cached device; only name, alias and device ID
            // are filled in, and the SIP address, phone and email are passed as null.
            _videoService.Dial(new List<Video.Contacts.Contact>() { new Video.Contacts.Contact() { Name = _deviceToCall.Name, DisplayName = _deviceToCall.Alias, SipAddress = null, PhoneNumber = null, EmailAddress = null, DeviceId = _deviceToCall.Id } }, isAudioOnlyCall, null);
        }

        private void AddDummyAttachments()
        {
            _attachmentListBox.ItemsSource = null;
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test1.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test2.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\TestVideo.avi", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test3.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test4.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\Carepoint.png", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test1.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test2.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\TestVideo.avi", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test3.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\test4.txt", false));
            _attachmentListBox.Items.Add(new Attachment("C:\\Test\\Carepoint.png", false));
        }
    }
}
