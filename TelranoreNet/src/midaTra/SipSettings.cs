/*
 * Keeps the list of SIP contacts in Sip.xml under the app-data settings directory, reading and
 * writing through XmlSettings. The constructor creates that directory if needed and loads straight
 * away. Load rebuilds the contact list from the indexed sip_contact entries, and Save rewrites
 * version and contacts in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Telranor.eNet.midaTra {
    public class SipSettings {
        private const int SIP_SETTINGS_VERSION = 0;
        private const string SIP_SETTINGS_FILE_NAME = "Sip.xml";

        private readonly XmlSettings _xmlSettings;

        public int Version { get; set; }

        public List<SipContact> SipContacts { get; set; } = new List<SipContact>();

        public SipSettings() {
            string settingsDir = System.IO.Path.Combine(Utilities.Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
            if (!Directory.Exists(settingsDir)) {
                Directory.CreateDirectory(settingsDir);
            }
            _xmlSettings = new XmlSettings(settingsDir + "\\" + SIP_SETTINGS_FILE_NAME, "sip_settings");
            Load();
        }

        public void Load() {
            _xmlSettings.Load();
            Version = _xmlSettings.GetSetting("version", SIP_SETTINGS_VERSION);

            // Clearing first keeps a repeated Load from appending duplicates.
            SipContacts.Clear();
            int settingCount = _xmlSettings.GetSiblingSettingCount("sip_contacts/sip_contact");
            for (int i = 0; i < settingCount; i++) {
                SipContact sipContact = new SipContact();
                // The defaults are the new contact's own properties, still null, so a missing
                // element leaves that property null.
                sipContact.DisplayName = _xmlSettings.GetSiblingSetting("sip_contacts/sip_contact/display_name", i, sipContact.DisplayName);
                sipContact.SipAddress = _xmlSettings.GetSiblingSetting("sip_contacts/sip_contact/sip_address", i, sipContact.SipAddress);
                SipContacts.Add(sipContact);
            }

            // Whatever version was read, Version ends up as SIP_SETTINGS_VERSION (0), so Save
            // always writes 0.
            Version = SIP_SETTINGS_VERSION;           
        }

        public void Save() {
            // The whole store is cleared before writing. The file then holds only the version and
            // one sip_contact per list entry, with index i matching list position i.
            _xmlSettings.Clear();
            _xmlSettings.SetSetting("version", Version);

            _xmlSettings.DeleteSiblingSettings("sip_contacts/sip_contact");
            int index = 0;
            foreach (SipContact sipContact in SipContacts) {
                _xmlSettings.SetSiblingSetting("sip_contacts/sip_contact", "display_name", index, sipContact.DisplayName);
                _xmlSettings.SetSiblingSetting("sip_contacts/sip_contact", "sip_address", index, sipContact.SipAddress);
                index++;
            }

            _xmlSettings.Save();
        }
    }
}
