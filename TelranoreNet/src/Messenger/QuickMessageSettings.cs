/*
 * Loads and saves the list of quick messages in QuickMessages.xml under the application data
 * e-Net\Settings folder. The constructor creates that folder if needed and loads at once, so
 * QuickMessages is filled as soon as an instance exists. Load and Save use the same
 * quick_messages/quick_message sibling layout, with entry i in the list matching the i-th element
 * in the file.
 */
using Telranor.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace Telranor.eNet.Messenger
{
    class QuickMessageSettings
    {
        /// <summary>
        /// Format version written to the file; Load also resets Version to it after reading.
        /// </summary>
        const int QUICK_MESSAGE_SETTINGS_VERSION = 0;

        const string QUICK_MESSAGE_SETTINGS_FILE_NAME = "QuickMessages.xml";

        XmlSettings _xmlSettings;

        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }
        int _version;

        public List<QuickMessage> QuickMessages
        {
            get { return _quickMessages; }
            set { _quickMessages = value; }
        }
        /// <summary>
        /// Load clears and refills this same list; assigning a new list replaces what later saves
        /// write.
        /// </summary>
        List<QuickMessage> _quickMessages = new List<QuickMessage>();

        public QuickMessageSettings()
        {
            string settingsDirectoryPath = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");

            if (!Directory.Exists(settingsDirectoryPath))
            {
                Directory.CreateDirectory(settingsDirectoryPath);
            }

            _xmlSettings = new XmlSettings(settingsDirectoryPath + "\\" + QUICK_MESSAGE_SETTINGS_FILE_NAME, "quick_message_settings");

            Load();
        }

        public void Load()
        {
            _xmlSettings.Load();

            // Falls back to QUICK_MESSAGE_SETTINGS_VERSION when the file has no version.
            Version = _xmlSettings.GetSetting("version", QUICK_MESSAGE_SETTINGS_VERSION);

            _quickMessages.Clear();

            int quickMessageCount = _xmlSettings.GetSiblingSettingCount("quick_messages/quick_message");

            for (int i = 0; i < quickMessageCount; i++)
            {
                // A fresh QuickMessage supplies the defaults for any field missing from the file
                // entry.
                QuickMessage quickMessage = new QuickMessage();

                // bool.Parse accepts only "True" or "False" in any letter case, so other text in a
                // flag field throws.
                quickMessage.Enabled = bool.Parse(_xmlSettings.GetSiblingSetting("quick_messages/quick_message/enabled", i, quickMessage.Enabled.ToString()));
                quickMessage.Title = _xmlSettings.GetSiblingSetting("quick_messages/quick_message/title", i, quickMessage.Title);
                quickMessage.DestinationsString = _xmlSettings.GetSiblingSetting("quick_messages/quick_message/destinations", i, "");
                quickMessage.Subject = _xmlSettings.GetSiblingSetting("quick_messages/quick_message/subject", i, quickMessage.Subject);
                quickMessage.AttachmentsString = _xmlSettings.GetSiblingSetting("quick_messages/quick_message/attachments", i, "");
                quickMessage.Body = _xmlSettings.GetSiblingSetting("quick_messages/quick_message/body", i, quickMessage.Body);
                // Priority goes through PriorityString, so an unknown name loads as Medium.
                quickMessage.PriorityString = _xmlSettings.GetSiblingSetting("quick_messages/quick_message/priority", i, quickMessage.PriorityString);
                quickMessage.EnableTracking = bool.Parse(_xmlSettings.GetSiblingSetting("quick_messages/quick_message/enable_tracking", i, quickMessage.EnableTracking.ToString()));
                quickMessage.RequestAcknowledge = bool.Parse(_xmlSettings.GetSiblingSetting("quick_messages/quick_message/request_acknowledge", i, quickMessage.RequestAcknowledge.ToString()));
                quickMessage.AutoSend = bool.Parse(_xmlSettings.GetSiblingSetting("quick_messages/quick_message/auto_send", i, quickMessage.AutoSend.ToString()));
                quickMessage.IsHidden = bool.Parse(_xmlSettings.GetSiblingSetting("quick_messages/quick_message/is_hidden", i, quickMessage.IsHidden.ToString()));

                _quickMessages.Add(quickMessage);
            }

            // Overwrites the version just read, so later Save calls write the current format
            // version.
            Version = QUICK_MESSAGE_SETTINGS_VERSION;
        }

        /// <summary>
        /// Rewrites the whole file from QuickMessages. DeleteAttachmentsAfterSending,
        /// MaximizeWhenAutoSending, Row and Column are not written, so they return to their
        /// defaults on the next Load.
        /// </summary>
        public void Save()
        {
            _xmlSettings.Clear();

            _xmlSettings.SetSetting("version", Version);

            _xmlSettings.DeleteSiblingSettings("quick_messages/quick_message");

            int quickMessageIndex = 0;
            foreach (QuickMessage quickMessage in _quickMessages)
            {
                // Uses the same paths and names as Load, storing bools via ToString as
                // "True"/"False", which bool.Parse reads back.
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "enabled", quickMessageIndex, quickMessage.Enabled.ToString());
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "title", quickMessageIndex, quickMessage.Title);
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "destinations", quickMessageIndex, quickMessage.DestinationsString);
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "subject", quickMessageIndex, quickMessage.Subject);
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "attachments", quickMessageIndex, quickMessage.AttachmentsString);
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "body", quickMessageIndex, quickMessage.Body);
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "priority", quickMessageIndex, quickMessage.PriorityString);
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "enable_tracking", quickMessageIndex, quickMessage.EnableTracking.ToString());
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "request_acknowledge", quickMessageIndex, quickMessage.RequestAcknowledge.ToString());
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "auto_send", quickMessageIndex, quickMessage.AutoSend.ToString());
                _xmlSettings.SetSiblingSetting("quick_messages/quick_message", "is_hidden", quickMessageIndex, quickMessage.IsHidden.ToString());

                quickMessageIndex += 1;
            }

            _xmlSettings.Save();
        }
    }
}
