/*
 * Keeps the custom facilities and devices in Groups.xml under the app-data "e-Net/Settings"
 * folder, stored through XmlSettings. The constructor creates that folder and loads at once. Load
 * rebuilds both lists from indexed sibling entries, then links each device to the facility with
 * the same id. Save clears the store and writes the version and both lists back by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telranor.Utilities;

namespace Telranor.eNet.Messenger
{
    internal class GroupSettings
    {
        /// <summary>
        /// Fallback written into Version when the file has no "version" entry.
        /// </summary>
        private const int GROUP_SETTINGS_VERSION = 0;
        private const string GROUP_SETTINGS_FILE_NAME = "Groups.xml";
        
        private List<Facility> _facilities = new List<Facility>();
        private List<Device> _devices = new List<Device>();
        /// <summary>
        /// Bound to the file in the constructor; both Load and Save go through it.
        /// </summary>
        private XmlSettings _xmlSettings;
        private int _version;

        public int Version
        {
            get => _version;
            set => _version = value;
        }

        public List<Facility> Facilities { get => _facilities; set => _facilities = value; }

        public List<Device> Devices { get => _devices; set => _devices = value; }

        public GroupSettings()
        {
            var fileDir = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
            Directory.CreateDirectory(fileDir);
            // The path is joined with a backslash, a Windows-style separator.
            _xmlSettings = new XmlSettings($"{fileDir}\\{GROUP_SETTINGS_FILE_NAME}", "groups");

            Load();
        }

        public void Load()
        {
            _xmlSettings.Load();

            Version = _xmlSettings.GetSetting("version", GROUP_SETTINGS_VERSION);

            // The current list instance is cleared rather than replaced, so a caller holding this
            // list sees the reloaded content.
            _facilities.Clear();
            {
                // The element count drives index i, and each field read returns the i-th value or
                // its default ("" for name, 0 for id) when missing.
                var count = _xmlSettings.GetSiblingSettingCount("facilities/facility");
                for (var i = 0; i < count; i++)
                {
                    var facility = new Facility();
                    facility.IsCustom = true;
                    facility.Name = _xmlSettings.GetSiblingSetting("facilities/facility/name", i, "");
                    facility.Id = _xmlSettings.GetSiblingSetting("facilities/facility/id", i, 0);

                    _facilities.Add(facility);
                }
            }

            _devices.Clear();
            {
                var count = _xmlSettings.GetSiblingSettingCount("devices/device");
                for (var i = 0; i < count; i++)
                {
                    var device = new Device();
                    device.IsCustom = true;
                    device.Name = _xmlSettings.GetSiblingSetting("devices/device/name", i, "");
                    device.Alias = _xmlSettings.GetSiblingSetting("devices/device/alias", i, "");
                    device.Id = _xmlSettings.GetSiblingSetting("devices/device/id", i, 0);
                    // Only the id is written into the device's existing Facility object; the real
                    // facility object is attached in the linking pass below.
                    device.Facility.Id = _xmlSettings.GetSiblingSetting("devices/device/facility_id", i, 0);
                    var deviceType = _xmlSettings.GetSiblingSetting("devices/device/type", i, 0);
                    // The stored integer is cast straight to Device.Types, so 0 becomes the enum's
                    // zero member.
                    device.Type = (Device.Types)deviceType;
                    device.IsVisibleDestination = true;

                    _devices.Add(device);
                }
            }

            // Runs after both lists are complete, so the order of entries in the file does not
            // matter. A device whose facility_id matches no facility keeps its placeholder
            // Facility, which holds only the id.
            foreach (var device in _devices)
            {
                var facility = GetFacilityById(device.Facility.Id);
                if (facility != null)
                {
                    device.Facility = facility;
                    facility.Devices.Add(device);
                }
            }
        }

        /// <summary>
        /// Linear search: with duplicate ids the first facility wins, and null is returned when
        /// none matches.
        /// </summary>
        private Facility GetFacilityById(int facilityId)
        {
            foreach (var facility in _facilities)
            {
                if (facility.Id == facilityId)
                    return facility;
            }

            return null;
        }

        public void Save()
        {
            // Clearing first means anything not written below disappears from the file.
            _xmlSettings.Clear();

            _xmlSettings.SetSetting("version", Version);

            _xmlSettings.DeleteSiblingSettings("facilities/facility");
            {
                var dataIndex = 0;
                foreach (var facility in _facilities)
                {
                    // A shared dataIndex keeps a facility's name and id at the same index,
                    // matching how Load reads them back by i.
                    _xmlSettings.SetSiblingSetting("facilities/facility", "name", dataIndex, facility.Name);
                    _xmlSettings.SetSiblingSetting("facilities/facility", "id", dataIndex, facility.Id.ToString());

                    dataIndex++;
                }
            }

            _xmlSettings.DeleteSiblingSettings("devices/device");
            {
                var dataIndex = 0;
                foreach (var device in _devices)
                {
                    _xmlSettings.SetSiblingSetting("devices/device", "name", dataIndex, device.Name);
                    _xmlSettings.SetSiblingSetting("devices/device", "alias", dataIndex, device.Alias);
                    _xmlSettings.SetSiblingSetting("devices/device", "id", dataIndex, device.Id.ToString());
                    // The link is saved as the facility id only, which the linking pass in Load
                    // resolves again.
                    _xmlSettings.SetSiblingSetting("devices/device", "facility_id", dataIndex, device.Facility.Id.ToString());
                    // The type is stored as its integer value and cast back in Load.
                    _xmlSettings.SetSiblingSetting("devices/device", "type", dataIndex, ((int)device.Type).ToString());

                    dataIndex++;
                }
            }

            _xmlSettings.Save();
        }
    }
}
