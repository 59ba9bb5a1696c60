using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;
using Domain;
using XmlDomain;
using Presenter;
using DataTransfer;

namespace Model
{
    /// <summary>
    /// Encapsulates (strictly) the TDR formatted data file;
    /// This class does NOT reference any UI elements
    /// Application specific logic decisions rely on a combination of CompanyAbbreviations (unique for each formatted util), product type,
    ///  and presence/absence of other dependent Tags such as "downloaded_event_payload", or input option for user specific logic
    /// </summary>
    public partial class FormattedDataModel : IFormattedDataModel
    {
        /// <summary>
        /// Returns the CaseListId of the current tree node
        /// </summary>
        public ushort CurrentCaseListId
        {
            get
            {
                ushort caseListId = 0;

                if (this.TreeSelection != null && this.TreeSelection.CaseDto != null)
                {
                    if ((this.TreeSelection.NodeType == TreeSelectionDto.NodeTypeEnum.CaseSummaryType)
                        || (this.TreeSelection.NodeType == TreeSelectionDto.NodeTypeEnum.DataRecordType))
                    {
                        caseListId = this.TreeSelection.CaseDto.CaseListId;
                    }
                }

                return caseListId;
            }
        }

        /// <summary>
        /// This method is used by DisplayWaveDetails() to provide a list of waveform data to the MainModel, which invokes the WaveDetailsPopupModel,
        /// which, in turn, instantiates the WaveDetailsPopup(Presenter) and UI(View), and concludes by calling myWaveDetailsPopupModel.DisplayWaveDetails()
        /// </summary>
        /// <param name="caseListId"></param>
        /// <returns></returns>
        public List<WaveformDataXXX> GetWaveformData(ushort caseListId)
        {
            List<WaveformDataXXX> waveformList = new List<WaveformDataXXX>();
            return waveformList;
        }

        /// <summary>
        /// Returns list of events associated with a CaseListId
        /// </summary>
        /// <param name="caseListId"></param>
        /// <returns></returns>
        public List<DtoDataRecord> GetCaseEvents(string caseListId)
        {
            return GetCaseEvents(UInt16.Parse(caseListId));
        }

