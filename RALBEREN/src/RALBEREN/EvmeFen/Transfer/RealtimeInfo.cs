/*
 * Carries one realtime transfer item in a form XmlSerializer can write and read back: its file
 * bytes, header bytes, key, destination and patient details. The constructor replaces null
 * defaults with empty strings and arrays, unknown enum values and an AssetKey of -1, so callers
 * see empty values rather than null. InfoType derives the file kind from FileName's extension
 * until a concrete value is assigned.
 */
using System.IO;
using System.Xml.Serialization;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Realtime Information
    /// </summary>
    [XmlType(Namespace = "http://realtime.example/")]
    [XmlRoot(Namespace = "http://realtime.example/", IsNullable = false)]
    [System.Serializable()]
    public class RealtimeInfo : IRealtimeInfo
    {
        /// <summary>
        /// Not set by the constructor, so it starts at the enum's zero value; the getter treats
        /// InfoType.Unknown as not set.
        /// </summary>
        private InfoType _InfoType;

        /// <summary>
        /// Default Contructor for the class
        /// </summary>
        public RealtimeInfo()
        {
            // -1 is the value before any asset key is assigned.
            AssetKey = -1;
            RunNumber = string.Empty;
            PatientId = string.Empty;
            PatientMiddleName = string.Empty;
            PatientLastName = string.Empty;
            PatientFirstName = string.Empty;
            CustomerId = string.Empty;
            // Enum properties are set to Unknown explicitly instead of relying on their zero
            // values.
            DestinationType = DestinationType.Unknown;
            DestinationName = string.Empty;
            Destination = string.Empty;
            // Byte arrays start empty rather than null, so Length can be read without a null
            // check.
            EncryptionKey = new byte[0];
            FileData = new byte[0];
            FileName = string.Empty;
            HeaderData = new byte[0];
            InfoSource = InfoSourceType.Unknown;
        }

        ///<summary>
        /// Indicates the origin of the information that this object provides (RealtimeInfo)
        ///</summary>
        public InfoSourceType InfoSource { get; set; }
        /// <summary>
        /// The separated header bytes.
        /// </summary>
        public byte[] HeaderData { get; set; }

        /// <summary>
        /// The info type of the file
        /// </summary>
        public InfoType InfoType
        {
            // XmlSerializer reads this getter, so a kind derived from the file name is written to
            // XML and comes back as an explicit value.
            get
            {
                // An explicit Unknown, or no assignment at all, falls through to extension
                // detection; any other assigned value takes precedence over the file name.
                if (_InfoType == InfoType.Unknown)
                {
                    // ToLower makes the match case-insensitive, so "A.TWL" gives Twl; a null
                    // FileName yields a null extension and lands in default.
                    switch (Path.GetExtension(FileName)?.ToLower())
                    {
                        case ".twl":
                            return InfoType.Twl;
                        case ".vth":
                            return InfoType.Vth;
                        case ".vtr":
                            return InfoType.Vtr;
                        default:
                            // Extensions other than the three listed give Unknown.
                            return InfoType.Unknown;
                    }
                }
                return _InfoType;
            }
            set
            {
                // Assigning Unknown brings back automatic detection from FileName.
                _InfoType = value;
            }
        }
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the file data.
        /// </summary>
        /// <value>The file data.</value>
        public byte[] FileData { get; set; }

        /// <summary>
        /// Gets or sets the encryption key.
        /// </summary>
        /// <value>The encryption key.</value>
        public byte[] EncryptionKey { get; set; }

        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        /// <value>The destination.</value>
        public string Destination { get; set; }

        /// <summary>
        /// Gets or sets the name of the destination.
        /// </summary>
        /// <value>The name of the destination.</value>
        public string DestinationName { get; set; }

        /// <summary>
        /// Gets or sets the type of the destination.
        /// </summary>
        /// <value>The type of the destination.</value>
        public DestinationType DestinationType { get; set; }

        /// <summary>
        /// Gets or sets the customer id.
        /// </summary>
        /// <value>The customer id.</value>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the first name of the patient.
        /// </summary>
        /// <value>The first name of the patient.</value>
        public string PatientFirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name of the patient.
        /// </summary>
        /// <value>The last name of the patient.</value>
        public string PatientLastName { get; set; }

        /// <summary>
        /// Gets or sets the middle name of the patient.
        /// </summary>
        /// <value>The middle name of the patient.</value>
        public string PatientMiddleName { get; set; }

        /// <summary>
        /// Gets or sets the patient id.
        /// </summary>
        /// <value>The patient id.</value>
        public string PatientId { get; set; }

        /// <summary>
        /// Gets or sets the run number.
        /// </summary>
        /// <value>The run number.</value>
        public string RunNumber { get; set; }

        /// <summary>
        /// Gets or sets the asset key.
        /// </summary>
        /// <value>The asset key.</value>
        public int AssetKey { get; set; }
    }
}
