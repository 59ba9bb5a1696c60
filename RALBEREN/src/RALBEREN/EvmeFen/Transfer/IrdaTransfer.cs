// Written for this build: the base of the IrDA transfers was missing. It opens an IrDA socket
// through WS2_32 (Windows only), lists the devices in range and sends and receives on the socket.
using System;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// An IrDA socket to a device.
    /// </summary>
    public abstract class IrdaTransfer
    {
        private const int AF_IRDA = 26;
        private const int SOCK_STREAM = 1;
        private const int SOL_IRLMP = 255;
        private const int SOCKET_ERROR = -1;
        private const int INVALID_SOCKET = -1;

        /// <summary>
        /// The IrDA socket, or IntPtr.Zero when none is open.
        /// </summary>
        protected IntPtr socket = IntPtr.Zero;

        /// <summary>
        /// Starts Winsock 2.2 and opens the IrDA socket.
        /// </summary>
        protected void InitDeviceList()
        {
            WinsockNative.WsaStartupData data = new WinsockNative.WsaStartupData();
            if (WinsockNative.Startup(0x0202, ref data) != 0)
            {
                throw new ApplicationException(String.Format(Resource.Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));
            }
            int handle = WinsockNative.CreateSocket(AF_IRDA, SOCK_STREAM, 0);
            if (handle == INVALID_SOCKET)
            {
                throw new ApplicationException(String.Format(Resource.Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));
            }
            socket = new IntPtr(handle);
        }

        /// <summary>
        /// Fills the list with the devices in range.
        /// </summary>
        private protected void GetDeviceList(ref WinsockNative.WsaProtocolList list)
        {
            int size = Marshal.SizeOf(typeof(WinsockNative.WsaProtocolList));
            if (WinsockNative.GetSocketOption(socket, SOL_IRLMP, WinsockNative.IrdaOption.EnumDevices, ref list, ref size) == SOCKET_ERROR)
            {
                list.Count = 0;
            }
        }

        protected void Write(string command)
        {
            if (WinsockNative.Send(socket, command, command.Length, 0) == SOCKET_ERROR)
            {
                throw new ApplicationException(String.Format(Resource.Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));
            }
        }

        /// <summary>
        /// Receives up to length bytes; fewer when the device stops sending.
        /// </summary>
        protected byte[] Read(int length)
        {
            byte[] buffer = new byte[length];
            int received = 0;
            while (received < length)
            {
                byte[] chunk = new byte[length - received];
                int count = WinsockNative.Receive(socket, chunk, chunk.Length, 0);
                if (count == SOCKET_ERROR)
                {
                    throw new ApplicationException(String.Format(Resource.Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));
                }
                if (count == 0)
                {
                    break;
                }
                Array.Copy(chunk, 0, buffer, received, count);
                received += count;
            }
            if (received < length)
            {
                Array.Resize(ref buffer, received);
            }
            return buffer;
        }

        protected void ClosePort()
        {
            if (socket != IntPtr.Zero)
            {
                WinsockNative.CloseSocket(socket);
                socket = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// IAS class names of the IrDA services that the devices offer.
    /// </summary>
    internal static class IpxSocketNames
    {
        public const string BlackToothHolder = "IrDA:IrCOMM";
        public const string IRHolder = "IrLPT";
    }

    /// <summary>
    /// Commands of the device's record protocol; the device answers each with its first field.
    /// The device's own command texts are not known here: these are named after their members.
    /// </summary>
    internal static class pinCommands
    {
        public const string GetMaxRecord = "GETMAXRECORD\n";
        public const string GetRecordType = "GETRECORDTYPE,{0}\n";
        public const string GetRecordLength = "GETRECORDLENGTH\n";
        public const string GetRecord = "GETRECORD,{0},{1}\n";
    }

    /// <summary>
    /// Values of the device's answers.
    /// </summary>
    internal static class pinCommandParameters
    {
        public const string TWAHRDQ = "TWAHRDQ";
    }
}
