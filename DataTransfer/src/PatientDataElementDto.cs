/*
 * Presents a PatientDataElement domain object for display and export. Binary reading and writing
 * go through PatientDataElementTdrMapper with the TdrProperties.DataEncryption setting. XML goes
 * through PatientDataElementXmlMapper, and DisplayAttributes turns the fields into labelled rows.
 * Every interface member except DisplayAttributes and TotalByteCount reads the wrapped element
 * directly, so it must be set before they are used.
 */
namespace DataTransfer
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Domain;
    using Newtonsoft.Json;
    using TdrDomain;
    using XmlDomain;

    public class PatientDataElementDto : DtoBase
    {
        public PatientDataElement PatientDataElement { get; set; }

        /// <summary>
        /// Built on the first read of TagTitleDictionary and shared by all instances. It maps tag
        /// names to display titles, for example "RoomNo" to "Room Number".
        /// </summary>
        static private Dictionary<string, string> sTagTitleDictionary;

        static public Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();

                    sTagTitleDictionary.Add("PatientId", "Patient ID");
                    sTagTitleDictionary.Add("LastName", "Last Name");
                    sTagTitleDictionary.Add("FirstName", "First Name");
                    sTagTitleDictionary.Add("MiddleName", "Middle Name");
                    sTagTitleDictionary.Add("Age", "Age");
                    sTagTitleDictionary.Add("Height", "Height");
                    sTagTitleDictionary.Add("Weight", "Weight");
                    sTagTitleDictionary.Add("RoomNo", "Room Number");
                }
                return sTagTitleDictionary;
            }
        }

        public PatientDataElementDto()
            : base()
        {
        }

        public PatientDataElementDto(PatientDataElement patientDataElement)
            : this()
        {
            this.PatientDataElement = patientDataElement;
        }

        public PatientDataElementDto(byte[] buf, int offset, DomainDataRecord  container, MediaRecord mediaRecord)
            : this()
        {
            // Decodes at offset in buf. The container record and media record are passed to the
            // mapper together with the encryption setting current at construction.
            PatientDataElement = PatientDataElementTdrMapper.FromBinary(buf, offset, container, mediaRecord, TdrProperties.DataEncryption);
        }

        #region DtoInterface Members

        public byte[] OriginalBinary { get { return PatientDataElement.OriginalBinary; } set { PatientDataElement.OriginalBinary = value; } }

        public XElement Xml { get { return PatientDataElementXmlMapper.ToXml(PatientDataElement); } }

        /// <summary>
        /// Encodes afresh on every read, using the encryption setting as it stands at that moment.
        /// </summary>
        public byte[] Binary { get { return PatientDataElementTdrMapper.ToBinary(PatientDataElement, TdrProperties.DataEncryption); } }

        public List<BinaryDescriptor> Tdr { get { return PatientDataElementTdrMapper.GetBinaryDescriptor(PatientDataElement, TdrProperties.DataEncryption); } }

        /// <summary>
        /// Always 0 for this type; no byte count is computed.
        /// </summary>
        public int TotalByteCount { get { return 0; } }

        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();

                // With no element the list comes back empty rather than throwing.
                if (PatientDataElement != null)
                {
                    // The order numbers are fixed, not sequential. Age takes 4, between Last Name
                    // at 3 and First Name at 5, and 2 and 10 are not used.
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 1, "Patient ID", PatientDataElement.PatientId));
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 3, "Last Name", PatientDataElement.LastName));
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 5, "First Name", PatientDataElement.FirstName));
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 7, "Middle Name", PatientDataElement.MiddleName));
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 4, "Age", PatientDataElement.Age.ToString()));
                    // Height and weight are each joined to their units with a single space.
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 6, "Height", string.Format("{0} {1}", PatientDataElement.Height, PatientDataElement.HeightUnits)));
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 8, "Weight", string.Format("{0} {1}", PatientDataElement.Weight, PatientDataElement.WeightUnits)));
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 9, "Room Number", PatientDataElement.RoomNumber));
                    // The flags print as four uppercase hex digits, so a value of 18 shows as
                    // 0x0012. They are followed in parentheses by the mode name, weight units,
                    // height units and gender name.
                    displayAttributes.Add(new DisplayAttribute("Patient Data", 11, "Patient Flags", string.Format("0x{0:X4} ({1}, {2}, {3}, {4})",
                        PatientDataElement.PatientFlags, PatientDataElement.PatientModeName, PatientDataElement.WeightUnits, PatientDataElement.HeightUnits, PatientDataElement.GenderName)));
                }
                return displayAttributes;
            }
        }

        #endregion
    }
}
