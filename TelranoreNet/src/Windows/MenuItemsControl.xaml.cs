/*
 * Shows a list of MenuItem buttons and an optional Cancel button, with the control set as its own
 * DataContext. A click passes the chosen item's Content to MenuItemClicked, and Cancel raises
 * CancelButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Telranor.eNet.Windows
{
    public partial class MenuItemsControl : UserControl
    {
        public Action<object> MenuItemClicked;
        public Action CancelButtonClicked;

        /// <summary>
        /// ObservableCollection notifies bound lists of each Clear and Add, so repopulating updates
        /// the display.
        /// </summary>
        public ObservableCollection<MenuItem> MenuItems { get; set; } = new ObservableCollection<MenuItem>();
        public bool ShowCancelButton { get; set; } = true;

        public MenuItemsControl()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void Initialize(List<MenuItem> items, bool showCancelButton)
        {
            PopulateItems(items);
            ShowCancelButton = showCancelButton;
        }

        public void PopulateItems(List<MenuItem> items)
        {
            // Clearing happens first, so passing null empties the menu instead of keeping the old
            // items.
            MenuItems.Clear();
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                MenuItems.Add(item);
            }
        }

        private void OnMenuItemButtonClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cast requires each button's Tag to hold its MenuItem. Subscribers receive that
            // item's Content, not the MenuItem itself.
            var menuItem = (MenuItem) ((Button) sender).Tag;
            MenuItemClicked?.Invoke(menuItem.Content);
        }

        private void OnCancelButtonClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            CancelButtonClicked?.Invoke();
        }
    }
}
