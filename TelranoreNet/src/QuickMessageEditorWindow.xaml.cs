// Written for this build: the quick message editor that the settings window opens was missing. It
// follows UserEditorWindow: explicit bindings that reach QuickMessage only on OK; a double-clicked
// device of LoadedDevices is added to the destinations by its alias.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranor.eNet.Messenger;
using Telranor.Utilities;

namespace Telranor.eNet
{
    public partial class QuickMessageEditorWindow : Window
    {
        /// <summary>
        /// The handlers below use named controls, and InitializeComponent assigns them, so that
        /// call comes first and the rest of the constructor configures the built window.
        /// </summary>
        public QuickMessageEditorWindow()
        {
            InitializeComponent();
            Misc.ApplyWindowsClassicThemeWorkaround(this);
            // Any binding path without its own source starts from this window's properties, such
            // as QuickMessage and LoadedDevices.
            DataContext = this;
            Icon = Globals.Settings.GetIcon();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
        }

        /// <summary>
        /// Starts as an empty message so the bindings always have an object to point at. A caller
        /// that assigns another instance before showing the window edits that instance instead, and
        /// OnOk writes into whichever instance is set.
        /// </summary>
        public QuickMessage QuickMessage { get; set; } = new QuickMessage();

        /// <summary>
        /// Has no default, so it stays null unless the caller assigns it.
        /// </summary>
        public ICollection<Device> LoadedDevices { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the title box, which holds the only field that OnOk requires.
            _titleTextBox.Focus();
        }

        private void _devicesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click that lands off an item leaves SelectedItem null or holding another
            // type, and the pattern check skips that case.
            if (_devicesListBox.SelectedItem is Device device)
            {
                // Text that is empty or only whitespace is replaced, and anything else gets ", "
                // plus the alias appended. For example, "" with alias A gives "A", and "A " with
                // alias B gives "A, B". Double-clicking the same device twice adds its alias
                // twice. Only the text box changes here, and QuickMessage receives the text on OK.
                _destinationsTextBox.Text = string.IsNullOrWhiteSpace(_destinationsTextBox.Text) ? device.Alias : _destinationsTextBox.Text.TrimEnd() + ", " + device.Alias;
            }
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
            // Only null or empty text is refused, so a title made of spaces passes. Returning here
            // leaves QuickMessage untouched and keeps the window open.
            if (string.IsNullOrEmpty(_titleTextBox.Text))
            {
                MessageBox.Show("Title field can't be empty.", "Quick Message Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Each call copies one control's current value into QuickMessage, and these calls run
            // only after the title check passes. The ?. skips a control that has no binding on
            // that property.
            _enabledCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _titleTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _destinationsTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _subjectTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _bodyTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _attachmentsTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _priorityComboBox.GetBindingExpression(ComboBox.SelectedItemProperty)?.UpdateSource();
            _enableTrackingCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _requestAcknowledgeCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _autoSendCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _isHiddenCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            // DialogResult can be set only on a window opened with ShowDialog, and that call then
            // returns true to the caller.
            DialogResult = true;
            Close();
        }

        private void OnCancel()
        {
            // Nothing is pushed back, so QuickMessage keeps the values it had when the window
            // opened.
            DialogResult = false;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels and marks the key handled. Any other key returns before Handled is
            // set, so it keeps its normal handling.
            if (e.Key == Key.Escape) { OnCancel(); }
            else { return; }
            e.Handled = true;
        }
    }
}
