/*
 * Native bindings for three libraries: a flash card driver library, Winsock in WS2_32.dll, and
 * MCELIB.dll for card slots. The static classes only map entry points and lay out structs for
 * marshaling; they open nothing and keep no state, so handles, sockets and callbacks belong to
 * callers. Flash calls share the IntPtr from GetDriveHandle until ReleaseDriveHandle. Winsock
 * calls need Startup first, as the Winsock standard requires. MCE calls take a slot byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

#region CSM declarations
/// <summary>
/// Provides low-level access for the purpose of reading and writing
/// content in a CMS/OMNIDRIVE Compact Flash Card Using CSM API.
/// </summary>
/// <remarks>
/// Prototypes, supplemental structs, and constants are taken from CSMDLL.h,
/// except for small modifications as necessary to make them compatible
/// with .NET marshaling
/// </remarks>
internal static class FlashDriverNative
{
    /// <summary>
    /// The opened handle is written into the ref argument and the int return carries the library's
    /// status. The read, size and erase calls then take that handle, and ReleaseDriveHandle ends
    /// its use.
    /// </summary>
    [DllImport("CSMDLL.dll", EntryPoint = "CSMGetDriveHandle")]
    internal static extern int GetDriveHandle(string drive, ref IntPtr handle, int options);
    [DllImport("CSMDLL.dll", EntryPoint = "CSMReleaseDriveHandle")]
    internal static extern void ReleaseDriveHandle(IntPtr handle);
    /// <summary>
    /// GetFirstDriver and GetNextDriver both fill a DriverEntry by ref, so one struct can be reused
    /// across an enumeration.
    /// </summary>
    [DllImport("CSMDLL.dll", EntryPoint = "CSMGetFirstDriver")]
    internal static extern int GetFirstDriver(ref DriverEntry entry);
    [DllImport("CSMDLL.dll", EntryPoint = "CSMGetNextDriver")]
    internal static extern int GetNextDriver(ref DriverEntry entry);
    [DllImport("CSMDLL.dll", EntryPoint = "CSMReadFlashID")]
    internal static extern UInt32 ReadFlashId(IntPtr handle, UInt16 device, UInt16 chip, ref FlashChipInfo info);
    [DllImport("CSMDLL.dll", EntryPoint = "CSMFlashGetSize")]
    internal static extern UInt32 GetFlashSize(IntPtr handle, UInt16 device, UInt16 chip, ref FlashChipInfo info, ref UInt32 size);
    /// <summary>
    /// [Out] makes the native writes visible in the managed buffer; length tells the native side
    /// how many bytes it may write there.
    /// </summary>
    [DllImport("CSMDLL.dll", EntryPoint = "CSMReadBlock")]
    internal static extern UInt32 ReadBlock(IntPtr handle, UInt16 device, UInt16 chip, UInt32 address, [Out]byte[] buffer, UInt32 length);
    [DllImport("CSMDLL.dll", EntryPoint = "CSMFlashEraseBlock")]
    internal static extern UInt32 EraseFlashBlock(IntPtr handle, UInt16 device, UInt16 chip, ref FlashChipInfo info, UInt32 block);

    /// <summary>
    /// With no StructLayout attribute these structs use sequential layout. FlashChipInfo holds
    /// scalars at offsets 0, 2, 4, 8, 12 and 14, then 8 inline UInt16s (16 bytes), for 32 bytes in
    /// all.
    /// </summary>
    internal struct FlashChipInfo
    {
        public UInt16 Manufacturer;
        public UInt16 DeviceId;
        public UInt32 Size;
        public UInt32 Flags;
        public UInt16 Width;
        public UInt16 Height;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public UInt16[] Reserved;
    }
    /// <summary>
    /// Four UInt32s (16 bytes) followed by 32 inline data bytes make 48 bytes.
    /// </summary>
    internal struct FlashBlockHeader
    {
        public UInt32 Offset;
        public UInt32 Length;
        public UInt32 Checksum;
        public UInt32 Address;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] Data;
    }
    internal struct DriverEntry
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] Serial;
        public DriverVersionInfo Details;
        public Int32 Status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt32[] Reserved;
    }
    internal struct DriverVersionInfo
    {
        /// <summary>
        /// Under the default ANSI character set each Char element marshals as one byte, so Code and
        /// Name take 4 and 16 bytes, placing MajorVersion at offset 20.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Char[] Code;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Char[] Name;
        public UInt16 MajorVersion;
        public UInt16 MinorVersion;
        public UInt32 Build;
        public UInt16 Revision;
        public UInt16 Flags;
        public UInt16 Id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public UInt16[] Extra;
    }
}
#endregion CSM envelope

#region winsock declarations
/// <summary>
/// Encapsulates exported Winsock functions, structs, and so on.
/// </summary>
internal static partial class WinsockNative
{
    /// <summary>
    /// Returns 0 on success or an error code directly. The requested version packs major into the
    /// low byte and minor into the high byte, so version 2.2 is 0x0202.
    /// </summary>
    [DllImport("WS2_32.dll", EntryPoint = "WSAStartup", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern int Startup(UInt16 wVersionRequested,
        ref WsaStartupData lpWsaData);

    /// <summary>
    /// SetLastError = true on every import here also lets Marshal.GetLastWin32Error read the
    /// Winsock error after a call.
    /// </summary>
    [DllImport("WS2_32.dll", EntryPoint = "WSAGetLastError", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern int GetLastError();

    [DllImport("WS2_32.dll", EntryPoint = "socket", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern int CreateSocket(Int32 af,
        Int32 type, Int32 protocol);

    [DllImport("WS2_32.dll", EntryPoint = "closesocket", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern int CloseSocket(IntPtr s);

    /// <summary>
    /// Both overloads bind the same getsockopt entry point and differ only in the struct that
    /// optval points to. optlen goes in as the buffer size and comes back as the bytes written.
    /// </summary>
    [DllImport("WS2_32.dll", EntryPoint = "getsockopt", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern Int32 GetSocketOption(IntPtr s, Int32 level, IrdaOption optname,
        ref WsaNetworkInfo optval, ref Int32 optlen);

    [DllImport("WS2_32.dll", EntryPoint = "getsockopt", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern Int32 GetSocketOption(IntPtr s, Int32 level, IrdaOption optname,
        ref WsaProtocolList optval, ref Int32 optlen);

    [DllImport("WS2_32.dll", EntryPoint = "setsockopt", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern Int32 SetSocketOption(IntPtr s, Int32 level,
        IrdaOption optname, ref Int32 optval, Int32 optlen);

    [DllImport("WS2_32.dll", EntryPoint = "connect", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern Int32 Connect(IntPtr s,
        ref WsaSockAddr addr, Int32 namelen);

    /// <summary>
    /// Returns the number of bytes received, 0 when the peer has closed gracefully, or -1 on
    /// failure, after which GetLastError gives the reason.
    /// </summary>
    [DllImport("WS2_32.dll", EntryPoint = "recv", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern Int32 Receive(IntPtr s, [Out] byte[] buf, Int32 len,
        Int32 flags);

    /// <summary>
    /// buf is marshaled as an ANSI string with one byte per character, so len counts those bytes;
    /// the return is the number of bytes sent, or -1.
    /// </summary>
    [DllImport("WS2_32.dll", EntryPoint = "send", CallingConvention = CallingConvention.StdCall,
        SetLastError = true)]
    internal static extern Int32 Send(IntPtr s, string buf, Int32 len, Int32 flags);

    /// <summary>
    /// Family (2 bytes), 4 inline bytes and a 25-byte inline string give 31 bytes, padded to 32 by
    /// Family's 2-byte alignment. ByValTStr truncates a longer Name so its terminator still fits.
    /// </summary>
    internal struct WsaSockAddr
    {
        public UInt16 Family;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] Data;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public String Name;
    }

    /// <summary>
    /// Entries always has room for exactly five records of 4 + 22 + 3 bytes each, whatever value
    /// Count holds.
    /// </summary>
    internal struct WsaProtocolList
    {
        public UInt32 Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public WsaProtocolEntry[] Entries;
    }
    internal struct WsaNetworkInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Prefix;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String HostName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String ServiceName;
        public UInt32 Flags;
        public WsaCombinedInfo Info;
    }
    internal struct WsaProtocolEntry
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] DeviceId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
        public String ServiceId;
        public Byte MajorVersion;
        public Byte MinorVersion;
        public Byte Type;
    }

    internal struct WsaDataBuffer
    {
        public UInt32 Length;
        public UInt32 Capacity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Byte[] Buffer;
    }
    internal struct WsaLargeBuffer
    {
        public UInt32 Length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public Byte[] Buffer;
    }
    internal struct WsaCombinedInfo
    {
        public Int32 Value;
        public WsaLargeBuffer First;
        public WsaDataBuffer Second;
    }
    internal struct WsaStartupData
    {
        // WSADATA
        public UInt16 Version;
        public UInt16 HighVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public String Description;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public String SystemStatus;
        public UInt16 MaxSockets;
        public UInt16 MaxUdpDatagrams;
        public String VendorInfo;
    }
}
#endregion Winsock envelope

#region MCE API declarations
/// <summary>
/// Encapsulates calls to MCELIB.DLL.
/// </summary>
internal static class MceNative
{
    [DllImport("MCELIB.dll", EntryPoint = "MCE_CheckWindow", CallingConvention = CallingConvention.StdCall)]
    internal static extern UInt16 CheckWindow(UInt32 TimeoutInMilliseconds);

    [DllImport("MCELIB.dll", EntryPoint = "MCE_Inserted", CallingConvention = CallingConvention.StdCall)]
    internal static extern UInt16 IsInserted(byte slot);

    /// <summary>
    /// Takes a slot and returns a value of the same byte type, so the result can be passed back in.
    /// </summary>
    [DllImport("MCELIB.dll", EntryPoint = "MCE_Next_Slot", CallingConvention = CallingConvention.StdCall)]
    internal static extern byte NextSlot(byte slot);

    /// <summary>
    /// Native code writes the serial text into the StringBuilder, so its capacity has to be large
    /// enough before the call; Attributes comes back by ref.
    /// </summary>
    [DllImport("MCELIB.dll", EntryPoint = "MCE_EvaluateCard", CallingConvention = CallingConvention.StdCall)]
    internal static extern UInt16 EvaluateCard(byte pCard, StringBuilder SrialNumber, ref Int32 Attributes);

    /// <summary>
    /// The caller must keep the StatusCallback referenced while native code can still invoke it;
    /// otherwise the garbage collector may reclaim the delegate.
    /// </summary>
    [DllImport("MCELIB.dll", EntryPoint = "MCE_OpWithFile", CallingConvention = CallingConvention.StdCall)]
    internal static extern UInt16 OperateWithFile(byte slot, byte pFunction, uint MaxFileSize, StringBuilder pFileName, UInt16 pTimeOut, MceNative.StatusCallback pCallBackFunction, [In, Out] ref byte pHandle, uint BlockSize);

    internal delegate Int32 StatusCallback(String message);

    [DllImport("MCELIB.dll", EntryPoint = "MCE_Restore", CallingConvention = CallingConvention.StdCall)]
    internal static extern void Restore();
}
#endregion
