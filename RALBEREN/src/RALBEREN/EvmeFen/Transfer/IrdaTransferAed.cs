using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// This class provides methods for transfering files from an AED via a Infrared device
    /// </summary>
    [System.Runtime.InteropServices.ProgId("RALBEREN.EvmeFen.Transfer.IrDATransfer")]
    [System.Runtime.InteropServices.Guid("1E4360B7-20B7-4934-9222-F3563C552FB3")]
    public class IrdaTransferAed : IrdaTransfer, IIrDATransfer
    {
        /// <summary>
        /// License object
        /// </summary>
        private ILicense _license;
        /// <summary>
        /// Stores if reading is cancel
        /// </summary>
        private bool _cancelRead = false;
        /// <summary>
        /// The progress event
        /// </summary>
        private ProgressHandler _progressHandler;
        /// <summary>
        /// Specifies if all files will be uploaded. False will only upload episodic files (all events except individual detection)
        /// </summary>
        private bool _uploadAll = true;
        /// <summary>
        /// Bluetooth LE UUID's that the API knows about.
        /// </summary>
        private string[] _bluetoothDeviceUuids = new String[]
        {
            Resources.CPRBluetoothDeviceUUID,
            Resources.DFBluetoothDeviceUUID,
            Resources.FIBluetoothDeviceUUID          
        };
        /// <summary>
        /// Initializes a new instance of the <see cref="IrdaTransferAed"/> class.
        /// </summary>
        public IrdaTransferAed()
        {
            _license = new RALBEREN.EvmeFen.License.License();
            _license.ValidateLicense();
        }
        /// <summary>
        /// The header length
        /// </summary>
        private static readonly int _HEADER_LENGTH = 32;
        /// <summary>
        /// The buffer length
        /// </summary>
        private static readonly int _BUFFER_LENGTH = 1024;
        /// <summary>
        /// The read length
        /// </summary>
        private static readonly int _READ_LENGTH = _HEADER_LENGTH + _BUFFER_LENGTH;
        /// <summary>
        /// The length of the episode data written before the time stamp
        /// </summary>
        private const int _EPISODE_DATA_LENGTH = 246;
        /// <summary>
        /// The socket option level of the infrared link
        /// </summary>
        private const int SOL_IRLMP = 255;
        /// <summary>
        /// The infrared address family
        /// </summary>
        private const int AF_IRDA = 26;
        /// <summary>
        /// The value returned by a failed socket call
        /// </summary>
        private const int SOCKET_ERROR = -1;
        /// <summary>
        /// The episode bytes
        /// </summary>
        private static readonly byte[] _EPISODE_BYTES = new byte[] { 19, 3, (byte)'C', (byte)'I', (byte)'S', (byte)'@', 22, 0, 0, 0, 1, 0, 0, 0, 0, 1, (byte)'Z', (byte)'O', (byte)'L', (byte)'L' };
        /// <summary>
        /// The comma char
        /// </summary>
        private static readonly char COMMA_CHAR = ',';
        /// <summary>
        /// The comma string array
        /// </summary>
        private static readonly char[] COMMA_STRING = new char[] { COMMA_CHAR };
        /// <summary>
        /// The new line string array
        /// </summary>
        private static readonly char[] NEW_LINE_STRING = new char[] { '\n' };
        /// <summary>
        /// Sets the port.
        /// </summary>
        /// <value>The port.</value>
        public int Port
        {
            set { }
        }

        /// <summary>
        /// Sets the baud.
        /// </summary>
        /// <value>The baud.</value>
        public int Baud
        {
            set { }
        }

        /// <summary>
        /// Sets the type of the reader.
        /// </summary>
        /// <value>The type of the reader.</value>
        [Obsolete]
        public IrdaReaderType ReaderType
        {
            set { }
        }

        /// <summary>
        /// Cancel the read
        /// </summary>
        public void CancelRead()
        {
            _cancelRead = true;
        }

        /// <summary>
        /// Occurs when [progress changed].
        /// </summary>
        public event ProgressHandler Progress
        {
            add { _progressHandler += value; }
            remove { _progressHandler -= value; }
        }

        /// <summary>
        /// Upload or not to upload all files
        /// </summary>
        public bool UploadAll
        {
            get
            {
                return _uploadAll;
            }
            set
            {
                _uploadAll = value;
            }
        }

        /// <summary>
        /// Reads the records from the device and writes them to the file
        /// </summary>
        /// <param name="filePath">Full path of the asset file.</param>
        public void Read(string filePath)
        {
            // Check if the directory exists
            VerifyPath.ParentDirectory(filePath, Resources.FilePath);

            try
            {
                // init the cancel flag
                _cancelRead = false;

                // Init the device list
                InitDeviceList();

                // Loop until a connection is established or the read is cancelled
                while (!EstablishConnectionToDevice() && !_cancelRead)
                    Thread.Sleep(100);

                // If cancelled before a device connected, leave the file as it is
                if (_cancelRead)
                    return;

                // Create the binary writer
                using (BinaryWriter bw = new BinaryWriter(File.Open(filePath, FileMode.Create, FileAccess.Write)))
                {
                    int recordLength;
                    byte[] recordBytes;
                    int recordIndex;
                    double totalProgress;
                    int maxNumberOfRecords;
                    bool isTWAHRDQ = true;

                    maxNumberOfRecords = 1;
                    bool pinMasks = false;

                    try
                    {
                        var maxData = WriteReceive(pinCommands.GetMaxRecord);
                        pinMasks = true;

                        // Extract number of records
                        int.TryParse(maxData, out maxNumberOfRecords);
                    }
                    catch (Exception)
                    { 
                        // Leave default
                    }

                    totalProgress = 0;

                    // Loop through records
                    for (int idxRecord = 0; idxRecord < maxNumberOfRecords; idxRecord++ )
                    {
                        if (pinMasks)
                        {
                            // Check if the record is of the episodic type
                            isTWAHRDQ = (WriteReceive(string.Format(pinCommands.GetRecordType, idxRecord)) == pinCommandParameters.TWAHRDQ);
                        }

                        // Get the number of segments
                        var dataLengthInt = WriteReceive(pinCommands.GetRecordLength);
                        int numSegments = 0;
                        int.TryParse(dataLengthInt, out numSegments);

                        if (isTWAHRDQ || _uploadAll)
                        {
                            // Track Datetime when this record was transmitted (report generation time)
                            DateTime dt = DateTime.Now;

                            // Loop through the record length
                            for (int idxSegment = 0; idxSegment < numSegments; )
                            {
                                // If cancelled stop reading
                                if (_cancelRead)
                                    return;

                                
                                // Get the record bytes
                                recordBytes = WriteReceive(string.Format(pinCommands.GetRecord, idxSegment, _BUFFER_LENGTH), _READ_LENGTH);

                                // Extract the record length and the index
                                this.Read(recordBytes, out recordLength, out recordIndex);

                                // If it a episode record
                                if (Match(_EPISODE_BYTES, 0, recordBytes, recordIndex, _EPISODE_BYTES.Length))
                                {
                                    // Write buffer & time stamp
                                    bw.Write(recordBytes, recordIndex, _EPISODE_DATA_LENGTH);
                                    bw.Write(dt.ToOADate());

                                    // Write the Event XML
                                    int oaDateLength = sizeof(Double);
                                    int remainingBytes = recordLength - (_EPISODE_DATA_LENGTH + oaDateLength);
                                    bw.Write(recordBytes, recordIndex + (_EPISODE_DATA_LENGTH + oaDateLength), remainingBytes);
                                }
                                else
                                {
                                    // Write the full length
                                    bw.Write(recordBytes, recordIndex, recordLength);
                                }

                                // Move to the next segment
                                idxSegment += recordLength;
                                
                                // Report progress
                                if (_progressHandler != null)
                                {
                                    double recordProgress = ((double)idxSegment) / ((double)numSegments) / (maxNumberOfRecords);
                                    _progressHandler((int)((totalProgress + recordProgress) * 100));
                                }
                            }
                        }
                        
                        totalProgress += 1.0 / ((double)maxNumberOfRecords);
                    }
                }
            }
            finally
            {
                // Close the port
                ClosePort();
            }
        }
        
        /// <summary>
        /// Match the bytes as arrays
        /// </summary>
        /// <param name="source">The source byte arrays to look at</param>
        /// <param name="sourceOffset">The offset to start</param>
        /// <param name="pattern">The pattern</param>
        /// <param name="patternOffset">The offset</param>
        /// <param name="patternLength">The pattern length</param>
        /// <returns>Flag if the source is the pattern</returns>
        private static bool Match(byte[] source, long sourceOffset, byte[] pattern, long patternOffset, long patternLength)
        {
            // Check if the source passed in is null
            if (source == null)
                throw new ArgumentNullException(Resources.Source);

            // Check if pattern passed in is null
            if (pattern == null)
                throw new ArgumentNullException(Resources.Pattern);

            // Make sure the sorce and the pattern are at least the length
            if (((source.Length - sourceOffset) < patternLength) ||
                ((pattern.Length - patternOffset) < patternLength))
                return false;

            // Compare the sources excepts the pattern is not long enough
            for (int index = 0; index < patternLength; index++)
            {
                // If the byte do not match then return false
                if (source[index + sourceOffset] != pattern[index + patternOffset])
                    return false;
            }

            // Return true for the match
            return true;
        }
        
        /// <summary>
        /// Reading the back and fill the index or length out parameter
        /// </summary>
        /// <param name="data">The data</param>
        /// <param name="length">The length of data</param>
        /// <param name="index">The index within data</param>
        private void Read(byte[] data, out int length, out int index)
        {
            // Initialize the index talley
            int i = 0;

            // Move to the seperator
            for (; i < data.Length && data[i] != (byte)COMMA_CHAR; i++) ;

            // Move next position
            i++;

            // Initialize the length
            length = 0;

            // Create a string builder
            StringBuilder sb = new StringBuilder();

            // Move by the num stop or Count
            for (; i < data.Length && data[i] != (byte)COMMA_CHAR; i++)
                sb.Append((char)data[i]);

            // Convert the length
            int.TryParse(sb.ToString(), out length);

            // Save the index
            index = i + 1;
        }

        /// <summary>
        /// Write the command and reading the response
        /// </summary>
        /// <param name="command">The command to execute</param>
        /// <returns>The response</returns>
        private string WriteReceive(string command)
        {
            // Write the command
            Write(command);

            // Add delay
            Thread.Sleep(100);

            // Read the response _HEADER_LENGTH
            byte[] headerBytes = Read(_HEADER_LENGTH);

            // Convert the header to array and split them
            string[] headerValues = Encoding.ASCII.GetString(headerBytes).Split(COMMA_CHAR);

            // Split the command 
            string[] commandArray = command.Trim(NEW_LINE_STRING).Split(COMMA_CHAR);

            // Check if the header sizes less than 2 or does not match the command
            if (headerValues.Length < 2 ||
                headerValues[0] != commandArray[0])
                throw new ApplicationException(Resources.InfraredCommunicationFailureNoCode);

            // Check the response and throw an error with the code
            if (headerValues[1].StartsWith(Resources.Ok))
                throw new ApplicationException(String.Format(Resources.InfraredCommunicationFailure, headerValues[1]));

            // Return the values removing the first value which is the command itself
            return String.Join(COMMA_CHAR.ToString(), headerValues, 1, headerValues.Length - 1).TrimEnd(NEW_LINE_STRING);
        }

        /// <summary>
        /// Write and receive the response using the read length which is max
        /// </summary>
        /// <param name="command">The command to send</param>
        /// <param name="length">The length of the data to receive</param>
        /// <returns>The response as byte array</returns>
        private byte[] WriteReceive(string command, int length)
        {
            // Write the command
            Write(command);

            // Add delay
            Thread.Sleep(100);

            // Read the response from the device
            return Read(length);
        }
        
        /// <summary>
        /// Looks for a supported device and connects to it
        /// </summary>
        /// <returns>True means that it has established connection, false has not</returns>
        private bool EstablishConnectionToDevice()
        {
            WinsockNative.WsaProtocolList devInfo;
            devInfo = new WinsockNative.WsaProtocolList();
            devInfo.Count = 0;
            GetDeviceList(ref devInfo);

            for (uint index = 0; index < devInfo.Count; index++)
            {
                bool isDeviceSupported = false;
                foreach (var supportedDeviceUuid in _bluetoothDeviceUuids)
                {
                    if (supportedDeviceUuid == devInfo.Entries[index].ServiceId.ToString())
                    {
                        isDeviceSupported = true;
                        break;
                    }
                }

                if (!isDeviceSupported)
                    continue; // not the device we're looking for.

                WinsockNative.WsaNetworkInfo query;
                int mode;
                WinsockNative.WsaSockAddr address;

                address = new WinsockNative.WsaSockAddr();
                address.Family = AF_IRDA;
                address.Data = devInfo.Entries[index].DeviceId;
                query = new WinsockNative.WsaNetworkInfo();

                // Get the structure size
                int structSize = Marshal.SizeOf<WinsockNative.WsaNetworkInfo>(query);

                // 1 means use fast mode
                mode = 1;

                query.Prefix = devInfo.Entries[index].DeviceId;
                query.HostName = IpxSocketNames.BlackToothHolder;
                query.ServiceName = "ID_" + query.Prefix;

                if (WinsockNative.GetSocketOption(socket, SOL_IRLMP, WinsockNative.IrdaOption.IasQuery, ref query, ref structSize) != SOCKET_ERROR)
                {
                    address.Name = String.Format("ZFMT,8,{0},,,,\r\n",
                                    query.Info.Value);
                    if (WinsockNative.SetSocketOption(socket, SOL_IRLMP, WinsockNative.IrdaOption.NineWireMode, ref mode, 4) == SOCKET_ERROR)
                        throw new ApplicationException(String.Format(Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));
                }
                else
                {
                    query.Prefix = devInfo.Entries[index].DeviceId;
                    query.HostName = IpxSocketNames.IRHolder;
                    query.ServiceName = "ID_" + query.Prefix;

                    if (WinsockNative.GetSocketOption(socket, SOL_IRLMP, WinsockNative.IrdaOption.IasQuery, ref query, ref structSize) == SOCKET_ERROR)
                        throw new ApplicationException(String.Format(Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));

                    address.Name = String.Format("ZFMT,8,{0},,,,\r\n",
                                    query.Info.Value);
                    
                    // 0 means use slow mode
                    mode = 0;
                    if (WinsockNative.SetSocketOption(socket, SOL_IRLMP, WinsockNative.IrdaOption.IrlptMode, ref mode, 4) == SOCKET_ERROR)
                        throw new ApplicationException(String.Format(Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));
                }

                // Connect to the device
                if (WinsockNative.Connect(socket, ref address, Marshal.SizeOf<WinsockNative.WsaSockAddr>(address)) == SOCKET_ERROR)
                    throw new ApplicationException(String.Format(Resources.InfraredCommunicationFailure, WinsockNative.GetLastError()));

                return true;
            }
            return false;
        }

    }
}
