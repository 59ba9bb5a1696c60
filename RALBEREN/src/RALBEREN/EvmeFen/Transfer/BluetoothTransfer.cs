using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils.Log;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Exposed to COM under a fixed GUID and ProgId; changing either breaks existing COM clients
    /// that bind to them. Events are raised through ITransferEvents.
    /// </summary>
    [Guid("6B0E16F9-F214-4ef2-A196-6B4B6FC1B776")]
    [ComSourceInterfaces(typeof(ITransferEvents))]
    [ProgId("RALBEREN.EvmeFen.Transfer.BluetoothTransfer")]
    public class BluetoothTransfer : SerialTransfer, IBluetoothTransfer
    {
        #region Constructor
        /// <summary>
        /// Die Klasse BluetoothTransfer wird Initialisiert.
        /// </summary>
        /// <example>
        /// <code>
        /// var bt = new BluetoothTransfer();
        /// </code>
        /// </example>
        public BluetoothTransfer()
        {
        }
        #endregion
    }
}
