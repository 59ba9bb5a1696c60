namespace XmlDomain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using System.Xml;
    using System.Xml.Linq;

    using Domain;

    /// <summary>
    /// Holds only static and constant members. Element names come from the constants below, with
    /// separate _v3 names for the older layout that FromXmlV3Minus reads.
    /// </summary>
    public class Ecg12LeadXmlMapper : XmlBase
    {
        /// <summary>
        /// Fill value for lead status entries that LeadDataStatusFromXml could not read from the
        /// XML; all 16 bits are set.
        /// </summary>
        public const ushort CableIdUnknown = 0xFFFF;

        /// <summary>
        /// Root element name for version 4 and later files; the XNameEcg12Lead property chooses
        /// between this name and XNameEcg12Lead_v3.
        /// </summary>
        public const string XNameEcg12Lead_v4 = "Ecg12LeadRec";
        public const string XNameTwelveLeadId = "TwelveLeadId";
        public const string XNameUniqueCaseId = "UniqueCaseId";
        public const string XNameRecordId = "RecordId";
        public const string XNameCableId = "CableId";
        public const string XNameRecordCount = "RecordCnt";
        public const string XNameSampleRate = "SampleRate";

        /// <summary>
        /// Amplitude is an element whose units are stored in a Units attribute on that element, not
        /// in a sibling element as in version 3.
        /// </summary>
        public const string XNameAmplitude = "Amplitude";
        public const string XNameAmplitudeUnitsOfMeasure = "Units";

        public const string XNameEcgLeadLabels = "EcgLeadLabels";
        public const string XNameNotchSetting = "NotchSetting";
        public const string XNameHeartRate = "HeartRate";
        public const string XNameHrSource = "SrcLabel";
        public const string XNameHrDataStatus = "DataStatus";
        public const string XNameInitialHeartRate = "InitialHeartRate";
        // Data for the Patient Data Record
        public const string XNamePatient = "PatientData";
        public const string XNamePatientId = "PatientId";
        public const string XNameLastName = "LastName";
        public const string XNameFirstName = "FirstName";
        public const string XNameMiddleName = "MiddleName";
        public const string XNameAge = "Age";
        public const string XNameGender = "Gender";
        // Device Configuration element: (new in ECG12 Lead v. 4)
        public const string XNameDeviceConfiguration = "DeviceConfiguration";
        public const string XNameDeviceSerialNumber = "DeviceSerialNumber";
        public const string XNameDept = "Dept";
        public const string XNameUnitId = "UnitId";
        public const string XNameDeviceSoftwareVersion = "SoftwareVersion";

        /// <summary>
        /// In ToXml's Spaced branch this names the container for the per-lead text. Inside
        /// PackedLeadData the same name holds the base64 block.
        /// </summary>
        public const string XNameLeadData = "LeadData";
        public const string XNamePackedLeadData = "PackedLeadData"; // New in ECG12 Lead v. 4
        /// <summary>
        /// Element that carries the Low and High response filter values as attributes; Low is
        /// decimal text and High is an integer.
        /// </summary>
        public const string XNameResponseFilter = "ResponseFilt";
        public const string XNameResponseFilterLow = "Low";
        public const string XNameResponseFilterHigh= "High";
        public const string XNameCompression = "CompressionType";
        public const string XNameFrameSize = "FrameSize";
        public const string XNamePaceMarkersOn = "PaceMarkersOn";
        // to LeadData element
        public const string XNameLeadDataRecords = "LeadData";
        /// <summary>
        /// Child of LeadData whose text holds one status word per record, separated by spaces.
        /// </summary>
        public const string XNameLeadStatus = "LeadStatus";
        public const string XNameLeadI = "LeadI";
        public const string XNameLeadII = "LeadII";
        public const string XNameLeadV1 = "LeadV1";
        public const string XNameLeadV2 = "LeadV2";
        public const string XNameLeadV3 = "LeadV3";
        public const string XNameLeadV4 = "LeadV4";
        public const string XNameLeadV5 = "LeadV5";
        public const string XNameLeadV6 = "LeadV6";

        public const string XNameAnalysisResult = "AnalysisResult";
        public const string XNameAnalysisFlag = "AnalysisFlag";

        // Xml elements and attributes: (in v3)
        public const string XNameEcg12Lead_v3 = "Ecg12Lead";
        public const string XNameTwelveLeadId_v3 = "TwelveLeadId";
        public const string XNameCableId_v3 = "CableId";
        public const string XNameRecordCount_v3 = "RecordCnt";
        public const string XNameSampleRate_v3 = "SampleRate";
         
        public const string XNameAmplitude_v3 = "Amplitude";
        public const string XNameAmplitudeUnitsOfMeasure_v3 = "AmplitudeUnitsOfMeasure";
        
        public const string XNameCompression_v3 = "Compression";
        public const string XNameEcgLeadLabels_v3 = "EcgLeadLabels";
        public const string XNameHrSource_v3 = "HrSource";
        public const string XNameNotchSetting_v3 = "NotchSetting";
        public const string XNameResponseFilterLow_v3 = "ResponseFilterLow";
        public const string XNameResponseFilterHigh_v3 = "ResponseFilterHigh";
        public const string XNameHeartRate_v3 = "HeartRate";

        /// <summary>
        /// In version 3 the samples sit either under LeadDataRecords, as one LeadData child per
        /// record, or in CompactLeadDataRecords, as one flat token list. FromXmlV3Minus uses the
        /// compact form when it is present.
        /// </summary>
        public const string XNameLeadDataRecords_v3 = "LeadDataRecords";
        public const string XNameCompactLeadDataRecords_v3 = "CompactLeadDataRecords";

        /// <summary>
        /// Codes that NotchSettingToXml writes to NotchSetting; several NotchEnum members collapse
        /// onto each of these codes.
        /// </summary>
        public const int NotchSettingOff = 0;
        public const int NotchSetting60Hz = 1;
        public const int NotchSetting50Hz = 2;

        /// <summary>
        /// The root name follows the global TdrProperties.XmlFileVersion at the moment of the call,
        /// so changing that setting between writing and reading changes which name is produced.
        /// </summary>
        public static string XNameEcg12Lead
        {
            get
            {
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameEcg12Lead_v3;
                }
                return XNameEcg12Lead_v4;
            }
        }

        /// <summary>
        /// Convenience overload that forwards Int32.MaxValue as maxLeadRecords.
        /// </summary>
        public static XElement ToXml(Ecg12Lead dobj, IMediaInfo mediaInfo)
        {
            return ToXml(dobj, Int32.MaxValue, mediaInfo);
        }

        /// <summary>
        /// Builds the element in this order: header, identifiers, acquisition settings, heart rate,
        /// patient, device, trend, pace markers, lead data, analysis. Any exception stops the build
        /// and is added to mediaInfo. The element built so far is then returned, so the caller gets
        /// a partial tree instead of an exception.
        /// </summary>
        public static XElement ToXml(Ecg12Lead dobj, int maxLeadRecords, IMediaInfo mediaInfo)
        {
            XElement xml = new XElement(XNameEcg12Lead);
            try
            {
                // TdrRecVer and the top-level RecordCnt are written only when OptionalXml is set.
                // Without TdrRecVer, FromXmlV4Plus falls back to "11" for the version, and the
                // spaced lead data carries its own RecordCnt.
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                xml.Add(ValidXmlString(XNameTwelveLeadId, dobj.TwelveLeadId));
                xml.Add(ValidXmlString(XNameUniqueCaseId, dobj.UniqueCaseId));
                // The cable id goes through Ecg12Lead.ValidCableId before it is written.
                xml.Add(new XElement(XNameCableId, Ecg12Lead.ValidCableId(dobj.CableId)));
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XElement(XNameRecordCount, dobj.RecordCount));
                }
                xml.Add(new XElement(XNameSampleRate, dobj.SampleRate));
                // The units attribute is added after the element has been attached; since the tree
                // holds a reference to the same XElement, the attribute still appears in the
                // output.
                XElement amplitudeElement = new XElement(XNameAmplitude, dobj.Amplitude);
                xml.Add(amplitudeElement);
                amplitudeElement.Add(new XAttribute(XNameAmplitudeUnitsOfMeasure, dobj.AmplitudeUnitsOfMeasure));
                // Lead labels go through Ecg12Lead.EcgLeadLabelsValue before they are written; the
                // reader parses the value back as a byte.
                xml.Add(new XElement(XNameEcgLeadLabels, Ecg12Lead.EcgLeadLabelsValue(dobj.EcgLeadLabels)));
                // The notch setting is written as the 0/1/2 code from NotchSettingToXml, not as
                // the stored byte.
                xml.Add(new XElement(XNameNotchSetting, NotchSettingToXml(dobj.NotchSetting)));
                // Heart rate is grouped into one element with the source, data-status flags and
                // initial rate as children; FromXmlV4Plus reads back the same three children.
                XElement heartRateElement = new XElement(XNameHeartRate);

                heartRateElement.Add(new XElement(XNameHrSource, dobj.HrSource));
                heartRateElement.Add(new XElement(XNameHrDataStatus, dobj.HrDataFlags));
                heartRateElement.Add(new XElement(XNameInitialHeartRate, dobj.HeartRate));
                xml.Add(heartRateElement);

                XElement patientElem = new XElement(XNamePatient);
                patientElem.Add(new XElement(XNamePatientId, dobj.PatientId));
                patientElem.Add(new XElement(XNameLastName, dobj.LastName));
                patientElem.Add(new XElement(XNameFirstName, dobj.FirstName));
                patientElem.Add(new XElement(XNameMiddleName, dobj.MiddleName));
                patientElem.Add(new XElement(XNameAge, dobj.Age));
                int genderEnum = PatientDataElementXmlMapper.GenderToXml(dobj.Gender);
                patientElem.Add(new XElement(XNameGender, genderEnum)); // value is not the same as defined by TDR schema, so value is mapped to TDR value
                xml.Add(patientElem);

                // The reader looks up the device fields by name, so their order here does not
                // matter for reading.
                XElement deviceConfigElem = new XElement(XNameDeviceConfiguration);
                deviceConfigElem.Add(new XElement(XNameDeviceSerialNumber, dobj.SerialNumber));
                deviceConfigElem.Add(new XElement(XNameDeviceSoftwareVersion, dobj.SoftwareVersion));
                deviceConfigElem.Add(new XElement(XNameDept, dobj.DepartmentName));
                deviceConfigElem.Add(new XElement(XNameUnitId, dobj.UnitId));
                xml.Add(deviceConfigElem);

                // TrendDataElementXmlMapper builds its own element; FromXmlV4Plus reads it back
                // from a child named Trend.
                xml.Add(TrendDataElementXmlMapper.ToXml(dobj.Trend));
                xml.Add(new XElement(XNamePaceMarkersOn, dobj.PaceMarkersOn));
                // The global XmlWaveFormat picks the layout: Spaced writes one text element per
                // lead, and any other value writes a single base64 block. FromXmlV4Plus detects
                // which container is present, so either layout reads back whatever the current
                // setting is.
                if (TdrProperties.XmlWaveFormat == TdrProperties.XmlWaveFormatEnum.Spaced)
                {
                    XElement ecgElement = new XElement(XNameLeadData);
                    if (TdrProperties.OptionalXml)
                    {
                        ecgElement.Add(new XElement(XNameCompression, dobj.Compression));
                    }
                    XElement responseFiltElement = new XElement(XNameResponseFilter);
                    // Writes the low filter unscaled with two decimals; for example, a stored 5 is
                    // written as "0.05". FromXmlV4Plus multiplies by 100 to reverse this. The text
                    // uses the invariant culture's decimal separator.
                    responseFiltElement.Add(new XAttribute(XNameResponseFilterLow, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", dobj.ResponseFilterLow / 100.0f)));
                    responseFiltElement.Add(new XAttribute(XNameResponseFilterHigh, dobj.ResponseFilterHigh));
                    ecgElement.Add(responseFiltElement);
                    // This RecordCnt is written inside LeadData unconditionally. The reader takes
                    // its record count from here, and it also sets how many values each lead is
                    // padded to.
                    ecgElement.Add(new XElement(XNameRecordCount, dobj.RecordCount));
                    // Status words come first, then leads I, II and V1 to V6. Leads III, aVR, aVL
                    // and aVF are not written, because every reader derives them.
                    ecgElement.Add(StatusDataToXml(dobj.LeadDataStatus, XNameLeadStatus, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadI, XNameLeadI, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadII, XNameLeadII, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadV1, XNameLeadV1, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadV2, XNameLeadV2, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadV3, XNameLeadV3, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadV4, XNameLeadV4, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadV5, XNameLeadV5, dobj.RecordCount));
                    ecgElement.Add(LeadDataToXml(dobj.LeadV6, XNameLeadV6, dobj.RecordCount));
                    xml.Add(ecgElement);
                }
                else
                {
                    // Packed layout: the response filter, an optional compression element, then
                    // one LeadData element holding base64 text.
                    XElement packedLeadData = new XElement(XNamePackedLeadData);
                    XElement responseFiltElement = new XElement(XNameResponseFilter);
                    // The low filter gets the same two-decimal scaling as in the spaced branch.
                    responseFiltElement.Add(new XAttribute(XNameResponseFilterLow, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", dobj.ResponseFilterLow / 100.0f)));
                    responseFiltElement.Add(new XAttribute(XNameResponseFilterHigh, dobj.ResponseFilterHigh));
                    packedLeadData.Add(responseFiltElement);
                    if (TdrProperties.OptionalXml)
                    {
                        // Here the compression is converted with
                        // WaveSettingXmlMapper.XmlCompressionType, while the spaced branch writes
                        // the raw number.
                        packedLeadData.Add(new XElement(XNameCompression, WaveSettingXmlMapper.XmlCompressionType(dobj.Compression)));
                    }
                    XElement leadDataElement = new XElement(XNameLeadData);
                    // Each record takes 18 bytes: nine 16-bit values, the status word followed by
                    // leads I, II and V1 to V6. For example, 500 records give 9000 bytes and a
                    // 12000-character base64 string.
                    byte[] packedBytes = new byte[dobj.RecordCount * 18];
                    int destOffset = 0;
                    // The status array and every lead array are indexed up to RecordCount, so each
                    // must hold at least that many entries. A shorter array raises an exception
                    // that the catch block reports, whereas the spaced branch pads short arrays
                    // with zeros.
                    for (int ndx = 0; ndx < dobj.RecordCount; ndx++)
                    {
                        // Only the first two bytes of each GetBytes result are copied. The byte
                        // order is whatever ConversionUtil.GetBytes produces, and the reader
                        // relies on ConversionUtil.GetUshort and GetShort using the same order.
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadDataStatus[ndx]), 0, packedBytes, destOffset, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadI[ndx]), 0, packedBytes, destOffset + 2, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadII[ndx]), 0, packedBytes, destOffset + 4, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadV1[ndx]), 0, packedBytes, destOffset + 6, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadV2[ndx]), 0, packedBytes, destOffset + 8, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadV3[ndx]), 0, packedBytes, destOffset + 10, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadV4[ndx]), 0, packedBytes, destOffset + 12, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadV5[ndx]), 0, packedBytes, destOffset + 14, 2);
                        Buffer.BlockCopy(Domain.ConversionUtil.GetBytes(dobj.LeadV6[ndx]), 0, packedBytes, destOffset + 16, 2);
                        destOffset += 18;
                    }
                    leadDataElement.Add(Convert.ToBase64String(packedBytes, 0, packedBytes.Length));
                    packedLeadData.Add(leadDataElement);
                    xml.Add(packedLeadData);
                }
                
                // AnalysisFlag is always written. The analysis result element is added only when
                // HasAnalysis is true, and the reader checks both.
                xml.Add(new XElement(XNameAnalysisFlag, dobj.AnalysisFlag));
                if (dobj.HasAnalysis)
                {
                    xml.Add(Ecg12LeadAnalysisXmlMapper.ToXml(dobj.Analysis));
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return xml;
        }

        /// <summary>
        /// Maps the stored notch byte to the 0/1/2 XML codes. Notch60Hz and Notch60HzAlt both give
        /// NotchSetting60Hz, and the 50 Hz pair both give NotchSetting50Hz. Off, and any byte that
        /// is not one of these members, gives NotchSettingOff.
        /// </summary>
        public static int NotchSettingToXml(byte notchSetting)
        {
            int setting = 0;
            switch ((Ecg12Lead.NotchEnum)notchSetting)
            {
                case Ecg12Lead.NotchEnum.Notch60Hz:
                    setting = NotchSetting60Hz;
                    break;
                case Ecg12Lead.NotchEnum.Notch50Hz:
                    setting = NotchSetting50Hz;
                    break;
                case Ecg12Lead.NotchEnum.Notch60HzAlt:
                    setting = NotchSetting60Hz;
                    break;
                case Ecg12Lead.NotchEnum.Notch50HzAlt:
                    setting = NotchSetting50Hz;
                    break;
                case Ecg12Lead.NotchEnum.Off:
                    setting = NotchSettingOff;
                    break;
                default:
                    setting = NotchSettingOff;
                    break;
            }
            return setting;
        }

        #region "Conversions from XML to Domain Model"
        /// <summary>
        /// Post-increment with a step: returns val as it was, then adds increment to it. For val 4
        /// and increment 2 it returns 4 and leaves val at 6.
        /// </summary>
        protected static int iPlusPlus(ref int val, int increment)
        {
            int retVal = val;
            val += increment;
            return retVal;
        }

        /// <summary>
        /// The reader is chosen by the global XmlFileVersion, not by anything in the XML, and
        /// versions 3 and below go to FromXmlV3Minus. A new Ecg12Lead is returned even when reading
        /// failed partway.
        /// </summary>
        public static Ecg12Lead FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            Ecg12Lead dobj = new Ecg12Lead();
            if (TdrProperties.XmlFileVersion > 3)
            {
                FromXmlV4Plus(xml, mediaInfo, dobj);
            }
            else
            {
                FromXmlV3Minus(xml, mediaInfo, dobj);
            }
            return dobj;
        }


         /// <summary>
         /// Reads the version 4 layout into dobj. Everything runs in one try block, so the first
         /// failing parse stops the rest. Fields after that point keep their constructor defaults,
         /// and the exception is added to mediaInfo.
         /// </summary>
         private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, Ecg12Lead dobj)
        {
            try
            {
                // Both lead containers are looked up first. Which one is non-null later decides
                // between spaced and packed parsing, and spaced wins if both exist.
                XElement leadDataElem = xml.Element(XNameLeadData);
                XElement packedLeadDataElem = xml.Element(XNamePackedLeadData);
                dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
                // Overrides whatever RecordId StandardHeaderXmlMapper read, so the header always
                // carries the Ecg12Lead id.
                dobj.Header.RecordId = (ushort)RecordId.Ecg12Lead; // RecordId = 6
                // TdrRecVer is optional, because ToXml writes it only with OptionalXml, so a
                // missing attribute yields version 11. The text is parsed as a byte, so a value
                // above 255 throws and ends the read.
                dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", "11"));
                dobj.TwelveLeadId = GetValue(xml, XNameTwelveLeadId, "");
                dobj.UniqueCaseId = GetValue(xml, XNameUniqueCaseId, "");
                dobj.CableId = ushort.Parse(GetValue(xml, XNameCableId, "0"));
                // This top-level RecordCnt is provisional; both lead-data branches below overwrite
                // RecordCount.
                dobj.RecordCount = ushort.Parse(GetValue(xml, XNameRecordCount, "0"));
                dobj.SampleRate = uint.Parse(GetValue(xml, XNameSampleRate, "0"));
                dobj.Amplitude = uint.Parse(GetValue(xml, XNameAmplitude, "0"));
                dobj.AmplitudeUnitsOfMeasure = ushort.Parse(GetAttr(xml.Element(XNameAmplitude), XNameAmplitudeUnitsOfMeasure, "0"));
                dobj.EcgLeadLabels = byte.Parse(GetValue(xml, XNameEcgLeadLabels, "0"));
                // NotchSettingFromXml throws on text that is neither a NotchEnum name nor a
                // number, which ends the whole read at this point.
                dobj.NotchSetting = NotchSettingFromXml(GetValue(xml, XNameNotchSetting, "0"));
                XElement heartRateElem = xml.Element(XNameHeartRate);
                dobj.HrSource = byte.Parse(GetValue(heartRateElem, XNameHrSource, "0"));
                dobj.HrDataFlags = byte.Parse(GetValue(heartRateElem, XNameHrDataStatus, "0")); // HRDataStatus was HRDataFlags in V3
                dobj.HeartRate = ushort.Parse(GetValue(heartRateElem, XNameInitialHeartRate, "0"));

                // The patient and device blocks are optional; when one is absent, its fields keep
                // their defaults. The defaults passed here differ: "0" for PatientId and empty
                // text for the names.
                XElement patientElem = xml.Element(XNamePatient);
                if (patientElem != null)
                {
                    dobj.PatientId = GetValue(patientElem, XNamePatientId, "0");
                    dobj.LastName = GetValue(patientElem, XNameLastName, "");
                    dobj.FirstName = GetValue(patientElem, XNameFirstName, "");
                    dobj.MiddleName = GetValue(patientElem, XNameMiddleName, "");
                    dobj.Age = ushort.Parse(GetValue(patientElem, XNameAge, "0"));
                    dobj.Gender = PatientDataElementXmlMapper.GenderFromXml(GetValue(patientElem, XNameGender, "0"));
                }

                XElement deviceConfigElem = xml.Element(XNameDeviceConfiguration);
                if (deviceConfigElem != null)
                {
                    dobj.SerialNumber = GetValue(deviceConfigElem, XNameDeviceSerialNumber, "");
                    dobj.SoftwareVersion = GetValue(deviceConfigElem, XNameDeviceSoftwareVersion, "");
                    dobj.DepartmentName = GetValue(deviceConfigElem, XNameDept, "");
                    dobj.UnitId = GetValue(deviceConfigElem, XNameUnitId, "");
                }

                XElement trendElem = xml.Element("Trend");
                dobj.Trend = TrendDataElementXmlMapper.FromXml(trendElem, mediaInfo, dobj);

                dobj.PaceMarkersOn = byte.Parse(GetValue(xml, XNamePaceMarkersOn, "0"));

                // Spaced branch: LeadDataFromXml parses each lead's text and pads it to the record
                // count, with zeros for leads and 0xFFFF for status.
                if (leadDataElem != null)   // Spaced lead data
                {
                    XElement respFilterElem = leadDataElem.Element(XNameResponseFilter);
                    // Reverses ToXml's two-decimal format. Commas become dots, so text such as
                    // "0,05" from a comma-decimal culture still parses, and multiplying by 100
                    // gives 5. The byte cast drops any fraction, so "0.5" becomes 50.
                    dobj.ResponseFilterLow = (byte)(float.Parse(GetAttr(respFilterElem, XNameResponseFilterLow, "0").Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) * 100f);
                    dobj.ResponseFilterHigh = byte.Parse(GetAttr(respFilterElem, XNameResponseFilterHigh, "0"));
                    dobj.Compression = ushort.Parse(GetValue(leadDataElem, XNameCompression, "0"));
                    // RecordCount is taken from LeadData's own RecordCnt, and it sets the length
                    // of every lead array below.
                    dobj.RecordCount = ushort.Parse(GetValue(leadDataElem, XNameRecordCount, "0"));
                    dobj.AnalysisFlag = ushort.Parse(GetValue(xml, XNameAnalysisFlag, "0"));
                    // Lead data
                    if (dobj.RecordCount > 0)
                    {
                        dobj.LeadDataStatus = LeadDataStatusFromXml(leadDataElem, XNameLeadStatus, dobj.RecordCount, mediaInfo);
                        dobj.LeadI = LeadDataFromXml(leadDataElem, XNameLeadI, dobj.RecordCount, mediaInfo);
                        dobj.LeadII = LeadDataFromXml(leadDataElem, XNameLeadII, dobj.RecordCount, mediaInfo);
                        dobj.LeadV1 = LeadDataFromXml(leadDataElem, XNameLeadV1, dobj.RecordCount, mediaInfo);
                        dobj.LeadV2 = LeadDataFromXml(leadDataElem, XNameLeadV2, dobj.RecordCount, mediaInfo);
                        dobj.LeadV3 = LeadDataFromXml(leadDataElem, XNameLeadV3, dobj.RecordCount, mediaInfo);
                        dobj.LeadV4 = LeadDataFromXml(leadDataElem, XNameLeadV4, dobj.RecordCount, mediaInfo);
                        dobj.LeadV5 = LeadDataFromXml(leadDataElem, XNameLeadV5, dobj.RecordCount, mediaInfo);
                        dobj.LeadV6 = LeadDataFromXml(leadDataElem, XNameLeadV6, dobj.RecordCount, mediaInfo);
                        // The four derived leads use the well-known limb-lead relations: III = II
                        // − I, aVR = −(I + II)/2, aVL = I − II/2, aVF = II − I/2. Arithmetic runs
                        // in int and is cast back to short, and division truncates toward zero.
                        // For I = 100 and II = 300: III = 200, aVR = −200, aVL = −50, aVF = 250.
                        dobj.LeadIII = new short[dobj.RecordCount];
                        dobj.aVR = new short[dobj.RecordCount];
                        dobj.aVL = new short[dobj.RecordCount];
                        dobj.aVF = new short[dobj.RecordCount];
                        for (int i = 0; i < dobj.RecordCount; i++)
                        {
                            dobj.LeadIII[i] = (short)(dobj.LeadII[i] - dobj.LeadI[i]);
                            dobj.aVR[i] = (short)(-(dobj.LeadI[i] + dobj.LeadII[i]) / 2);
                            dobj.aVL[i] = (short)(dobj.LeadI[i] - (dobj.LeadII[i] / 2));
                            dobj.aVF[i] = (short)(dobj.LeadII[i] - (dobj.LeadI[i] / 2));
                        }
                    }
                    else
                    {
                        // A spaced block with no usable RecordCnt is treated as an error. The
                        // exception ends the read before the final AnalysisFlag and analysis
                        // parsing.
                        throw new ApplicationException("Record count is 0 or not found");
                    }
                }
                else if (packedLeadDataElem != null)    // packed lead data
                {
                    XElement respFilterElem = packedLeadDataElem.Element(XNameResponseFilter);
                    dobj.ResponseFilterLow = (byte)(float.Parse(GetAttr(respFilterElem, XNameResponseFilterLow, "0").Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) * 100f);
                    dobj.ResponseFilterHigh = byte.Parse(GetAttr(respFilterElem, XNameResponseFilterHigh, "0"));
                    dobj.Compression = ushort.Parse(GetValue(packedLeadDataElem, XNameCompression, "0"));
                    // With the empty default, a missing LeadData decodes to zero bytes and so to
                    // zero records. Otherwise the bytes are the 18-byte records ToXml writes.
                    byte[] tmpData = Convert.FromBase64String(GetValue(packedLeadDataElem, XNameLeadData, ""));
                    // The record count comes from the byte length, not from any RecordCnt element.
                    // Bytes beyond a multiple of 18 are ignored, so 9010 bytes give 500 records.
                    dobj.RecordCount = (ushort)(tmpData.Length / 18);
                    int offset = 0;
                    dobj.LeadDataStatus = new ushort[dobj.RecordCount];
                    dobj.LeadI = new short[dobj.RecordCount];
                    dobj.LeadII = new short[dobj.RecordCount];
                    dobj.LeadIII = new short[dobj.RecordCount];
                    dobj.LeadV1 = new short[dobj.RecordCount];
                    dobj.LeadV2 = new short[dobj.RecordCount];
                    dobj.LeadV3 = new short[dobj.RecordCount];
                    dobj.LeadV4 = new short[dobj.RecordCount];
                    dobj.LeadV5 = new short[dobj.RecordCount];
                    dobj.LeadV6 = new short[dobj.RecordCount];
                    dobj.aVR = new short[dobj.RecordCount];
                    dobj.aVL = new short[dobj.RecordCount];
                    dobj.aVF = new short[dobj.RecordCount];
                    for (int i = 0; i < dobj.RecordCount; i++)
                    {
                        dobj.LeadDataStatus[i] = ConversionUtil.GetUshort(tmpData, offset);
                        dobj.LeadI[i] = ConversionUtil.GetShort(tmpData, offset + 2);
                        dobj.LeadII[i] = ConversionUtil.GetShort(tmpData, offset + 4);
                        // Derived leads use the same formulas as the spaced branch.
                        dobj.LeadIII[i] = (short)(dobj.LeadII[i] - dobj.LeadI[i]);
                        dobj.LeadV1[i] = ConversionUtil.GetShort(tmpData, offset + 6);
                        dobj.LeadV2[i] = ConversionUtil.GetShort(tmpData, offset + 8);
                        dobj.LeadV3[i] = ConversionUtil.GetShort(tmpData, offset + 10);
                        dobj.LeadV4[i] = ConversionUtil.GetShort(tmpData, offset + 12);
                        dobj.LeadV5[i] = ConversionUtil.GetShort(tmpData, offset + 14);
                        dobj.LeadV6[i] = ConversionUtil.GetShort(tmpData, offset + 16);
                        dobj.aVR[i] = (short)(-(dobj.LeadI[i] + dobj.LeadII[i]) / 2);
                        dobj.aVL[i] = (short)(dobj.LeadI[i] - (dobj.LeadII[i] / 2));
                        dobj.aVF[i] = (short)(dobj.LeadII[i] - (dobj.LeadI[i] / 2));
                        offset += 18;
                    }
                }
                else
                {
                    // Neither LeadData nor PackedLeadData was found. The lead arrays stay unset
                    // and the analysis is not read.
                    throw new ApplicationException("No valid lead data element was found");
                }

                // Read after the lead data for both layouts, so packed files also get their flag;
                // for spaced files this later read is the value that remains.
                dobj.AnalysisFlag = ushort.Parse(GetValue(xml, XNameAnalysisFlag, "0"));
                XElement analisysElem = xml.Element(XNameAnalysisResult);
                // The analysis is parsed only when the flag says it exists and the element is
                // present; a flag without the element leaves Analysis unset.
                if (dobj.HasAnalysis && analisysElem != null)
                {
                    dobj.Analysis = Ecg12LeadAnalysisXmlMapper.FromXml(analisysElem, dobj, mediaInfo);
                }
            }
            catch(Exception ex)
            {
                mediaInfo.AddException(ex);
            }
        }

        /// <summary>
        /// Enum.Parse accepts either a member name or a numeric string. A numeric string outside
        /// the defined members still parses and falls through to Off, while other text throws. The
        /// Alt members are turned into their primary 60 Hz and 50 Hz values, so the returned byte
        /// is always Off, Notch60Hz or Notch50Hz.
        /// </summary>
        public static byte NotchSettingFromXml(string notchString)
        {
            Ecg12Lead.NotchEnum notchEn = (Ecg12Lead.NotchEnum)Enum.Parse(Ecg12Lead.NotchEnum.Off.GetType(), notchString);
            byte retCode = 0;
            switch (notchEn)
            {
                case Ecg12Lead.NotchEnum.Off:
                    retCode = (byte)Ecg12Lead.NotchEnum.Off;
                    break;
                case Ecg12Lead.NotchEnum.Notch60Hz:
                    retCode = (byte)Ecg12Lead.NotchEnum.Notch60Hz;
                    break;
                case Ecg12Lead.NotchEnum.Notch50Hz:
                    retCode = (byte)Ecg12Lead.NotchEnum.Notch50Hz;
                    break;
                // Support legacy range of setting values:
                case Ecg12Lead.NotchEnum.Notch60HzAlt:
                    retCode = (byte)Ecg12Lead.NotchEnum.Notch60Hz;
                    break;
                case Ecg12Lead.NotchEnum.Notch50HzAlt:
                    retCode = (byte)Ecg12Lead.NotchEnum.Notch50Hz;
                    break;
                default:
                    retCode = (byte)Ecg12Lead.NotchEnum.Off;
                    break;
            }
            return retCode;
        }

        /// <summary>
        /// Writes the lead as integers separated by spaces, with no trailing space. If the array is
        /// shorter than recordCount, zeros pad it out; if it is longer, every value is still
        /// written. For {5, -3} with recordCount 4 the text is "5 -3 0 0".
        /// </summary>
        private static XElement LeadDataToXml(short[] leadData, string leadName, int recordCount)
        {
            XElement leadElement = new XElement(leadName);
            StringBuilder data = new StringBuilder();
            for (int i = 0; i < leadData.Length; i++)
            {
                data.Append(leadData[i].ToString());
                data.Append(" ");
            }
            // Fill in any remaining slots with 0
            for (int i = leadData.Length; i < recordCount; i++)
            {
                data.Append("0 ");
            }
            // Removes the final separator. The check stops an empty builder from being shortened
            // when the array is empty and recordCount is 0.
            if (data.Length > 0)
            {
                data.Length--;
            }
            leadElement.Value = data.ToString();
            return leadElement;
        }
        /// <summary>
        /// Same layout as LeadDataToXml, for the unsigned status words; padding here is also zeros,
        /// although the reader pads status with CableIdUnknown.
        /// </summary>
        private static XElement StatusDataToXml(ushort[] statusData, string leadName, int recordCount)
        {
            XElement leadElement = new XElement(leadName);
            StringBuilder data = new StringBuilder();
            for (int i = 0; i < statusData.Length; i++)
            {
                data.Append(statusData[i].ToString());
                data.Append(" ");
            }
            // Fill in any remaining slots with 0
            for (int i = statusData.Length; i < recordCount; i++)
            {
                data.Append("0 ");
            }
            if (data.Length > 0)
            {
                data.Length--;
            }
            leadElement.Value = data.ToString();
            return leadElement;
        }

        /// <summary>
        /// Joins the text of every child named leadName, splits it on spaces and newlines, and
        /// fills an array of exactly recordCount values. Values beyond recordCount are not stored,
        /// and each one adds its own exception to mediaInfo. A parse error stops reading and is
        /// reported with the lead name. For recordCount 4 and text "7 8" the result is {7, 8, 0,
        /// 0}.
        /// </summary>
        private static short[] LeadDataFromXml(XElement leadDataXml, string leadName, int recordCount, IMediaInfo mediaInfo)
        {
            short[] leadData = new short[recordCount];
            int index = 0;
            try
            {
                IEnumerable<XElement> elements = leadDataXml.Elements(leadName);
                foreach (XElement element in elements)
                {
                    // Empty or whitespace-only elements are skipped without advancing index.
                    if (!string.IsNullOrWhiteSpace(element.Value))
                    {
                        string[] leadDataValues = element.Value.Split(new[] { " ", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < leadDataValues.Length; i++)
                        {
                            if (index < recordCount)
                            {
                                leadData[index++] = Int16.Parse(leadDataValues[i]);
                            }
                            else
                            {
                                mediaInfo.AddException(new ApplicationException(
                                    string.Format("The number of data points specified by {0} exceeds the record count of {1}", leadName, recordCount)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(new ApplicationException(string.Format("Error processing lead data for {0}. Exception: {1}", leadName, ex.Message)));
            }
            // new short[] already holds zeros, so this loop leaves the values unchanged; the
            // matching loop in LeadDataStatusFromXml writes CableIdUnknown instead.
            while (index < recordCount)
            {
                leadData[index++] = 0;
            }
            return leadData;
        }
        /// <summary>
        /// Same parsing rules as LeadDataFromXml, but for unsigned status words, and unread slots
        /// get CableIdUnknown (0xFFFF) instead of 0. For recordCount 3 and text "1" the result is
        /// {1, 0xFFFF, 0xFFFF}.
        /// </summary>
        private static ushort[] LeadDataStatusFromXml(XElement leadDataXml, string leadName, int recordCount, IMediaInfo mediaInfo)
        {
            ushort[] leadData = new ushort[recordCount];
            int index = 0;
            try
            {
                IEnumerable<XElement> elements = leadDataXml.Elements(leadName);
                foreach (XElement element in elements)
                {
                    if (!string.IsNullOrWhiteSpace(element.Value))
                    {
                        string[] leadDataValues = element.Value.Split(new[] { " ", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < leadDataValues.Length; i++)
                        {
                            if (index < recordCount)
                            {
                                leadData[index++] = UInt16.Parse(leadDataValues[i]);
                            }
                            else
                            {
                                mediaInfo.AddException(new ApplicationException(
                                    string.Format("The number of data points specified by {0} exceeds the record count of {1}", leadName, recordCount)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(new ApplicationException(string.Format("Error processing lead data for {0}. Exception: {1}", leadName, ex.Message)));
            }
            while (index < recordCount)
            {
                leadData[index++] = CableIdUnknown;
            }
            return leadData;
        }

        /// <summary>
        /// Reads the version 3 layout in two independent try blocks: first the header and scalar
        /// fields, then the lead data. A failure in the first block is reported but does not stop
        /// the lead data from being read.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, Ecg12Lead dobj)
        {
            try
            {
                // RecordId and RecordVersion come from attributes on the root element; a missing
                // attribute raises an exception that ends the first block.
                dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
                dobj.Header.RecordId = byte.Parse(xml.Attribute(XNameRecordId).Value);
                dobj.Header.RecordVersion = byte.Parse(xml.Attribute("RecordVersion").Value);
                dobj.TwelveLeadId = GetValue(xml, XNameTwelveLeadId_v3, "0");
                dobj.CableId = ushort.Parse(GetValue(xml, XNameCableId_v3, "0"));
                dobj.RecordCount = ushort.Parse(GetValue(xml, XNameRecordCount_v3, "0"));
                dobj.SampleRate = uint.Parse(GetValue(xml, XNameSampleRate_v3, "0"));
                dobj.Amplitude = uint.Parse(GetValue(xml, XNameAmplitude_v3, "0"));
                dobj.AmplitudeUnitsOfMeasure = ushort.Parse(GetValue(xml, XNameAmplitudeUnitsOfMeasure_v3, "0"));
                dobj.Compression = ushort.Parse(GetValue(xml, XNameCompression_v3, "0"));
                // Lead labels, heart-rate source and notch setting exist only in record versions
                // above 2; older records leave them at their defaults. The notch byte is stored as
                // read, without NotchSettingFromXml's mapping.
                if (dobj.Header.RecordVersion > 2)
                {
                    dobj.EcgLeadLabels = byte.Parse(GetValue(xml, XNameEcgLeadLabels_v3, "0"));
                    dobj.HrSource = byte.Parse(GetValue(xml, XNameHrSource_v3, "0"));
                    dobj.NotchSetting = byte.Parse(GetValue(xml, XNameNotchSetting_v3, "0"));
                }
                // The low filter is parsed directly as a byte, with no scaling, unlike the
                // two-decimal text that FromXmlV4Plus handles.
                dobj.ResponseFilterLow = byte.Parse(GetValue(xml, XNameResponseFilterLow_v3, "0"));
                dobj.ResponseFilterHigh = byte.Parse(GetValue(xml, XNameResponseFilterHigh_v3, "0"));
                dobj.HeartRate = ushort.Parse(GetValue(xml, XNameHeartRate_v3, "0"));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            try
            {
                // Use Compact data if it exists otherwise use spaced lead data
                int index = 0;
                // The null default lets an absent CompactLeadDataRecords element select the spaced
                // path.
                string compactLeadData = GetValue(xml, XNameCompactLeadDataRecords_v3, null);
                if (compactLeadData != null) // compact lead data exists, use that
                {
                    // Tokens form records of nine: status, I, II, then V1 to V6. The array length
                    // is the token count divided by 9, so 18 tokens give 2 records. Status is
                    // parsed as decimal only; the 0x form is accepted only in the spaced path.
                    string[] leadDataValues = compactLeadData.Split(new[] { " ", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    dobj.LeadDataStatus = new ushort[leadDataValues.Count() / 9];
                    dobj.LeadI = new short[leadDataValues.Count() / 9];
                    dobj.LeadII = new short[leadDataValues.Count() / 9];
                    dobj.LeadIII = new short[leadDataValues.Count() / 9];
                    dobj.LeadV1 = new short[leadDataValues.Count() / 9];
                    dobj.LeadV2 = new short[leadDataValues.Count() / 9];
                    dobj.LeadV3 = new short[leadDataValues.Count() / 9];
                    dobj.LeadV4 = new short[leadDataValues.Count() / 9];
                    dobj.LeadV5 = new short[leadDataValues.Count() / 9];
                    dobj.LeadV6 = new short[leadDataValues.Count() / 9];
                    dobj.aVR = new short[leadDataValues.Count() / 9];
                    dobj.aVL = new short[leadDataValues.Count() / 9];
                    dobj.aVF = new short[leadDataValues.Count() / 9];
                    for (int i = 0; i < leadDataValues.Length; i += 9)
                    {
                        dobj.LeadDataStatus[index] = UInt16.Parse(leadDataValues[i]);
                        dobj.LeadI[index] = short.Parse(leadDataValues[i+1]);
                        dobj.LeadII[index] = short.Parse(leadDataValues[i+2]);
                        dobj.LeadIII[index] = (short)(dobj.LeadII[index] - dobj.LeadI[index]);
                        dobj.LeadV1[index] = short.Parse(leadDataValues[i+3]);
                        dobj.LeadV2[index] = short.Parse(leadDataValues[i+4]);
                        dobj.LeadV3[index] = short.Parse(leadDataValues[i+5]);
                        dobj.LeadV4[index] = short.Parse(leadDataValues[i+6]);
                        dobj.LeadV5[index] = short.Parse(leadDataValues[i+7]);
                        dobj.LeadV6[index] = short.Parse(leadDataValues[i+8]);
                        dobj.aVR[index] = (short)(-(dobj.LeadI[index] + dobj.LeadII[index]) / 2);
                        dobj.aVL[index] = (short)(dobj.LeadI[index] - (dobj.LeadII[index] / 2));
                        dobj.aVF[index] = (short)(dobj.LeadII[index] - (dobj.LeadI[index] / 2));
                        index++;
                    }
                }
                else // use spaced lead data
                {
                    // Each LeadData child under LeadDataRecords is one record. A missing
                    // LeadDataRecords element throws, and the catch below reports it.
                    IEnumerable<XElement> dataPoints = xml.Element(XNameLeadDataRecords_v3).Elements("LeadData");
                    dobj.LeadDataStatus = new ushort[dataPoints.Count()];
                    dobj.LeadI = new short[dataPoints.Count()];
                    dobj.LeadII = new short[dataPoints.Count()];
                    dobj.LeadIII = new short[dataPoints.Count()];
                    dobj.LeadV1 = new short[dataPoints.Count()];
                    dobj.LeadV2 = new short[dataPoints.Count()];
                    dobj.LeadV3 = new short[dataPoints.Count()];
                    dobj.LeadV4 = new short[dataPoints.Count()];
                    dobj.LeadV5 = new short[dataPoints.Count()];
                    dobj.LeadV6 = new short[dataPoints.Count()];
                    dobj.aVR = new short[dataPoints.Count()];
                    dobj.aVL = new short[dataPoints.Count()];
                    dobj.aVF = new short[dataPoints.Count()];

                    foreach (XElement elem in dataPoints)
                    {
                        // After trimming, values must be separated by single spaces. A double
                        // space produces an empty token, the count is no longer 9, and the record
                        // is rejected.
                        string[] dataValues = elem.Value.Trim().Split(' ');
                        if (dataValues.Length != 9)
                        {
                            // Throwing here abandons the remaining records; the arrays keep the
                            // records parsed so far, plus zeros.
                            throw new ApplicationException(string.Format("Ecg12Lead LeadData element count not = 9 for {0}", elem.ToString()));
                        }
                        // Status may be written in hex with a 0x or 0X prefix; for example,
                        // "0x00FF" gives 255. Otherwise it is parsed as decimal.
                        if (dataValues[0].StartsWith("0x", true, null))
                        {
                            dobj.LeadDataStatus[index] = UInt16.Parse(dataValues[0].Substring(2), System.Globalization.NumberStyles.HexNumber);
                        }
                        else
                        {
                            dobj.LeadDataStatus[index] = UInt16.Parse(dataValues[0]);
                        }
                        // XOR with 0xff inverts only the low eight bits, so 0x00F0 becomes 0x000F
                        // and the upper byte is kept.
                        if (dobj.Header.RecordVersion < 2)
                        {
                            dobj.LeadDataStatus[index] ^= 0xff; // flip all data polarity bits
                        }
                        dobj.LeadI[index] = short.Parse(dataValues[1]);
                        dobj.LeadII[index] = short.Parse(dataValues[2]);
                        dobj.LeadIII[index] = (short)(dobj.LeadII[index] - dobj.LeadI[index]);
                        dobj.LeadV1[index] = short.Parse(dataValues[3]);
                        dobj.LeadV2[index] = short.Parse(dataValues[4]);
                        dobj.LeadV3[index] = short.Parse(dataValues[5]);
                        dobj.LeadV4[index] = short.Parse(dataValues[6]);
                        dobj.LeadV5[index] = short.Parse(dataValues[7]);
                        dobj.LeadV6[index] = short.Parse(dataValues[8]);
                        dobj.aVR[index] = (short)(-(dobj.LeadI[index] + dobj.LeadII[index]) / 2);
                        dobj.aVL[index] = (short)(dobj.LeadI[index] - (dobj.LeadII[index] / 2));
                        dobj.aVF[index] = (short)(dobj.LeadII[index] - (dobj.LeadI[index] / 2));
                        index++;
                    }
                }
                // The count check runs after both paths. A mismatch is reported through mediaInfo,
                // but the arrays already assigned to dobj stay as parsed.
                if (index != dobj.RecordCount)
                {
                    throw new ApplicationException(string.Format("Number of lead data records ({0}) does not equal RecordCount ({1}) for Ecg12Lead", index, dobj.RecordCount));
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
        }
        #endregion

    }
}
