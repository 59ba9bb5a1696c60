using System.Linq;
using System.Net.NetworkInformation;

namespace Telranor.Utilities
{
    public static class NetworkInfo
    {
        /// <summary>
        /// The MAC address (hex digits, no separators) of the first network interface that is up
        /// and is no loopback; an empty string when there is none.
        /// </summary>
        public static string GetMacAddress()
        {
            var networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            return networkInterface?.GetPhysicalAddress().ToString() ?? "";
        }
    }
}
