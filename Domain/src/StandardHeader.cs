using System;

namespace Domain
{
    public class StandardHeader : DomainBase
    {
        public const int ByteCount = 28;
        private ulong mMillisecondMarkerOriginal;
        /// <summary>
        /// All ones marks "no corrected value"; a real correction equal to ulong.MaxValue cannot be
        /// told apart from that.
        /// </summary>
        private ulong mMillisecondMarkerCorrected = 0xffffffffffffffff;

        /// <summary>
        /// The number of payload and header bytes
        /// (Includes CRC if CalculateCheckBytes has been called)
        /// </summary>
        public uint Length { get; set; }

        /// <summary>
        /// The version of the structure (zero if no check bytes)
        /// </summary>
        public ushort HeaderVersion { get; set; }

        /// <summary>
        /// The case id this header is associated with
        /// </summary>
        public ushort CaseListId { get; set; }

        /// <summary>
        /// The id of the structure included in this out-of-band data collection
        /// </summary>
        public ushort RecordId { get; set; }

        /// <summary>
        /// The version of this data payload
        /// </summary>
        public ushort RecordVersion { get; set; }

        /// <summary>
        /// The date and time at the time of data collection
        /// </summary>
        public uint DateTime { get; set; }

        /// <summary>
        /// The system elapsed time since power on reset reported in seconds
        /// (deprecated)
        /// </summary>
        public uint ElapsedTime { get; set; }

        /// <summary>
        /// The Corrected value if present, else the Original
        /// </summary>
        /// If assigned, assigns the Original.
        public ulong MillisecondMarker
        {
            get
            {
                // Reads prefer the corrected value, but writes go to Original, so a value set here
                // may not be the value read back.
                return (mMillisecondMarkerCorrected != 0xFFFFFFFFFFFFFFFF)? mMillisecondMarkerCorrected : mMillisecondMarkerOriginal;
            }
            set
            {
                mMillisecondMarkerOriginal = value;
            }
        }

        /// <summary>
        /// The Original Time Stamp
        /// </summary>
        public ulong MillisecondMarkerOriginal
        {
            get
            {
                return mMillisecondMarkerOriginal;
            }
            set
            {
                mMillisecondMarkerOriginal = value;
            }
        }

        /// <summary>
        /// The correct time stamp
        /// </summary>
        public ulong MillisecondMarkerCorrected
        {
            get
            {
                return mMillisecondMarkerCorrected;
            }
            set
            {
                mMillisecondMarkerCorrected = value;
            }
        }

        /// <summary>
        /// the Corrected has a value and is not equal to Original
        /// </summary>
        public bool HasCorrectedMillisecondMarker {
            get
            {
                // A corrected value equal to the original does not count as a correction.
                return (mMillisecondMarkerCorrected != 0xFFFFFFFFFFFFFFFF && mMillisecondMarkerCorrected != mMillisecondMarkerOriginal);
            }
        }

        /// <summary>
        /// Gets or sets the Local date and time.
        /// </summary>
        /// <value>The Local date and time.</value>
        public DateTime LocalDateTime
        {
            get
            {
            return ConversionUtil.UnixToDateTime(DateTime);
            }

            set
            {
            DateTime = ConversionUtil.DateTimeToUnix(value);
            }
        }
        
        /// <summary>
        /// Gets or sets the UTC date and time.
        /// </summary>
        /// <value>The UTC date and time.</value>
        public DateTime UtcDateTime
        {
            get {
                // The stored DateTime is treated as local time, so the UTC conversion depends on
                // the time zone of the machine running the program.
                return LocalDateTime.ToUniversalTime();
            }

            set
            {
                LocalDateTime = value.ToLocalTime();
            }
        }  
        
        /// <summary>
        /// A string for the Millisecond Marker
        /// </summary>
        /// <returns>A human readable string</returns>
        public string DisplayMillisecondMarker
        {
            get
            {
                return DisplayMilliseconds(MillisecondMarker);                              
            }
        }

        /// <summary>
        /// A string for the Elapsed Time
        /// </summary>
        /// <returns>A human readable string</returns>
        public string DisplayElapsedTime
        {
            get
            {
                return DisplaySeconds(ElapsedTime);                
            }
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <remarks>
        /// Make sure any members that need initializing are initialized
        /// </remarks>
        public StandardHeader()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="header"></param>
        public StandardHeader(StandardHeader header)
            : this()
        {
            Length = header.Length;
            HeaderVersion = header.HeaderVersion;
            CaseListId = header.CaseListId;
            RecordId = header.RecordId;
            RecordVersion = header.RecordVersion;
            DateTime = header.DateTime;
            ElapsedTime = header.ElapsedTime;
            // This copies the effective marker into Original, and the copy's Corrected is unset,
            // so a corrected value becomes the copy's original.
            MillisecondMarker = header.MillisecondMarker;
        }
    }
}
