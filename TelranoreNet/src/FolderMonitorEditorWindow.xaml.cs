/*
 * Lets the user view or edit one FolderMonitor object in a dialog. Window_Loaded fills the
 * quick-message and routing-mode lists, enables or disables fields for the chosen routing mode,
 * and locks everything when ReadOnly is set. OK, the Return key or a click runs OnOk. OnOk checks
 * the title, copies control values into the FolderMonitor, and closes with DialogResult true.
 * Cancel or Escape closes with false and leaves the object as it was.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranor.eNet.Messenger;

namespace Telranor.eNet
{
    public partial class FolderMonitorEditorWindow : Window
    {
        /// <summary>
        /// Starts as a new FolderMonitor so the window always has an object to edit. Assigning the
        /// FolderMonitor property replaces the object that edits are written to.
        /// </summary>
        private FolderMonitor _folderMonitor = new FolderMonitor();

        public FolderMonitor FolderMonitor
        {
            get { return _folderMonitor; }
            set { _folderMonitor = value; }
        }
        /// <summary>
        /// Window_Loaded reads this flag, so it must be set before the window loads for the fields
        /// to be locked. OnOk also checks it and turns OK into Cancel.
        /// </summary>
        public bool ReadOnly { get; set; }

        public FolderMonitorEditorWindow()
        {
            InitializeComponent();
            Telranor.Utilities.Misc.ApplyWindowsClassicThemeWorkaround(this);
            // Makes the window itself the source for bindings that name no other source.
            DataContext = this;
            Icon = Globals.Settings.GetIcon();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _titleTextBox.Focus();

            // Build quick-message dropdown: empty entry + titles
            _quickMessageComboBox.Items.Clear();
            // The leading empty entry lets the user choose no quick message. UpdateBindingSources
            // then stores an empty string as the title.
            _quickMessageComboBox.Items.Add("");
            foreach (var qm in Globals.QuickMessageSettings.QuickMessages)
            {
                _quickMessageComboBox.Items.Add(qm.Title);
            }
            // If the stored title is null or matches no listed title, no entry is selected.
            _quickMessageComboBox.SelectedItem = _folderMonitor.QuickMessageTitle;

            // Routing mode dropdown
            _routingModeComboBox.DisplayMemberPath = "Text";
            _routingModeComboBox.SelectedValuePath = "Value";
            // Each item carries the enum in Value, so SelectedValue is a FolderMonitorRoutingMode.
            // UpdateRoutingModeDependentState and UpdateBindingSources both test it with a type
            // pattern.
            _routingModeComboBox.ItemsSource = new List<RoutingModeItem>
            {
                new RoutingModeItem("Auto Forward", FolderMonitorRoutingMode.AutoForward),
                new RoutingModeItem("Prompt", FolderMonitorRoutingMode.Prompt),
            };
            _routingModeComboBox.SelectedValue = _folderMonitor.RoutingMode;
            // Applies the enable rules for the initial mode once. Later changes arrive through
            // _routingModeComboBox_SelectionChanged.
            UpdateRoutingModeDependentState();

            if (ReadOnly)
            {
                ApplyReadOnlyMode();
            }
        }

        private void ApplyReadOnlyMode()
        {
            Title = "Folder Monitor (read-only)";
            _readOnlyLockIcon.Visibility = Visibility.Visible;

            // Hide primary action button; relabel Cancel as "Close".
            _okButton.Visibility = Visibility.Collapsed;
            _cancelButton.Content = "Close";

            // Disable every interactive control so the displayed config
            // truly cannot be changed locally.
            _enabledCheckBox.IsEnabled = false;
            _titleTextBox.IsEnabled = false;
            _pathTextBox.IsEnabled = false;
            _pathBrowseButton.IsEnabled = false;
            _routingModeComboBox.IsEnabled = false;
            _ignoredExtensionsTextBox.IsEnabled = false;
            _quickMessageComboBox.IsEnabled = false;
            _caseTemplateGuidTextBox.IsEnabled = false;
            _startArgumentsTextBox.IsEnabled = false;
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            OnOk();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            OnCancel();
        }

        /// <summary>
        /// The order is read-only check, then validation, then write-back. A read-only or rejected
        /// dialog therefore never reaches UpdateBindingSources and leaves the FolderMonitor
        /// untouched.
        /// </summary>
        private void OnOk()
        {
            // Read-only mode: nothing of value to commit, behave as Cancel.
            if (ReadOnly)
            {
                OnCancel();
                return;
            }

            if (!ValidateQuickMessage())
            {
                return;
            }

            UpdateBindingSources();
            // A true DialogResult tells the caller the edited FolderMonitor should be kept;
            // OnCancel sets false.
            DialogResult = true;
            Close();
        }

        private void OnCancel()
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Checks only the title text box. A null or empty title shows a warning and returns false.
        /// Anything else, including whitespace, returns true.
        /// </summary>
        private bool ValidateQuickMessage()
        {
            if (string.IsNullOrEmpty(_titleTextBox.Text))
            {
                MessageBox.Show("Title field can't be empty.", "Quick Message Error",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                return true;
            }
            return false;
        }

        private void UpdateBindingSources()
        {
            // UpdateSource copies each control's current value into its binding source. The ?.
            // skips a control that has no binding on that property.
            _enabledCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _titleTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _pathTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _ignoredExtensionsTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // The quick-message title is copied by hand from the combo's displayed Text, so
            // picking the empty first entry stores "".
            _folderMonitor.QuickMessageTitle = _quickMessageComboBox.Text;

            _caseTemplateGuidTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _startArgumentsTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // Routing mode is also copied by hand. If SelectedValue is null or not the enum, the
            // monitor keeps its previous mode.
            var selected = _routingModeComboBox.SelectedValue;
            if (selected is FolderMonitorRoutingMode mode)
            {
                _folderMonitor.RoutingMode = mode;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape and Return act from anywhere in the window. Marking the event handled stops
            // it from routing any further.
            if (e.Key == Key.Escape)
            {
                OnCancel();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // Return goes through OnOk, so it faces the same read-only and empty-title checks
                // as the OK button.
                OnOk();
                e.Handled = true;
            }
        }

        private void _pathBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The using block disposes the WinForms folder dialog. A cancelled dialog leaves the
            // path text unchanged.
            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.Description = "Select folder to monitor:";
                fbd.ShowNewFolderButton = true;
                fbd.RootFolder = System.Environment.SpecialFolder.MyComputer;

                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Only the text box changes here. The path reaches the monitor through the
                    // text box's binding, which OnOk pushes explicitly.
                    _pathTextBox.Text = fbd.SelectedPath;
                }
            }
        }

        private void _routingModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateRoutingModeDependentState();
        }

        /// <summary>
        /// Auto-Forward-specific fields are only enabled when the selected
        /// routing mode is Auto Forward (or no mode is selected).
        /// </summary>
        private void UpdateRoutingModeDependentState()
        {
            if (ReadOnly)
            {
                // Read-only mode already disables everything (see ApplyReadOnlyMode)
                return;
            }
            // Example: Prompt gives false and disables the three fields below. AutoForward or a
            // null selection gives true and enables them.
            var autoForward = _routingModeComboBox.SelectedValue is FolderMonitorRoutingMode mode
                ? mode == FolderMonitorRoutingMode.AutoForward
                : true;
            _quickMessageComboBox.IsEnabled = autoForward;
            _caseTemplateGuidTextBox.IsEnabled = autoForward;
            _startArgumentsTextBox.IsEnabled = autoForward;
        }

        /// <summary>
        /// Pairs a display label with its enum value, matching the combo's DisplayMemberPath and
        /// SelectedValuePath.
        /// </summary>
        private class RoutingModeItem
        {
            public string Text { get; }
            public FolderMonitorRoutingMode Value { get; }
            public RoutingModeItem(string text, FolderMonitorRoutingMode value)
            {
                Text = text;
                Value = value;
            }
        }
    }
}
