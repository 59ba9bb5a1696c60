/*
 * A popup with open, remove and cancel buttons for one attachment. Open and remove only raise
 * events for the owner to act on, while cancel closes the window itself. The remove button can be
 * hidden when the window is constructed.
 */
using System;
using System.Windows;

namespace Telranor.eNet.Messenger
{
  /// <summary>
  /// Interaction logic for AttachmentPopupWindow.xaml
  /// </summary>
  public partial class AttachmentPopupWindow : Telranor.eNet.Windows.PopupBaseWindow
  {
    public event EventHandler OnOpenButtonClicked;
    public event EventHandler OnRemoveButtonClicked;

    /// <summary>
    /// Defaults to showing the remove button.
    /// </summary>
    public AttachmentPopupWindow() : this(true) { }

    public AttachmentPopupWindow(bool isRemovingAttachmentsAllowed)
    {
      InitializeComponent();

      if (!isRemovingAttachmentsAllowed)
        _removeButton.Visibility = Visibility.Collapsed;
    }

    private void _openButton_Click(object sender, RoutedEventArgs e)
    {
      // The window is passed as sender and stays open; closing it is left to subscribers.
      if (OnOpenButtonClicked != null)
      {
        OnOpenButtonClicked(this, EventArgs.Empty);
      }
    }

    private void _removeButton_Click(object sender, RoutedEventArgs e)
    {
      if (OnRemoveButtonClicked != null)
      {
        OnRemoveButtonClicked(this, EventArgs.Empty);
      }
    }

    private void _cancelButton_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
  }
}
