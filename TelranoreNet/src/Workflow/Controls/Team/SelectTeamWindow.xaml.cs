/*
 * Shows a modal list of team buttons plus None and Cancel, adds the chosen team through the given
 * TeamControl, and reports the outcome through DialogResult and SelectedTeam. The buttons are
 * built in code, one for each selectable team, and placed in a bordered stack panel that becomes
 * the content border's child. IsClosed tracks whether the window is open, and closing hands
 * activation back to the owner window.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranor.eNet.Workflow.Controls.Team
{
    /// <summary>
    /// Interaktionslogik für SelectTeamWindow.xaml
    /// </summary>
    public partial class SelectTeamWindow : Window
    {
        public SelectTeamWindow(TeamControl teamControl, List<SelectTeam> selectableTeams)
        {
            InitializeComponent();
            Icon = Globals.Settings.GetIcon();
            Closed += PromptWindow_Closed;

            // Default icon; a caller's object initializer runs after this constructor and can
            // replace it, as SelectTeams does.
            Image = "/Resources/Buttons/HighResImages/info_gray_64x64.png";
            
            // Makes the window its own binding source, so properties such as Image are reachable
            // from the markup.
            this.DataContext = this;
            _contentBorder.Child = CreateWindowContent(teamControl, selectableTeams);
        }
        

        /// <summary>
        /// Returns activation to the owner window after the dialog closes, so an Owner is expected
        /// to be set before the window is shown.
        /// </summary>
        private void PromptWindow_Closed(object sender, EventArgs e)
        {
            Owner.Activate();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // IsClosed starts true and is false only between Loaded and Closed.
            IsClosed = false;
        }

        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                Close();
            }
            else
            {
                // Other keys are left unhandled so they still reach the focused control.
                return;
            }

            e.Handled = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }
        private FrameworkElement CreateWindowContent(TeamControl teamControl, List<SelectTeam> selectableTeams)
        {
            // create teams for selection
            StackPanel selectTeamWindowStackPanel = new StackPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                MinWidth = 300
            };

            foreach(SelectTeam selectTeam in selectableTeams)
            {
                // selectTeam
                Button teamButton = Helper.CreateButton(selectTeam.TeamName, null, "CaseButtonStyle");
                teamButton.Click += (object sender, RoutedEventArgs args) =>
                {
                    // SelectedTeam is set before Add runs, so it stays set even when Add fails and
                    // the dialog returns false.
                    SelectedTeam = selectTeam;
                    DialogResult = teamControl.Add(selectTeam);
                    Close();
                };
                selectTeamWindowStackPanel.Children.Add(teamButton);
            }

            Button noneButton = Helper.CreateButton("None", null, "CaseButtonStyle");
            noneButton.Click += (object sender, RoutedEventArgs args) =>
            {
                // None accepts the dialog without adding a team and leaves SelectedTeam null.
                DialogResult = true;
                Close();
            };
            selectTeamWindowStackPanel.Children.Add(noneButton);

            Button cancelButton = Helper.CreateButton("Cancel", "cross_gray_64x64.png", "CaseButtonStyle");
            cancelButton.Click += (object sender, RoutedEventArgs args) =>
            {
                // Cancel, like Escape, returns false with no team.
                DialogResult = false;
                Close();
            };
            selectTeamWindowStackPanel.Children.Add(cancelButton);

            return new Border()
            {
                BorderThickness = new Thickness(5),
                BorderBrush = Helper.Get<Brush>("BackgroundBrush"),
                CornerRadius = new CornerRadius(5),
                Child = selectTeamWindowStackPanel
            };
        }

        public string Image
        {
            get;
            set;
        }
        public SelectTeam SelectedTeam { get; private set; }
        public bool IsClosed { get; private set; } = true;
    }

}
