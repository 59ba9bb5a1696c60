/*
 * Shows a popup menu listing the given form templates by their Name, and passes the template the
 * user clicks on to FormTemplateClicked subscribers.
 */
using VelnoTor.Config;
using System.Collections.Generic;
using System.Windows;

namespace Telranor.eNet.Forms
{
    /// <summary>
    /// Interaction logic for FormTemplateMenuWindow.xaml
    /// </summary>
    public partial class FormTemplateMenuWindow : Windows.PopupMenuBaseWindow<FormTemplate>
    {
        readonly bool _openedFromHomeScreen;
        readonly List<FormTemplate> _formTemplates;
        public System.Action<FormTemplate> FormTemplateClicked;

        public FormTemplateMenuWindow(bool openedFromHomeScreen, List<FormTemplate> formTemplates)
        {
            InitializeComponent();

            // Bindings in the menu items control resolve against this window.
            _menuItemsControl.DataContext = this;
            _openedFromHomeScreen = openedFromHomeScreen;
            _formTemplates = formTemplates;

            // Forwards the base window's item click to the public FormTemplateClicked action; with
            // no subscriber the click is ignored.
            this.MenuItemClicked += (formTemplate) => { FormTemplateClicked?.Invoke(formTemplate); };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetMaxHeightBasedOnWorkingArea();
            // The cancel button is only shown when the menu was opened from the home screen.
            if (!_openedFromHomeScreen) _cancelButton.Visibility = Visibility.Collapsed;
            PopulateItems(_formTemplates, (t) => t.Name);
        }
    }
}
