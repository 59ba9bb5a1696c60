/*
 * Maps patient demographics between PatientDataElement and XML. It writes only the current
 * PatientData layout but reads both that layout and the older version 3 Patient layout, chosen by
 * TdrProperties.XmlFileVersion. Gender and patient mode are stored in the XML as small integer
 * codes, and GenderToXml and GenderFromXml translate between those codes and the values held in
 * PatientDataElement. Reading replaces missing elements with defaults but has no exception
 * handling of its own, so malformed numbers propagate to the caller.
 */
namespace XmlDomain
{
    using System.Xml.Linq;

    using Domain;

    /// <summary>
    /// Provides methods to map instances of <see cref="PatientDataElement"/> to XML 
    /// and XML to instances of <see cref="PatientDataElement"/>.
    /// </summary>
    public class PatientDataElementXmlMapper : XmlBase
    {
        // XML element and attribute names
        //     <PatientData>
        //         <PatientId>Test1</PatientId>
        //         <LastName />
        //         <FirstName />
        //         <MiddleName />
        //         <Age>32</Age>
        //         <Height Units="cm">70</Height>
        //         <Weight Units="lbs">170</Weight>
        //         <Gender>1</Gender>
        //         <PatMode>0</PatMode>
        //     </PatientData>

        public const string XNamePatient = "PatientData";
        public const string XNamePatientId = "PatientId";
        public const string XNameLastName = "LastName";
        public const string XNameFirstName = "FirstName";
        public const string XNameMiddleName = "MiddleName";
        public const string XNameAge = "Age";
        public const string XNameHeight = "Height";
        public const string XNameWeight = "Weight";
        /// <summary>
        /// RoomNo is the current element name; version 3 files use RoomNumber instead (see
        /// XNameRoomNumber_v3).
        /// </summary>
        public const string XNameRoomNumber = "RoomNo";
        public const string XNameUnits = "Units";
        public const string XNameGender = "Gender";
        public const string XNamePatMode = "PatMode";

        // If version 3.0 or earlier
        //    <Patient>
        //      <PatientId>Test2</PatientId>
        //      <LastName />
        //      <FirstName />
        //      <MiddleName />
        //      <Age>0</Age>
        //      <Height>0</Height>
        //      <Weight>0</Weight>
        //      <RoomNumber />
        //      <PatientFlags>73</PatientFlags>
        //    </Patient>

        public const string XNamePatient_v3 = "Patient";
        public const string XNamePatientId_v3 = "PatientId";
        public const string XNameLastName_v3 = "LastName";
        public const string XNameFirstName_v3 = "FirstName";
        public const string XNameMiddleName_v3 = "MiddleName";
        public const string XNameAge_v3 = "Age";
        public const string XNameHeight_v3 = "Height";
        public const string XNameWeight_v3 = "Weight";
        public const string XNameRoomNumber_v3 = "RoomNumber";
        public const string XNamePatientFlags_v3 = "PatientFlags";

        /// <summary>
        /// Gender codes as they appear in the XML; GenderToXml and GenderFromXml translate them to
        /// and from the values used by PatientDataElement.
        /// </summary>
        public const int GenderMale = 1;
        public const int GenderFemale = 2;
        public const int GenderUnknown = 3;

        /// <summary>
        /// Codes stored in the PatMode element. When reading, any other value becomes
        /// PatientModeEnum.Unknown.
        /// </summary>
        public const int ModeAdult = 0;
        public const int ModePediatric = 1;
        public const int ModeNeonate = 2;

