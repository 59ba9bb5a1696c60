/*
 * Hosts the DashboardControl it is given inside the window's grid, restores size, position and
 * maximized or minimized state from user settings, and saves them once the window has closed. A
 * close started by Alt+F4 or HardClose, or made while a wyUpdate process runs, goes straight
 * through. Any other close is cancelled when the close button is disabled in settings, or
 * otherwise needs confirmation. IsClosed reads true until Loaded runs and true again after Closed.
 */
using System;
using System.ComponentModel;
using Telranor.eNet.Windows;
using NLog;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranor.eNet.Dashboard
{
    public partial class DashboardWindow : Window
    {
        private readonly DashboardControl _dashboardControl;
        public bool IsClosed { get; private set; } = true;

        private bool _wasAltF4Pressed;
        private PromptWindow _closeButtonIsDisabledPrompt;
        private PromptWindow _closeConfirmationPrompt;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public DashboardWindow(DashboardControl dashboardControl)
        {
            InitializeComponent();
            Icon = Globals.Settings.GetIcon();
            Loaded += OnLoaded;
            Closing += OnClosing;
            Closed += OnClosed;

            PreviewKeyDown += OnPreviewKeyDown;
            KeyDown += OnKeyDown;

            Width = Properties.Settings.Default.DashboardWindowWidth;
            Height = Properties.Settings.Default.DashboardWindowHeight;

            // Replaces unusable stored sizes, such as 0 before any size was saved: a stored width
            // of 0 becomes 1024 and a stored height of 30 becomes 768.
            if (Width < 100) Width = 1024;
            if (Height < 50) Height = 768;

            Left = Properties.Settings.Default.DashboardWindowLeft;
            Top = Properties.Settings.Default.DashboardWindowTop;

            _dashboardControl = dashboardControl;
            _grid.Children.Add(_dashboardControl);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // The prompts are skipped when _wasAltF4Pressed is set (by Alt+F4 or HardClose) or
            // when any process named wyUpdate exists.
            if (!_wasAltF4Pressed && !IsWyUpdateRunning())
            {
                if (Globals.Settings.Misc.DisableCloseButton)
                {
                    // The notice is shown non-modally, so the close is cancelled at once without
                    // waiting for it to be dismissed.
                    ShowCloseButtonIsDisabledPrompt();

                    e.Cancel = true;

                    _logger.Log(LogLevel.Info, "Cancelling close operation, because close button is disabled");
                    return;
                }

                // The close goes ahead only if the modal prompt reports WasYesButtonClicked.
                if (!ShowCloseConfirmationPrompt())
                {
                    e.Cancel = true;

                    _logger.Log(LogLevel.Info, "Cancelling close operation, because user canceled Close Confirmation Dialog");
                    return;
                }
            }

            Owner?.Activate();
        }

        private bool IsWyUpdateRunning()
        {
            return Process.GetProcessesByName("wyUpdate").Length > 0;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, F4 arrives as a system key, so e.Key is Key.System and the real key
            // is in SystemKey; Modifiers must be exactly Alt, so Ctrl+Alt+F4 does not count.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                _wasAltF4Pressed = true;

                _logger.Log(LogLevel.Info, "Alt+F4 was pressed");
            }
        }

        private void ShowCloseButtonIsDisabledPrompt()
        {
            // Reuses the notice while it is still open, so repeated close attempts do not stack up
            // several windows.
            if (_closeButtonIsDisabledPrompt == null || _closeButtonIsDisabledPrompt.IsClosed)
            {
                _closeButtonIsDisabledPrompt = new PromptWindow
                {
                    Owner = GetWindow(this),
                    Title = "Close",
                    Image = "/Resources/Buttons/GradientImages/cross_red_32x32.png",
                    Text = "'Close' button is disabled.",
                    ShowOkButton = true
                };
            }

            _closeButtonIsDisabledPrompt.Show();
        }

        private bool ShowCloseConfirmationPrompt()
        {
            _closeConfirmationPrompt = new PromptWindow
            {
                Owner = GetWindow(this),
                Title = "Close",
                Image = "/Resources/Buttons/GradientImages/cross_red_32x32.png",
                Text = "Are you sure you want to close?",
                ShowYesButton = true,
                ShowNoButton = true,
            };

            _closeConfirmationPrompt.ShowDialog();

            return _closeConfirmationPrompt.WasYesButtonClicked;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the tunnelling preview stage so Escape reaches the window before controls
            // inside the dashboard can handle it.
            if (e.Key == Key.Escape)
            {
                _dashboardControl.ExitFullScreen();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Properties.Settings.Default.DashboardWindowMaximized)
            {
                WindowState = WindowState.Maximized;
            }

            // Checked after the maximized flag, so if both were stored as true the window starts
            // minimized.
            if (Properties.Settings.Default.DashboardWindowMinimized)
            {
                WindowState = WindowState.Minimized;
            }

            IsClosed = false;

            if (Globals.Settings.Dashboard.RunInDashboardMode && Globals.Settings.Dashboard.MakeDashboardWindowTopmost)
            {
                Topmost = true;
                Activate();
                Focus();
            }
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            // A WPF element can have only one logical parent, so removing it frees the passed-in
            // control to be placed elsewhere.
            _grid.Children.Remove(_dashboardControl);

            Properties.Settings.Default.DashboardWindowWidth = Width;
            Properties.Settings.Default.DashboardWindowHeight = Height;
            Properties.Settings.Default.DashboardWindowMaximized = WindowState == WindowState.Maximized;
            Properties.Settings.Default.DashboardWindowMinimized = WindowState == WindowState.Minimized;

            Properties.Settings.Default.DashboardWindowLeft = Left;
            Properties.Settings.Default.DashboardWindowTop = Top;
            Properties.Settings.Default.Save();

            IsClosed = true;
        }

        public void HardClose()
        {
            // Reuses the Alt+F4 flag so OnClosing lets this close through with no prompts.
            _wasAltF4Pressed = true;

            Close();
        }
    }
}
