/*
 * Drop-down window that lists child action buttons under a parent button, with an optional search
 * box that filters the list as the user types. The constructor makes each child fade the window
 * out when clicked and binds the list through DataContext. Window_Loaded decides whether search is
 * shown. The text box handlers pass each change to ActionButtonCollection.SetFilter.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranor.eNet.HomeScreen
{
    public partial class ActionButtonMenuWindow
    {
        public ActionButtonControl ParentActionButtonControl { get; }
        public ActionButtonCollection ActionButtonControls { get; } = new ActionButtonCollection();

        public ActionButtonMenuWindow(List<ActionButtonControl> actionButtonControls, ActionButtonControl parentActionButtonControl)
        {
            ParentActionButtonControl = parentActionButtonControl;

            InitializeComponent();
            // XAML bindings resolve against this window, so the item list binds to
            // ActionButtonControls.
            DataContext = this;

            foreach (var actionButtonControl in actionButtonControls)
            {
                actionButtonControl.Click += (sender, args) => { FadeOutWindow(); };
                // A common shared-size group makes all menu buttons size alike.
                Telranor.Wpf.Button.SetSharedSizeGroup(actionButtonControl, "MenuGroup1");
                ActionButtonControls.Add(actionButtonControl);
            }

            _cancelButton.FontSize = this.FontSize = Globals.Settings.General.HomeScreenFontSize;
            _mainGrid.Width = parentActionButtonControl.ActualWidth;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetMaxHeightBasedOnWorkingArea();

            _searchStackPanel.Visibility = ParentActionButtonControl.ActionButton.IsSearchEnabled ? Visibility.Visible : Visibility.Collapsed;
            if (ParentActionButtonControl.ActionButton.IsSearchEnabled)
            {
                _searchTextBox.Focus();
            }
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            FadeOutWindow();
        }

        private void _searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActionButtonControls.SetFilter(_searchTextBox.Text);
            // Hidden rather than Collapsed keeps the clear image's space, so the text box does not
            // shift when text appears.
            _clearSearchImage.Visibility = string.IsNullOrEmpty(_searchTextBox.Text) ? Visibility.Hidden : Visibility.Visible;
        }

        private void _searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _searchTextBox.Text = string.Empty;
                // Clearing the text re-runs TextChanged, which resets the filter so every button
                // shows again. Marking the key handled keeps Escape from reaching other handlers.
                e.Handled = true;
            }
        }

        private void _clearSearchImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _searchTextBox.Text = string.Empty;
        }
    }
}