        /// <summary>
        /// Returns list of events associated with a CaseListId; if necessary, uses CaseListId to get associated events from XML
        /// </summary>
        /// <param name="caseListId"></param>
        /// <returns></returns>
        public List<DtoDataRecord> GetCaseEvents(ushort caseListId)
        {
            // Stays null when no branch applies: an id that is in mCaseList with no loaded
            // records, a source type other than TDR_ASCII or TDR_OTHER, and no mXmlFileName. The
            // loop further down then throws on a null list if the summary count is negative.
            List<DtoDataRecord> caseList = null;

            // if this cmevents.xml file load, return all events previously loaded
            if ((mCaseList.ContainsKey(caseListId)) && (mCaseList[caseListId].DataRecords.Count > 0))
            {
                caseList = mCaseList[caseListId].DataRecords.Values.ToList();
            }
                // else if **tdrevents.xml** file was loaded previously, return all events associated with CaseListId
            else if (this.mCaseList.ContainsKey(caseListId))
            {
                if ((TdrProperties.CurrentSourceType == TdrProperties.TdrSourceType.TDR_ASCII)
                    || (TdrProperties.CurrentSourceType == TdrProperties.TdrSourceType.TDR_OTHER))
                {
                    // tdrevents.xml
                    IEnumerable<DtoDataRecord> dataRecords =
                        this.mDataRecordList.Values.Where(ddr => ddr.Header.CaseListId == caseListId && (ddr.PartitionName == null || ddr.PartitionName == "DisclosureLog"));
                    foreach (DtoDataRecord ddr in dataRecords)
                    {
                        // Case list index records are index entries rather than events, so they
                        // never become part of a case.
                        if (ddr is CaseListIndexDto)
                            continue;
                        bool addToList = true;
                        // A case summary without a partition is skipped when the same set also
                        // holds a summary with one. Only one summary per case reaches the list,
                        // and the one with the partition wins.
                        if (ddr is CaseSummaryDto == true && ddr.MediaRecord.Partition == null)
                        {
                            var ddrFromPartition =
                                dataRecords.Where(d => d is CaseSummaryDto == true && d.MediaRecord.Partition != null);
                            if (ddrFromPartition != null && ddrFromPartition.Count() > 0)
                            {
                                addToList = false;
                            }
                        }
                        if (addToList == true)
                        {
                            // Dictionary.Add throws on a duplicate RecordNumber. This branch must
                            // only run while the case's DataRecords are empty, which the first
                            // branch guarantees.
                            this.mCaseList[caseListId].DataRecords.Add(ddr.RecordNumber, ddr);
                            ddr.CaseDto = this.mCaseList[caseListId];
                        }
                    }
                    caseList = this.mCaseList[caseListId].DataRecords.Values.ToList();
                }
                    // else if preloaded cmevents.xml file was loaded previously, get values from cmevents.xml using CaseListId
                else if (this.mXmlFileName != null)
                {
                    caseList = new List<DtoDataRecord>();
                    CaseDto caseDto = this.mCaseList[caseListId];
                    IEnumerable<XElement> xmlCaseElements;

                    // The whole file is parsed again on each call. The query is run by Count()
                    // inside the using block, and its results live in memory after the reader is
                    // closed.
                    using (XmlReader xmlInput = XmlReader.Create(this.mXmlFileName))
                    {
                        XElement rootElement = XElement.Load(xmlInput);

                        // there's only one element we're expecting = CaseXml
                        xmlCaseElements =
                            from xe in rootElement.Elements()
                            where xe.Name == CaseXml.XNameCase
                                  && xe.Attribute("UniqueCaseId").Value == caseDto.UniqueCaseId
                            select xe;

                        // A case known to mCaseList but missing from the file is treated as an
                        // error rather than an empty list.
                        if (xmlCaseElements.Count() == 0)
                            throw new ApplicationException(
                                string.Format("CaseListId {0} ({1}) not found", caseListId, caseDto.UniqueCaseId));
                    }

                    // Only the first matching case element is read; any later duplicates with the
                    // same UniqueCaseId are ignored.
                    foreach (XElement xmlEvent in xmlCaseElements.ElementAt(0).Elements())
                    {
                        string partition = GetPartitionForCaseEvent(xmlEvent);

                        // get DtodataRecord
                        DtoDataRecord ddr = DtoObjectFactory.GetDtoObject(caseDto.Case, xmlEvent, partition);

                        if (ddr != null)
                        {
                            // for events that reference preloaded or secondary xml events, link data records
                            if (ddr is NewCaseDto)
                            {
                                if ((ddr as NewCaseDto).UniqueCaseId != this.mCaseList[caseListId].UniqueCaseId)
                                {
                                    throw new ApplicationException(
                                        string.Format("NewCase UID ({0}) does not match Case UID ({1})",
                                            (ddr as NewCaseDto).UniqueCaseId, this.mCaseList[caseListId].UniqueCaseId));
                                }

                                // mRecordNumber is shared by all cases, so record numbers stay
                                // unique in mDataRecordList across cases. It only advances when a
                                // record was added.
                                this.mCaseList[caseListId].NewCaseDto.RecordNumber = mRecordNumber;
                                // Payload details are resolved against mEcgRecordList before
                                // configurations are read, in the same order for all three record
                                // kinds.
                                this.mCaseList[caseListId].NewCaseDto.GetPayloadDetails(this.mEcgRecordList);

                                this.mCaseList[caseListId].NewCaseDto.GetConfigurations();

                                this.mCaseList[caseListId].DataRecords.Add(mRecordNumber, this.mCaseList[caseListId].NewCaseDto);
                                this.mDataRecordList.Add(mRecordNumber, this.mCaseList[caseListId].NewCaseDto);
                            }
                            else if (ddr is CaseSummaryDto)
                            {
                                ddr.RecordNumber = mRecordNumber;
                                ddr.GetPayloadDetails(this.mEcgRecordList);

                                ddr.GetConfigurations();

                                // The summary is also kept on the case so callers can reach it
                                // without searching DataRecords.
                                this.mCaseList[caseListId].CaseSummaryDto = ddr as CaseSummaryDto;
                                this.mCaseList[caseListId].DataRecords.Add(mRecordNumber, ddr);
                                this.mDataRecordList.Add(ddr.RecordNumber, ddr);
                            }
                            // all others...
                            else
                            {
                                ddr.RecordNumber = mRecordNumber;
                                ddr.GetPayloadDetails(this.mEcgRecordList);

                                ddr.GetConfigurations();

                                this.mCaseList[caseListId].DataRecords.Add(mRecordNumber, ddr);
                                this.mDataRecordList.Add(ddr.RecordNumber, ddr);
                            }

                            mRecordNumber++;
                        }
                    }
                    caseList = this.mCaseList[caseListId].DataRecords.Values.ToList();
                }
            }

            // sanity check
            if (this.mCaseList[caseListId].Case.CaseSummary != null)
            {
                // A negative count marks the count as not yet computed. It is rebuilt once from
                // the events that are in the treatment summary. For example, 3 such events out of
                // 10 give 3.
                if (this.mCaseList[caseListId].Case.CaseSummary.LocalTreatmentSummaryCnt < 0)
                {
                    this.mCaseList[caseListId].Case.CaseSummary.LocalTreatmentSummaryCnt = 0;
                    foreach (DtoDataRecord ddr in caseList)
                    {
                        if (ddr.DataRecord.InTreatementSummary)
                        {
                            this.mCaseList[caseListId].Case.CaseSummary.LocalTreatmentSummaryCnt++;
                        }
                    }
                }
            }
            return caseList;
        }

