/*
 * Hosts a message-composing control in a window, mirroring its subject into the window title and
 * guarding closing with a confirmation prompt while the control reports unsaved changes. A close
 * request, whether from the window or the control's close button, runs the Closing handler. If the
 * control is dirty, that handler cancels the close and shows the prompt. Choosing Yes closes again
 * with the bypass flag set. Loaded and Closed keep IsClosed current, and SetDestinations is passed
 * straight to the control.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.HomeScreen;
using Telranor.eNet.Telemetry.Lifenet;
using Telranor.eNet.Telemetry.Zentevik;
using Telranor.eNet.Telemetry.Ralberen;
using Telranor.eNet.Tracking;
using Telranor.eNet.Windows;
using System;
using System.Windows;

namespace Telranor.eNet.Messenger
{
    public partial class CreateMessageWindow : Window, IDestinationCallback
    {
        /// <summary>
        /// Set only by CloseWithoutConfirmation and never cleared, so once set, every later Closing
        /// is allowed through.
        /// </summary>
        private bool _boolCloseWithoutConfirmation;
        private PromptWindow _closeConfirmationPrompt;
        private const string DEFAULT_WINDOW_TITLE = "Create New Message";

        public Window Window => this;

        public CreateMessageControl Control { get; }

        /// <summary>
        /// Starts true and stays true until Loaded fires, so a window that was built but never
        /// shown reports itself as closed.
        /// </summary>
        public bool IsClosed { get; private set; } = true;

        public CreateMessageWindow(AuthService authService, ITrackingService trackingService, HomeScreenService homeScreenService, LifenetService lifenetService, ZentevikService zentevikService, RalberenService ralberenService, ServerSettingsService serverSettingsService)
        {
            InitializeComponent();
            DataContext = this;

            Icon = Globals.Settings.GetIcon();
            Title = DEFAULT_WINDOW_TITLE;
            Loaded += CreateMessageWindow_Loaded;
            Closing += CreateMessageWindow_Closing;
            Closed += CreateMessageWindow_Closed;

            Control = new CreateMessageControl(authService, trackingService, homeScreenService, lifenetService, zentevikService, ralberenService, serverSettingsService)
            {
                CreateMessageWindow = this
            };
            // Subscribing to the control's subject box keeps the title in step with each edit.
            Control._subjectTextBox.TextChanged += _subjectTextBox_TextChanged;
            Control.OnCloseButtonClicked += _createMessageControl_OnCloseButtonClicked;

            _mainGrid.Children.Add(Control);
        }

        private void _subjectTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // A cleared subject goes back to the default title instead of leaving the title empty.
            if (string.IsNullOrEmpty(Control._subjectTextBox.Text))
            {
                Title = DEFAULT_WINDOW_TITLE;
                return;
            }

            Title = Control._subjectTextBox.Text;
        }

        private void CreateMessageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IsClosed = false;
        }

        private void CreateMessageWindow_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }

        private void CreateMessageWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_boolCloseWithoutConfirmation)
                return;

            // Cancelling here keeps the window open; it closes only after the prompt's Yes
            // triggers a second Close with the bypass flag set.
            if (Control.IsDirty())
            {
                e.Cancel = true;
                ShowCloseConfirmationPrompt();
            }
        }

        private void _createMessageControl_OnCloseButtonClicked(object sender, EventArgs e)
        {
            Close();
        }

        public void CloseWithoutConfirmation()
        {
            _boolCloseWithoutConfirmation = true;
            Close();
        }

        private void ShowCloseConfirmationPrompt()
        {
            // Repeated close attempts while a prompt is open bring that prompt forward instead of
            // opening another; a closed prompt is replaced with a fresh one.
            if (_closeConfirmationPrompt == null || _closeConfirmationPrompt.IsClosed)
            {
                _closeConfirmationPrompt = new PromptWindow();
                _closeConfirmationPrompt.Owner = this;
                _closeConfirmationPrompt.Title = "Close";
                _closeConfirmationPrompt.Image = "/Resources/Buttons/HighResImages/close_gray_64x64.png";
                _closeConfirmationPrompt.Text = "Are you sure you want to cancel this message?";
                _closeConfirmationPrompt.ShowYesButton = true;
                _closeConfirmationPrompt.ShowNoButton = true;
                _closeConfirmationPrompt.ActivateOwnerOnClose = false;
                _closeConfirmationPrompt.YesButtonClicked += _closeConfirmationPrompt_YesButtonClicked;
                _closeConfirmationPrompt.NoButtonClicked += _closeConfirmationPrompt_NoButtonClicked;
                _closeConfirmationPrompt.Show();
                return;
            }

            _closeConfirmationPrompt.Activate();
        }

        private void _closeConfirmationPrompt_YesButtonClicked(object sender, EventArgs e)
        {
            CloseWithoutConfirmation();
        }

        private void _closeConfirmationPrompt_NoButtonClicked(object sender, EventArgs e)
        {
            // The earlier close was already cancelled, so No only brings the message window back
            // to the front.
            Activate();
        }

        public void SetDestinations(System.Collections.Generic.List<Device> destinations)
        {
            Control.SetDestinations(destinations);
        }
    }
}
