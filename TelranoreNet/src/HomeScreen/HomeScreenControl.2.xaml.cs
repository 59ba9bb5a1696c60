/*
 * Builds the home screen's grid of action buttons from a HomeScreenService configuration and
 * routes each button click back to that service. It also shows an info prompt and a drop-down
 * button menu under a parent button. One instance of each is kept in a field, so a repeat request
 * reuses, toggles or replaces it instead of stacking windows.
 */
using VelnoTor.Config;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using Telranor.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.HomeScreen
{
    public partial class HomeScreenControl
    {
        private PromptWindow _prompt;
        private ActionButtonMenuWindow _actionButtonMenuWindow;

        public HomeScreenControl()
        {
            InitializeComponent();
        }

        public void Update(HomeScreenService homeScreenService)
        {
            // Children are cleared but row definitions stay, and the loop adds a row only when too
            // few exist, so rows from an earlier update are reused.
            RemoveHomeScreenButtons();

            // With no configuration the grid is left empty.
            if (homeScreenService.Config == null)
                return;

            int row = 0;
            int col = 0;
            const int cols = 2;

            foreach (ActionButton actionButton in homeScreenService.Config.ActionButtons)
            {
                if (_buttonGrid.RowDefinitions.Count < (row + 1))
                {
                    _buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                ActionButtonControl actionButtonControl = ActionButtonToActionButtonControl(actionButton, homeScreenService);
                if (actionButtonControl == null)
                {
                    continue;
                }

                Grid.SetRow(actionButtonControl, row);
                Grid.SetColumn(actionButtonControl, col++);

                // This uses the already incremented col, so columns 0, 1 and 2 get Group1, Group2
                // and Group3, and buttons in the same column share a size.
                Telranor.Wpf.Button.SetSharedSizeGroup(actionButtonControl, $"Group{col}");

                // col is incremented before this check, so columns 0, 1 and 2 are filled before it
                // wraps, giving three buttons per row. For example, the fourth enabled button
                // lands at row 1, column 0.
                if (col > cols)
                {
                    col = 0;
                    row++;
                }

                _buttonGrid.Children.Add(actionButtonControl);
            }
        }
        private ActionButtonControl ActionButtonToActionButtonControl(ActionButton actionButton, HomeScreenService homeScreenService)
        {
            // Disabled buttons yield null, and both callers skip null.
            if (!actionButton.Enabled)
            {
                return null;
            }

            var actionButtonControl = new ActionButtonControl(actionButton, homeScreenService.ImageDirectoryPath);
            // The handler captures this control, so the service receives the clicked control
            // itself.
            actionButtonControl.Click += (sender, args) =>
            {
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
            // An open prompt is only brought forward, and the text argument is not applied to it.
            if ((_prompt == null) || _prompt.IsClosed)
            {
                _prompt = new PromptWindow
                {
                    Owner = Window.GetWindow(this),
                    Title = "Info",
                    MinWidth = 400,
                    Image = "/Resources/Buttons/HighResImages/error_gray_64x64.png",
                    Text = text,
                    ShowOkButton = true
                };

                _prompt.OkButtonClicked += (sender, args) =>
                {
                    _prompt.Close();
                };

                _prompt.Show();
            }
            else
            {
                _prompt.Activate();
            }
        }

        public void ShowButtonMenu(HomeScreenService homeScreenService, List<ActionButton> actionButtons, ActionButtonControl parentActionButtonControl)
        {
            if (parentActionButtonControl == null)
            {
                return;
            }

            if (actionButtons == null || actionButtons.Count == 0)
            {
                ShowNoActionPrompt("No buttons configured for this menu");
                return;
            }

            // A new menu is built when none is open or the open one belongs to another parent.
            // Clicking the same parent while its menu is open closes it, so the parent acts as a
            // toggle.
            if ((_actionButtonMenuWindow == null) || _actionButtonMenuWindow.IsClosed || _actionButtonMenuWindow.ParentActionButtonControl != parentActionButtonControl)
            {
                var actionButtonControls = new List<ActionButtonControl>();
                foreach(ActionButton actionButton in actionButtons)
                {
                    ActionButtonControl actionButtonControl = ActionButtonToActionButtonControl(actionButton, homeScreenService);
                    if (actionButtonControl == null)
                    {
                        continue;
                    }

                    actionButtonControls.Add(actionButtonControl);
                }

                // The window is placed at the parent's bottom-left corner, converted to screen
                // coordinates and passed through Dpi.Scale. It fades out when it loses activation.
                _actionButtonMenuWindow = new ActionButtonMenuWindow(actionButtonControls, parentActionButtonControl)
                {
                    Owner = Window.GetWindow(this),
                    Width = parentActionButtonControl.ActualWidth,
                    Position = Dpi.Scale(parentActionButtonControl.PointToScreen(new Point(0, parentActionButtonControl.ActualHeight))),
                    AutoFadeOut = false,
                    FadeOutOnDeactivation = true,
                };
                _actionButtonMenuWindow.Show();
            }
            else
            {
                _actionButtonMenuWindow.Close();
            }
        }
    }
}
