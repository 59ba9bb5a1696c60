/*
 * Keeps the messenger's lists of facilities and devices and the links between them, filled in
 * three steps that must run in order: SetFacilities, then SetDevices, then SetDeviceFacilityLinks.
 * The last step wires devices into facilities, appends the group facilities and devices from
 * Globals.GroupSettings, restores collapsed facilities, marks loading done and raises
 * OnDevicesLoaded. SetFacilities appends a fixed support facility and SetDevices a support device.
 * Lookups by id and by role are cached in dictionaries that SetDevices clears, while name, alias
 * and facility lookups scan the collections each time. Collapsed facility ids are saved to and
 * read from the application settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Delimon.Win32.IO;
using Telranor.eNet.Messenger.Devices;
using Telranor.eNet.Messenger.Extensions;
using Telranor.Utilities;
using PubNubSdk;
using File = System.IO.File;

namespace Telranor.eNet.Messenger
{
    public class DeviceManager
    {
        /// <summary>
        /// Receives the loaded devices, without those whose LoginType is Child.
        /// </summary>
        public delegate void OnDevicesLoadedHandler(ICollection<Device> devices);

        public event OnDevicesLoadedHandler OnDevicesLoaded;
        /// <summary>
        /// Support facility with Id -1, appended last by SetFacilities and holding the support
        /// device once links are applied.
        /// </summary>
        private readonly Facility _supportFacility;

        private ObservableCollection<Facility> _facilities = new ObservableCollection<Facility>();

        private ObservableCollection<Device> _devices = new ObservableCollection<Device>();

        /// <summary>
        /// Starts as the default support device built in the constructor; SetDevices replaces it
        /// with an incoming device whose Id is -1.
        /// </summary>
        private Device _supportDevice;

        private List<DeviceFacilityLink> _deviceFacilityLinks = new List<DeviceFacilityLink>();

        /// <summary>
        /// Filled lazily by GetDeviceById and GetDevicesByRole and emptied by SetDevices.
        /// </summary>
        private readonly Dictionary<int, Device> _cachedDevicesById = new Dictionary<int, Device>();
        /// <summary>
        /// Key is the role name, a bar, then the organization ids; the value is the very list
        /// handed to callers.
        /// </summary>
        private readonly Dictionary<string, List<Device>> _cachedDevicesByRole = new Dictionary<string, List<Device>>();

        public ObservableCollection<Facility> Facilities
        {
            get { return _facilities; }
        }
        
        public ObservableCollection<Device> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// False from SetFacilities until SetDeviceFacilityLinks finishes; SaveCollapsedFacilityIds
        /// does nothing while it is false.
        /// </summary>
        public bool AreDevicesLoaded { get; set; }

        public DeviceManager()
        {
            AreDevicesLoaded = false;

            _supportFacility = new Facility {Id = -1, Name = "Customer Service"};
            _supportDevice = new Device {Id = -1, Name = "Support", Alias = "Support", SipAddress = "support@voip.example", Type = Device.Types.Support};
        }

        public Device GetDeviceById(int deviceId)
        {
            // Once an id is cached, that device is returned even if a device with the same id is
            // added to the collection later, as AddGroups does for group devices.
            if (_cachedDevicesById.ContainsKey(deviceId))
            {
                return _cachedDevicesById[deviceId];
            }

            // On a miss the first device with the id is cached; an unknown id returns null and
            // caches nothing, so it is rescanned on every call.
            foreach (var device in _devices)
            {
                if (device.Id == deviceId)
                {
                    _cachedDevicesById.Add(deviceId, device);
                    return device;
                }
            }
            
            return null;
        }

        public List<Device> GetDevicesByRole(string roleName, List<int> organizationIds)
        {
            // One role with different organization lists gives different keys and so separate
            // cached results.
            var key = roleName + "|" + Conversion.ListToString(organizationIds, ",");

            if (_cachedDevicesByRole.ContainsKey(key))
            {
                // A hit returns the same list instance each time, so a caller that changes it
                // changes the cached result too.
                return _cachedDevicesByRole[key];
            }

            var devices = new List<Device>();

            foreach (var device in _devices)
            {
                // A device matches when any case role has the role name, compared ordinally
                // ignoring case, and, unless organizationIds is null, its OrganizationId is in the
                // list; null CaseRoles never matches.
                if (device.CaseRoles?.Any(r => 0 == string.Compare(r.Name, roleName, System.StringComparison.OrdinalIgnoreCase)) == true && (organizationIds == null || organizationIds.Contains(device.OrganizationId)))
                {
                    devices.Add(device);
                }

                // Every scanned device goes into the id cache whether it matched or not; an id
                // already cached keeps its first device.
                if (!_cachedDevicesById.ContainsKey(device.Id))
                {
                    _cachedDevicesById.Add(device.Id, device);
                }
            }

            _cachedDevicesByRole.Add(key, devices);
            return devices;
        }

      public Device GetDeviceByName(string name)
        {
            foreach (var device in _devices)
            {
                // Case-insensitive comparison; the first matching device is returned.
                if (string.Compare(device.Name, name, true) == 0)
                {
                    return device;
                }
            }

            return null;
        }

        public Device GetDeviceByAlias(string alias)
        {
            foreach (var device in _devices)
            {
                if (string.Compare(device.Alias, alias, true) == 0)
                {
                    return device;
                }
            }

            return null;
        }

        public List<Device> GetFacilityDevices(string facilityName)
        {
            var devices = new List<Device>();

            foreach (var facility in _facilities)
            {
                // Exact, case-sensitive name match; devices of every facility sharing the name are
                // gathered into a new list.
                if (facility.Name == facilityName)
                {
                    foreach (var device in facility.Devices)
                    {
                        devices.Add(device);
                    }
                }
            }

            return devices;
        }

        public void SetFacilities(List<Facility> facilities)
        {
            // Marks loading as unfinished, so SaveCollapsedFacilityIds skips saving until the
            // links are applied again.
            AreDevicesLoaded = false;
            _facilities.Clear();

            foreach (var facility in facilities)
            {
                _facilities.Add(facility);
            }

            // The support facility goes after the given ones; AddGroups later appends group
            // facilities after it.
            _facilities.Add(_supportFacility);
        }

        public void SetDevices(List<Device> devices)
        {
            // Both caches hold devices from the previous list, so they are cleared before it is
            // replaced.
            _cachedDevicesById.Clear();
            _cachedDevicesByRole.Clear();
            
            _devices.Clear();

            foreach (var device in devices)
            {
                // An incoming device with Id -1 takes the place of the support device and is
                // forced to the support type, facility and visibility; with several, the last
                // wins, and with none the previous support device is kept.
                if (device.Id == -1)
                {
                    _supportDevice = device;
                    _supportDevice.Type = Device.Types.Support;
                    _supportDevice.Facility = _supportFacility;
                    _supportDevice.IsVisibleDestination = true;
                }
                else
                {
                    _devices.Add(device);
                }
            }
            
            // The support device is appended after all regular devices.
            _devices.Add(_supportDevice);
        }

        public void SetDeviceFacilityLinks(List<DeviceFacilityLink> links)
        {
            _deviceFacilityLinks = links;

            // Runs first because it clears each facility's devices and relinks them by id; it sees
            // only the entries present before AddGroups appends the group facilities and devices.
            UpdateDeviceFacilityReferences();
            AddGroups();
            LoadCollapsedFacilityIds();
            
            AreDevicesLoaded = true;

            // Subscribers get a new list without Child-login devices; the collection itself still
            // holds them.
            OnDevicesLoaded?.Invoke(_devices.Where(d => d.LoginType != LoginType.Child).ToList());
        }

        private void AddGroups()
        {
            // Group facilities are appended without any duplicate check.
            foreach (var f in Globals.GroupSettings.Facilities)
            {
                _facilities.Add(f);
            }

            // A group device is added only when a visible device with its id already exists; the
            // break leaves the inner loop right after the add, so the changed collection is not
            // enumerated further.
            foreach (var d in Globals.GroupSettings.Devices)
            {
                foreach (var existingDevices in _devices)
                {
                    if (d.Id == existingDevices.Id && existingDevices.IsVisibleDestination)
                    {
                        _devices.Add(d);
                        break;
                    }
                }
            }
        }

        private void UpdateDeviceFacilityReferences()
        {
            foreach (var f in _facilities)
            {
                // Clearing first lets a repeated call rebuild memberships instead of adding
                // duplicates.
                f.Devices.Clear();
            }

            // Links naming an unknown device or facility are skipped. A device in several links is
            // added to each facility, but its Facility ends as the last one matched.
            foreach (var link in _deviceFacilityLinks)
            {
                var device = GetDeviceById(link.DeviceId);

                if (device != null)
                {
                    var facility = GetFacilityById(link.FacilityId);

                    if (facility != null)
                    {
                        device.Facility = facility;
                        facility.Devices.Add(device);
                    }
                }
            }

            // The support facility is in _facilities, so its list was just cleared; the support
            // device is reattached here without needing a link.
            _supportFacility.Devices.Add(_supportDevice);
            _supportDevice.Facility = _supportFacility;
        }

        private Facility GetFacilityById(int id)
        {
            foreach (var f in _facilities)
            {
                if (f.Id == id)
                {
                    return f;
                }
            }

            return null;
        }

        /// <summary>
        /// Goes by facility membership rather than the device's Facility property, so a device
        /// listed in several facilities yields the first that lists it.
        /// </summary>
        public Facility GetFacilityByDeviceId(int deviceId)
        {
            foreach (var f in _facilities)
            {
                foreach (var d in f.Devices)
                {
                    if (d.Id == deviceId)
                    {
                        return f;
                    }
                }
            }

            return null;
        }

        public void SaveCollapsedFacilityIds()
        {
            if (AreDevicesLoaded == false)
            {
                return;
            }

            if (Properties.Settings.Default.CollapsedFacilityIds == null)
            {
                Properties.Settings.Default.CollapsedFacilityIds = new System.Collections.Specialized.StringCollection();
            }

            // The stored list is replaced, not merged: a facility expanded since the last save
            // drops out.
            Properties.Settings.Default.CollapsedFacilityIds.Clear();

            foreach (var facility in Facilities)
            {
                if (facility.IsExpanded == false)
                {
                    // Ids are stored as text because the setting is a StringCollection.
                    Properties.Settings.Default.CollapsedFacilityIds.Add(facility.Id.ToString());
                }
            }

            Properties.Settings.Default.Save();
        }

        private void LoadCollapsedFacilityIds()
        {
            if (Properties.Settings.Default.CollapsedFacilityIds == null)
            {
                return;
            }

            // Only collapses matched facilities and never expands one; stored ids with no facility
            // are ignored.
            foreach (var id in Properties.Settings.Default.CollapsedFacilityIds)
            {
                foreach (var facility in Facilities)
                {
                    if (facility.Id.ToString() == id)
                    {
                        facility.IsExpanded = false;
                    }
                }
            }
        }
    }
}
