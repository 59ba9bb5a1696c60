/*
 * Wraps a single AED analysis result element so it can be built from a binary buffer or an
 * existing domain object, then read back as XML, re-encoded binary, a binary descriptor list, a
 * byte count or labelled display entries. Each view property calls the XML or Tdr mapper on the
 * wrapped element at the moment it is read. Nothing is cached, so every read reflects the
 * element's current field values. The wrapped element must be set, through a constructor or the
 * property, before any view is read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Newtonsoft.Json;

using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    public class AEDAnalysisResultDataElementDto : DtoBase
    {
        /// <summary>
        /// Backing field for the shared tag-title map; one instance is shared by every object of
        /// this class.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;
        public AEDAnalysisResultDataElement AEDAnalysisResultDataElement { get; set; }
        /// <summary>
        /// Creates an empty map on first access and returns that same map afterwards; nothing in
        /// this class adds entries to it.
        /// </summary>
        public static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary =  new Dictionary<string, string>();
                }
                return sTagTitleDictionary;
            }
        }
        /// <summary>
        /// Leaves the wrapped element null, so it must be assigned before any other property is
        /// read.
        /// </summary>
        public AEDAnalysisResultDataElementDto()
        {
        }
        /// <summary>
        /// Keeps the given element as is; a null argument leaves the same state as the
        /// parameterless constructor.
        /// </summary>
        public AEDAnalysisResultDataElementDto(AEDAnalysisResultDataElement aedAnalysisResultDataElement) 
            : this()
        {
            AEDAnalysisResultDataElement = aedAnalysisResultDataElement;
        }
        /// <summary>
        /// Decodes the element from buf starting at offset, passing the container and media record
        /// through to the mapper.
        /// </summary>
        public AEDAnalysisResultDataElementDto(Byte[] buf, int offset, DomainDataRecord container,
            MediaRecord mediaRecord)
            : this()
        {
            AEDAnalysisResultDataElement = AEDAnalysisResultDataElementTdrMapper.FromBinary(buf, offset, container,
                mediaRecord);
        }
        /// <summary>
        /// Reads and writes the raw bytes stored on the wrapped element, unlike Binary, which
        /// re-encodes from the current fields.
        /// </summary>
        public byte[] OriginalBinary
        {
            get
            {
                return AEDAnalysisResultDataElement.OriginalBinary;
            }
            set
            {
                AEDAnalysisResultDataElement.OriginalBinary = value;
            }
        }
        public XElement Xml
        {
            get
            {
                XElement xAedAnalysisResultDataElement =
                    AEDAnalysisResultDataElementXmlMapper.ToXml(AEDAnalysisResultDataElement);
                return xAedAnalysisResultDataElement;
            }
        }
        /// <summary>
        /// Builds fresh bytes from the element's fields on each read, so a changed field shows here
        /// but not in OriginalBinary.
        /// </summary>
        public byte[] Binary
        {
            get
            {
                Byte[] binary = AEDAnalysisResultDataElementTdrMapper.ToBinary(AEDAnalysisResultDataElement);
                return binary;
            }
        }
        public List<BinaryDescriptor> Tdr
        {
            get
            {
                List<BinaryDescriptor> binaryDescriptor =
                    AEDAnalysisResultDataElementTdrMapper.GetBinaryDescriptor(AEDAnalysisResultDataElement);
                return binaryDescriptor;
            }
        }
        /// <summary>
        /// Takes its count from the element's Container rather than from the element itself.
        /// </summary>
        public int TotalByteCount
        {
            get
            {
                int byteCount =
                    AEDAnalysisResultDataElementTdrMapper.ByteCount(AEDAnalysisResultDataElement.Container);
                return byteCount;
            }
        }
        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Each of the 14 entries is built with ToString on one field of the element. The
                // number argument does not follow the add order: Start Time is added third with 2
                // and Segment Number second with 3. The entries numbered 6 to 14 in steps of two
                // are added after those numbered 5 to 13.
                List<DisplayAttribute> daList = new List<DisplayAttribute>();
                string category = "AED Analysis Result";
                daList.Add(new DisplayAttribute(category, 1, "Report ID", AEDAnalysisResultDataElement.ReportId.ToString()));
                daList.Add(new DisplayAttribute(category, 3, "Segment Number", AEDAnalysisResultDataElement.SegNum.ToString()));
                daList.Add(new DisplayAttribute(category, 2, "Start Time", AEDAnalysisResultDataElement.StartTime.ToString()));
                daList.Add(new DisplayAttribute(category, 4, "End Time", AEDAnalysisResultDataElement.EndTime.ToString()));
                daList.Add(new DisplayAttribute(category, 5, "Interval Code", AEDAnalysisResultDataElement.IntervalCode.ToString()));
                daList.Add(new DisplayAttribute(category, 7, "Noisy ECG Counter", AEDAnalysisResultDataElement.NoisyEcgCnt.ToString()));
                daList.Add(new DisplayAttribute(category, 9, "ECG PEG Counter", AEDAnalysisResultDataElement.EcgPegCnt.ToString()));
                daList.Add(new DisplayAttribute(category, 11, "Shock Result", AEDAnalysisResultDataElement.ShockResult.ToString()));
                daList.Add(new DisplayAttribute(category, 13, "SAM Counter", AEDAnalysisResultDataElement.SamCnt.ToString()));
                daList.Add(new DisplayAttribute(category, 6, "Ready Flag", AEDAnalysisResultDataElement.ReadyFlag.ToString()));
                daList.Add(new DisplayAttribute(category, 8, "SPI Value", AEDAnalysisResultDataElement.SpiVal.ToString()));
                daList.Add(new DisplayAttribute(category, 10, "SCE Threshold", AEDAnalysisResultDataElement.SceThreshold.ToString()));
                daList.Add(new DisplayAttribute(category, 12, "SCE Shock Analysis", AEDAnalysisResultDataElement.SceShockAnalysis.ToString()));
                daList.Add(new DisplayAttribute(category, 14, "SCE Decision Flag", AEDAnalysisResultDataElement.SceDecisionFlag.ToString()));
                return daList;
            }
        }
    }
}
