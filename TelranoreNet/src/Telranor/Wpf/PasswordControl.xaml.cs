/*
 * Pairs a PasswordBox with a TextBox so the password can be shown as plain text through a toggle
 * button. The Visibility of the password box decides which field currently holds the value, and
 * the Password getter, Focus and SelectAll all go to that field. Switching views copies the text
 * across, so edits made in either view are kept.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranor.Wpf
{
  /// <summary>
  /// Interaction logic for PasswordControl.xaml
  /// </summary>
  public partial class PasswordControl : UserControl
  {
    /// <summary>
    /// The getter reads only the field that is visible, while the setter writes both fields so
    /// either view shows the new value.
    /// </summary>
    public string Password
    {
      get { return GetPassword(); }
      set { SetPassword(value); }
    }
    public PasswordControl()
    {
      InitializeComponent();
    }
    public void SetGdStyle()
    {
      // A missing resource key gives null through the cast, so the box falls back to its default
      // style.
      _passwordPasswordBox.Style = this.Resources["DefaultPasswordBoxStyle"] as Style;
      _passwordTextBox.Style = this.Resources["DefaultTextBoxStyle"] as Style;
    }
    public void HideEyeButton()
    {
      _showPasswordToggleButton.Visibility = Visibility.Collapsed;
    }
    private void SetPassword(string password)
    {
      _passwordPasswordBox.Password = password;
      _passwordTextBox.Text = password;
    }
    private string GetPassword()
    {
      var visibility = _passwordPasswordBox.Visibility;
      if(visibility == Visibility.Visible)
        return _passwordPasswordBox.Password;
      else
        return _passwordTextBox.Text;
    }
    /// <summary>
    /// Declared with new, so this hides UIElement.Focus; a call through a UserControl or UIElement
    /// reference still reaches the base method.
    /// </summary>
    public new void Focus()
    {
      var visibility = _passwordPasswordBox.Visibility;
      if(visibility == Visibility.Visible)
        _passwordPasswordBox.Focus();
      else
        _passwordTextBox.Focus();
    }
    public new void SelectAll()
    {
      var visibility = _passwordPasswordBox.Visibility;
      if(visibility == Visibility.Visible)
        _passwordPasswordBox.SelectAll();
      else
        _passwordTextBox.SelectAll();
    }
    private void _showPasswordToggleButton_Checked(object sender, RoutedEventArgs e)
    {
      ShowPassword(true);
    }
    private void _showPasswordToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
      ShowPassword(false);
    }
    private void ShowPassword(bool show)
    {
      // Hidden rather than Collapsed keeps each box's layout space reserved, so switching views
      // does not change the control's size.
      _passwordPasswordBox.Visibility = show ? Visibility.Hidden : Visibility.Visible;
      _passwordTextBox.Visibility = show ? Visibility.Visible : Visibility.Hidden;
      if(show)
      {
        // The caret goes to the end of the copied text so typing continues after the existing
        // characters.
        _passwordTextBox.Text = _passwordPasswordBox.Password;
        _passwordTextBox.CaretIndex = _passwordTextBox.Text.Length;
        _passwordTextBox.Focus();
      }
      else
      {
        _passwordPasswordBox.Password = _passwordTextBox.Text;
        _passwordPasswordBox.Focus();
      }
    }
  }
}
