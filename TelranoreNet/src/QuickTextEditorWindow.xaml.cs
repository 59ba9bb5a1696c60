// Written for this build: the quick text editor that the settings window opens was missing. It
// follows UserEditorWindow: explicit bindings that reach QuickText only on OK.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranor.eNet.Messenger;
using Telranor.Utilities;

namespace Telranor.eNet
{
    public partial class QuickTextEditorWindow : Window
    {
        public QuickTextEditorWindow()
        {
            InitializeComponent();
            Misc.ApplyWindowsClassicThemeWorkaround(this);
            // Any binding path without its own source starts from this window, so QuickText is
            // reached by its property name.
            DataContext = this;
            Icon = Globals.Settings.GetIcon();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
        }

        /// <summary>
        /// Defaults to an empty text. OnOk writes into whichever instance is assigned here when the
        /// window is shown.
        /// </summary>
        public QuickText QuickText { get; set; } = new QuickText();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the title box, the one field that OnOk checks.
            _titleTextBox.Focus();
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            OnOk();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            OnCancel();
        }

        private void OnOk()
        {
            // Only null or empty text is refused, so a title made of spaces passes. Returning
            // early leaves QuickText untouched and keeps the window open.
            if (string.IsNullOrEmpty(_titleTextBox.Text))
            {
                MessageBox.Show("Title field can't be empty.", "Quick Text Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Copies the five control values into QuickText, and only after the title check
            // passes. The ?. skips a control that has no binding on that property.
            _enabledCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _titleTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _subjectTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _bodyTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _pasteModeComboBox.GetBindingExpression(ComboBox.SelectedItemProperty)?.UpdateSource();
            // DialogResult can be set only on a window opened with ShowDialog, and that call then
            // returns true to the caller.
            DialogResult = true;
            Close();
        }

        private void OnCancel()
        {
            // Cancel writes nothing back, so QuickText keeps its earlier values.
            DialogResult = false;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is marked handled, and other keys keep their usual handling.
            if (e.Key == Key.Escape) { OnCancel(); }
            else { return; }
            e.Handled = true;
        }
    }
}
