/*
 * Builds the DtoDataRecord subclass that matches one record, from any of four inputs: an XML
 * element, a JSON object, a raw TDR byte buffer (also wrapped in a MediaRecord), or an existing
 * domain object. The XML and JSON overloads choose the DTO class by element or property name, then
 * attach the Case, fill in a zero CaseListId and make sure a partition is named. The binary
 * overloads parse the standard header first, choose the DTO by its RecordId, and let that DTO
 * parse the body after the header. The domain-object overload chooses by runtime type and attaches
 * nothing.
 */
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Domain;
using TdrDomain;
using DataTransfer;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Provides IDtoObject instances based on different input types.
    /// </summary>
    public class DtoObjectFactory
    {
        /// <summary>
        /// Creates a new IDtoObject instance based on the XML input, and sets 
        /// the specified CaseListId and MediaRecord references in the DTO.
        /// </summary>
        public static DtoDataRecord GetDtoObject(Case caseInfo, XElement xe, string partitonName)
        {
            // Every branch of the chain below assigns a DTO, so dto is never null after it.
            DtoDataRecord dto = null;

            // XName.ToString() puts a namespace in braces before the local name, so a namespaced
            // element matches none of the plain names below and becomes an UnknownRecordDto.
            string name = xe.Name.ToString();
            // Names are compared in order with exact, case-sensitive string equality, and the
            // first match wins. Each XML constructor parses xe through its Xml setter, which for
            // AEDDto calls AEDXmlMapper.FromXml with the DTO's MediaRecord.
            if (name == DeviceConfigurationXmlMapper.XNameDeviceConfiguration)
            {
                dto = new DeviceConfigurationDto(xe);
            }
            else if (name == DataChannelConfigurationXmlMapper.XNameDataChannelConfiguration)
            {
                dto = new DataChannelConfigurationDto(xe);
            }
            else if (name == NewCaseXmlMapper.XNameNewCase)
            {
                dto = new NewCaseDto(xe);
            }
            else if (name == PatientDataXmlMapper.XNamePatientData)
            {
                dto = new PatientDataDto(xe);
            }
            else if (name == AnnotationAlarmXmlMapper.XNameAnnotationAlarm)
            {
                dto = new AnnotationAlarmDto(xe);
            }
            else if (name == AnnotationEventXmlMapper.XNameAnnotationEvent || name == "TimeUpdateEvt" || name == "CableChangeEvt")
            {
                // Three element names, the annotation-event constant and the literal names
                // "TimeUpdateEvt" and "CableChangeEvt", all produce an AnnotationEventDto.
                dto = new AnnotationEventDto(xe);
            }
            else if (name == PacerEventXmlMapper.XNamePacerEvent)
            {
                dto = new PacerEventDto(xe);
            }
            else if (name == DefibEventXmlMapper.XNameDefibEvent)
            {
                dto = new DefibEventDto(xe);
            }
            else if (name == DefibFireEventXmlMapper.XNameDefibFireEvent)
            {
                dto = new DefibFireEventDto(xe);
            }
            else if (name == Ecg12LeadXmlMapper.XNameEcg12Lead)
            {
                dto = new Ecg12LeadDto(xe);
            }
            else if (name == TrendEventXmlMapper.XNameTrendEvent)
            {
                dto = new TrendEventDto(xe);
            }
            else if (name == SnapshotReportXmlMapper.XNameSnapshotReport)
            {
                dto = new SnapshotReportDto(xe);
            }
            else if (name == SystemLogXmlMapper.XNameSystemLog)
            {
                dto = new SystemLogDto(xe);
            }
            else if (name == "Empty")
            {
                // Some record types are matched by literal names rather than mapper constants:
                // "Empty", "CaseSummary", "LogFull", "Fram", "CprCompression" and
                // "CprAccelWaveRec".
                dto = new EmptyRecordDto(xe);
            }
            else if (name == "CaseSummary")
            {
                dto = new CaseSummaryDto(xe);
            }
            else if (name == Ecg12LeadDisclosureXmlMapper.XNameEcg12LeadDisclosure)
            {
                dto = new Ecg12LeadDisclosureDto(xe);
            }
            else if (name == AlarmLimitsXmlMapper.XNameAlarmLimits)
            {
                dto = new AlarmLimitsDto(xe);
            }
            else if (name == CaseListIndexXmlMapper.XNameCaseListIndex)
            {
                dto = new CaseListIndexDto(xe);
            }
            else if (name == SystemCountersXmlMapper.XNameSystemCounters)
            {
                dto = new SystemCountersDto(xe);
            }
            else if (name == SelfTestFailureXmlMapper.XNameSelfTestFailure)
            {
                dto = new SelfTestFailureDto(xe);
            }
            else if (name == TraceConfigurationXmlMapper.XNameTraceConfiguration)
            {
                dto = new TraceConfigurationDto(xe);
            }
            else if (name == "LogFull")
            {
                dto = new LogFullDto(xe);
            }
            else if (name == NoBreathXmlMapper.XNameNoBreath)
            {
                dto = new NoBreathDto(xe);
            }
            else if (name == PrinterTraceXmlMapper.XNamePrinterTrace)
            {
                dto = new PrinterTraceDto(xe);
            }
            else if (name == TreatmentSnapshotEventXmlMapper.XNameTreatmentSnapshotEvent)
            {
                dto = new TreatmentSnapshotEventDto(xe);
            }
            else if (name == ContinuousWaveformXmlMapper.XNameContinuousWaveform)
            {
                dto = new ContinuousWaveformDto(xe);
            }
            else if (name == "Fram")
            {
                dto = new FRAMDto(xe);
            }
            else if (name == AEDXmlMapper.XNameAED)
            {
                dto = new AEDDto(xe);
            }
            else if (name == AEDSingleAnalysisXmlMapper.XNameAEDSingleAnalysis)
            {
                dto = new AEDSingleAnalysisDto(xe);
            }
            else if (name == AEDContinuousAnalysisXmlMapper.XNameAEDContinuousAnalysis)
            {
                dto = new AEDContinuousAnalysisDto(xe);
            }
            else if (name == "CprCompression")
            {
                dto = new CprCompressionDto(xe);
            }
            else if (name == "CprAccelWaveRec")
            {
                dto = new CprAccelerationWaveDto(xe);
            }
            else
            {
                // Any other element name is not rejected; it is kept as an UnknownRecordDto built
                // from the same element.
                dto = new UnknownRecordDto(xe);
            }

            if (dto != null)
            {
                // The Case is attached only when one is supplied; with a null caseInfo, whatever
                // Case the parsed record already has is left alone.
                if (caseInfo != null)
                {
                    dto.DataRecord.Case = caseInfo;
                }
                // A CaseListId read from the XML takes priority, and only zero counts as unset.
                // For example, a header value of 0 with caseInfo.CaseListId 7 becomes 7, while a
                // header value of 3 stays 3.
                if ((dto.Header.CaseListId == 0) && (caseInfo != null))
                {
                    dto.Header.CaseListId = caseInfo.CaseListId;
                }
                if (dto.MediaRecord.Partition == null)
                {
                    // With no partition descriptor at all, a new one is created from the given
                    // name with its second argument set to false.
                    dto.MediaRecord.Partition = new PartitionDescriptor(partitonName, false);
                }
                else if (string.IsNullOrEmpty(dto.MediaRecord.Partition.PartitionName))
                {
                    // An existing descriptor with a null or empty name gets the given name; its
                    // other settings are not changed, and a descriptor that already has a name
                    // keeps it.
                    dto.MediaRecord.Partition.PartitionName = partitonName;
                }
            }
            return dto;
        }

        /// <summary>
        /// Creates a new IDtoObject instance based on the JSON input, and sets 
        /// the specified CaseListId and MediaRecord references in the DTO.
        /// </summary>
        public static DtoDataRecord GetDtoObject(Case caseInfo, JObject jobj, string partitonName)
        {
            // Same contract as the XML overload, but only six record types have JSON mappers;
            // every other name falls back to an UnknownRecordDto built from the JSON converted to
            // XML.
            DtoDataRecord dto = null;

            // The record type comes from the name of the object's first property. For an empty
            // object First is null, so reading Name throws.
            string parentName = ((((JProperty)jobj.First).Name));
            // First.First is the value of that first property, and ToString gives its JSON text.
            // For {"X":{"a":1}}, parentName is "X" and firstChild is the text of {"a":1}, which
            // the typed mappers below deserialize.
            string firstChild = jobj.First.First.ToString();
            // JsonConvert.DeserializeXmlNode without a root name makes the single top-level
            // property the XML root, so the JSON must have exactly one top-level property. The
            // conversion runs for every input because xe is needed by the fallback branch and by
            // OriginalXml.
            string s = JsonConvert.DeserializeXmlNode(jobj.ToString()).OuterXml;
            XElement xe = XElement.Parse(s);
            if (parentName == DeviceConfigurationXmlMapper.XNameDeviceConfiguration)
            {
                // Each typed branch deserializes firstChild into a JSON mapper class and passes
                // the domain object it exposes to the DTO's domain-object constructor, for example
                // AedJsonMapper.AedObj to AEDDto(AED).
                dto = new DeviceConfigurationDto(JsonConvert.DeserializeObject<DeviceConfigurationJsonMapper>(firstChild).DeviceConfigurationObj);
            }
            else if (parentName == NewCaseXmlMapper.XNameNewCase)
            {
                dto = new NewCaseDto(JsonConvert.DeserializeObject<NewCaseJsonMapper>(firstChild).NewCaseObj);
            }
            else if (parentName == PatientDataXmlMapper.XNamePatientData)
            {
                dto = new PatientDataDto(JsonConvert.DeserializeObject<PatientDataJsonMapper>(firstChild).PatientDataObj);
            }
            else if (parentName == AnnotationEventXmlMapper.XNameAnnotationEvent || parentName == "TimeUpdateEvt" || parentName == "CableChangeEvt")
            {
                // The same three annotation names as in the XML overload are accepted here.
                dto = new AnnotationEventDto(JsonConvert.DeserializeObject<AnnotationEventJsonMapper>(firstChild).AnnotationEventObj);
            }
            else if (parentName == TraceConfigurationXmlMapper.XNameTraceConfiguration)
            {
               dto = new TraceConfigurationDto(JsonConvert.DeserializeObject<TraceConfigurationJsonMapper>(firstChild).TraceConfigurationObj);
            }
            else if (parentName == AEDXmlMapper.XNameAED)
            {
                dto = new AEDDto(JsonConvert.DeserializeObject<AedJsonMapper>(firstChild).AedObj);
            }
            else
            {
                // Names that the XML overload handles but this chain does not, such as a defib
                // event, also end up here as an UnknownRecordDto.
                dto = new UnknownRecordDto(xe);
            }

            if (dto != null)
            {
                // Case, CaseListId and partition handling below follows the same rules as the XML
                // overload.
                if (caseInfo != null)
                {
                    dto.DataRecord.Case = caseInfo;
                }
                if ((dto.Header.CaseListId == 0) && (caseInfo != null))
                {
                    dto.Header.CaseListId = caseInfo.CaseListId;
                }
                if (dto.MediaRecord.Partition == null)
                {
                    dto.MediaRecord.Partition = new PartitionDescriptor(partitonName, false);
                }
                else if (string.IsNullOrEmpty(dto.MediaRecord.Partition.PartitionName))
                {
                    dto.MediaRecord.Partition.PartitionName = partitonName;
                }
                // The converted XML is attached only when TdrProperties.KeepOriginalXml is set;
                // otherwise OriginalXml is not assigned here.
                if (TdrProperties.KeepOriginalXml)
                {
                    dto.OriginalXml = xe;
                }
            }
            return dto;
        }

        /// <summary>
        /// Creates a new IDtoObject instance based on the Tdr mappings defined in Domain.
        /// </summary>
        public static DtoDataRecord GetDtoObject(Case caseInfo, byte[] buf, long fileOffset)
        {
            // Wraps the raw buffer and file offset in a MediaRecord marked Closed, then takes the
            // same path as callers that already have a MediaRecord.
            MediaRecord mr = new MediaRecord(buf, MediaStatus.Closed, fileOffset);
            return GetDtoObject(caseInfo, mr);
        }

        /// <summary>
        /// Creates a new IDtoObject instance based on the Tdr mappings defined in Domain.
        /// </summary>
        public static DtoDataRecord GetDtoObject(Case caseInfo, MediaRecord mediaRecord)
        {
            // Both the record bytes and the file offset come from the MediaRecord; the offset is
            // stored on the DTO and is not used to index buf.
            byte[] buf = mediaRecord.DataBuffer;
            long fileOffset = mediaRecord.DataBufferOffset;

            DtoDataRecord dto = null;
            // A null buffer skips header parsing entirely and yields an EmptyRecordDto.
            if (buf != null)
            {
                // Collect data for StandardHeader calculations
                StandardHeaderDto shDto = new StandardHeaderDto(buf);
                // The header size is the offset in buf where the record body starts. Each DTO
                // constructor gets the parsed header, buf and this offset; DefibEventDto, for
                // example, passes all three to DefibEventTdrMapper.FromBinary together with the
                // MediaRecord.
                int shByteCount = StandardHeaderTdrMapper.TotalByteCount();

                // The RecordId parsed from the standard header alone decides which DTO class
                // parses the rest of the buffer.
                switch (shDto.StandardHeader.RecordId)
                {
                    case RecordId.DeviceConfiguration:
                        dto = new DeviceConfigurationDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.DataChannelConfiguration:
                        dto = new DataChannelConfigurationDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.NewCase:
                        dto = new NewCaseDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.PatientData:
                        // PatientData, and CaseSummary further down, are the only record types
                        // whose binary constructors also receive caseInfo.
                        dto = new PatientDataDto(shDto, caseInfo, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.AnnotationAlarm:
                        dto = new AnnotationAlarmDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.AnnotationEvent:
                        dto = new AnnotationEventDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.PacerEvent:
                        dto = new PacerEventDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.DefibEvent:
                        dto = new DefibEventDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.DefibFireEvent:
                        dto = new DefibFireEventDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.Ecg12Lead:
                        dto = new Ecg12LeadDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.TrendEvent:
                        dto = new TrendEventDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.SnapshotReport:
                        dto = new SnapshotReportDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.SystemLog:
                        dto = new SystemLogDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.CaseSummary:
                        dto = new CaseSummaryDto(shDto, caseInfo, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.Ecg12LeadDisclosure:
                        dto = new Ecg12LeadDisclosureDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.AlarmLimits:
                        dto = new AlarmLimitsDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.CaseListIndex:
                        dto = new CaseListIndexDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.SystemCounters:
                        dto = new SystemCountersDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.SelfTestFailure:
                        dto = new SelfTestFailureDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.TraceConfiguration:
                        dto = new TraceConfigurationDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.LogFull:
                        dto = new LogFullDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.NoBreath:
                        dto = new NoBreathDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.PrinterTrace:
                        dto = new PrinterTraceDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.TreatmentSnapshotEvent:
                        dto = new TreatmentSnapshotEventDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.ContinuousWaveform:
                        dto = new ContinuousWaveformDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.AED:
                        dto = new AEDDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.AEDSingleAnalysis:
                        dto = new AEDSingleAnalysisDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.AEDContinuousAnalysis:
                        dto = new AEDContinuousAnalysisDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.CprCompression:
                        dto = new CprCompressionDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    case RecordId.CprAccelerationWave:
                        dto = new CprAccelerationWaveDto(shDto, buf, shByteCount, fileOffset, mediaRecord);
                        break;
                    default:
                        // An unrecognized RecordId becomes an UnknownRecordDto built from the
                        // header, buffer and offsets; unlike the other cases, it is not given the
                        // MediaRecord.
                        dto = new UnknownRecordDto(shDto, buf, shByteCount, fileOffset);
                        break;
                }

                // Unlike the XML and JSON overloads, this assigns caseInfo even when it is null,
                // replacing any Case the constructor set.
                if (dto != null)
                    dto.DataRecord.Case = caseInfo;
            }
            else
            {
                // The empty record carries only the file offset; no header or Case is set on it.
                dto = new EmptyRecordDto(fileOffset);
            }

            // Runs for both parsed and empty records after construction, so any MediaRecord the
            // constructor set is replaced by a new MediaRecordDto that wraps the input
            // mediaRecord.
            dto.MediaRecord = new MediaRecordDto(mediaRecord);
            return dto;
        }

        /// <summary>
        /// Creates a new IDtoObject instance based on the DomainDataRecord type.
        /// </summary>
        public static DtoDataRecord GetDtoObject(DomainDataRecord ddr)
        {
            // Only wraps the given domain object; no Case, CaseListId or partition is set, unlike
            // the other overloads.
            DtoDataRecord dto = null;

            // This method is designed to create DTOs from domain objects, figure out what type of domain object is being passed in.
            if (ddr is DeviceConfiguration)
            {
                // Type tests run in order and the first match wins; `as` then returns the same
                // object typed for the constructor.
                dto = new DeviceConfigurationDto(ddr as DeviceConfiguration);
            }
            else if (ddr is DataChannelConfiguration)
            {
                dto = new DataChannelConfigurationDto(ddr as DataChannelConfiguration);
            }
            else if (ddr is NewCase)
            {
                dto = new NewCaseDto(ddr as NewCase);
            }
            else if (ddr is PatientData)
            {
                dto = new PatientDataDto(ddr as PatientData);
            }
            else if (ddr is AnnotationAlarm)
            {
                dto = new AnnotationAlarmDto(ddr as AnnotationAlarm);
            }
            else if (ddr is AnnotationEvent)
            {
                dto = new AnnotationEventDto(ddr as AnnotationEvent);
            }
            else if (ddr is PacerEvent)
            {
                dto = new PacerEventDto(ddr as PacerEvent);
            }
            else if (ddr is DefibEvent)
            {
                dto = new DefibEventDto(ddr as DefibEvent);
            }
            else if (ddr is DefibFireEvent)
            {
                dto = new DefibFireEventDto(ddr as DefibFireEvent);
            }
            else if (ddr is Ecg12Lead)
            {
                dto = new Ecg12LeadDto(ddr as Ecg12Lead);
            }
            else if (ddr is TrendEvent)
            {
                dto = new TrendEventDto(ddr as TrendEvent);
            }
            else if (ddr is SnapshotReport)
            {
                dto = new SnapshotReportDto(ddr as SnapshotReport);
            }
            else if (ddr is SystemLog)
            {
                dto = new SystemLogDto(ddr as SystemLog);
            }
            else if (ddr is CaseSummary)
            {
                dto = new CaseSummaryDto(ddr as CaseSummary);
            }
            else if (ddr is Ecg12LeadDisclosure)
            {
                dto = new Ecg12LeadDisclosureDto(ddr as Ecg12LeadDisclosure);
            }
            else if (ddr is AlarmLimits)
            {
                dto = new AlarmLimitsDto(ddr as AlarmLimits);
            }
            else if (ddr is CaseListIndex)
            {
                dto = new CaseListIndexDto(ddr as CaseListIndex);
            }
            else if (ddr is SystemCounters)
            {
                dto = new SystemCountersDto(ddr as SystemCounters);
            }
            else if (ddr is SelfTestFailure)
            {
                dto = new SelfTestFailureDto(ddr as SelfTestFailure);
            }
            else if (ddr is TraceConfiguration)
            {
                dto = new TraceConfigurationDto(ddr as TraceConfiguration);
            }
            else if (ddr is LogFull)
            {
                dto = new LogFullDto(ddr as LogFull);
            }
            else if (ddr is NoBreath)
            {
                dto = new NoBreathDto(ddr as NoBreath);
            }
            else if (ddr is PrinterTrace)
            {
                dto = new PrinterTraceDto(ddr as PrinterTrace);
            }
            else if (ddr is TreatmentSnapshotEvent)
            {
                dto = new TreatmentSnapshotEventDto(ddr as TreatmentSnapshotEvent);
            }
            else if (ddr is ContinuousWaveform)
            {
                dto = new ContinuousWaveformDto(ddr as ContinuousWaveform);
            }
            else if (ddr is FRAM)
            {
                dto = new FRAMDto(ddr as FRAM);
            }
            else if (ddr is AED)
            {
                dto = new AEDDto(ddr as AED);
            }
            else if (ddr is AEDSingleAnalysis)
            {
                dto = new AEDSingleAnalysisDto(ddr as AEDSingleAnalysis);
            }
            else if (ddr is AEDContinuousAnalysis)
            {
                dto = new AEDContinuousAnalysisDto(ddr as AEDContinuousAnalysis);
            }
            else if (ddr is CprCompression)
            {
                dto = new CprCompressionDto(ddr as CprCompression);
            }
            else if (ddr is CprAccelerationWave)
            {
                dto = new CprAccelerationWaveDto(ddr as CprAccelerationWave);
            }
            else if (ddr == null)
            {
                // A null argument fails every `is` test above and reaches this branch, giving an
                // EmptyRecordDto.
                dto = new EmptyRecordDto();
            }
            // A non-null domain object whose type matches no branch leaves dto null, so callers
            // must handle a null result from this overload.
            return dto;
        }
    }
}
