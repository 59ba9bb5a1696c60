/*
 * Abstract base for DTOs that each wrap one DomainDataRecord, which the subclass supplies through
 * DataRecord. It adds the media record and partition context and an optional link to a companion
 * record. It also provides tag/title lookup that falls back to the standard header's table, and
 * comparison that covers the linked record too. GetPayloadDetails and GetConfigurations run as
 * records are loaded. They write into shared TdrProperties state, into the record's Case, and into
 * a caller-owned ECG map, so their results depend on the order records are processed in. Waveform
 * and CSV members default to empty values that subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Domain;

namespace DataTransfer
{
    public abstract class DtoDataRecord : DtoBase, DtoInterface
    {
        public abstract DomainDataRecord DataRecord { get; }

        protected MediaRecordDto mMediaRecord;
        public virtual MediaRecordDto MediaRecord
        {
            get
            {
                // Created lazily, so MediaRecord never returns null. Even a read through this
                // getter leaves an empty MediaRecordDto behind.
                if (mMediaRecord == null)
                {
                    mMediaRecord = new MediaRecordDto();
                }
                return mMediaRecord;
            }
            set
            {
                mMediaRecord = value;
            }
        }
        
        public uint RecordNumber { get; set; }
        public long FileOffset { get; set; }
        public DtoDataRecord LinkDataRecord { get; set; }
        /// <summary>
        /// Null until assigned. HasDataExceptions treats null and empty the same.
        /// </summary>
        private List<Exception> mDataExceptions;
        public List<Exception> DataExceptions
        {
            get
            {
                return mDataExceptions;
            }
            set
            {
                mDataExceptions = value;
            }
        }
        public bool HasDataExceptions
        {
            get { return (DataExceptions != null && DataExceptions.Count() > 0) ? true : false; }
        }

        public DtoDataRecord()
        {
        }

        [RequiredMember]
        public string PartitionName
        {
            get
            {
                // Reads the backing field rather than MediaRecord, so asking for the partition
                // does not create an empty media record. The result is null when there is no media
                // record or partition.
                if (mMediaRecord == null || mMediaRecord.Partition == null)
                {
                    return null;
                }
                return mMediaRecord.Partition.PartitionName;
            }
        }
        public int PartitionNumber
        {
            get
            {
                // -1 stands for "no partition", since real partition numbers come from the
                // partition object.
                if (mMediaRecord == null || mMediaRecord.Partition == null)
                {
                    return -1;
                }
                return mMediaRecord.Partition.PartitionNumber;
            }
        }

        protected XElement mOriginalXml;
        public XElement OriginalXml
        {
            get
            {
                // When nothing was stored, each get builds a fresh placeholder element rather than
                // returning null.
                return (mOriginalXml != null) ? mOriginalXml : new XElement("NotAvailable", new XComment("Original XML is not available. Turn on the 'Keep Original XML' option and reload"));
            }
            set
            {
                // The option is checked at set time. Records loaded while KeepOriginalXml is off
                // keep nothing, even if the option is turned on later.
                if (TdrProperties.KeepOriginalXml)
                {
                    mOriginalXml = value;
                }
            }
        }

        public virtual bool IsPartOfCase { get { return true; } }

        public CaseDto CaseDto
        {
            // Each get wraps DataRecord.Case in a new CaseDto. Changes made through the wrapper's
            // Case still reach the shared case object.
            get { return (DataRecord == null) ? null : new CaseDto(DataRecord.Case); }
            set
            {
                // With no DataRecord the assignment is silently ignored.
                if (DataRecord != null)
                {
                    DataRecord.Case = value.Case;
                }

            }
        }

        public StandardHeader Header
        {
            get { return DataRecord.Header; }
        }

        public abstract string GetTitleForTag(string tag);

        public abstract string GetTagForTitle(string title);


        public List<DisplayAttribute> LinkedAttributes
        {
            get 
            {
                // Null when there is no linked record. Callers must handle null, not only an empty
                // list.
                return (LinkDataRecord != null) ? LinkDataRecord.DisplayAttributes : null;
            }
        }

        public bool HasWaveData 
        {
            get
            {
                // The record's own wave data takes priority. The linked record is consulted only
                // when this record has none, for example a 12-lead record whose waveform lives in
                // its paired disclosure.
                if (DataRecord is IWaveData)
                {
                    return true;
                }
                else
                {
                    return (LinkDataRecord != null && LinkDataRecord.DataRecord is IWaveData);
                }
            }
        }

        public IWaveData WaveDataInterface
        {
            get 
            {
                if (DataRecord is IWaveData)
                {
                    return (DataRecord as IWaveData);
                }
                else
                {
                    return (LinkDataRecord != null && LinkDataRecord.DataRecord is IWaveData) ? (LinkDataRecord.DataRecord as IWaveData) : null;
                }
            }
        }

        /// <summary>
        /// Base defaults mean "no waveform layout": null arrays and zero counts. WaveformDataStart
        /// follows WaveformOffsets unless a subclass overrides it separately.
        /// </summary>
        public virtual int[] WaveformOffsets
        {
            get { return null; }
        }
        public virtual int[] WaveformDataStart
        {
            get
            {
                return WaveformOffsets;
            }
        }
        public virtual int[] WaveformByteIncrement
        {
            get { return null; }
        }
        public virtual int WaveformRecordCount(int waveNumber)
        {
            return 0;
        }
        public virtual int WaveformRecordCountOffset(int waveNumber)
        {
            return 0;
        }
        public virtual int WaveformRecordCountBytes(int waveNumber)
        {
            return 0;
        }

        public abstract List<DisplayAttribute> DisplayAttributes
        {
            get;
        }

        public override string GetTitleForTag(Dictionary<string, string> tagTitleDictionary, string tag)
        {
            // The subclass table is searched first, so a tag defined there shadows the same tag in
            // StandardHeaderDto.TagTitleDictionary.
            string retVal = base.GetTitleForTag(tagTitleDictionary, tag);
            if (retVal == null && tag != null && StandardHeaderDto.TagTitleDictionary.ContainsKey(tag))
            {
                retVal = StandardHeaderDto.TagTitleDictionary[tag];
            }
            return retVal;
        }

        public override string GetTagForTitle(Dictionary<string, string> tagTitleDictionary, string title)
        {
            string hitTag = base.GetTagForTitle(tagTitleDictionary, title);
            // The header table is consulted when the subclass table gives null or an empty string.
            // The first matching header tag in enumeration order wins.
            if (String.IsNullOrEmpty(hitTag) && StandardHeaderDto.TagTitleDictionary.Count > 0)
            {
                var matchingTitles = from a in StandardHeaderDto.TagTitleDictionary
                                     where (a.Value == title)
                                     select a;
                hitTag = (matchingTitles.Count() > 0) ? matchingTitles.First().Key : null;
            }
            return hitTag;
        }


        /// <summary>
        /// Post-load processing that depends on record type. Event records are resolved against the
        /// shared event table. 12-lead ECG and disclosure records are paired through the caller's
        /// map, keyed by TwelveLeadId. Trend records are checked for gaps in their count sequence.
        /// Problems are recorded on MediaRecord, which creates it if needed.
        /// </summary>
        public void GetPayloadDetails(SortedDictionary<string, DtoDataRecord> mEcgRecordList)
        {
            // Generate Payload attributes
            if (DataRecord is DomainEventRecord)
            {
                DomainEventRecord deRec = DataRecord as DomainEventRecord;
                // Event types are shared through TdrProperties.EventTable, so every record with
                // the same XID code gets the same EventType instance.
                if (TdrProperties.EventTable.EventTypes.ContainsKey(deRec.XidCode))
                {
                    deRec.RecordEventType = TdrProperties.EventTable.EventTypes[deRec.XidCode];
                    if (deRec.RecordEventType.EventName == "X_ID_NONE")
                    {
                        this.MediaRecord.AddException(new ApplicationException("XID Event Code is set to X_ID_NONE"));
                    }
                }
                else
                {
                    // A code not yet in the table is registered, so later records with the same
                    // code take the lookup path above instead of creating another entry.
                    EventType eventType = new EventType(deRec.XidCode, true);
                    TdrProperties.EventTable.EventTypes.Add(deRec.XidCode, eventType);
                    deRec.RecordEventType = eventType;
                }
                if (deRec.RecordEventType.Unknown)
                {
                    // X8 renders the code as eight uppercase hex digits. For example, 255 becomes
                    // 000000FF.
                    this.MediaRecord.AddException(new ApplicationException(String.Format("XID Event Code ({0:X8}) is unknown", deRec.XidCode)));
                }
            }
            else if (this is Ecg12LeadDisclosureDto && mEcgRecordList != null)
            {
                // Whichever of the pair arrives first is stored in the map. If the 12-lead record
                // is already stored, the disclosure links to it. If the disclosure is stored
                // first, the later 12-lead sets the stored disclosure's link to itself. Either
                // way, the disclosure ends up linked to the 12-lead record, and the map entry
                // stays in place after pairing.
                Ecg12LeadDisclosureDto dto = this as Ecg12LeadDisclosureDto;
                if (mEcgRecordList.ContainsKey(dto.Ecg12LeadDisclosure.TwelveLeadId))
                {
                    dto.LinkDataRecord = mEcgRecordList[dto.Ecg12LeadDisclosure.TwelveLeadId];
                }
                else
                {
                    mEcgRecordList.Add(dto.Ecg12LeadDisclosure.TwelveLeadId, dto);
                }
            }
            else if (this is Ecg12LeadDto && mEcgRecordList != null)
            {
                Ecg12LeadDto dto = this as Ecg12LeadDto;
                if (mEcgRecordList.ContainsKey(dto.Ecg12Lead.TwelveLeadId))
                {
                    mEcgRecordList[dto.Ecg12Lead.TwelveLeadId].LinkDataRecord = dto;
                }
                else
                {
                    mEcgRecordList.Add(dto.Ecg12Lead.TwelveLeadId, dto);
                }
            }

            // Handle case where trend has a gap in trend_count_id
            if (this is TrendEventDto)
            {
                TrendEventDto trendEventDto = this as TrendEventDto;
                // NextTrendCountId lives on the shared case object, so the counter carries across
                // every trend record of that case.
                var aCase = trendEventDto.CaseDto;
                if (aCase != null && aCase.Case != null)
                {
                    // Worked cases: with NextTrendCountId 5, an id of 5 is no gap and the counter
                    // becomes 6. An id of 8 is a gap and the counter becomes 9. Under the two
                    // AlgSim source types, an id of 0 is not a gap and leaves the counter at 5, so
                    // a following id of 1 is then flagged as a gap.
                    if (trendEventDto.TrendEvent.TrendCountId == aCase.Case.NextTrendCountId)
                    {
                        trendEventDto.TrendEvent.TrendCountIdGap = false;
                        ++aCase.Case.NextTrendCountId;
                    }
                    else if (trendEventDto.TrendEvent.TrendCountId == 0 && (TdrProperties.CurrentSourceType == TdrProperties.TdrSourceType.RetrieveAtConnectAlgSim ||
                        TdrProperties.CurrentSourceType == TdrProperties.TdrSourceType.AutoAlgSim))
                    {
                        trendEventDto.TrendEvent.TrendCountIdGap = false;
                    }
                    else
                    {
                        trendEventDto.TrendEvent.TrendCountIdGap = true;
                        aCase.Case.NextTrendCountId = trendEventDto.TrendEvent.TrendCountId + 1;
                    }
                }
            }

        }
        public void GetConfigurations()
        {
            // Stores the configuration globally in TdrProperties, so records processed afterwards
            // see it. When several are read, the last one processed wins.
            if (this is DeviceConfigurationDto)
            {
                TdrProperties.CurrentDeviceConfiguration = (this as DeviceConfigurationDto).DeviceConfiguration;
            }
            else if (this is DataChannelConfigurationDto)
            {
                DataChannelConfigurationDto dChanCon = this as DataChannelConfigurationDto;
                TdrProperties.CurrentDataChannelConfigurations = dChanCon.DataChannelConfiguration;
            }
        }

        public virtual bool Compare(DtoDataRecord dto)
        {
            // The other DTO must not be null, because its DataRecord is read unconditionally.
            bool a = DataRecord.Compare(dto.DataRecord);
            // With no linked record on this side the link counts as a match. If this side has one
            // and the other does not, the records do not match.
            bool b = (LinkDataRecord != null) ? (dto.LinkDataRecord != null && LinkDataRecord.Compare(dto.LinkDataRecord)) : true;

            // True only when both the records and the link comparison match.
            return (a) ? b : false;
        }

        public string CompareFileName
        {
            get
            {
                return DataRecord.Comparison.CompareFileName;
            }
            set
            {
                DataRecord.Comparison.CompareFileName = value;
                // Written to the linked record too, so both halves of a pair report the same
                // comparison file.
                if (LinkDataRecord != null)
                {
                    LinkDataRecord.DataRecord.Comparison.CompareFileName = value;
                }
            }
        }

        public abstract byte[] OriginalBinary { get; set; }

        public abstract XElement Xml { get; set; }
        /// <summary>
        /// The display forms default to the serialized forms. Subclasses override them when display
        /// output differs.
        /// </summary>
        public virtual XElement XmlDisplay
        {
            get
            {
                return Xml;
            }
        }
        public abstract byte[] Binary { get; set; }
        public virtual byte[] BinaryDisplay
        {
            get
            {
                return Binary;
            }
        }

        public abstract List<BinaryDescriptor> Tdr { get; }
        public abstract int TotalByteCount { get; }

        /// <summary>
        /// The base produces no CSV. Record types that export override both the header and the row.
        /// </summary>
        public virtual string CsvHeader
        {
            get { return ""; }
        }
        public virtual string Csv 
        {
            get { return ""; } 
        }

    }
}