        /// <summary>
        /// Reposition certain element types to their pre V36.0 position for backward compatibility
        /// </summary>
        /// <param name="caseList">generic list of DtoDataRecords</param>
        /// <returns></returns>
        private List<DtoDataRecord> PrepCaseForXml(List<DtoDataRecord> caseList)
        {
            PositionDtoType(caseList, typeof(NewCaseDto), 0);
            PositionDtoType(caseList, typeof(DeviceConfigurationDto), 1);
            PositionDtoType(caseList, typeof(DataChannelConfigurationDto), 2);
            PositionDtoType(caseList, typeof(PatientDataDto), 3);
            // The last index is computed before the move; Remove and Insert keep the count the
            // same, so the summary ends up last.
            PositionDtoType(caseList, typeof(CaseSummaryDto), caseList.Count() - 1);
            return caseList;
        }
        /// <summary>
        /// Moves only the first record of exactly dtoType (subclasses do not match) to the given
        /// position. If the list is too short or has no such record, nothing happens.
        /// </summary>
        private static void PositionDtoType(List<DtoDataRecord> caseList, Type dtoType, int position)
        {
            // check if dtoType is in proper position.., if not then move
            if ((caseList.Count() > 0) && (caseList.Count() > position))
            {
                if (caseList[position].GetType() != dtoType)
                {
                    IEnumerable<DtoDataRecord> newCaseDtoCollection = caseList.Where(ddr => ddr.GetType() == dtoType);
                    if (newCaseDtoCollection.Count() > 0)
                    {
                        DtoDataRecord ddr = newCaseDtoCollection.ElementAt(0);
                        caseList.Remove(ddr);
                        caseList.Insert(position, ddr);
                    }
                }
            }
        }


        /// <summary>
        /// For use with tree, because we cannot assume that the event is forward linked directly
        ///  to the snapshot report...(we need to work backwards instead)
        /// </summary>
        /// <param name="snapshotDto"></param>
        /// <returns></returns>
        public DefibFireEventDto GetRelatedDefib(SnapshotReportDto snapshotDto)
        {
            DefibFireEventDto defibFireEvent = null;

            // Loads the case's events if they are not loaded yet, so this can read the XML file.
            List<DtoDataRecord> caseEvents = GetCaseEvents(snapshotDto.Header.CaseListId);

            // get all defibs occuring before the snapshot
            var defibGroup = from ddr in caseEvents.OrderBy(ddr => ddr.Header.LocalDateTime)
                             where ddr is DefibFireEventDto
                                    && ddr.Header.LocalDateTime <= snapshotDto.Header.LocalDateTime
                             select ddr;

            if (defibGroup.Count() > 0)
            {
                // Returns null when no shock comes before the snapshot.
                defibFireEvent = defibGroup.Last() as DefibFireEventDto;
            }

            return defibFireEvent;
        }

