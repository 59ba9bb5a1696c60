// Stand-in for the discovery engine: the multicast DNS engine that found the monitors and AEDs on
// the network is missing, and no device is here to answer. A discovery run raises Starting and
// Finished and finds no device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Creates the discovery of a service.
    /// </summary>
    public static class DiscoveryFactory
    {
        public static IDiscovery Create(DiscoveryTargetService targetService)
        {
            return new Discovery(targetService);
        }
    }

    /// <summary>
    /// The address of a device found on the network.
    /// </summary>
    public class DiscoveryAddress
    {
        public DiscoveryAddress(string name, IPAddress address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; private set; }

        public IPAddress Address { get; private set; }

        public string AddressAsString
        {
            get { return Address == null ? string.Empty : Address.ToString(); }
        }

        public override string ToString()
        {
            return AddressAsString;
        }
    }

    public class DiscoveryEventArgs : EventArgs
    {
        public DiscoveryEventArgs(DiscoveryAddress address)
        {
            Address = address;
        }

        public DiscoveryAddress Address { get; private set; }
    }

    internal sealed class Discovery : IDiscovery
    {
        private readonly DiscoveryTargetService _targetService;
        private readonly List<DiscoveryAddress> _visibleAddresses = new List<DiscoveryAddress>();

        internal Discovery(DiscoveryTargetService targetService)
        {
            _targetService = targetService;
        }

        public DiscoveryTargetService TargetService
        {
            get { return _targetService; }
        }

        public event EventHandler<DiscoveryEventArgs> Found;
        public event EventHandler Starting;
        public event EventHandler Finished;

        public List<DiscoveryAddress> VisibleAddresses
        {
            get { return _visibleAddresses; }
        }

        /// <summary>
        /// In seconds.
        /// </summary>
        public int MaximumDuration { get; set; }

        public List<DiscoveryAddress> DiscoverNow()
        {
            if (Starting != null)
            {
                Starting(this, EventArgs.Empty);
            }
            if (Finished != null)
            {
                Finished(this, EventArgs.Empty);
            }
            return new List<DiscoveryAddress>(_visibleAddresses);
        }

        public void Cancel()
        {
        }

        public DiscoveryAddress this[string name]
        {
            get { return _visibleAddresses.FirstOrDefault(a => a.Name == name); }
        }

        public void Dispose()
        {
        }
    }
}
