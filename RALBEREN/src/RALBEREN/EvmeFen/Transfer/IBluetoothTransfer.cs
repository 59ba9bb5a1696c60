// Written for this build: the interface of BluetoothTransfer was missing. A Bluetooth transfer
// is a serial transfer over the Bluetooth serial port.
namespace RALBEREN.EvmeFen.Transfer
{
    public interface IBluetoothTransfer : ISerialTransfer
    {
    }
}