        /// <summary>
        /// For use with tree, because we cannot assume that the event is forward linked directly
        ///  to the snapshot report...(we need to work backwards instead)
        /// </summary>
        /// <param name="snapshotDto"></param>
        /// <returns></returns>
        public AnnotationAlarmDto GetRelatedAlarm(SnapshotReportDto snapshotDto)
        {
            AnnotationAlarmDto annotationAlarmEvent = null;

            List<DtoDataRecord> caseEvents = GetCaseEvents(snapshotDto.Header.CaseListId);

            // get all alarms occuring before the snapshot
            var annotationGroup = from ddr in caseEvents.OrderBy(ddr => ddr.Header.LocalDateTime)
                                  where ddr is AnnotationAlarmDto
                                         && ddr.Header.LocalDateTime <= snapshotDto.Header.LocalDateTime
                                  select ddr;

            if (annotationGroup.Count() > 0)
            {
                annotationAlarmEvent = annotationGroup.Last() as AnnotationAlarmDto;
            }

            return annotationAlarmEvent;
        }

        /// <summary>
        /// Formatters offer multiple instances of equivalent tags with different expected element names (for purposes of clarity and control),
        ///  this methods 'groups' the element titles and returns a single element title that should be displayed for any of them
        ///  (when group titles are known, this method overrides ITdrFormatter.GetTitleForTag())
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public string GetTitleForSelectedTag(string tag)
        {
            string title = null;

            // A selected record takes precedence; otherwise the case's NewCaseDto supplies the
            // title mapping.
            DtoDataRecord dataRecord = GetDataRecord(mTreeSelectionDto.DataRecordIndex);
            if (dataRecord != null)
            {
                title = dataRecord.GetTitleForTag(tag);
            }
            else if (mTreeSelectionDto.CaseDto != null)
            {
                title = mTreeSelectionDto.CaseDto.NewCaseDto.GetTitleForTag(tag);
            }

            return title;
        }

        /// <summary>
        /// Retrieves only one of a number of tags that map to a given tag title
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public string GetTagForSelectedTitle(string title)
        {
            string tag = null;

            DtoDataRecord dataRecord = GetDataRecord(mTreeSelectionDto.DataRecordIndex);
            if (dataRecord != null)
            {
                tag = dataRecord.GetTagForTitle(title);
            }
            else if (mTreeSelectionDto.CaseDto != null)
            {
                tag = mTreeSelectionDto.CaseDto.NewCaseDto.GetTagForTitle(title);
            }

            return tag;
        }

        /// <summary>
        /// Retuens the major version number obtained from the version tag
        ///  i.e., 2.12 returns 2
        /// </summary>
        public int MajorVersion
        {
            get
            {
                return mFileMajorVersion;
            }
        }

        /// <summary>
        /// Retuens the minor version number obtained from the version tag
        ///  i.e., 2.12 returns 12
        /// </summary>
        public int MinorVersion
        {
            get
            {
                return mFileMinorVersion;
            }
        }
        public TreeSelectionDto TreeSelection
        {
            get
            {
                return mTreeSelectionDto;
            }
            set
            {
                // The old id must be read before the assignment, because CurrentCaseListId is
                // computed from the current selection.
                ushort oldCaseListId = this.CurrentCaseListId;
                mTreeSelectionDto = value;

                // only send event when changing files; event subscribers are interested in filename change only
                if (this.CurrentCaseListId != oldCaseListId)
                {
                    if (caseSelectionChangeEvent != null)
                    {
                        caseSelectionChangeEvent(this.CurrentCaseListId);
                    }
                }
            }
        }

        /// <summary>
        /// In order to create a generic wave details popup, we need to supply DtoDataRecord.
        ///  This method must be aware of all possible iterations of DtoDataRecord.
        /// </summary>
        public DtoDataRecord SelectedDataRecord
        {
            get
            {
                DtoDataRecord dataRecord = null;

                if (TreeSelection != null)
                {
                    switch (TdrProperties.ProcessingMode)
                    {
                        case TdrProperties.ProcessingModeEnum.TDR:
                            // Index 0 or below means no data record is selected. Positive indexes
                            // are looked up directly and throw if missing from mDataRecordList.
                            if (TreeSelection.DataRecordIndex > 0)
                            {
                                dataRecord = mDataRecordList[TreeSelection.DataRecordIndex];
                            }
                            break;
                        case TdrProperties.ProcessingModeEnum.CASE:
                            if (TreeSelection.DataRecordIndex > 0)
                            {
                                dataRecord = mDataRecordList[TreeSelection.DataRecordIndex];
                            }
                            else if (TreeSelection.CaseDto != null)
                            {
                                dataRecord = TreeSelection.CaseDto.NewCaseDto;
                            }
                            else
                            {
                                // With neither a record nor a case selected, CASE mode falls back
                                // to the device configuration.
                                dataRecord = mDeviceConfigurationDto;
                            }
                            break;
                        case TdrProperties.ProcessingModeEnum.REPORT_12_LEAD:
                            if (TreeSelection.DataRecordIndex > 0)
                            {
                                dataRecord = mDataRecordList[TreeSelection.DataRecordIndex];
                            }
                            else if (TreeSelection.Report12LeadDto != null)
                            {
                                dataRecord = TreeSelection.Report12LeadDto.Ecg12LeadDto;
                            }
                            break;
                    }
                }

                return dataRecord;
            }
        }

