using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Represents an interface used to describe the types that can parse the DAT files used by the
    /// device check.
    /// </summary>
    [ComVisible(false)]
    public interface IDeviceCheckParser
    {
        /// <summary>
        /// Parses the specified file, the results are stored 
        /// in the corresponding properties.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        void Parse(string fileName);

        /// <summary>
        /// Parse fills these properties, so they hold meaningful values only after Parse has been
        /// called.
        /// </summary>
        List<string> RecordParsingExceptions { get; }
        List<string> InvalidRecords { get; }
        /// <summary>
        /// RecordParsingExceptions and InvalidRecords are listed alongside Records, so a bad record
        /// can be reported separately from the records that were parsed.
        /// </summary>
        List<IDeviceCheckRecord> Records { get; }
        string FileName { get; }
        byte FileTypeId { get; }
        string FileTypeIdLabel { get; }
        byte DevicePlatform { get; }
        string DevicePlatformLabel { get; }
        byte HeaderFormatId { get; }
        string HeaderFormatIdLabel { get; }
        string DeviceSerialNumber { get; }
        DateTime FileCreation { get; }
        /// <summary>
        /// CheckSum is a uint read from the file header, and NewestSequenceNumber and
        /// NewestAutoSequenceNumber are uint values as well.
        /// </summary>
        uint CheckSum { get; }
        uint NewestSequenceNumber { get; }
        uint NewestAutoSequenceNumber { get; }
    }
}
