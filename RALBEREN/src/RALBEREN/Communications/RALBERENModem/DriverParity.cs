using System.Net.Sockets;

using RALBEREN.EvmeFen.Transfer;
using System.Net.NetworkInformation;

namespace RALBEREN.Communications.RALBERENModem
{
    #region Encapsulation for Parity, VMF/RALBERENModem.cs -- Zeus upgrades
    /// <summary>
    /// Specifies values for configuring the driver parity.
    /// </summary>
    public enum DriverParity
    {
        /// <summary>
        /// No parity.
        /// </summary>
        None = 0,
        /// <summary>
        /// Odd parity.
        /// </summary>
        Odd = 1,
        /// <summary>
        /// Even parity.
        /// </summary>
        Even = 2,
        /// <summary>
        /// Mark parity.
        /// </summary>
        Mark = 3,
        /// <summary>
        /// Space parity.
        /// </summary>
        Space = 4
    }
    #endregion
}
