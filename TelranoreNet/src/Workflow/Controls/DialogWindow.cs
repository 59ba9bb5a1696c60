/*
 * Builds a small message dialog whose visual tree is made entirely in the constructor. A Border
 * holds a three-row grid: a fixed border row, a star-sized message row and an auto-sized button
 * row. Content is hidden with `new` so that assigning it fills the message slot instead of
 * replacing the Border. Buttons are appended right-aligned, in the order they are added.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// A small message dialog: a border row on top, the message, and a row of buttons.
    /// </summary>
    public class DialogWindow : Window
    {
        private readonly ContentControl _content = new ContentControl { Margin = new Thickness(10) };
        private readonly StackPanel _buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

        /// <summary>
        /// Border and the row definitions are public, so callers can restyle the frame or resize
        /// the rows after construction. BorderRow starts 4 units high.
        /// </summary>
        public Border Border { get; } = new Border { BorderThickness = new Thickness(1) };
        public RowDefinition BorderRow { get; } = new RowDefinition { Height = new GridLength(4) };
        public RowDefinition ButtonRow { get; } = new RowDefinition { Height = GridLength.Auto };

        public DialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Style = Helper.Get<Style>("DefaultWindowStyle");

            var grid = new Grid();
            grid.RowDefinitions.Add(BorderRow);
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(ButtonRow);
            Grid.SetRow(_content, 1);
            Grid.SetRow(_buttons, 2);
            grid.Children.Add(_content);
            grid.Children.Add(_buttons);
            Border.Child = grid;
            // base.Content is required here because the shadowing Content property writes into the
            // message slot instead.
            base.Content = Border;
        }

        /// <summary>
        /// The message shown between the border row and the buttons.
        /// </summary>
        public new object Content
        {
            get => _content.Content;
            set => _content.Content = value;
        }

        /// <summary>
        /// Adds a button that closes the dialog.
        /// </summary>
        public void AddCancelButton(string text)
        {
            var button = new Button { Content = text, IsCancel = true, MinWidth = 80, Margin = new Thickness(5), Style = Helper.Get<Style>("CaseButtonStyle") };
            // IsCancel lets Esc press this button, so both Esc and a click close the window.
            button.Click += (sender, args) => Close();
            _buttons.Children.Add(button);
        }
    }
}
