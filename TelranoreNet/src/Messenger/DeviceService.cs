/*
 * Holds the client's facility and device lists as observable collections and answers lookups over
 * them. Loading takes three steps. SetFacilities replaces the facilities and appends the built-in
 * support facility. SetDevices replaces the devices and appends the support device.
 * SetDeviceFacilityLinks wires devices to facilities, adds configured groups, restores collapsed
 * facilities, marks loading finished and raises LoadedDevices on the UI dispatcher. Links are
 * resolved through GetDeviceById and GetFacilityById, so the first two steps must come before the
 * third, and id and role lookups are memoized in dictionaries that SetDevices empties.
 */
using Telranor.eNet.Messenger.Devices;
using Telranor.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Telranor.eNet.Messenger
{
    public class DeviceService
    {
        /// <summary>
        /// Raised at the end of SetDeviceFacilityLinks with the loaded devices, minus those whose
        /// LoginType is Child.
        /// </summary>
        public delegate void OnDevicesLoadedHandler(ICollection<Device> devices);
        public event OnDevicesLoadedHandler LoadedDevices;

        public ObservableCollection<Facility> Facilities { get { return _facilities; } }
        public ObservableCollection<Device> Devices { get { return _devices; } }
        /// <summary>
        /// False from construction and after each SetFacilities call until SetDeviceFacilityLinks
        /// finishes; SaveCollapsedFacilityIds does nothing while it is false.
        /// </summary>
        public bool AreDevicesLoaded { get; set; }


        private ObservableCollection<Facility> _facilities = new ObservableCollection<Facility>();
        private ObservableCollection<Device> _devices = new ObservableCollection<Device>();
        /// <summary>
        /// Replaced wholesale by SetDeviceFacilityLinks; each link pairs a DeviceId with a
        /// FacilityId.
        /// </summary>
        private List<DeviceFacilityLink> _deviceFacilityLinks = new List<DeviceFacilityLink>();
        /// <summary>
        /// Memo for GetDeviceById, filled lazily by it and by GetDevicesByRole; emptied only by
        /// SetDevices.
        /// </summary>
        private readonly Dictionary<int, Device> _cachedDevicesById = new Dictionary<int, Device>();
        /// <summary>
        /// Memo for GetDevicesByRole keyed by role name plus organization list; emptied only by
        /// SetDevices.
        /// </summary>
        private readonly Dictionary<string, List<Device>> _cachedDevicesByRole = new Dictionary<string, List<Device>>();

        /// <summary>
        /// Id -1 entry that every SetFacilities call appends to the facilities;
        /// UpdateDeviceFacilityReferences gives it the support device.
        /// </summary>
        private readonly Facility _supportFacility;
        /// <summary>
        /// Default support device, replaced in SetDevices by any incoming device whose Id is -1.
        /// </summary>
        private Device _supportDevice;

        /// <summary>
        /// Captured so LoadedDevices handlers run on the application's dispatcher thread.
        /// </summary>
        protected readonly System.Windows.Threading.Dispatcher _uiDispatcher;


        public DeviceService()
        {
            AreDevicesLoaded = false;

            _supportFacility = new Facility()
            {
                Id = -1,
                Name = "Customer Service"
            };


            _supportDevice = new Device()
            {
                Id = -1,
                Name = "Support",
                Alias = "Support",
                SipAddress = "helpdesk@voip.example",
                Type = Device.Types.Support
            };

            // Requires a running WPF Application, because Application.Current is read here once,
            // at construction.
            _uiDispatcher = System.Windows.Application.Current.Dispatcher;

        }


        /// <summary>
        /// Checks the memo first, then scans Devices and memoizes the first device with that Id. A
        /// miss returns null and is not memoized, so each later lookup for that Id rescans.
        /// </summary>
        public Device GetDeviceById(int deviceId)
        {
            if (_cachedDevicesById.ContainsKey(deviceId))
            {
                return _cachedDevicesById[deviceId];
            }
            foreach (Device device in _devices)
            {
                if (device.Id == deviceId)
                {
                    _cachedDevicesById.Add(deviceId, device);
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns all devices that use the specified case role
        /// </summary>
        /// <param name="roleName">Name of case role</param>
        /// <param name="organizationIds">If null, devices of all organizations are returned; otherwise devices must belong to one of the specified organizations</param>
        /// <returns></returns>
        public List<Device> GetDevicesByRole(string roleName, List<int> organizationIds)
        {
            // Both the role name and the organization list go into the key. Role matching below
            // ignores case but the key does not, so "Nurse" and "nurse" are cached as separate
            // entries with the same contents.
            string cacheKey = roleName + "|" + Telranor.Utilities.Conversion.ListToString(organizationIds, ",");
            if (_cachedDevicesByRole.ContainsKey(cacheKey))
            {
                // The cached list instance itself is returned, so changes a caller makes to it
                // show up in later calls with the same key.
                return _cachedDevicesByRole[cacheKey];
            }

            List<Device> devices = new List<Device>();


            foreach (Device device in _devices)
            {
                // CaseRoles may be null; the ?. together with == true treats that as no match.
                if (device.CaseRoles?.Any(r => string.Compare(r.Name, roleName, StringComparison.OrdinalIgnoreCase) == 0) == true)
                {
                    // A null organizationIds means no organization filter.
                    if (organizationIds == null || organizationIds.Contains(device.OrganizationId))
                    {
                        devices.Add(device);
                    }
                }

                // Every device passes through here, so the full scan also fills the id memo.
                if (!_cachedDevicesById.ContainsKey(device.Id))
                    _cachedDevicesById.Add(device.Id, device);
            }

            _cachedDevicesByRole.Add(cacheKey, devices);
            return devices;
        }

        /// <summary>
        /// Matches Name case-insensitively; the first match wins, and the result is null when
        /// nothing matches.
        /// </summary>
        public Device GetDeviceByName(string name)
        {
            foreach (Device device in _devices)
            {
                if (string.Compare(device.Name, name, true) == 0)
                {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// A null or empty alias returns null without scanning.
        /// </summary>
        public Device GetDeviceByAlias(string alias)
        {
            if (string.IsNullOrEmpty(alias))
                return null;

            foreach (Device device in _devices)
            {
                if (string.Compare(device.Alias, alias, true) == 0)
                {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the devices of every facility with that Id into a new list, so changing the
        /// result leaves the facilities untouched.
        /// </summary>
        public List<Device> GetFacilityDevices(int facilityId)
        {
            List<Device> facilityDevices = new List<Device>();

            foreach (Facility facility in _facilities)
            {
                if (facility.Id == facilityId)
                {
                    foreach (Device device in facility.Devices)
                    {
                        facilityDevices.Add(device);
                    }
                }
            }

            return facilityDevices;
        }

        /// <summary>
        /// Unlike the device lookups, this facility name match is case-sensitive.
        /// </summary>
        public List<Device> GetFacilityDevices(string facilityName)
        {
            List<Device> facilityDevices = new List<Device>();

            foreach (Facility facility in _facilities)
            {
                if (facility.Name == facilityName)
                {
                    foreach (Device device in facility.Devices)
                    {
                        facilityDevices.Add(device);
                    }
                }
            }

            return facilityDevices;
        }

        /// <summary>
        /// The organization is taken from the facility, not the device, so a device linked to two
        /// facilities of that organization appears twice.
        /// </summary>
        public List<Device> GetOrganizationDevices(int organizationId)
        {
            List<Device> orgDevices = new List<Device>();

            foreach (Facility facility in _facilities)
            {
                if (facility.OrganizationId == organizationId)
                {
                    foreach (Device device in facility.Devices)
                    {
                        orgDevices.Add(device);
                    }
                }
            }

            return orgDevices;
        }




        /// <summary>
        /// Resets AreDevicesLoaded because the facilities' device lists are rebuilt only by the
        /// later SetDeviceFacilityLinks call.
        /// </summary>
        public void SetFacilities(List<Facility> facilities)
        {
            AreDevicesLoaded = false;
            _facilities.Clear();
            foreach (Facility facility in facilities)
            {
                _facilities.Add(facility);
            }
            
            // The support facility always ends the list, so UpdateDeviceFacilityReferences clears
            // and refills it along with the rest.
            _facilities.Add(_supportFacility);
        }

        public void SetDevices(List<Device> devices)
        {
            // Both memos hold references into the old device list, so they are emptied before that
            // list is replaced.
            _cachedDevicesById.Clear();
            _cachedDevicesByRole.Clear();
            _devices.Clear();
            foreach (Device device in devices)
            {
                //special case for support device
                if (device.Id == -1)
                {
                    // The incoming support device replaces the default and is forced to Support
                    // type, the support facility and visible; if several devices have Id -1, the
                    // last one wins.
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

            //don't forget to push in support device
            _devices.Add(_supportDevice);

        }



        /// <summary>
        /// Must follow SetFacilities and SetDevices: links are resolved against the current devices
        /// and facilities, and groups are added only when their Id is already among the devices.
        /// </summary>
        public void SetDeviceFacilityLinks(List<DeviceFacilityLink> links)
        {
            _deviceFacilityLinks = links;
            UpdateDeviceFacilityReferences();
            // Runs after the references are rebuilt, so group facilities and group devices are
            // neither cleared nor relinked in this pass.
            AddGroups();
            // Applied last so the stored collapsed state overrides the facilities' IsExpanded
            // values, including those of group facilities.
            LoadCollapsedFacilityIds();
            AreDevicesLoaded = true;

            if (LoadedDevices != null)
            {
                // Handlers receive a new list, filtered of Child login types and built at call
                // time; Invoke blocks until the dispatcher has run them.
                _uiDispatcher.Invoke(LoadedDevices, Devices.Where(d => (d.LoginType != LoginType.Child)).ToList());
            }

        }


        private void AddGroups()
        {
            // Group facilities are appended after the support facility.
            foreach (Facility facility in Globals.GroupSettings.Facilities)
            {
                _facilities.Add(facility);
            }

            // A group is added only if a visible device with the same Id is already present; the
            // group object is then placed in Devices next to that device and shares its Id.
            foreach (Device group in Globals.GroupSettings.Devices)
            {
                //only allow adding groups that are already provisioned for the user
                foreach (Device device in _devices)
                {
                    if (group.Id == device.Id && device.IsVisibleDestination)
                    {
                        _devices.Add(group);
                        // The break also ends the enumeration right after Add; continuing to
                        // enumerate the modified collection would throw.
                        break;
                    }
                }
            }
        }

        private void UpdateDeviceFacilityReferences()
        {
            // Starting every facility's list empty keeps repeated calls from duplicating devices.
            foreach (Facility facility in _facilities)
            {
                facility.Devices.Clear();
            }

            foreach (DeviceFacilityLink link in _deviceFacilityLinks)
            {
                // Links that name an unknown device or facility are skipped without error.
                Device device = GetDeviceById(link.DeviceId);
                if (device != null)
                {
                    Facility facility = GetFacilityById(link.FacilityId);
                    if (facility != null)
                    {
                        // A device linked to several facilities appears in each facility's list,
                        // but its Facility property keeps the last link processed.
                        device.Facility = facility;
                        facility.Devices.Add(device);
                    }
                }
            }

            // Done after the loop because the clearing step above also emptied the support
            // facility.
            _supportFacility.Devices.Add(_supportDevice);
            _supportDevice.Facility = _supportFacility;

        }

        /// <summary>
        /// Returns the first facility with the Id, or null.
        /// </summary>
        private Facility GetFacilityById(int id)
        {
            foreach (Facility facility in _facilities)
            {
                if (facility.Id == id)
                    return facility;
            }
            return null;
        }

        /// <summary>
        /// Scans the facilities' device lists, so it finds only devices placed there by
        /// UpdateDeviceFacilityReferences or AddGroups; returns the first facility holding the Id.
        /// </summary>
        public Facility GetFacilityByDeviceId(int deviceId)
        {
            foreach (Facility facility in _facilities)
            {
                foreach (Device device in facility.Devices)
                {
                    if (device.Id == deviceId)
                        return facility;
                }
            }
            return null;
        }


        public void SaveCollapsedFacilityIds()
        {
            // Saving is skipped until loading has finished. Before LoadCollapsedFacilityIds runs,
            // the facilities' IsExpanded values do not yet reflect the stored state and would
            // overwrite it.
            if (!AreDevicesLoaded)
                return;

            if (Telranor.eNet.Properties.Settings.Default.CollapsedFacilityIds == null)
                Telranor.eNet.Properties.Settings.Default.CollapsedFacilityIds = new StringCollection();

            // The stored set is rebuilt from scratch, so it lists exactly the facilities that are
            // collapsed now.
            Telranor.eNet.Properties.Settings.Default.CollapsedFacilityIds.Clear();

            foreach (Facility facility in Facilities)
            {
                if (!facility.IsExpanded)
                {
                    // Ids are stored in their decimal string form, which LoadCollapsedFacilityIds
                    // compares against.
                    Telranor.eNet.Properties.Settings.Default.CollapsedFacilityIds.Add(facility.Id.ToString());
                }
            }

            Telranor.eNet.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Only collapses: facilities missing from the stored set keep their current IsExpanded
        /// value, and stored ids with no matching facility are ignored.
        /// </summary>
        private void LoadCollapsedFacilityIds()
        {
            if (Telranor.eNet.Properties.Settings.Default.CollapsedFacilityIds == null)
                return;

            foreach (string facilityId in Telranor.eNet.Properties.Settings.Default.CollapsedFacilityIds)
            {
                foreach (Facility facility in Facilities)
                {
                    if (facility.Id.ToString() == facilityId)
                    {
                        facility.IsExpanded = false;
                    }
                }
            }
        }



    }


}
