/*
 * MenuItem pairs an arbitrary content object with display text and an image path. Its From helpers
 * build these items from typed values using caller-supplied functions. MenuItemsWindow hosts a
 * MenuItemsControl and can add a border. It forwards the control's item and cancel clicks to its
 * own callbacks after calling FadeOutWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranor.eNet.Workflow.Controls;

namespace Telranor.eNet.Windows
{
    public class MenuItem
    {
        public object Content { get; set; }
        public string Text { get; set; }
        public string Image { get; set; }
        
        public MenuItem(object content, string text, string image)
        {
            Content = content;
            Text = text;
            Image = image;
        }

        /// <summary>
        /// Each function runs once, when the item is built, so later changes to the content don't
        /// update Text or Image.
        /// </summary>
        public static MenuItem From<T>(T content, Func<T, string> contentToText, Func<T, string> contentToImage)
        {
            return new MenuItem(content, contentToText(content), contentToImage(content));
        }

        /// <summary>
        /// Keeps the input order. A null list gives an empty list, not null.
        /// </summary>
        public static List<MenuItem> From<T>(List<T> contents, Func<T, string> contentToText, Func<T, string> contentToImage)
        {
            var menuItems = new List<MenuItem>();
            if (contents != null)
            {
                foreach (var content in contents)
                {
                    menuItems.Add(From(content, contentToText, contentToImage));
                }
            }

            return menuItems;
        }
    }

    /// <summary>
    /// Some Notes:
    /// 1. We wrap the MenuItemsControl in a PopupBaseWindow to perform the fade in/out upon Open/Close only.
    /// 2. Max Height is set based on the working area once the window has loaded.
    /// </summary>
    public partial class MenuItemsWindow : PopupBaseWindow
    {
        #region Action Delegates

        public Action<object> MenuItemClicked;
        public Action CancelButtonClicked;
        
        #endregion
        
        public MenuItemsWindow(List<MenuItem> items, bool showCancelButton = false, bool showBorder = false)
        {
            InitializeComponent();
            DataContext = this;

            // showBorder adds a 5-unit frame with rounded corners, painted with the
            // BackgroundBrush resource.
            if (showBorder)
            {
                _border.BorderThickness = new Thickness(5);
                _border.BorderBrush = Helper.Get<System.Windows.Media.Brush>("BackgroundBrush");
                _border.CornerRadius = new CornerRadius(5);
            }

            Loaded += (sender, args) => SetMaxHeightBasedOnWorkingArea();
            _menuItemsControl.Initialize(items, showCancelButton);
            // Both handlers call FadeOutWindow first and then forward the event. Item clicks pass
            // the item's Content on, and Cancel passes no argument.
            _menuItemsControl.MenuItemClicked += (item) =>
            {
                FadeOutWindow();
                MenuItemClicked?.Invoke(item);
            };
            _menuItemsControl.CancelButtonClicked += () =>
            {
                FadeOutWindow();
                CancelButtonClicked?.Invoke();
            };
        }
    }
}
