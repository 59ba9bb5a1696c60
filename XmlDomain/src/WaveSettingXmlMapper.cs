/*
 * Writes a WaveformDataElement's display settings as a WaveSetting element and reads them back
 * into a given or new object. Global TdrProperties flags shape the output: OptionalXml adds extra
 * fields, and RawDataSourceXml switches how the data source is written. AddDataSrc and FromXml
 * follow matching rules for which DataSrc child carries the source label. ToXml and FromXml both
 * choose between a Range and a Multiplier under TraceScale from the channel type. FromXml reports
 * parse failures to the media info instead of throwing. DataElementVersion reduces a record's
 * header version to an element version between 1 and 4.
 */
using System;
using System.Xml.Linq;
using Domain;
using System.Globalization;

namespace XmlDomain
{
    /// <summary>
    /// see SCP_ECG_Research_Review_Data_Format.doc
    /// </summary>
    public class WaveSettingXmlMapper : XmlBase
    {
        public const string XNameWaveSetting = "WaveSetting";
        public const string XNameWaveType = "WaveType";
        public const string XNameSettingSeqId = "SettingSeqId";
        public const string XNameDataSrc = "DataSrc";
        public const string XNameCompression = "CompressionType";
        public const string XNameUnits = "Units";
        public const string XNameResponseFilter = "ResponseFilt";
        public const string XNameTraceScale = "TraceScale";
        public const string XNameGeneralData = "GeneralData";
        public const string XNameRange = "Range";
        public const string XNameLow = "Low";
        public const string XNameHigh = "High";
        public const string XNameMultiplier = "Multiplier";
        public const string XNameValue = "Value";

        /// <summary>
        /// These are the values written to CompressionType. -1 stands for any stored compression
        /// code outside 0 to 2.
        /// </summary>
        public const short XmlCompressionUnknown = -1;
        public const short XmlCompressionNone = 0;
        public const short XmlCompressionAmplitude = 1;
        public const short XmlCompressionAmplitudeTenBit = 2;    // Add compression support for Ref=10bit-Amplitude

        /// <summary>
        /// see SCP_ECG_Research_Review_Data_Format.doc Section 2.2.4
        /// </summary>
        /// <param name="dobj">Wave settings domain object with required info</param>
        /// <returns>Created WaveSetting element</returns>
        public static XElement ToXml(WaveformDataElement dobj)
        {
            XElement element = new XElement(XNameWaveSetting);
            element.Add(new XElement(XNameWaveType, dobj.DataChannelUnitType ));
            // SettingSeqId is written as a fixed 0, and only when OptionalXml is set. FromXml does
            // not read it back.
            if (TdrProperties.OptionalXml)
            {
                element.Add(new XElement(XNameSettingSeqId, 0));
            }
            element.Add(AddDataSrc(dobj));

            // These three fields appear only with OptionalXml. When they are left out, FromXml
            // passes "0" as the default for each of them.
            if (TdrProperties.OptionalXml)
            {
                element.Add(new XElement(XNameCompression, XmlCompressionType(dobj.Compression)));
                // Units is written as its stored value.
                element.Add(new XElement(XNameUnits, dobj.Units));
                element.Add(new XElement(XNameGeneralData, dobj.GeneralData));
            }

            XElement filterElem = new XElement(XNameResponseFilter);
            // Low is stored in hundredths and written as a two-decimal number, e.g. a stored 5
            // becomes "0.05". The invariant culture's decimal separator is used.
            filterElem.Add(new XAttribute(XNameLow, string.Format(CultureInfo.InvariantCulture, "{0:F2}", dobj.ResponseFilterLow / 100.0f ) ));
            // High is written as its raw byte value, unlike Low, which is scaled down by 100.
            filterElem.Add(new XAttribute(XNameHigh, dobj.ResponseFilterHigh ));
            element.Add(filterElem);
            // if Channel has a Min/Max trace range, report it; else it's the Multiplier
            XElement traceScaleElem = new XElement(XNameTraceScale);
            // The layout follows the channel type, not the stored values. Range channels get Low
            // and High attributes. Other channels get a Multiplier whose Value is TraceScaleLow,
            // and TraceScaleHigh is not written.
            if (DataChannelUnitType.ChannelHasTraceRange(dobj.DataChannelUnitType))
            {
                XElement rangeElem = new XElement(XNameRange);
                rangeElem.Add(new XAttribute(XNameLow, dobj.TraceScaleLow));
                rangeElem.Add(new XAttribute(XNameHigh, dobj.TraceScaleHigh ));
                traceScaleElem.Add(rangeElem);
            }
            else
            {
                XElement multiplierElem = new XElement(XNameMultiplier);
                multiplierElem.Add(new XAttribute(XNameValue, dobj.TraceScaleLow));
                traceScaleElem.Add(multiplierElem);
            }
            element.Add(traceScaleElem);
            return element;
        }

