// Stand-in for the Bluetooth manager: the Bluetooth radio and the devices paired with it are not
// here. It knows no device address and reports Bluetooth as unavailable, so the communication
// client always takes its network path.
using System;
using System.Net.NetworkInformation;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Finds and talks to devices over Bluetooth.
    /// </summary>
    public sealed class BluetoothManager
    {
        private static readonly BluetoothManager instance = new BluetoothManager();

        private BluetoothManager()
        {
        }

        public static BluetoothManager Instance
        {
            get { return instance; }
        }

        public static BluetoothManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Whether the address is that of a known Bluetooth device; none is known here.
        /// </summary>
        public bool ContainsMacAdress(string address)
        {
            return false;
        }

        /// <summary>
        /// The port of the device's web service; no device answers here.
        /// </summary>
        public int? GetBluetoothServicePin(string address, bool upload)
        {
            return null;
        }

        public int? GetBluetoothServicePin(PhysicalAddress address, bool upload)
        {
            return null;
        }

        public bool IsBluetoothAvaliable()
        {
            return false;
        }

        /// <summary>
        /// Sends a request to the connected device and returns its reply.
        /// </summary>
        public string GetBluetoothData(string request)
        {
            throw new InvalidOperationException("Bluetooth is not available.");
        }

        public void ClosePeerClient()
        {
        }

        /// <summary>
        /// The address of the local Bluetooth radio; there is none here.
        /// </summary>
        public PhysicalAddress GetLocalAddress()
        {
            return PhysicalAddress.None;
        }
    }
}
