/*
 * Shows a popup menu of action button controls below a parent button, with an optional search box
 * that filters them. The constructor takes controls built by the caller and adds each one to an
 * ObservableCollection. It also hooks a click handler on each that calls FadeOutWindow, so
 * choosing any entry dismisses the menu. Typed search text goes to the collection, which sets a
 * filter on its default collection view. Escape and the clear image both empty the text, and that
 * re-runs the filter through TextChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;

namespace Telranor.eNet.HomeScreen
{
    public partial class ActionButtonMenuWindow : PopupBaseWindow
    {
        public ActionButtonControl ParentActionButtonControl { get; }
        public ActionButtonCollection ActionButtonControls { get; } = new ActionButtonCollection();

        public ActionButtonMenuWindow(List<ActionButtonControl> actionButtonControls, ActionButtonControl parentActionButtonControl)
        {
            ParentActionButtonControl = parentActionButtonControl;

            InitializeComponent();
            // Bindings in the XAML resolve against this window, so they can reach
            // ActionButtonControls and ParentActionButtonControl.
            DataContext = this;
            foreach (ActionButtonControl actionButtonControl in actionButtonControls)
            {
                actionButtonControl.Click += (sender, args) =>
                {
                    FadeOutWindow();
                };
                // Every menu entry gets the same shared size group, unlike the per-column groups
                // used on the home screen grid.
                Telranor.Wpf.Button.SetSharedSizeGroup(actionButtonControl, "MenuGroup1");
                ActionButtonControls.Add(actionButtonControl);
            }
            _cancelButton.FontSize = FontSize = Globals.Settings.General.HomeScreenFontSize;
            // The grid copies the parent's ActualWidth, which is only meaningful after the parent
            // button has been laid out.
            _mainGrid.Width = parentActionButtonControl.ActualWidth;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetMaxHeightBasedOnWorkingArea();
            _searchStackPanel.Visibility = ParentActionButtonControl.ActionButton.IsSearchEnabled ? Visibility.Visible : Visibility.Collapsed;
            // Focus is taken only when the search panel is visible, so the user can type at once.
            if (ParentActionButtonControl.ActionButton.IsSearchEnabled)
                _searchTextBox.Focus();
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            FadeOutWindow();
        }

        private void _searchTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            ActionButtonControls.SetFilter(_searchTextBox.Text);
            // Hidden rather than Collapsed keeps the image's space reserved, so the text box does
            // not shift as it shows and hides.
            _clearSearchImage.Visibility = string.IsNullOrEmpty(_searchTextBox.Text) ? Visibility.Hidden : Visibility.Visible;
        }

        private void _searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _searchTextBox.Text = string.Empty;
                // Marking the key handled stops further routing of this Escape press once it has
                // cleared the search.
                e.Handled = true;
            }
        }

        private void _clearSearchImage_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _searchTextBox.Text = string.Empty;
        }
    }

    public class ActionButtonCollection : ObservableCollection<ActionButtonControl>
    {
        private ICollectionView _view;
        private Searcher _searcher = new Searcher();

        public ActionButtonCollection()
        {
            // The default view is the one shared by bindings to this collection, so a filter set
            // on it changes what the bound list shows.
            _view = CollectionViewSource.GetDefaultView(this);
        }

        public void SetFilter(string searchString)
        {
            _searcher.SetSearchString(searchString);
            // The same method is assigned each time; assigning Filter again makes the view
            // re-evaluate every item against the new search string.
            _view.Filter = ViewFilter;
        }

        private bool ViewFilter(object item)
        {
            ActionButtonControl actionButtonControl = item as ActionButtonControl;
            if (actionButtonControl == null)
                return false;
            // An item stays visible if either its configured text or its content matches; Content
            // yields null here when it is not a string.
            if ((_searcher.Matches(actionButtonControl.ActionButton.Text)) || (_searcher.Matches(actionButtonControl.Content as string)))
                return true;
            return false;
        }
    }
}