        /// <summary>
        /// Requests that the view displays a RawDataPopup
        /// </summary>
        public void DisplayRawData(bool display)
        {
            if (displayRawDataEvent != null)
            {
                displayRawDataEvent(display);
            }
        }

        /// <summary>
        /// Requests that the view displays an TreatmentSummary (TBD)
        /// </summary>
        public void DisplayTreatmentSummary(bool display)
        {
            if (displayTreatmentSummaryEvent != null)
            {
                displayTreatmentSummaryEvent(display);
            }
        }

        /// <summary>
        /// Decides based on which format should be broken out into how many wave windows, and with which waveforms?
        ///  Waveform layout logic is split between FormattedDataModel.DisplayWaveDetails(), and
        ///  WaveDetailsPopupModel.DisplayWaveDetails(), which decides on wave layout based on the number
        ///  of waveforms per window (Init, Zoom, Chart...)
        ///  Calling Format should provide flags such as the ECG folder containing a list of traces intended to be displayed in disclosure order
        /// </summary>
        public void DisplayWaveDetails(ushort dataChannelUnitTypeId)
        {
            IWaveData waveData = null;
            DtoDataRecord dataRecordDto = null;

            if (SelectedDataRecord is SnapshotReportDto)
            {
                dataRecordDto = SelectedDataRecord;
                waveData = (SelectedDataRecord as SnapshotReportDto).SnapshotReport;
            }
            else if (SelectedDataRecord is ContinuousWaveformDto)
            {
                dataRecordDto = SelectedDataRecord;
                waveData = (SelectedDataRecord as ContinuousWaveformDto).ContinuousWaveform;
            }
            else if (SelectedDataRecord is Ecg12LeadDisclosureDto)
            {
                // A disclosure entry has no waveform of its own. It shows the linked 12-lead
                // record, and that record is also passed on as the owner of the waves.
                if (SelectedDataRecord.LinkDataRecord != null)
                {
                    dataRecordDto = SelectedDataRecord.LinkDataRecord;
                    waveData = (SelectedDataRecord.LinkDataRecord as Ecg12LeadDto).Ecg12Lead;
                }
            }
            else if (SelectedDataRecord is Ecg12LeadDto)
            {
                dataRecordDto = SelectedDataRecord;
                waveData = (SelectedDataRecord as Ecg12LeadDto).Ecg12Lead;
            }
            else if (SelectedDataRecord is CprAccelerationWaveDto)
            {
                dataRecordDto = SelectedDataRecord;
                waveData = (SelectedDataRecord as CprAccelerationWaveDto).CprAccelerationWave;
            }

            // Nothing is displayed for record types without waveforms or when no waveform matches
            // the channel type.
            if (waveData != null && dataRecordDto != null)
            {
                // To retrieve the related WaveformDto, we iterate the collection of waveforms for
                //  the selected record until we find the one with index = selected tree index
                int waveformIndex = -1;
                for (int i = 0; i < waveData.NumberOfWaveforms; i++)
                {
                    // The first waveform whose channel type id matches wins; later waveforms with
                    // the same type are never chosen.
                    if (waveData.DataChannelType(i).Id == dataChannelUnitTypeId)
                    {
                        waveformIndex = i;
                        break;
                    }
                }

                if (waveformIndex != -1)
                {
                    ModelHelper.WaveDetailsModel.DisplayWaveDetails(waveData.DataRecords[waveformIndex], dataRecordDto, waveformIndex);
                }
            }
        }

