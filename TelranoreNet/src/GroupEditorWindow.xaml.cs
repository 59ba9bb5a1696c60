/*
 * A modal dialog for editing a Facility's group name, with the window itself as the binding
 * DataContext. OK or Return checks that the name text box is not empty, pushes its text into the
 * bound source, then sets DialogResult true and closes. Cancel or Escape sets DialogResult false
 * instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telranor.eNet.Messenger;
using Telranor.eNet;

namespace Telranor.eNet
{
  public partial class GroupEditorWindow : Window
  {
    public Facility Group
    {
      get { return _group; }
      set { _group = value; }
    }
    /// <summary>
    /// Defaults to a new Facility, so the dialog has an object to edit even if none is assigned.
    /// </summary>
    Facility _group = new Facility();

    public GroupEditorWindow()
    {
      InitializeComponent();
      DataContext = this;

      Icon = Globals.Settings.GetIcon();
      WindowStartupLocation = WindowStartupLocation.CenterScreen;
      ResizeMode = ResizeMode.NoResize;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      _groupNameTextBox.Focus();
    }

    private void _okButton_Click(object sender, RoutedEventArgs e)
    {
      OnOk();
    }

    private void _cancelButton_Click(object sender, RoutedEventArgs e)
    {
      OnCancel();
    }

    void OnOk()
    {
      if (!ValidateGroup())
        return;

      UpdateBindingSources();

      DialogResult = true; // these two lines close the dialog
      Close();
    }

    void OnCancel()
    {
      DialogResult = false; // close the window
      Close();
    }

    private bool ValidateGroup()
    {
      if (String.IsNullOrEmpty(_groupNameTextBox.Text))
      {
        MessageBox.Show("Group Name field can't be empty.", "Group Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return false;
      }

      return true;
    }

    private void UpdateBindingSources()
    {
      // update bound property due to lost focus
      var bindingExpr = _groupNameTextBox.GetBindingExpression(TextBox.TextProperty);
      // Return does not move focus, so a lost-focus binding may not have copied the text yet; this
      // pushes it explicitly, and the expression is null when Text is unbound.
      if (bindingExpr != null)
        bindingExpr.UpdateSource();
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
        OnCancel();
      else
        if (e.Key == Key.Return)
          OnOk();
        else
          return;
      // Only Escape and Return are marked handled; other keys return early and keep routing.
      e.Handled = true;
    }
  }
}