        /// <summary>
        /// A null patient yields an empty PatientData element rather than null.
        /// </summary>
        public static XElement ToXml(PatientDataElement dobj)
        {
            XElement xPatient = new XElement(PatientDataElementXmlMapper.XNamePatient);
            if (dobj != null)
            {
                xPatient.Add(
                    XmlBase.ValidXmlString(PatientDataElementXmlMapper.XNamePatientId, dobj.PatientId));
                xPatient.Add(
                    XmlBase.ValidXmlString(PatientDataElementXmlMapper.XNameLastName, dobj.LastName));
                xPatient.Add(
                    XmlBase.ValidXmlString(PatientDataElementXmlMapper.XNameFirstName, dobj.FirstName));
                xPatient.Add(
                    XmlBase.ValidXmlString(PatientDataElementXmlMapper.XNameMiddleName, dobj.MiddleName));

                // age
                xPatient.Add(
                    new XElement(PatientDataElementXmlMapper.XNameAge, dobj.Age.ToString()));

                // height
                XElement xHeight = new XElement(PatientDataElementXmlMapper.XNameHeight, dobj.Height.ToString());
                // Height and weight carry their units in a Units attribute so the version 4 reader
                // can restore them; if the attribute is missing they read back as "in" and "lb".
                xHeight.Add(
                    new XAttribute(PatientDataElementXmlMapper.XNameUnits, dobj.HeightUnits));
                xPatient.Add(xHeight);

                // weight
                XElement xWeight = new XElement(PatientDataElementXmlMapper.XNameWeight, dobj.Weight.ToString());
                xWeight.Add(
                    new XAttribute(PatientDataElementXmlMapper.XNameUnits, dobj.WeightUnits));
                xPatient.Add(xWeight);

                // RoomNumber
                xPatient.Add(XmlBase.ValidXmlString(PatientDataElementXmlMapper.XNameRoomNumber, dobj.RoomNumber));

                // Gender
                int xGender = PatientDataElementXmlMapper.GenderToXml(dobj.Gender);
                xPatient.Add(new XElement(PatientDataElementXmlMapper.XNameGender, xGender));

                // PatMode
                int xPatMode = (dobj.PatientMode == PatientDataElement.PatientModeEnum.Pediatric)
                                    ? PatientDataElementXmlMapper.ModePediatric
                                    : (dobj.PatientMode == PatientDataElement.PatientModeEnum.Neonate)
                                          ? PatientDataElementXmlMapper.ModeNeonate
                                          : PatientDataElementXmlMapper.ModeAdult;
                xPatient.Add(new XElement(PatientDataElementXmlMapper.XNamePatMode, xPatMode));
            }

            return xPatient;
        }

        /// <summary>
        /// Translates the gender number held in PatientDataElement into an XML code: 0 becomes 1
        /// (male), 1 becomes 2 (female), and anything else becomes 3 (unknown).
        /// </summary>
        public static int GenderToXml(int tdpGender)
        {
            int xmlGender = (tdpGender == 0) ? PatientDataElementXmlMapper.GenderMale :
                            (tdpGender == 1) ? PatientDataElementXmlMapper.GenderFemale :
                                               PatientDataElementXmlMapper.GenderUnknown;
            return xmlGender;
        }

        /// <summary>
        /// The container is passed to the new element before any field is read. Without a try/catch
        /// here, a parse failure in either reader reaches the caller.
        /// </summary>
        public static PatientDataElement FromXml(XElement xml, DomainDataRecord container)
        {
            PatientDataElement dobj = new PatientDataElement(container);
            if (TdrProperties.XmlFileVersion > 3)
            {
                PatientDataElementXmlMapper.FromXmlV4Plus(xml, dobj);
            }
            else
            {
                PatientDataElementXmlMapper.FromXmlV3Minus(xml, dobj);
            }
            return dobj;
        }

