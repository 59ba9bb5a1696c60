/*
 * Loads and saves the user list, plus the last entered user and device usernames, in Users.xml
 * under the app-data settings folder. Passwords are encrypted with Crypto on save and decrypted on
 * load, so User objects hold plain text in memory. The constructor ensures the folder exists and
 * loads at once. Load falls back to a new User's own property values for missing entries, and
 * parses flags with bool.Parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telranor.Utilities;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Messenger
{
  internal class UserSettings
  {
    private const int USER_SETTINGS_VERSION = 0;
    private const string USER_SETTINGS_FILE_NAME = "Users.xml";

    private List<User> _users = new List<User>();
    private XmlSettings _xmlSettings;
    private Crypto _crypto;
    private int _version;
    public int Version
    {
      get => _version;
      set => _version = value;
    }

    public List<User> Users
    {
      get => _users;
      set => _users = value;
    }

    public string LastEnteredUserUsername { get; set; } = "";

    public string LastEnteredDeviceUsername { get; set; } = "";

    public UserSettings()
    {
      _crypto = new Crypto();
      var fileDir = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
      if (!Directory.Exists(fileDir))
        Directory.CreateDirectory(fileDir);
      _xmlSettings = new XmlSettings($"{fileDir}\\{USER_SETTINGS_FILE_NAME}", "user_settings");

      Load();
    }

    public void Load()
    {
      _xmlSettings.Load();

      Version = _xmlSettings.GetSetting("version", USER_SETTINGS_VERSION);

      _users.Clear();
      var userCount = _xmlSettings.GetSiblingSettingCount("users/user");
      for (var i = 0; i < userCount; i++)
      {
        var user = new User();
        // The fallback is the new User's current value, so a missing entry keeps the default;
        // bool.Parse throws on text other than "True" or "False", ignoring case.
        var enabled = _xmlSettings.GetSiblingSetting("users/user/enabled", i, user.Enabled.ToString());
        user.Enabled = bool.Parse(enabled);

        user.DisplayName = _xmlSettings.GetSiblingSetting("users/user/display_name", i, user.DisplayName);

        // The null-conditional guards Trim when the setting yields null.
        user.Username = _xmlSettings.GetSiblingSetting("users/user/name", i, user.Username)?.Trim();

        user.Password = _xmlSettings.GetSiblingSetting("users/user/password", i, user.Password);
        // The stored value is ciphertext and is decrypted at once; Save encrypts it again.
        user.Password = _crypto.DecryptText(user.Password, "");

        var rememberPassword = _xmlSettings.GetSiblingSetting("users/user/remember_password", i, user.RememberPassword.ToString());
        user.RememberPassword = bool.Parse(rememberPassword);

        var isDefault = _xmlSettings.GetSiblingSetting("users/user/default", i, user.IsDefault.ToString());
        user.IsDefault = bool.Parse(isDefault);

        user.IsParent = bool.Parse(_xmlSettings.GetSiblingSetting("users/user/is_parent", i, user.IsParent.ToString()));
        user.IsSso = bool.Parse(_xmlSettings.GetSiblingSetting("users/user/is_sso", i, user.IsSso.ToString()));
        user.SsoEmail = _xmlSettings.GetSiblingSetting("users/user/sso_email", i, user.SsoEmail);

        _users.Add(user);
      }

      LastEnteredUserUsername = _xmlSettings.GetSetting("last_entered_user_username", LastEnteredUserUsername);
      LastEnteredDeviceUsername = _xmlSettings.GetSetting("last_entered_device_username", LastEnteredDeviceUsername);

      // The version just read is replaced by the current constant, so a following Save writes
      // USER_SETTINGS_VERSION unless Version is set in between.
      Version = USER_SETTINGS_VERSION;
    }

    public void Save()
    {
      // Clearing first means only what is written below remains in the file.
      _xmlSettings.Clear();

      _xmlSettings.SetSetting("version", Version);

      _xmlSettings.DeleteSiblingSettings("users/user");
      {
        var dataIndex = 0;
        foreach (var user in _users)
        {
          _xmlSettings.SetSiblingSetting("users/user", "enabled", dataIndex, user.Enabled.ToString());
          _xmlSettings.SetSiblingSetting("users/user", "display_name", dataIndex, user.DisplayName);
          _xmlSettings.SetSiblingSetting("users/user", "name", dataIndex, user.Username);
          // Every user's password is encrypted and written, whatever RememberPassword says.
          _xmlSettings.SetSiblingSetting("users/user", "password", dataIndex, _crypto.EncryptText(user.Password));
          _xmlSettings.SetSiblingSetting("users/user", "remember_password", dataIndex, user.RememberPassword.ToString());
          _xmlSettings.SetSiblingSetting("users/user", "default", dataIndex, user.IsDefault.ToString());
          _xmlSettings.SetSiblingSetting("users/user", "is_parent", dataIndex, user.IsParent.ToString());
          _xmlSettings.SetSiblingSetting("users/user", "is_sso", dataIndex, user.IsSso.ToString());
          _xmlSettings.SetSiblingSetting("users/user", "sso_email", dataIndex, user.SsoEmail);

          dataIndex++;
        }
      }

      // Top-level entries outside the user list, read back by the matching calls at the end of
      // Load.
      _xmlSettings.SetSetting("last_entered_user_username", LastEnteredUserUsername);
      _xmlSettings.SetSetting("last_entered_device_username", LastEnteredDeviceUsername);

      _xmlSettings.Save();
    }

  }
}
