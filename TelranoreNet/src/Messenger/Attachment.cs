using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Delimon.Win32.IO;
using Telranor.eNet.Windows;
using Telranor.eNet.Messenger;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Messenger
{
  /// <summary>
  /// SetPath fills only one of EncryptedPath and DecryptedPath. GetPath prefers the encrypted one
  /// whenever it is non-empty.
  /// </summary>
  public class Attachment
  {
    #region Enums

    public enum ValidationStatuses
    {
      NotValidated,
      Validated,
      DisallowedExtension,
      FileSizeTooBig,
      FileDoesNotExist
    }

    #endregion

    #region Properties

    public ValidationStatuses ValidationStatus { get; set; }
    public string EncryptedPath { get; set; }
    public string DecryptedPath { get; set; }
    public string CreatorDisplayName { get; set; }
    public string TimeStamp { get; set; }
    public int FileId { get; set; }
    public string AddAttachmentEventClientId { get; set; }

    public string TranscriptionText { get; set; }

    public string DisplayName
    {
      get { return GetDisplayName(); }
    }

    /// <summary>
    /// Recomputed on every read: each access looks up the icon again and creates a new image.
    /// </summary>
    public ImageSource Image
    {
      get { return GetIconImage(); }
    }

    #endregion

    #region Methods

    public Attachment(string path = "", bool validateEncription = false)
    {
      EncryptedPath = "";
      DecryptedPath = "";
      ValidationStatus = ValidationStatuses.NotValidated;
      DesiredName = null;
      SetPath(path, validateEncription);
    }

    /// <summary>
    /// Sets only the matching path and leaves the other unchanged. So once an encrypted path is
    /// set, setting a decrypted one does not change what GetPath returns.
    /// </summary>
    public void SetPath(string path, bool validateEncription = false)
    {
      if (AttachmentManager.IsFileEncrypted(path, validateEncription))
      {
        EncryptedPath = path;
      }
      else
      {
        DecryptedPath = path;
      }
    }

    public string GetPath()
    {
      if (!string.IsNullOrEmpty(EncryptedPath))
      {
        return EncryptedPath;
      }
      else
      {
        return DecryptedPath;
      }
    }

    /// <summary>
    /// Returns the display name, which is basically the file name, formatted to make usre
    /// the leading underscore is not displayed (which only appears on decrypted files) and to
    /// remove any random string that may have been added to the end of the file name (since Windows
    /// does not encrypt the file) to force a unique file name.
    /// </summary>
    private string GetDisplayName()
    {
      return AttachmentManager.GenerateDecryptedFileName(GetPath());
    }

    /// <summary>
    /// Any failure in the icon lookup or conversion falls back to the missing-file image instead of
    /// throwing.
    /// </summary>
    public ImageSource GetIconImage()
    {
      string extension = Path.GetExtension(GetPath());

      try
      {
        using (System.Drawing.Icon icon = Icons.GetFileIcon(extension, Icons.IconSize.Large, false))
        {
          return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
            icon.Handle,
            Int32Rect.Empty,
            BitmapSizeOptions.FromEmptyOptions());
        }
      }
      catch
      {
        // load over image with an image representing a missing file
        return new BitmapImage(new Uri(@"/Resources/Images/missing_file_32x32.png", UriKind.Relative));
      }
    }

    #endregion

    public string DesiredName { get; set; }

    public bool IsUnopened { get; set; }

    public int CreatedByDeviceId { get; set; }
  }
}
