/*
 * Loads and saves a list of SIP contacts in an XML file under the application data folder. The
 * constructor makes sure the folder exists and loads at once, so a new instance already holds the
 * stored contacts. Save rewrites the whole file from the current list.
 */
using System;
using System.Collections.Generic;

namespace Telranor.eNet.Video.Settings
{
    public class SipSettings
    {
        private const int SIP_SETTINGS_VERSION = 0;
        private const string SIP_SETTINGS_FILE_NAME = @"Sip.xml";
        private readonly XmlSettings _xmlSettings;

        public int Version { get; set; }

        public List<SipContact> SipContacts { get; set; } = new List<SipContact>();

        public SipSettings()
        {
            string directoryPath = System.IO.Path.Combine(Telranor.Utilities.Paths.GetGdAppDataDirectory(), @"e-Net", "Settings");
            if (!System.IO.Directory.Exists(directoryPath))
            {
                System.IO.Directory.CreateDirectory(directoryPath);
            }

            _xmlSettings = new XmlSettings(directoryPath + @"\" + SIP_SETTINGS_FILE_NAME, "sip_settings");
            Load();
        }

        public void Load()
        {
            _xmlSettings.Load();

            // Falls back to SIP_SETTINGS_VERSION when the file has no version entry.
            this.Version = _xmlSettings.GetSetting("version", SIP_SETTINGS_VERSION);

			// Clearing first means repeated Load calls replace the list instead of appending
			// duplicates.
			SipContacts.Clear();
			int numSipContacts = _xmlSettings.GetSiblingSettingCount("sip_contacts/sip_contact");
			for (int i=0; i<numSipContacts; i++)
			{
				SipContact sipEntry = new SipContact();
				// The defaults passed are the new contact's null properties, so a missing field
				// stays null.
				sipEntry.DisplayName = _xmlSettings.GetSiblingSetting("sip_contacts/sip_contact/display_name", i, sipEntry.DisplayName);
				sipEntry.SipAddress = _xmlSettings.GetSiblingSetting("sip_contacts/sip_contact/sip_address", i, sipEntry.SipAddress);

				SipContacts.Add(sipEntry);
			}

            // Overwrites whatever version was read, so after Load, Version is always the current
            // constant and Save writes that value.
            this.Version = SIP_SETTINGS_VERSION;
        }

        public void Save()
        {
            _xmlSettings.Clear();

            _xmlSettings.SetSetting("version", this.Version);

			_xmlSettings.DeleteSiblingSettings("sip_contacts/sip_contact");
			// Index i here matches the index Load reads, so each contact's name and address stay
			// paired.
			int sipCounter = 0;
			foreach (var sipEntry in this.SipContacts)
			{
				_xmlSettings.SetSiblingSetting("sip_contacts/sip_contact", "display_name", sipCounter, sipEntry.DisplayName);
				_xmlSettings.SetSiblingSetting("sip_contacts/sip_contact", "sip_address", sipCounter, sipEntry.SipAddress);
				sipCounter += 1;
			}

			_xmlSettings.Save();
        }
    }
}
