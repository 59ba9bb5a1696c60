/*
 * Builds an outgoing message in a WPF user control. It keeps observable lists of recipients and
 * attachments alongside the subject, body, priority and flag controls, and on Send turns a
 * snapshot of them into Message objects via MessageBuilder, which it hands to the host through
 * OnSendMessages. SetMessage can prefill everything from a MessageInfo whose Screens list
 * ExecuteNextScreen runs one step at a time: on load, after SetDestinations and after
 * AttachmentManager reports all attachments processed through the IAttachmentCallback members.
 * When the list runs out, it sends unless the last step was Send. Form templates open in a
 * separate viewer process, and a background worker then brings its window forward. Monitor-data
 * menus fetch readings, merge vitals text into the body around a dashed separator and attach the
 * related reports.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Windows;
using System.Windows.Input;
using Telranor.eNet.Authorization;
using VelnoTor;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Telranor.eNet.Tracking;
using Telranor.eNet.HomeScreen;
using NLog;
using System.Diagnostics;
using Telranor.eNet.Telemetry;
using Telranor.eNet.Telemetry.Lifenet;
using VelnoTor.Lifenet;
using Telranor.eNet.Telemetry.Ralberen;
using Telranor.eNet.Telemetry.Ralberen.Control;
using System.Threading.Tasks;
using RALBEREN.EvmeFen.Transfer;
using static Telranor.eNet.Messenger.CreateMessageControl;
using Telranor.eNet.Telemetry.Zentevik;
using VelnoTor.Zentevik;
using Telranor.Utilities;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using Config = VelnoTor.Config;
using QuickMessageScreen = VelnoTor.Config.QuickMessageScreen;

namespace Telranor.eNet.Messenger
{
    public partial class CreateMessageControl : UserControl, IAttachmentCallback
    {
        #region Fields

        /// <summary>
        /// Shared by every instance; LogClick adds the instance Guid to each line so entries from
        /// several open message windows can be told apart.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds only attachments that AttachmentManager reported as processed successfully (added
        /// in OnProcessedAttachment); the popup's Remove action deletes from it and CreateMessages
        /// copies it into the outgoing message.
        /// </summary>
        private ObservableCollection<Attachment> _attachments = new ObservableCollection<Attachment>();
        /// <summary>
        /// Recipients shown in the To area; SetMessage and SetDestinations replace it wholesale,
        /// ShowDestinationWindow copies it out for the picker, and CreateMessages copies it into
        /// each send.
        /// </summary>
        private ObservableCollection<Device> _destinations = new ObservableCollection<Device>();
        private readonly AuthService _authService;
        private readonly ITrackingService _trackingService;
        private readonly HomeScreenService _homeScreenService;
        private readonly LifenetService _lifenetService;
        private readonly ZentevikService _zentevikService;
        private readonly RalberenService _ralberenService;
        private readonly ServerSettingsService _serverSettingsService;
        /// <summary>
        /// A new worker is created each time the loading prompt closes or its OK is pressed; it
        /// runs ShowFormWorkerDoWork off the UI thread.
        /// </summary>
        private BackgroundWorker _showFormWorker = null;
        private PromptWindow _loadingFormPrompt = null;
        /// <summary>
        /// Viewer process most recently started by OpenFormViewer; the background worker looks it
        /// up by Id to find its main window.
        /// </summary>
        private Process _process = null;
        /// <summary>
        /// Upper bound on how long the worker polls for the viewer's window title; at 100 ms per
        /// poll that is about 300 polls.
        /// </summary>
        private const int WAIT_FORM_VIEWER_AFTER_POPUP_CLOSE_MS = 30000;
        private DeviceService _deviceService = null;
        /// <summary>
        /// Each popup field below holds at most one open window: the Show methods create a new one
        /// only when the field is null or IsClosed, and otherwise activate or close the existing
        /// one.
        /// </summary>
        private PromptWindow _noDestinationsPrompt = null;
        private AttachmentPopupWindow _attachmentPopupWindow = null;
        private MessageInfo _messageInfo = null;
        private QuickTextMenuWindow _quickTextMenuWindow = null;
        /// <summary>
        /// Index into _messageInfo.Screens of the next step ExecuteNextScreen will run; it only
        /// grows, and SetMessage does not reset it.
        /// </summary>
        private int _nextScreenIndexToExecute = 0;
        private MenuItemsWindow _formTemplateMenuItemsWindow = null;
        private LifenetMenuWindow _lifenetMenuWindow = null;
        private ZentevikMenuWindow _zentevikMenuWindow = null;
        private RalberenMenuWindow _ralberenMenuWindow = null;

        #endregion

        #region Construction

        /// <summary>
        /// Expects authService to have a logged-in account with a Device, since IsHospital is read
        /// without null checks; the other services drive the visibility rules below and the menus
        /// opened later.
        /// </summary>
        public CreateMessageControl(AuthService authService, ITrackingService trackingService, HomeScreenService homeScreenService, LifenetService lifenetService, ZentevikService zentevikService, RalberenService ralberenService, ServerSettingsService serverSettingsService)
        {
            InitializeComponent();
            // Making the control its own DataContext lets markup bindings resolve against this
            // instance.
            DataContext = this;
            _authService = authService;
            _trackingService = trackingService;
            _homeScreenService = homeScreenService;
            _lifenetService = lifenetService;
            _zentevikService = zentevikService;
            _ralberenService = ralberenService;
            _serverSettingsService = serverSettingsService;
            // A fresh identifier per control, used in log lines and passed to the form viewer as
            // reference_id.
            Guid = System.Guid.NewGuid().ToString();
            // With handledEventsToo the handler still runs after the list box or its items have
            // marked the mouse-down as handled, which a plain subscription would miss.
            _attachmentListBox.AddHandler(MouseDownEvent, new MouseButtonEventHandler(_attachmentListBox_MouseButtonDown), handledEventsToo: true);
            Unloaded += CreateMessageControl_Unloaded;
            // Hospital devices never see the tracking option; SetMessage follows the same rule
            // when it copies IsTrackingEnabled.
            if (authService.LoggedInStandardOrParentAccount.Device.IsHospital)
            {
                _trackingCheckBox.Visibility = Visibility.Collapsed;
            }
            // Visible only when at least one local form template exists; a null service or list
            // counts as zero.
            _formTemplateButton.Visibility = (homeScreenService?.LocalFormTemplates?.Count ?? 0) > 0 ? Visibility.Visible : Visibility.Collapsed;
            _monitorDataButton.Visibility = lifenetService?.LifenetAccountId != null ? Visibility.Visible : Visibility.Collapsed;
            // These buttons follow server feature switches; UpdateAttachmentAvailability can later
            // make any of them visible for a prefilled message's screens, but it never hides one.
            _attachButton.Visibility = _serverSettingsService.EnableDeviceStorageFileAttachments ? Visibility.Visible : Visibility.Collapsed;
            _attachVideoButton.Visibility = _serverSettingsService.EnableVideoAttachments ? Visibility.Visible : Visibility.Collapsed;
            _attachImageButton.Visibility = _serverSettingsService.EnablePhotoAttachments ? Visibility.Visible : Visibility.Collapsed;
            _attachAudioButton.Visibility = _serverSettingsService.EnableAudioAttachments ? Visibility.Visible : Visibility.Collapsed;
            // The form-template and monitor-data buttons are assigned again here from server
            // switches, so after construction these values decide their visibility, not the
            // template-count and account checks above.
            _formTemplateButton.Visibility = _serverSettingsService.EnableFormAttachments ? Visibility.Visible : Visibility.Collapsed;
            _monitorDataButton.Visibility = _serverSettingsService.EnableMonitorDataAttachments ? Visibility.Visible : Visibility.Collapsed;
        }

      

        /// <summary>
        /// Passes false when the control leaves the visual tree; OnSendButtonClicked passes true
        /// when Send is pressed while attachments are still processing.
        /// </summary>
        private void CreateMessageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AttachmentManager.ShowProcessingAttachmentsPrompt(this, false);
        }

        /// <summary>
        /// Focuses an input, then runs the first prefilled screen if SetMessage supplied any; this
        /// is async void because it is an event handler.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FocusOnProperTextField();
            await ExecuteNextScreen();
        }

        /// <summary>
        /// An empty subject gets the caret first; once a subject exists, typing starts in the body.
        /// </summary>
        private void FocusOnProperTextField()
        {
            if (string.IsNullOrEmpty(_subjectTextBox.Text))
            {
                _subjectTextBox.Focus();
            }
            else
            {
                _bodyTextBox.Focus();
            }
        }
        #endregion

        #region Accessors

        public ObservableCollection<Attachment> Attachments
        {
            get { return _attachments; }
        }

        public ObservableCollection<Device> Destinations
        {
            get { return _destinations; }
        }

        /// <summary>
        /// Must be assigned before SetMessage, AppendAttachments, sending or any attach button is
        /// used, since all of them call it without a null check.
        /// </summary>
        public AttachmentManager AttachmentManager { get; set; }

        public DeviceService DeviceService
        {
            set { _deviceService = value; }
        }

        public string Guid { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the form from messageInfo and keeps it in _messageInfo, which remains the source
        /// of AutoSend and Screens. Attachments are not listed here directly: each goes to
        /// AttachmentManager.ProcessAttachment and reaches _attachments only later, through
        /// OnProcessedAttachment, when it succeeds. The screen list is scanned only to reveal the
        /// buttons those screens need.
        /// </summary>
        public void SetMessage(MessageInfo messageInfo) 
        {
            _messageInfo = messageInfo;
            _destinations.Clear();
            foreach (Device destination in messageInfo.Recipients)
            {
                // Null entries in Recipients are dropped, so this path never puts null into
                // Destinations.
                if (destination != null)
                {
                    _destinations.Add(destination);
                }
            }
            _attachments.Clear();
            foreach (Attachment attachment in messageInfo.Attachments)
            {
                AttachmentManager.ProcessAttachment(this, attachment, messageInfo.DeleteAttachmentSource);
            }
            _subjectTextBox.Text = messageInfo.Subject;
            _bodyTextBox.Text = messageInfo.Body;
            // For Low, Medium or High exactly one radio button ends up checked; for any other
            // priority all three are cleared, and GetPriority then returns Undefined.
            _lowPriorityRadioButton.IsChecked = messageInfo.Priority == Priorities.Low;
            _mediumPriorityRadioButton.IsChecked = messageInfo.Priority == Priorities.Medium;
            _highPriorityRadioButton.IsChecked = messageInfo.Priority == Priorities.High;
            if (!_authService.LoggedInStandardOrParentAccount.Device.IsHospital)
            {
                _trackingCheckBox.IsChecked = messageInfo.IsTrackingEnabled;
            }
            _requestingAcknowledgeCheckBox.IsChecked = messageInfo.IsRequestingAcknowledge;
            FocusOnProperTextField();
            // With Screens null no extra button is revealed, and ExecuteNextScreen later does
            // nothing.
            if (messageInfo.Screens != null)
            {
                foreach (QuickMessageScreen screen in messageInfo.Screens)
                {
                    UpdateAttachmentAvailability(screen.Type);
                }
            }
        }

        /// <summary>
        /// Only ever sets Visible, so a screen type can reveal a button that the server switches
        /// collapsed; types without a case, such as Destination, Send or NoSend, change nothing.
        /// </summary>
        private void UpdateAttachmentAvailability(Config.QuickMessageScreenType type)
        {
            switch (type)
            {
                case Config.QuickMessageScreenType.Attach:
                case Config.QuickMessageScreenType.AttachFile:
                    {
                        _attachButton.Visibility = Visibility.Visible;
                        break;
                    }
                case Config.QuickMessageScreenType.AttachAudio:
                    {
                        _attachAudioButton.Visibility = Visibility.Visible;
                        break;
                    }
                case Config.QuickMessageScreenType.AttachVideo:
                    {
                        _attachVideoButton.Visibility = Visibility.Visible;
                        break;
                    }
                case Config.QuickMessageScreenType.AttachCamera:
                case Config.QuickMessageScreenType.AttachPicture:
                    {
                        _attachImageButton.Visibility = Visibility.Visible;
                        break;
                    }
                case Config.QuickMessageScreenType.Form:
                    {
                        _formTemplateButton.Visibility = Visibility.Visible;
                        break;
                    }
                case Config.QuickMessageScreenType.MonitorData:
                    {
                        _monitorDataButton.Visibility = Visibility.Visible;
                        break;
                    }
            }
        }

        /// <summary>
        /// Unlike SetMessage, this keeps the current recipients, text and attachments and only
        /// queues the new attachments for processing.
        /// </summary>
        public void AppendAttachments(MessageInfo messageInfo)
        {
            foreach (Attachment attachment in messageInfo.Attachments)
            {
                AttachmentManager.ProcessAttachment(this, attachment, messageInfo.DeleteAttachmentSource);
            }
        }

        /// <summary>
        /// Replaces the recipients with the given list and then advances the screen sequence, so
        /// setting destinations moves a pending prefilled sequence one step on.
        /// </summary>
        public async void SetDestinations(List<Device> destinations)
        {
            _destinations.Clear();
            foreach(Device destination in destinations) {
                _destinations.Add(destination);
            }
            await ExecuteNextScreen();
        }

        private async void _sendButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Send' button");
            await OnSendButtonClicked();
        }

        /// <summary>
        /// Every click log line includes this control's Guid.
        /// </summary>
        private void LogClick(string objectName)
        {
            _logger.Info($"{objectName} clicked inside Create Message window ({Guid})");
        }

        /// <summary>
        /// Checks run in this order: no recipients shows an error prompt, attachments still
        /// processing shows the processing prompt, and only when both pass are messages built and
        /// handed on. A message is never built with zero destinations.
        /// </summary>
        public async Task OnSendButtonClicked()
        {
            if (Destinations.Count == 0)
            {
                ShowNoDestinationsPrompt();
            }
            else if (AttachmentManager.IsProcessingAttachments(this))
            {
                AttachmentManager.ShowProcessingAttachmentsPrompt(this, true);
            }
            else
            {
                await SendMessages();
            }
        }

        /// <summary>
        /// Reuses one open prompt, so a second attempt while it is open brings the existing prompt
        /// to the front instead of stacking another window.
        /// </summary>
        private void ShowNoDestinationsPrompt()
        {
            if (_noDestinationsPrompt == null || _noDestinationsPrompt.IsClosed)
            {
                _noDestinationsPrompt = new PromptWindow()
                {
                    Owner = Window.GetWindow(this),
                    Title = "Error",
                    Image = "/Resources/Buttons/GradientImages/cross_red_32x32.png",
                    Text = "No destinations selected!",
                    ShowOkButton = true,
                };
                _noDestinationsPrompt.Show();
            }
            else
            {
                _noDestinationsPrompt.Activate();
            }
        }

        /// <summary>
        /// The host receives the built messages, the MessageInfo stored by SetMessage (null if none
        /// was set) and the owning window when it is a CreateMessageWindow, otherwise null.
        /// </summary>
        private async Task SendMessages()
        {
            List<Message> messages = await CreateMessages();
            OnSendMessages?.Invoke(messages, _messageInfo, Window.GetWindow(this) as CreateMessageWindow);
        }
        
        /// <summary>
        /// Builds a fresh MessageInfo from the current controls rather than reusing _messageInfo,
        /// so edits made after SetMessage are what get sent; unchecked and indeterminate check
        /// boxes both count as false. MessageBuilder then turns it into the list of Message
        /// objects, using the tracking service.
        /// </summary>
        private async Task<List<Message>> CreateMessages()
        {
            MessageInfo messageInfo = new MessageInfo()
            {
                Sender = _authService.LoggedInStandardOrParentAccount.Device,
                Subject = _subjectTextBox.Text,
                Body = _bodyTextBox.Text,
                IsRequestingAcknowledge = _requestingAcknowledgeCheckBox.IsChecked == true,
                Priority = GetPriority(),
                IsTrackingEnabled = _trackingCheckBox.IsChecked == true,
            };
            // ToList takes snapshots of the observable collections, so later edits in the window
            // do not change the lists handed to MessageBuilder.
            messageInfo.Recipients.AddRange(Destinations.ToList());
            messageInfo.Attachments.AddRange(_attachments.ToList());
            MessageBuilder messageBuilder = new MessageBuilder(_trackingService);
            return await messageBuilder.CreateMessages(messageInfo);
        }

        /// <summary>
        /// Toggles from the grid so the whole row is clickable; setting Handled stops the routed
        /// press from going further, so the state flips once per press.
        /// </summary>
        private void _requestAcknowledgeGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _requestingAcknowledgeCheckBox.IsChecked = !_requestingAcknowledgeCheckBox.IsChecked;
            _logger.Info($"'Requesting Acknowledge' checkbox {(_requestingAcknowledgeCheckBox.IsChecked == true ? "checked" : "unchecked")} inside Create Message window ({Guid})");
            e.Handled = true;
        }

        private void _lowPriorityRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            LogClick("'Low' priority radio button");
        }

        private void _mediumPriorityRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            LogClick("'Medium' priority radio button");
        }

        private void _highPriorityRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            LogClick("'High' priority radio button");
        }

        /// <summary>
        /// Tested in Low, Medium, High order, so Low wins if more than one were checked; with none
        /// checked the result is Undefined.
        /// </summary>
        private Priorities GetPriority()
        {
            if (_lowPriorityRadioButton.IsChecked.Value)
            {
                return Priorities.Low;
            }
            if (_mediumPriorityRadioButton.IsChecked.Value)
            {
                return Priorities.Medium;
            }
            if (_highPriorityRadioButton.IsChecked.Value)
            {
                return Priorities.High;
            }
            return Priorities.Undefined;
        }

        /// <summary>
        /// The control closes nothing itself; whoever handles OnCloseButtonClicked decides what
        /// happens.
        /// </summary>
        private void _closeButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Close' button");
            OnCloseButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the list boxes' HasItems rather than the collections, so it reflects what is on
        /// screen. Any text, recipient or attachment counts as dirty; for example, an empty subject
        /// with body "x" returns true.
        /// </summary>
        public bool IsDirty()
        {
            if (string.IsNullOrEmpty(_subjectTextBox.Text) && string.IsNullOrEmpty(_bodyTextBox.Text) && !_destinationListBox.HasItems && !_attachmentListBox.HasItems)
            {
                return false;
            }
            return true;
        }

        private void _toLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LogClick("'To' label");
            ShowDestinationWindow();
        }

        /// <summary>
        /// Compares exact runtime types, so only presses whose original source is precisely a
        /// ScrollViewer, TextBlock or Image open the picker; presses on other element types in the
        /// list are ignored.
        /// </summary>
        private void _destinationListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            dynamic originalSource = e.OriginalSource;
            if (originalSource.GetType().Equals(typeof(ScrollViewer)) || originalSource.GetType().Equals(typeof(TextBlock)) || originalSource.GetType().Equals(typeof(Image)))
            {
                LogClick("Destinations area");
                ShowDestinationWindow();
            }
        }

        /// <summary>
        /// Opens the popup only when the press lands inside a ListBoxItem, so empty space in the
        /// list does nothing; the position is the press converted to screen coordinates and passed
        /// through Scale.
        /// </summary>
        private void _attachmentListBox_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem clickedItem = GetClickedItem(e.OriginalSource);
            if (clickedItem != null)
            {
                LogClick("Attachment area");
                Point clickPoint = this.PointToScreen(e.GetPosition(this)).Scale();
                ShowAttachmentPopup(clickPoint);
            }
        }

        /// <summary>
        /// Walks up the visual tree from the pressed element and stops at the first ListBoxItem or
        /// ListBox; reaching the ListBox first means the press was outside every item, so null is
        /// returned.
        /// </summary>
        private ListBoxItem GetClickedItem(object originalSource)
        {
            DependencyObject s = (DependencyObject)originalSource;
            while (s != null && !(s is ListBoxItem) && !(s is ListBox))
            {
                s = VisualTreeHelper.GetParent(s);
            }
            if (s != null && s is ListBoxItem)
            {
                return s as ListBoxItem;
            }
            return null;
        }

        /// <summary>
        /// Works as a toggle: pressing an item while the popup is open closes it instead of opening
        /// a second one.
        /// </summary>
        private void ShowAttachmentPopup(Point clickPoint)
        {
            if (_attachmentPopupWindow == null || _attachmentPopupWindow.IsClosed)
            {
                _attachmentPopupWindow = new AttachmentPopupWindow()
                {
                    Owner = Window.GetWindow(this),
                    Position = clickPoint,
                };
                _attachmentPopupWindow.OnOpenButtonClicked += _attachmentPopupWindow_OnOpenButtonClicked;
                _attachmentPopupWindow.OnRemoveButtonClicked += _attachmentPopupWindow_OnRemoveButtonClicked;
                // When the popup closes, focus goes back to the window that owns it.
                _attachmentPopupWindow.Closing += delegate (object sender, CancelEventArgs args)
                {
                    _attachmentPopupWindow?.Owner?.Activate();
                };
                _attachmentPopupWindow.Show();
            }
            else
            {
                _attachmentPopupWindow.Close();
            }
        }

        /// <summary>
        /// Acts on the list box's SelectedItem at the moment the button is pressed, not on a stored
        /// item.
        /// </summary>
        private void _attachmentPopupWindow_OnOpenButtonClicked(object sender, EventArgs e)
        {
            _attachmentPopupWindow.Close();
            Attachment attachment = (Attachment)_attachmentListBox.SelectedItem;
            AttachmentManager.OpenAttachment(attachment);
        }

        /// <summary>
        /// Removes every selected attachment; the selection is copied with ToList first so the loop
        /// does not enumerate SelectedItems while items are being removed from the collection.
        /// </summary>
        private void _attachmentPopupWindow_OnRemoveButtonClicked(object sender, EventArgs e)
        {
            _attachmentPopupWindow.Close();
            foreach (Attachment attachment in _attachmentListBox.SelectedItems.OfType<Attachment>().ToList())
            {
                _attachments.Remove(attachment);
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise passes a plain copy of the
        /// recipients, and the owning window as the IDestinationCallback (null when that window
        /// does not implement it).
        /// </summary>
        private void ShowDestinationWindow()
        {
            if (OnShowDestinationWindow != null)
            {
                List<Device> destinations = new List<Device>();
                foreach (Device destination in _destinations)
                {
                    destinations.Add(destination);
                }
                OnShowDestinationWindow(destinations, Window.GetWindow(this) as IDestinationCallback);
            }
        }

        /// <summary>
        /// Opens AttachmentManager's general attachment window with this control passed as the
        /// IAttachmentCallback.
        /// </summary>
        private void _attachButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Attach' button");
            AttachmentManager.ShowAttachmentWindow(this, null, null, false);
        }

        private void _attachVideoButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Attach Video' button");
            AttachmentManager.ShowVideoWindow(this);
        }

        private void _attachImageButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Attach Picture' button");
            AttachmentManager.ShowVideoWindow(this);
        }

        private void _attachAudioButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Attach Audio' button");
            AttachmentManager.ShowAudioWindow(this);
        }

        #endregion

        #region IAttachmentCallback Members

        /// <summary>
        /// Must be set before Window or IsClosed are read, since both forward to it.
        /// </summary>
        public CreateMessageWindow CreateMessageWindow { get; set; }

        public Window Window
        {
            get { return CreateMessageWindow.Window; }
        }

        public bool IsClosed
        {
            get { return CreateMessageWindow.IsClosed; }
        }

        /// <summary>
        /// On success the attachment joins the visible list. On failure it stays out and AutoSend
        /// is turned off on the stored MessageInfo, so a prefilled message with a failed attachment
        /// waits for the user instead of sending. _messageInfo is read without a null check, so
        /// this path expects SetMessage to have run first.
        /// </summary>
        public Task OnProcessedAttachment(bool success, Attachment attachment)
        {
            if (success)
            {
                _attachments.Add(attachment);
            }
            else
            {
                _messageInfo.AutoSend = false;
            }
            ActivateWindow();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs once the whole batch is done: with AutoSend still on, the same checks as the Send
        /// button run; otherwise the window is brought forward. In both cases the screen sequence
        /// then advances one step.
        /// </summary>
        public async Task OnProcessedAllAttachments()
        {
            if (_messageInfo.AutoSend)
            {
                await OnSendButtonClicked();
            }
            else
            {
                ActivateWindow();
            }
            await ExecuteNextScreen();
        }

        /// <summary>
        /// Skips activation when the host window is missing or already closed.
        /// </summary>
        private void ActivateWindow()
        {
            if (Window != null && !IsClosed)
            {
                Window.Activate();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by ShowDestinationWindow with a copy of the current recipients and the owning
        /// window as the callback.
        /// </summary>
        public delegate void OnShowDestinationWindowHandler(List<Device> pickedDevices, IDestinationCallback callback);
        public event OnShowDestinationWindowHandler OnShowDestinationWindow;

        /// <summary>
        /// Raised by SendMessages once MessageBuilder has produced the list.
        /// </summary>
        public delegate void OnSendMessagesHandler(List<Message> messages, MessageInfo messageInfo, CreateMessageWindow window);
        public event OnSendMessagesHandler OnSendMessages;

        public event EventHandler OnCloseButtonClicked;

        #endregion

        #region Private Methods

        /// <summary>
        /// With exactly one enabled quick text, it is applied immediately; with none or several,
        /// the menu toggles open or closed.
        /// </summary>
        private void _quickTextButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Quick Text' button");
            if (Globals.QuickTextSettings.QuickTexts.Count(quickText => quickText.Enabled) == 1)
            {
                ExecuteQuickText(Globals.QuickTextSettings.QuickTexts.Where(quickText => quickText.Enabled).FirstOrDefault());
            }
            else
            {
                if (_quickTextMenuWindow == null || _quickTextMenuWindow.IsClosed)
                {
                    _quickTextMenuWindow = new QuickTextMenuWindow();
                    _quickTextMenuWindow.Owner = Window.GetWindow(this);
                    // Places the menu just below the button's bottom-left corner, in screen
                    // coordinates passed through Scale.
                    _quickTextMenuWindow.Position = _quickTextButton.PointToScreen(new Point(0, _quickTextButton.ActualHeight)).Scale();
                    _quickTextMenuWindow.OnQuickTextClicked += _quickTextMenuWindow_OnQuickTextClicked;
                    _quickTextMenuWindow.Show();
                }
                else
                {
                    _quickTextMenuWindow.Close();
                }
            }
        }

        private void _quickTextMenuWindow_OnQuickTextClicked(QuickText quickText)
        {
            LogClick($"'Quick Text' menu item '{quickText.Title}'");
            ExecuteQuickText(quickText);
        }

        /// <summary>
        /// Null does nothing. Overwrite replaces both fields; Append adds a space between subjects
        /// and a CRLF between bodies only when both sides are non-empty; Insert puts each text at
        /// that box's caret. Example for Append: subject "Hi" plus "there" gives "Hi there", while
        /// an empty subject plus "there" gives "there" with no leading space. Any other paste mode
        /// changes nothing.
        /// </summary>
        private void ExecuteQuickText(QuickText quickText)
        {
            if (quickText == null)
            {
                return;
            }
            if (quickText.PasteMode == QuickText.PasteModes.Overwrite)
            {
                _subjectTextBox.Text = quickText.Subject;
                _bodyTextBox.Text = quickText.Body;
            }
            else if (quickText.PasteMode == QuickText.PasteModes.Append)
            {
                if (!string.IsNullOrEmpty(_subjectTextBox.Text) && !string.IsNullOrEmpty(quickText.Subject))
                {
                    _subjectTextBox.Text += " ";
                }
                _subjectTextBox.Text += quickText.Subject;

                if (!string.IsNullOrEmpty(_bodyTextBox.Text) && !string.IsNullOrEmpty(quickText.Body))
                {
                    _bodyTextBox.Text += "\r\n";
                }
                _bodyTextBox.Text += quickText.Body;
            }
            else if (quickText.PasteMode == QuickText.PasteModes.Insert)
            {
                int subjectCaretIndex = _subjectTextBox.CaretIndex;
                int bodyCaretIndex = _bodyTextBox.CaretIndex;
                // Each box uses its own caret position, so the subject and body texts can land at
                // different points.
                _subjectTextBox.Text = _subjectTextBox.Text.Insert(subjectCaretIndex, quickText.Subject);
                _bodyTextBox.Text = _bodyTextBox.Text.Insert(bodyCaretIndex, quickText.Body);
            }
        }

        /// <summary>
        /// Same pattern as the acknowledge row: the grid press flips the check box once and is
        /// marked handled.
        /// </summary>
        private void _trackingGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _trackingCheckBox.IsChecked = !_trackingCheckBox.IsChecked;
            _logger.Info($"'Tracking' checkbox {(_trackingCheckBox.IsChecked == true ? "checked" : "unchecked")} inside Create Message window ({Guid})");
            e.Handled = true;
        }

        /// <summary>
        /// Runs at most one screen per call; the next step comes only when Loaded, SetDestinations
        /// or OnProcessedAllAttachments calls again. Example with Screens [Destination, Attach]:
        /// the first call shows the picker and sets the index to 1, the second opens the attach
        /// window and sets it to 2, and the third finds the index equal to Count and, because the
        /// last screen is Attach rather than Send, runs the Send checks. An empty but non-null list
        /// sends on the first call; a list ending in Send ends without sending.
        /// </summary>
        private async Task ExecuteNextScreen()
        {
            if (_messageInfo?.Screens != null)
            {
                if (_nextScreenIndexToExecute < _messageInfo.Screens.Count)
                {
                    ExecuteScreen(_messageInfo.Screens[_nextScreenIndexToExecute++]);
                }
                else
                {
                    QuickMessageScreen lastScreenEnabled = _messageInfo.Screens.LastOrDefault();
                    if (lastScreenEnabled == null || lastScreenEnabled.Type != Config.QuickMessageScreenType.Send)
                    {
                        await OnSendButtonClicked();
                    }
                }
            }
        }

       
        /// <summary>
        /// NoSend only turns off AutoSend, so OnProcessedAllAttachments will not send
        /// automatically. A Form step opens the screen's own template path when one is set,
        /// otherwise the template menu if any local templates exist. Types without a case, such as
        /// Send, do nothing.
        /// </summary>
        private void ExecuteScreen(QuickMessageScreen screen)
        {
            switch (screen.Type)
            {
                case Config.QuickMessageScreenType.Destination:
                    {
                        ShowDestinationWindow();
                        break;
                    }
                case Config.QuickMessageScreenType.NoSend:
                    {
                        _messageInfo.AutoSend = false;
                        break;
                    }
                case Config.QuickMessageScreenType.Attach:
                case Config.QuickMessageScreenType.AttachFile:
                    {
                        AttachmentManager.ShowAttachmentWindow(this, null, null, false);
                        break;
                    }
                case Config.QuickMessageScreenType.AttachAudio:
                    {
                        AttachmentManager.ShowAudioWindow(this);
                        break;
                    }
                case Config.QuickMessageScreenType.AttachVideo:
                    {
                        AttachmentManager.ShowVideoWindow(this);
                        break;
                    }
                case Config.QuickMessageScreenType.AttachCamera:
                case Config.QuickMessageScreenType.AttachPicture:
                    {
                        // Uses the two-argument overload with the user's Pictures folder, unlike
                        // the Attach case.
                        AttachmentManager.ShowAttachmentWindow(this, Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                        break;
                    }
                case Config.QuickMessageScreenType.Form:
                    {
                        if (screen.FormTemplate?.Path != null)
                        {
                            OpenFormViewer(screen.FormTemplate?.Path);
                        }
                        else
                        {
                            if (_homeScreenService.LocalFormTemplates.Count > 0)
                            {
                                ShowFormTemplateMenu(openedFromHomeScreen: true);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Starts the form viewer as a separate process and does not wait for it; if the executable
        /// is missing, the error is logged and shown and nothing starts.
        /// </summary>
        private void OpenFormViewer(string formTemplatePath)
        {
            if (formTemplatePath == null)
            {
                return;
            }

            string formViewerPath = Path.Combine(Paths.GetGdProgramFilesDirectory(), @"Forms\Viewer\FormViewer.exe");
            if (!File.Exists(formViewerPath))
            {
                string message = "GD Form Viewer not found! Contact GD.";
                _logger.Error(message);
                MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Directory under the application data path, passed to the viewer as save_directory.
            string saveDirectory = Path.Combine(Paths.GetGdAppDataDirectory(), @"e-Net\Messenger\Forwarding");
            // The loading prompt opens before the process starts; when the prompt later closes,
            // the worker brings the viewer's window forward.
            ShowLoadingFormPrompt(true);
            // Each value is wrapped in quotes, with inner quotes escaped, so spaces stay inside
            // one argument; for example, a template in C:\My Forms\a.frm is passed as "path=C:\My
            // Forms\a.frm".
            string commandLine = $"\"path={EscapeArgument(formTemplatePath)}\" action=open midatra_mode=true \"save_directory={EscapeArgument(saveDirectory)}\" \"reference_id={Guid}\"";
            // key_values is added only when the server supplies a non-empty value.
            if (!string.IsNullOrEmpty(_serverSettingsService.FormKeyValuePairs))
            {
                commandLine += $" \"key_values={EscapeArgument(_serverSettingsService.FormKeyValuePairs)}\"";
            }
            _process = System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = formViewerPath, Arguments = commandLine });
        }

        /// <summary>
        /// Puts a backslash before each double quote, so a"b becomes a\"b; null passes through as
        /// null.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            return value?.Replace("\"", "\\\"");
        }


        /// <summary>
        /// With show true, creates the prompt when none is open or activates the open one; with
        /// show false, closes an open prompt and otherwise does nothing. Closing it, from here or
        /// by the user, raises Closed, which starts the foreground worker.
        /// </summary>
        public void ShowLoadingFormPrompt(bool show)
        {
            if (_loadingFormPrompt == null || _loadingFormPrompt.IsClosed)
            {
                if (show)
                {
                    _loadingFormPrompt = new PromptWindow()
                    {
                        Owner = Window.GetWindow(this),
                        Title = "Loading Form",
                        Image = "/Resources/Buttons/HighResImages/form_gray_64x64.png",
                        ShowSpinner = true,
                        Text = "Loading Form.  Please Wait...",
                        ShowOkButton = true,
                        ActivateOwnerOnClose = true,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };
                    // OK and Closed both go to the same handler, so the wait for the viewer window
                    // starts on either event.
                    _loadingFormPrompt.OkButtonClicked += _loadingFormPrompt_Closed;
                    _loadingFormPrompt.Closed += _loadingFormPrompt_Closed;
                    _loadingFormPrompt.Show();
                }
            }
            else
            {
                if (show)
                {
                    _loadingFormPrompt.Activate();
                }
                else
                {
                    _loadingFormPrompt.Close();
                }
            }
        }

        private void _loadingFormPrompt_Closed(object sender, EventArgs e)
        {
            _showFormWorker = new BackgroundWorker();
            _showFormWorker.DoWork += ShowFormWorkerDoWork;
            _showFormWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. It polls every 100 ms until the viewer process reports a main
        /// window title or WAIT_FORM_VIEWER_AFTER_POPUP_CLOSE_MS has passed, then, if the process
        /// has a main window handle, asks Windows to bring that window to the foreground. The
        /// process is fetched again by Id on each read so the window title and handle are current.
        /// </summary>
        private void ShowFormWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (string.IsNullOrEmpty(Process.GetProcessById(_process.Id).MainWindowTitle) && stopwatch.ElapsedMilliseconds < WAIT_FORM_VIEWER_AFTER_POPUP_CLOSE_MS)
            {
                Thread.Sleep(100);
            }
            if (Process.GetProcessById(_process.Id).MainWindowHandle != IntPtr.Zero)
            {
                SetForegroundWindow(Process.GetProcessById(_process.Id).MainWindowHandle);
            }
        }

        /// <summary>
        /// Win32 SetForegroundWindow imported from user32.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int SetForegroundWindow(IntPtr hwnd);

        private void _formTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Form Template' button");
            ShowFormTemplateMenu(false);
        }

        /// <summary>
        /// Stops when the auth service had to show a login window. With exactly one local template,
        /// that template opens directly with no menu. Otherwise a menu of templates is toggled;
        /// openedFromHomeScreen true, as passed from a prefilled Form screen, adds a cancel button
        /// and stops the menu from fading out on its own or when it loses focus.
        /// </summary>
        private void ShowFormTemplateMenu(bool openedFromHomeScreen)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
            {
                return;
            }

            if (_homeScreenService.LocalFormTemplates.Count == 1)
            {
                OpenFormViewer(_homeScreenService.LocalFormTemplates.First().Path);
                return;
            }

            if (_formTemplateMenuItemsWindow == null || _formTemplateMenuItemsWindow.IsClosed)
            {
                _formTemplateMenuItemsWindow = new MenuItemsWindow(
                    Telranor.eNet.Windows.MenuItem.From(_homeScreenService.LocalFormTemplates, formTemplate => formTemplate.Name, formTemplate => "/Resources/Buttons/HighResImages/form_gray_64x64.png"),
                    showCancelButton: openedFromHomeScreen
                )
                {
                    Owner = Window.GetWindow(this),
                    Position = _formTemplateButton.PointToScreen(new Point(0, _formTemplateButton.ActualHeight)).Scale(),
                    AutoFadeOut = !openedFromHomeScreen,
                    FadeOutOnDeactivation = !openedFromHomeScreen
                };
                // Only FormTemplate items are acted on; any other item type is ignored.
                _formTemplateMenuItemsWindow.MenuItemClicked += delegate (object item)
                {
                    switch (item)
                    {
                        case Config.FormTemplate formTemplate:
                            LogClick($"'Form Template' menu item '{formTemplate.Name}'");
                            OpenFormViewer(formTemplate.Path);
                            break;
                    }
                };
                _formTemplateMenuItemsWindow.Show();
            }
            else
            {
                _formTemplateMenuItemsWindow.Close();
            }
        }

        private string AskForFormTemplatePath()
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Title = "Select Form",
                InitialDirectory = _homeScreenService?.FormDirectoryPath,
                Filter = AttachmentManager.AllowedExtensionsFilter,
                Multiselect = false
            };
            bool? dialogResult = dialog.ShowDialog(Window.GetWindow(this));
            if (dialogResult == true)
            {
                return dialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// Picks the menu from the server's MonitorType; two variants share one menu, and any value
        /// without a case does nothing.
        /// </summary>
        private void _monitorDataButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Monitor Data' button");
            switch (_serverSettingsService.MonitorType)
            {
                case MonitorType.Zentevik:
                    ShowZentevikMenu();
                    break;
                case MonitorType.Lifenet:
                    ShowLifenetMenu();
                    break;
                case MonitorType.Ralberen:
                case MonitorType.LegacyRalberen:
                    ShowRalberenMenu();
                    break;
            }
        }

        /// <summary>
        /// Does nothing without the service or when a login window had to be shown; otherwise it
        /// toggles the menu under the monitor-data button, with fading off, so the menu stays open
        /// until closed.
        /// </summary>
        private void ShowLifenetMenu()
        {
            if (_lifenetService == null)
            {
                return;
            }
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
            {
                return;
            }
            if (_lifenetMenuWindow == null || _lifenetMenuWindow.IsClosed)
            {
                _lifenetMenuWindow = new LifenetMenuWindow(_lifenetService)
                {
                    Owner = Window.GetWindow(this),
                    Position = _monitorDataButton.PointToScreen(new Point(0, _monitorDataButton.ActualHeight)).Scale(),
                    AutoFadeOut = false,
                    FadeOutOnDeactivation = false,
                };
                _lifenetMenuWindow.PatientRecordInfoClicked += async delegate (PatientRecordInfo info)
                {
                    await OnPatientRecordInfoClicked(info);
                };
                _lifenetMenuWindow.Show();
            }
            else
            {
                _lifenetMenuWindow.Close(); 
            }
        }

        /// <summary>
        /// Requests the record with reports and vitals message text but without events or vitals
        /// series; a null record is only logged. Otherwise the vitals text is merged into the body,
        /// and Attach12LeadReports attaches the record's reports through AttachmentManager.
        /// </summary>
        private async Task OnPatientRecordInfoClicked(PatientRecordInfo info)
        {
            LogClick($"'Lifenet' menu item '{info.RecordId}'");
            PatientRecord record = await _lifenetService.GetPatientRecord(new GetPatientRecordRequest()
            {
                RecordId = info.RecordId,
                IncludeEvents = false,
                IncludeReports = true,
                IncludeVitals = false,
                IncludeSnapshotVitals = false,
                IncludeVitalsMessageText = true,
            });
            if (record == null)
            {
                _logger.Error($"Error getting patient record for RecordId {info.RecordId}");
            }
            else
            {
                string vitalsMessageText = record.VitalsMessageText;
                // Merge rules: an empty body just takes the text; a body containing the ten-dash
                // separator gets the text before the first separator, followed by a CRLF; a body
                // without a separator gets the text appended after a blank line.
                if (string.IsNullOrEmpty(_bodyTextBox.Text))
                {
                    _bodyTextBox.Text += vitalsMessageText;
                }
                else
                {
                    // Example: in body "Note\r\n----------x" the part before the separator,
                    // "Note\r\n", ends in a single CRLF, so "\r\nV\r\n" is inserted, giving
                    // "Note\r\n\r\nV\r\n----------x". If that part is only line breaks, those
                    // breaks are replaced by the text.
                    int index = _bodyTextBox.Text.IndexOf("----------");
                    if (index >= 0)
                    {
                        vitalsMessageText += "\r\n";
                        string textBeforeSeparator = _bodyTextBox.Text.Substring(0, index);
                        if (textBeforeSeparator.All(c => c == '\r' || c == '\n'))
                        {
                            _bodyTextBox.Text = vitalsMessageText + _bodyTextBox.Text.Substring(index);
                        }
                        else if (textBeforeSeparator.EndsWith("\r\n\r\n"))
                        {
                            _bodyTextBox.Text = _bodyTextBox.Text.Insert(index, vitalsMessageText);
                        }
                        else if (textBeforeSeparator.EndsWith("\r\n"))
                        {
                            _bodyTextBox.Text = _bodyTextBox.Text.Insert(index, "\r\n" + vitalsMessageText);
                        }
                        else
                        {
                            _bodyTextBox.Text = _bodyTextBox.Text.Insert(index, "\r\n\r\n" + vitalsMessageText);
                        }
                    }
                    else
                    {
                        // A body ending in CRLF gets one more, otherwise two, so the appended text
                        // starts after a blank line.
                        if (_bodyTextBox.Text.EndsWith("\r\n"))
                        {
                            _bodyTextBox.Text += "\r\n" + vitalsMessageText;
                        }
                        else
                        {
                            _bodyTextBox.Text += "\r\n\r\n" + vitalsMessageText;
                        }
                    }
                }
                Telemetry.Ralberen.Control.Helpers.Attach12LeadReports(record, this, AttachmentManager);
            }
        }
      
        /// <summary>
        /// Returns false only when the service is missing or not configured; it returns true once a
        /// login window was shown or the menu was toggled.
        /// </summary>
        private bool ShowZentevikMenu()
        {
            if (_zentevikService == null || !_zentevikService.IsConfigured())
            {
                return false;
            }
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
            {
                return true;
            }
            if (_zentevikMenuWindow == null || _zentevikMenuWindow.IsClosed)
            {
                _zentevikMenuWindow = new ZentevikMenuWindow(_zentevikService, _serverSettingsService)
                {
                    Owner = Window.GetWindow(this),
                    Position = _monitorDataButton.PointToScreen(new Point(0, _monitorDataButton.ActualHeight)).Scale(),
                    AutoFadeOut = false,
                    FadeOutOnDeactivation = false,
                };
                _zentevikMenuWindow.TwelveLeadInfoClicked += async delegate (TwelveLeadInfo info)
                {
                    await On12LeadInfoClicked(info);
                };
                _zentevikMenuWindow.Show();
            }
            else
            {
                _zentevikMenuWindow.Close();
            }
            return true;
        }

        /// <summary>
        /// Applies the same body merging as OnPatientRecordInfoClicked to the response's
        /// VitalsMessageText; a null response leaves the body and attachments untouched.
        /// </summary>
        private async Task On12LeadInfoClicked(TwelveLeadInfo info)
        {
            LogClick($"'Zentevik' menu item '{info.Label}'");
            Get12LeadResponse response = await _zentevikService.Get12Lead(info, includeVitalsMessageText: true);
            if (response == null)
            {
                return;
            }

            string vitalsMessageText = response.VitalsMessageText;
            if (string.IsNullOrEmpty(_bodyTextBox.Text))
            {
                _bodyTextBox.Text += vitalsMessageText;
            }
            else
            {
                // Same separator cases as the patient-record handler; for example, body
                // "\r\n----------" has only line breaks before the separator and becomes
                // "V\r\n----------".
                int index = _bodyTextBox.Text.IndexOf("----------");
                if (index >= 0)
                {
                    vitalsMessageText += "\r\n";
                    string textBeforeSeparator = _bodyTextBox.Text.Substring(0, index);
                    if (textBeforeSeparator.All(c => c == '\r' || c == '\n'))
                    {
                        _bodyTextBox.Text = vitalsMessageText + _bodyTextBox.Text.Substring(index);
                    }
                    else if (textBeforeSeparator.EndsWith("\r\n\r\n"))
                    {
                        _bodyTextBox.Text = _bodyTextBox.Text.Insert(index, vitalsMessageText);
                    }
                    else if (textBeforeSeparator.EndsWith("\r\n"))
                    {
                        _bodyTextBox.Text = _bodyTextBox.Text.Insert(index, "\r\n" + vitalsMessageText);
                    }
                    else
                    {
                        _bodyTextBox.Text = _bodyTextBox.Text.Insert(index, "\r\n\r\n" + vitalsMessageText);
                    }
                }
                else
                {
                    if (_bodyTextBox.Text.EndsWith("\r\n"))
                    {
                        _bodyTextBox.Text += "\r\n" + vitalsMessageText;
                    }
                    else
                    {
                        _bodyTextBox.Text += "\r\n\r\n" + vitalsMessageText;
                    }
                }
            }
            // Attaches the 12-lead data from the response through the helper, after the text
            // merge.
            Telemetry.Ralberen.Control.Helpers.Attach12Lead(response, this, AttachmentManager);
        }

        /// <summary>
        /// Same guards and open-or-close toggle as ShowLifenetMenu.
        /// </summary>
        private void ShowRalberenMenu()
        {
            if (_ralberenService == null)
            {
                return;
            }
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
            {
                return;
            }
            if (_ralberenMenuWindow == null || _ralberenMenuWindow.IsClosed)
            {
                _ralberenMenuWindow = new RalberenMenuWindow(_ralberenService, _serverSettingsService)
                {
                    Owner = Window.GetWindow(this),
                    Position = _monitorDataButton.PointToScreen(new Point(0, _monitorDataButton.ActualHeight)).Scale(),
                    AutoFadeOut = false,
                    FadeOutOnDeactivation = false,
                };
                _ralberenMenuWindow.WebServiceCatalogItemClicked += async delegate (WebServiceCatalogItem item)
                {
                    await OnOnWebServiceCatalogItemClicked(item);
                };
                _ralberenMenuWindow.Show();
            }
            else
            {
                _ralberenMenuWindow.Close();
            }
        }

        /// <summary>
        /// Downloads the item's 12-lead data converted to PDF and hands it, with the item, to the
        /// attach helper; the body text is not changed on this path.
        /// </summary>
        private async Task OnOnWebServiceCatalogItemClicked(WebServiceCatalogItem item)
        {
            LogClick($"'Ralberen' menu item '{item.ID}'");
            Telemetry.Ralberen.Control.Helpers.Attach12Lead(await _ralberenService.Download12LeadAndConvertToPdf(item.ID), item, this, AttachmentManager);
        }

        #endregion
    }
}
