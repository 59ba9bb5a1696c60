/*
 * Stores the list of quick texts in QuickText.xml under the app-data "e-Net\Settings" folder
 * through an XmlSettings object. The constructor creates the folder if needed and loads at once,
 * so QuickTexts is filled as soon as the object exists. Load rebuilds the list from the
 * quick_texts/quick_text entries. Save wipes the stored settings and writes the version and every
 * quick text back in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telranor.Utilities;

namespace Telranor.eNet.Messenger
{
    class QuickTextSettings
    {
        private const int QUICK_TEXT_SETTINGS_VERSION = 0;

        private const string QUICK_TEXT_SETTINGS_FILE_NAME = "QuickText.xml";
        private XmlSettings _xmlSettings;
        private int _version;

        private List<QuickText> _quickTexts = new List<QuickText>();

        public int Version { get { return _version; } set { _version = value; } }
        public List<QuickText> QuickTexts { get { return _quickTexts; } set { _quickTexts = value; } }

        public QuickTextSettings()
        {
            string e_netPath = System.IO.Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
            if (!Directory.Exists(e_netPath))
            {
                Directory.CreateDirectory(e_netPath);
            }
            _xmlSettings = new XmlSettings(e_netPath + "\\" + QUICK_TEXT_SETTINGS_FILE_NAME, "quick_text_settings");

            Load();
        }

        public void Load()
        {
            _xmlSettings.Load();

            Version = _xmlSettings.GetSetting("version", 0);

            _quickTexts.Clear();
            int quickTextCount = _xmlSettings.GetSiblingSettingCount("quick_texts/quick_text");
            for (int index = 0; index < quickTextCount; index++)
            {
                QuickText quickText = new QuickText();

                // Fields missing from an entry keep the defaults of a new QuickText. The stored
                // enabled text must parse as a bool ("True" or "False", in any case), or
                // Boolean.Parse throws and loading stops; Save writes it with bool.ToString, which
                // always parses back.
                quickText.Enabled = Boolean.Parse(_xmlSettings.GetSiblingSetting("quick_texts/quick_text/enabled", index, quickText.Enabled.ToString()));
                quickText.Title = _xmlSettings.GetSiblingSetting("quick_texts/quick_text/title", index, quickText.Title);
                quickText.Subject = _xmlSettings.GetSiblingSetting("quick_texts/quick_text/subject", index, quickText.Subject);
                quickText.Body = _xmlSettings.GetSiblingSetting("quick_texts/quick_text/body", index, quickText.Body);
                // A stored paste mode that matches none of the known strings becomes Overwrite.
                quickText.PasteModeString = _xmlSettings.GetSiblingSetting("quick_texts/quick_text/paste_mode", index, quickText.PasteModeString);

                _quickTexts.Add(quickText);
            }

            Version = QUICK_TEXT_SETTINGS_VERSION;
        }

        public void Save()
        {
            _xmlSettings.Clear();

            _xmlSettings.SetSetting("version", Version);

            _xmlSettings.DeleteSiblingSettings("quick_texts/quick_text");
            int index = 0;
            // Each quick text is written at its position in the list, so Load reads them back in
            // the same order.
            foreach (QuickText quickText in _quickTexts)
            {
                _xmlSettings.SetSiblingSetting("quick_texts/quick_text", "enabled", index, quickText.Enabled.ToString());
                _xmlSettings.SetSiblingSetting("quick_texts/quick_text", "title", index, quickText.Title);
                _xmlSettings.SetSiblingSetting("quick_texts/quick_text", "subject", index, quickText.Subject);
                _xmlSettings.SetSiblingSetting("quick_texts/quick_text", "body", index, quickText.Body);
                _xmlSettings.SetSiblingSetting("quick_texts/quick_text", "paste_mode", index, quickText.PasteModeString);
                index++;
            }

            _xmlSettings.Save();
        }
    }
}
