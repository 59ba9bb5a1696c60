/*
 * Generic popup menu: subclasses fill MenuItems from a list and a text selector, cap the height to
 * the screen's working area, and wire the button handlers. Each button's Tag must hold its
 * MenuItem, because a click passes that item's Content to MenuItemClicked and then fades the
 * window out, as cancel does.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using Telranor.Utilities;
using System;
using System.Windows.Controls;

namespace Telranor.eNet.Windows
{
    public class MenuItem<T>
    {
        public T Content { get; set; }
        public string Text { get; set; }

        public MenuItem(T content, string text)
        {
            Content = content;
            Text = text;
        }
    }

    public class PopupMenuBaseWindow<T> : PopupBaseWindow
    {
        public ObservableCollection<MenuItem<T>> MenuItems { get; } = new ObservableCollection<MenuItem<T>>();

        protected Action<T> MenuItemClicked;

        protected void PopulateItems(List<T> items, Func<T, string> buttonText)
        {
            // Clearing first makes repeated calls replace the entries rather than append to them.
            MenuItems.Clear();
            foreach (var item in items)
            {
                MenuItems.Add(new MenuItem<T>(item, buttonText.Invoke(item)));
            }
        }

        protected void SetMaxHeightBasedOnWorkingArea()
        {
            var workingAreaRect = Dpi.GetWorkingAreaRectangle(new System.Drawing.Point((int)Left, (int)Top));
            // Height runs from the window's top to the working area's bottom, so a top of 200 and
            // a bottom of 1040 give 840.
            MaxHeight = workingAreaRect.Bottom - Top;
        }

        protected void OnMenuItemButtonClicked(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem<T>)((Button)sender).Tag;
            MenuItemClicked?.Invoke(item.Content);
            FadeOutWindow();
        }

        protected void _cancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            FadeOutWindow();
        }
    }
}
