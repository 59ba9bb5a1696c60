/*
 * Builds the home screen's grid of action buttons from a service's configuration and shows the
 * popups that go with them. Update clears the grid, then places each enabled configured button
 * three to a row, adding auto-height rows as needed. Each control's click is passed on to the
 * service. ShowNoActionPrompt and ShowButtonMenu each keep one window in a field, creating a new
 * one when the field is null or the window is closed. ShowButtonMenu toggles: calling it again for
 * the same parent while its menu is open closes that menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VelnoTor;
using Config = VelnoTor.Config;
using Telranor.eNet.Windows;

namespace Telranor.eNet.HomeScreen
{
    /// <summary>
    /// Interaction logic for HomeScreenControl.xaml
    /// </summary>
    public partial class HomeScreenControl : UserControl
    {
        PromptWindow _prompt;
        ActionButtonMenuWindow _actionButtonMenuWindow;

        public HomeScreenControl()
        {
            InitializeComponent();
        }

        public void Update(HomeScreenService homeScreenService)
        {
            // The grid is cleared before the config check, so a missing config leaves the home
            // screen empty.
            RemoveHomeScreenButtons();

            if (homeScreenService.Config == null)
                return;

            int row = 0;
            int col = 0;
            foreach (Config.ActionButton actionButton in homeScreenService.Config.ActionButtons)
            {
                // A row definition is added for the current row when needed; Auto height lets each
                // row size to its buttons.
                while (_buttonGrid.RowDefinitions.Count < row + 1)
                    _buttonGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                ActionButtonControl actionButtonControl = ActionButtonToActionButtonControl(actionButton, homeScreenService);
                if (actionButtonControl == null)
                    continue;

                Grid.SetRow(actionButtonControl, row);
                // col is used and then incremented, so the group name takes the new value: columns
                // 0, 1 and 2 get Group1, Group2 and Group3, and buttons in the same column share a
                // size.
                Grid.SetColumn(actionButtonControl, col++);
                Telranor.Wpf.Button.SetSharedSizeGroup(actionButtonControl, $"Group{col}");
                // Wrap after the third column. For example, five enabled buttons land at (0,0),
                // (0,1), (0,2), (1,0) and (1,1); disabled ones are skipped without using a cell.
                if (col > 2)
                {
                    col = 0;
                    row++;
                }

                _buttonGrid.Children.Add(actionButtonControl);
            }
        }

        private ActionButtonControl ActionButtonToActionButtonControl(Config.ActionButton actionButton, HomeScreenService homeScreenService)
        {
            // A disabled button yields null, and both callers skip null results.
            if (!actionButton.Enabled)
                return null;

            ActionButtonControl actionButtonControl = new ActionButtonControl(actionButton, homeScreenService.ImageDirectoryPath);
            // The lambda captures the control itself, so the service receives the clicked control,
            // which ShowButtonMenu can then use as the parent.
            actionButtonControl.Click += (object sender, RoutedEventArgs args) => {
                homeScreenService.OnButtonClicked(actionButtonControl);
            };
            return actionButtonControl;
        }

        public void RemoveHomeScreenButtons()
        {
            _buttonGrid.Children.Clear();
        }

        public void ShowNoActionPrompt(string text = "No action configured for this button")
        {
            // Only one prompt is kept. If one is already open it is brought forward instead, and
            // the new text is not applied to it.
            if (_prompt == null || _prompt.IsClosed)
            {
                _prompt = new PromptWindow();
                _prompt.Owner = Window.GetWindow(this);
                _prompt.Title = "Info";
                _prompt.MinWidth = 400.0;
                _prompt.Image = @"/Resources/Buttons/HighResImages/error_gray_64x64.png";
                _prompt.Text = text;
                _prompt.ShowOkButton = true;
                _prompt.OkButtonClicked += (object sender, EventArgs args) => {
                    this._prompt.Close();
                };
                _prompt.Show();
            }
            else
            {
                _prompt.Activate();
            }
        }

        public void ShowButtonMenu(HomeScreenService homeScreenService, List<Config.ActionButton> actionButtons, ActionButtonControl parentActionButtonControl)
        {
            // A null parent returns silently, because the menu takes its width and position from
            // the parent.
            if (parentActionButtonControl == null)
                return;
            if (actionButtons == null || actionButtons.Count == 0)
            {
                ShowNoActionPrompt("No buttons configured for this menu");
                return;
            }
            // A new menu is built when none exists, when the last one is closed, or when it
            // belongs to a different parent; in that last case the field is simply pointed at the
            // new menu.
            if (_actionButtonMenuWindow == null || _actionButtonMenuWindow.IsClosed ||
                (_actionButtonMenuWindow.ParentActionButtonControl != parentActionButtonControl))
            {
                List<ActionButtonControl> actionButtonControls = new List<ActionButtonControl>();
                foreach (Config.ActionButton actionButton in actionButtons)
                {
                    ActionButtonControl actionButtonControl = ActionButtonToActionButtonControl(actionButton, homeScreenService);
                    if (actionButtonControl != null)
                        actionButtonControls.Add(actionButtonControl);
                }
                _actionButtonMenuWindow = new ActionButtonMenuWindow(actionButtonControls, parentActionButtonControl);
                _actionButtonMenuWindow.Owner = Window.GetWindow(this);
                _actionButtonMenuWindow.Width = parentActionButtonControl.ActualWidth;
                // The menu is placed at the screen point of the parent's bottom-left corner,
                // passed through Utilities.Dpi.Scale, so it opens directly under the button.
                _actionButtonMenuWindow.Position = Utilities.Dpi.Scale(parentActionButtonControl.PointToScreen(new Point(0, parentActionButtonControl.ActualHeight)));
                _actionButtonMenuWindow.AutoFadeOut = false;
                _actionButtonMenuWindow.FadeOutOnDeactivation = true;

                _actionButtonMenuWindow.Show();
            }
            else
            {
                // Same parent and still open: a second click closes the menu, giving toggle
                // behaviour.
                _actionButtonMenuWindow.Close();
            }
        }
    }
}