        /// <summary>
        /// 1.1.5 treats compression as a string of chars; later versions turn it into an int.
        /// </summary>
        /// <param name="compressionType"></param>
        /// <returns></returns>
        public static short XmlCompressionType(ushort compressionType)
        {
            // compression
            // Add compression support for Ref=10bit-Amplitude
            short result = XmlCompressionUnknown;
            // Codes 0, 1 and 2 pass through as the same number. Any other code, for example 7,
            // keeps the initial XmlCompressionUnknown and is written as -1.
            switch (compressionType)
            {
                case 0:
                    result = XmlCompressionNone;
                    break;
                case 1:
                    result = XmlCompressionAmplitude;
                    break;
                case 2:
                    result = XmlCompressionAmplitudeTenBit;
                    break;
            }
            return result;
        }

        /// <summary>
        /// see SCP_ECG_Research_Review_Data_Format.doc Section 2.2.4.9
        /// SCP_... revision 0.4 says &lt;RawDataSc r="ref"/&gt; 
        /// for 'raw input to LXEP', eg IBP Artials++, else condensed value iaw V12611 vs V10366 for NEW settings file.
        /// Also adds:
        ///     &lt;IbpDataSrc r="ref"/&gt;  if ibp type and have non-raw channel
        ///     &lt;RespDataSrc r="ref"/&gt; if resp type with non-raw channel
        /// </summary>
        /// <param name="dobj"></param>
        private static XElement AddDataSrc(WaveformDataElement dobj)
        {
            // Each branch below assigns this, so the caller always receives a DataSrc element
            // built by DataSourceXml.
            XElement result = null;

            // RawDataSrc if flag, else source if not 0
            if (TdrProperties.RawDataSourceXml)
            {
                // With RawDataSourceXml set, the stored SourceLabel is written unchanged under
                // RawDataSrc for every channel type. FromXml checks for this child first.
                result = DataSourceXml.ToXml(XName.Get("RawDataSrc"), dobj.SourceLabel);
            }
            else
            {
                switch (dobj.DataChannelUnitType)
                {
                    // ECG and unlisted types all get the parameterless DataSrc.
                    // Only IBP and impedance respiration carry a converted source value.
                    case DataChannelUnitType.IdLeadI:
                    case DataChannelUnitType.IdLeadII:
                    case DataChannelUnitType.IdLeadIII:
                    case DataChannelUnitType.IdAvr:
                    case DataChannelUnitType.IdAvl:
                    case DataChannelUnitType.IdAvf:
                    case DataChannelUnitType.IdLeadV1:
                    case DataChannelUnitType.IdLeadV2:
                    case DataChannelUnitType.IdLeadV3:
                    case DataChannelUnitType.IdLeadV4:
                    case DataChannelUnitType.IdLeadV5:
                    case DataChannelUnitType.IdLeadV6:
                        result = DataSourceXml.ToXml();
                        break;
                    case DataChannelUnitType.IdIbp1:
                    case DataChannelUnitType.IdIbp2:
                    case DataChannelUnitType.IdIbp3:
                        // The stored label is converted through SourceLabel.GetIbpEnum and cast to
                        // short before writing. FromXml stores the IbpDataSrc value it reads
                        // without converting it back.
                        result = DataSourceXml.ToXml(XName.Get(DataSourceXml.XNameIbpDataSrc), (short)SourceLabel.GetIbpEnum(dobj.SourceLabel));
                        break;
                    case DataChannelUnitType.IdImpedanceRespiration:
                        // The impedance respiration source is converted the same way, through
                        // GetRespEnum, and is written under RespDataSrc.
                        result = DataSourceXml.ToXml(XName.Get(DataSourceXml.XNameRespDataSrc), (short)SourceLabel.GetRespEnum(dobj.SourceLabel));
                        break;
                    default:
                        result = DataSourceXml.ToXml();
                        break;
                }
            }

            return result;
        }
        
        
        /// <summary>
        /// Import from XML
        /// </summary>
        /// <param name="xml"></param>
        public static WaveformDataElement FromXml(XElement xml, DomainDataRecord container, WaveformDataElement dobj, IMediaInfo mediaInfo) 
        {
            // When a caller passes an existing object, its fields are overwritten in place and the
            // same instance is returned. Otherwise a new object is created for the container.
            if (dobj == null)
            {
                dobj = new WaveformDataElement(container);
            }

            // An exception anywhere in this block stops reading at that field. Fields parsed
            // before it keep their new values, and later fields keep whatever they held. The error
            // is handed to mediaInfo rather than thrown, so the caller always gets dobj back.
            try
            {
                // The channel type is parsed first because the DataSrc and TraceScale branches
                // below depend on it.
                dobj.DataChannelUnitType = ushort.Parse(GetValue(xml, XNameWaveType, "0"));

                // Source label selection mirrors AddDataSrc. A RawDataSrc child wins; otherwise
                // IBP channels read IbpDataSrc and channel type 17 reads RespDataSrc. Other
                // channel types, or a missing DataSrc, leave SourceLabel unchanged.
                XElement dataSrc = xml.Element(XNameDataSrc);
                if (dataSrc != null)
                {
                    if (dataSrc.Element("RawDataSrc") != null)
                    {
                        dobj.SourceLabel = GetShortValue(dataSrc, "RawDataSrc", 0, mediaInfo);
                    }
                    else if (DataChannelUnitType.ChannelIsIbp(dobj.DataChannelUnitType))
                    {
                        dobj.SourceLabel = GetShortValue(dataSrc, "IbpDataSrc", 0, mediaInfo);
                    }
                    else if (dobj.DataChannelUnitType == 17)
                    {
                        dobj.SourceLabel = GetShortValue(dataSrc, "RespDataSrc", 0, mediaInfo);
                    }
                }
                // The compression number is stored as read and is not mapped back through
                // XmlCompressionType. byte.Parse throws on -1 or on values above 255, and the
                // catch below reports that.
                dobj.Compression = byte.Parse(GetValue(xml, XNameCompression, "0"));
                dobj.Units = byte.Parse(GetValue(xml, XNameUnits, "0"));
                dobj.GeneralData = uint.Parse(GetValue(xml, XNameGeneralData, "0"));


                XElement filterElem = xml.Element(XNameResponseFilter);
                // This undoes the /100 from ToXml, e.g. "0.05" → 5. The cast truncates, so float
                // error can drop a value by one. It parses with the invariant culture, accepting a comma separator.
                float filterLow = 100f * float.Parse(GetAttr(filterElem, XNameLow, "0").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
                dobj.ResponseFilterLow = (byte)filterLow;
                // High is read as a plain byte, matching the unscaled value ToXml writes.
                dobj.ResponseFilterHigh = byte.Parse(GetAttr(filterElem, XNameHigh, "0"));

                XElement traceScaleElem = xml.Element(XNameTraceScale);
                // Without a TraceScale element, both trace scale fields keep their earlier values.
                if (traceScaleElem != null)
                {
                    // The branch is picked from the channel type just parsed. A Range written for
                    // a type that is now treated as a multiplier channel is therefore not read.
                    if (DataChannelUnitType.ChannelHasTraceRange(dobj.DataChannelUnitType))
                    {
                        XElement rangeElem = traceScaleElem.Element(XNameRange);
                        dobj.TraceScaleLow = short.Parse(GetAttr(rangeElem, XNameLow, "0"));
                        dobj.TraceScaleHigh = short.Parse(GetAttr(rangeElem, XNameHigh, "0"));
                    }
                    else
                    {
                        XElement multiplierElem = traceScaleElem.Element(XNameMultiplier);
                        dobj.TraceScaleLow = short.Parse(GetAttr(multiplierElem, XNameValue, "0"));
                        // TraceScaleHigh is set to -1 for multiplier channels, because ToXml
                        // writes only TraceScaleLow as the multiplier.
                        dobj.TraceScaleHigh = -1;
                    }
                }
            }
            catch (Exception e)
            {
                mediaInfo.AddException(new ApplicationException(String.Format("Error reading {0} element; exception {1}", XNameWaveSetting, e.Message)));
            }
            
            return dobj;
        }

        /// <summary>
        /// Reduces the container header's RecordVersion to an element version, keyed on the record
        /// kind. For example, a WaveformData record with RecordVersion 3 gives 4, and a
        /// SnapshotReport with RecordVersion 5 gives 2.
        /// </summary>
        public static ushort DataElementVersion(DomainDataRecord dobj)
        {
            ushort result = 0;

            if (dobj is WaveformData)
            {
                // WaveformData versions below 2 or above 4 give 1, and version 4 gives 4.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 4)
                {
                    result = 1;
                }
                else if (dobj.Header.RecordVersion == 4)
                {
                    result = 4;
                }
                else
                {
                    // Here RecordVersion is 2 or 3: 2 gives 2, and 3 gives 4.
                    switch (dobj.Header.RecordVersion)
                    {
                        case 3:
                            result = 4;
                            break;
                        case 2:
                            result = 2;
                            break;
                        default:
                            result = 4;
                            break;
                    }
                }
            }
            else if (dobj is SnapshotReport)
            {
                // SnapshotReport versions below 2 or above 12 give 1, and version 12 gives 4.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 12)
                {
                    result = 1;
                }
                else if (dobj.Header.RecordVersion == 12)
                {
                    result = 4;
                }
                else
                {
                    // Here RecordVersion lies between 2 and 11. Versions 2 and 3 give 1, 4 and 5
                    // give 2, and 6 gives 3. Versions 7 through 11 give 4, with 8 to 11 reaching
                    // it through the default case.
                    switch (dobj.Header.RecordVersion)
                    {
                        case 7:
                            result = 4;
                            break;
                        case 6:
                            result = 3;
                            break;
                        case 5:
                        case 4:
                            result = 2;
                            break;
                        case 3:
                        case 2:
                            result = 1;
                            break;
                        default:
                            result = 4;
                            break;
                    }
                }
            }
            else
            {
                // Record types other than WaveformData and SnapshotReport are treated as element
                // version 4.
                result = 4;
            }

            return result;
        }
    }

}