        private static void FromXmlV4Plus(XElement xml, PatientDataElement dobj)
        {
            dobj.PatientId = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNamePatientId, "");
            dobj.LastName = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNameLastName, "");
            dobj.FirstName = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNameFirstName, "");
            dobj.MiddleName = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNameMiddleName, "");

            // Age, height and weight default to 0 when their element is absent, but ushort.Parse
            // throws on non-numeric text, a negative value or anything above 65535.
            dobj.Age = ushort.Parse(GetValue(xml, XNameAge, "0"));
            
            dobj.Height = ushort.Parse(GetValue(xml, XNameHeight, "0"));
            // Units come from attributes on the Height and Weight elements, defaulting to "in" and
            // "lb".
            dobj.HeightUnits = PatientDataElementXmlMapper.GetAttr(xml.Element(PatientDataElementXmlMapper.XNameHeight), PatientDataElementXmlMapper.XNameUnits, "in");

            dobj.Weight = ushort.Parse(GetValue(xml, XNameWeight, "0"));
            dobj.WeightUnits = PatientDataElementXmlMapper.GetAttr(xml.Element(PatientDataElementXmlMapper.XNameWeight), PatientDataElementXmlMapper.XNameUnits, "lb");

            dobj.RoomNumber = GetValue(xml, XNameRoomNumber, "");

            // A missing Gender element defaults to code 1, which maps to male.
            dobj.Gender = PatientDataElementXmlMapper.GenderFromXml(GetValue(xml, XNameGender, PatientDataElementXmlMapper.GenderMale.ToString()));

            // Example: PatMode 2 gives Neonate, 5 gives Unknown, and a missing element reads as 0,
            // which gives Adult.
            int xPatMode = int.Parse(GetValue(xml, PatientDataElementXmlMapper.XNamePatMode, "0"));
            switch (xPatMode)
            {
                case (PatientDataElementXmlMapper.ModeAdult):
                    dobj.PatientMode = PatientDataElement.PatientModeEnum.Adult;
                    break;

                case (PatientDataElementXmlMapper.ModePediatric):
                    dobj.PatientMode = PatientDataElement.PatientModeEnum.Pediatric;
                    break;

                case (PatientDataElementXmlMapper.ModeNeonate):
                    dobj.PatientMode = PatientDataElement.PatientModeEnum.Neonate;
                    break;

                default:
                    dobj.PatientMode = PatientDataElement.PatientModeEnum.Unknown;
                    break;
            }
        }

        /// <summary>
        /// On failure TryParse writes 0 into xmlGender, overwriting the initial value. Since 0
        /// matches no code, unparsable text still maps to unknown.
        /// </summary>
        public static ushort GenderFromXml(string genderString)
        {
            int xmlGender = (int)PatientDataElement.GenderUnknown;
            int.TryParse(genderString, out xmlGender);
            return PatientDataElementXmlMapper.GenderFromXml(xmlGender);
        }

        /// <summary>
        /// Only codes 1 and 2 are recognised; 3 and every other value give GenderUnknown.
        /// </summary>
        public static ushort GenderFromXml(int xmlGender)
        {            
            ushort gender = (ushort)PatientDataElement.GenderUnknown;
            switch (xmlGender)
            {
                case (PatientDataElementXmlMapper.GenderFemale):
                    gender = (ushort)PatientDataElement.GenderFemale;
                    break;

                case (PatientDataElementXmlMapper.GenderMale):
                    gender = (ushort)PatientDataElement.GenderMale;
                    break;

                default:
                    gender = (ushort)PatientDataElement.GenderUnknown;
                    break;
            }
            return gender;
        }

        /// <summary>
        /// Version 3 files have no units, gender or mode elements, so those fields are not assigned
        /// here; PatientFlags is read instead.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, PatientDataElement dobj)
        {
            dobj.PatientId = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNamePatientId, "");
            dobj.LastName = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNameLastName, "");
            dobj.FirstName = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNameFirstName, "");
            dobj.MiddleName = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNameMiddleName, "");

            dobj.Age = ushort.Parse(GetValue(xml, XNameAge, "0"));
            
            dobj.Height = ushort.Parse(GetValue(xml, XNameHeight, "0"));

            dobj.Weight = ushort.Parse(GetValue(xml, XNameWeight, "0"));

            // Version 3 uses RoomNumber where version 4 uses RoomNo.
            dobj.RoomNumber = PatientDataElementXmlMapper.GetValue(xml, PatientDataElementXmlMapper.XNameRoomNumber_v3, "");

            // PatientFlags is hexadecimal text that must fit in one byte, e.g. "73" parses to 0x73
            // (115); anything above FF throws.
            dobj.PatientFlags = (ushort)byte.Parse(PatientDataElementXmlMapper.GetValue(
                xml, PatientDataElementXmlMapper.XNamePatientFlags_v3, "0"), System.Globalization.NumberStyles.HexNumber);
        }
    }
}