        /// <summary>
        /// User has double clicked on a wave detail child window;
        ///  we need to instruct the WaveDetailsPopup to maximize the wave
        ///  indicated by the user...
        /// </summary>
        public void ChangeWaveDetails(ushort dataChannelUnitTypeId)
        {
            // Uses the same record-to-waveform mapping as DisplayWaveDetails, so the two must be
            // kept in step.
            IWaveData waveData = null;

            if (SelectedDataRecord is SnapshotReportDto)
            {
                waveData = (SelectedDataRecord as SnapshotReportDto).SnapshotReport;
            }
            else if (SelectedDataRecord is ContinuousWaveformDto)
            {
                waveData = (SelectedDataRecord as ContinuousWaveformDto).ContinuousWaveform;
            }
            else if (SelectedDataRecord is Ecg12LeadDisclosureDto)
            {
                if (SelectedDataRecord.LinkDataRecord != null)
                {
                    waveData = (SelectedDataRecord.LinkDataRecord as Ecg12LeadDto).Ecg12Lead;
                }
            }
            else if (SelectedDataRecord is Ecg12LeadDto)
            {
                waveData = (SelectedDataRecord as Ecg12LeadDto).Ecg12Lead;
            }
            else if (SelectedDataRecord is CprAccelerationWaveDto)
            {
                waveData = (SelectedDataRecord as CprAccelerationWaveDto).CprAccelerationWave;
            }

            if (waveData != null)
            {
                // To retrieve the related WaveformDto, we iterate the collection of waveforms for
                //  the selected record until we find the one with index = selected tree index
                int waveformIndex = -1;
                for (int i = 0; i < waveData.NumberOfWaveforms; i++)
                {
                    if (waveData.DataChannelType(i).Id == dataChannelUnitTypeId)
                    {
                        waveformIndex = i;
                        break;
                    }
                }

                if (waveformIndex != -1)
                {
                    ModelHelper.WaveDetailsModel.ChangeWaveDetails(waveData.DataRecords[waveformIndex], waveformIndex);
                }
            }
        }

        /// <summary>
        /// Current control display does not reflect the validation/tagging state of all dictionary members,
        /// as this count is not tracked by the tree model; for some reason, when we change state, we
        /// request that the control refreshes it's display... later we can decide to maintain the tagging state
        /// as items are changed.
        /// </summary>
        public void RefreshDisplay()
        {
            if (refreshDisplayEvent != null)
            {
                // The list raised to the view depends on the processing mode; any other mode
                // raises nothing.
                switch (TdrProperties.ProcessingMode)
                {
                    case TdrProperties.ProcessingModeEnum.TDR:
                        if (mDataRecordList != null)
                        {
                            refreshDisplayEvent(mDataRecordList.Values.ToList());
                        }
                        break;
                    case TdrProperties.ProcessingModeEnum.CASE:
                        if (mCaseList != null)
                        {
                            refreshDisplayEvent(mCaseList.Values.ToList());
                        }
                        break;
                    case TdrProperties.ProcessingModeEnum.REPORT_12_LEAD:
                        if (m12LeadReportList != null)
                        {
                            refreshDisplayEvent(m12LeadReportList.Values.ToList());
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Searches for string match within tags, titles and values of TDR elements, and returns a list of matching
        /// TreenNodeIds
        /// </summary>
        /// <param name="searchText"></param>
        public void QuickSearch(string searchText)
        {
            if (quickSearchEvent != null)
            {
                quickSearchEvent(searchText);
            }
        }

        #region XmlEvent Class
        /// <summary>
        /// Pairs an XML event element with the exceptions gathered while handling it and the record
        /// built from it.
        /// </summary>
        class XmlEvent
        {
            public XElement Xml { get; set; }
            public List<Exception> ExceptionList { get; set; }

            /// <summary>
            /// Instantiate XmlEvent Class with associated XElement and exception list
            /// </summary>
            /// <param name="xml"></param>
            /// <param name="exceptionList"></param>
            public XmlEvent(System.Xml.Linq.XElement xml, List<Exception> exceptionList)
            {
                Xml = xml;
                ExceptionList = exceptionList;
            }

            public DtoDataRecord DataRecord { get; set; }
        }
        #endregion

    }
}
