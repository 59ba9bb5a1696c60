using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataTransfer;
using DataSource;
using Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Presenter;
using TdrDomain;
using XmlDomain;


namespace Model
{
    /// <summary>
    /// This class provides an interface to all the formatted data in a TDP file.
    /// </summary>
    public partial class FormattedDataModel : IFormattedDataModel
    {
        /// <summary>
        /// This method will read the contents of a device JSON disclosure log parse it and fill in 
        /// the data elements used by the presenter. It will also segregate by case all the associated data records.
        /// </summary>
        /// <param name="jsonStream">device disclosure log text stream</param>
        /// <param name="length">length of the disclosure log</param>
        private void parseJason(TextReader jsonStream, long length)
        {            
            JsonReader reader = new JsonTextReader(jsonStream);
            JsonSerializer serializer = new JsonSerializer();
            JsonLog disclosureLog = serializer.Deserialize<JsonLog>(reader);
            if (disclosureLog != null)
            {
                TdrProperties.XmlFileVersion = disclosureLog.SchemaVersion;
                // Schema versions below 1 are treated as version 1.
                if (TdrProperties.XmlFileVersion < 1)
                    TdrProperties.XmlFileVersion = 1;
                mFileMajorVersion = disclosureLog.TdrVersion;
                // A missing or zero device version is taken as 4.
                if (mFileMajorVersion < 1) mFileMajorVersion = 4;

                mFileDescriptor = new TdpFileDescriptor(length, (ushort)mFileMajorVersion);
                // Organize records by case                            
                for (int ii = 0; ii < disclosureLog.CaseCount; ii++)
                {
                    CaseDto currCase = null;
                    JObject jsonCaseObject = disclosureLog.GetNewCaseFor(ii);
                    if (jsonCaseObject != null)
                    {
                        NewCaseDto newCaseDto = DtoObjectFactory.GetDtoObject(null, jsonCaseObject, "DisclosureLog") as NewCaseDto;
                        currCase = new CaseDto(newCaseDto);
                        // A zero id means the device gave no case id, so a local id is assigned
                        // from the same counter used for unknown cases; a nonzero id is checked
                        // first so that Add below does not collide.
                        if (currCase.CaseListId == 0)
                            currCase.CaseListId = ++mAssignedCaseListId;
                        else
                            CheckDuplicateCaseId(currCase);
                        mCaseList.Add(currCase.CaseListId, currCase);
                    }
                    else
                    {
                        // Records with no new-case object still need a case to hang on, so a
                        // placeholder case is made with the next local id.
                        currCase = CaseDto.GenerateUnknownCase(++mAssignedCaseListId);
                        mCaseList.Add(currCase.CaseListId, currCase);
                    }
                    // Tie-break counter for the sort key; it runs across the whole case, so
                    // records with identical timestamps keep their file order.
                    int ticks = 0;
                    DateTime dt = currCase.NewCaseDto.Header.LocalDateTime;
                    SortedDictionary<UInt64, DtoDataRecord> sortCaseRecords = new SortedDictionary<UInt64, DtoDataRecord>();
                    foreach (JObject jsonTdpRecordObject in disclosureLog[ii])
                    {
                        DtoDataRecord dataRecord = DtoObjectFactory.GetDtoObject(currCase.Case, jsonTdpRecordObject, GetPartitionForCaseEvent(jsonTdpRecordObject));
                        if (dataRecord != null)
                        {
                            // Records without an elapsed time fall back to seconds since the case
                            // start time; a record dated before the case start gives a negative
                            // span, and the uint cast of that does not yield a small value.
                            uint seconds = dataRecord.Header.ElapsedTime > 0 ? dataRecord.Header.ElapsedTime : (uint)(dataRecord.Header.LocalDateTime - dt).TotalSeconds;
                            // Sort key packs three fields so records order by time, then
                            // sub-second marker, then arrival: seconds * 10^10, plus
                            // (MillisecondMarker % 10000) * 10^6, plus a running counter. Example:
                            // 12 s, marker 12345, third record gives 120000000000 + 2345000000 + 2
                            // = 122345000002. The counter keeps keys unique so
                            // SortedDictionary.Add never throws on equal times, as long as fewer
                            // than 10^6 records share one case.
                            UInt64 elapsedTicks = (UInt64)seconds * 10000000000 + (dataRecord.Header.MillisecondMarker % 10000) * 1000000 + (UInt64)ticks++;
                            sortCaseRecords.Add(elapsedTicks, dataRecord);
                        }
                    }
                    // Record numbers are handed out only after sorting, so numbering follows time
                    // order within a case and keeps rising across cases, since mRecordNumber is
                    // never reset here.
                    foreach (DtoDataRecord dataRecord in sortCaseRecords.Values)
                    {
                        if (dataRecord is CaseSummaryDto)
                        {
                            dataRecord.RecordNumber = mRecordNumber;
                            dataRecord.GetPayloadDetails(mEcgRecordList);
                            dataRecord.GetConfigurations();
                            // The summary record is also kept on the case; otherwise it is stored
                            // exactly like any other record.
                            mCaseList[currCase.CaseListId].CaseSummaryDto = dataRecord as CaseSummaryDto;
                            mCaseList[currCase.CaseListId].DataRecords.Add(mRecordNumber, dataRecord);
                            mDataRecordList.Add(dataRecord.RecordNumber, dataRecord);
                        }
                        else
                        {
                            dataRecord.RecordNumber = mRecordNumber;
                            dataRecord.GetPayloadDetails(mEcgRecordList);
                            dataRecord.GetConfigurations();
                            mCaseList[currCase.CaseListId].DataRecords.Add(mRecordNumber, dataRecord);
                            mDataRecordList.Add(dataRecord.RecordNumber, dataRecord);                        
                        }
                        mRecordNumber++;
                    }
                }
            }
            else
            {
                // Thrown when deserialization gives null, such as for empty input.
                throw new ApplicationException("File does not contain X Series JSON data");
            }
        }       

        /// <summary>
        /// Saves a specific data record by record id into a csv file  
        /// </summary>
        /// <param name="fileName">Name of the csv file</param>
        /// <param name="recordTypeId">Record id of the data type to output</param>
        public void SaveCsvFile(string fileName, byte recordTypeId)
        {
            if (startFileSaveEvent != null)
                startFileSaveEvent(fileName);
            mCsvFileName = fileName;
            // Every record of that type, across all cases, goes into one file.
            IEnumerable<DtoDataRecord> recordList = mDataRecordList.Values.Where(ddr => ddr.Header.RecordId == recordTypeId);
            WriteCsvFileFromList(recordList);
        }

        /// <summary>
        /// Saves a data records in a specific partition by record id into a csv file  
        /// </summary>
        /// <param name="fileName">Name of the csv file</param>
        /// <param name="partitionName">Name of the partition to output</param>
        public void SaveCsvFile(string fileName, string partitionName)
        {
            if (startFileSaveEvent != null)
                startFileSaveEvent(fileName);
            mCsvFileName = fileName;
            IEnumerable<DtoDataRecord> recordList = mDataRecordList.Values.Where(ddr => ddr.PartitionName == partitionName);
            WriteCsvFileFromList(recordList);
        }

        /// <summary>
        /// Writes the given data records into the current csv file  
        /// </summary>
        /// <param name="csvRecordList">Data records to output</param>
        private void WriteCsvFileFromList(IEnumerable<DtoDataRecord> csvRecordList)
        {
            FileStream fs = new FileStream(mCsvFileName, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            // An empty selection still creates or truncates the file, which then holds no header.
            if (csvRecordList != null && csvRecordList.Count() > 0)
            {
                // The header is taken from the first record, assuming every record in the list has
                // the same CSV layout.
                sw.Write(csvRecordList.ElementAt(0).CsvHeader);
                foreach (DtoDataRecord dataRecord in csvRecordList)
                {
                    sw.Write(dataRecord.Csv);
                }
            }
            sw.Flush();
            fs.Flush();
            sw.Close();
            fs.Close();
            if (saveCsvFileEvent != null)
                saveCsvFileEvent(mCsvFileName);
        }

        public void SaveCsvGraphFile(string fileName)
        {
            if (startFileSaveEvent != null)
                startFileSaveEvent(fileName);
            mCsvFileName = fileName;
            FileStream fs = new FileStream(fileName, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            // A wave record is written directly; otherwise its linked record is used if it is a
            // wave. If neither is, an empty file is left behind.
            if (SelectedDataRecord.DataRecord is IWaveData)
            {
                sw.Write(SelectedDataRecord.CsvHeader);
                sw.Write(SelectedDataRecord.Csv);
            }
            else if (SelectedDataRecord.LinkDataRecord != null && SelectedDataRecord.LinkDataRecord.DataRecord is IWaveData)
            {
                sw.Write(SelectedDataRecord.LinkDataRecord.CsvHeader);
                sw.Write(SelectedDataRecord.LinkDataRecord.Csv);
            }            
            sw.Flush();
            fs.Flush();
            sw.Close();
            fs.Close();
            if (saveCsvFileEvent != null)
                saveCsvFileEvent(fileName);
        }

        public void SaveBinaryRecord(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Create);
            byte[] buff = null;
            // A disclosure record is exported through its linked 12-lead record; when there is no
            // link, an empty file is still created.
            if (SelectedDataRecord is Ecg12LeadDisclosureDto)
            {
                if (SelectedDataRecord.LinkDataRecord != null)
                {
                    Ecg12LeadDto ecg12Lead = SelectedDataRecord.LinkDataRecord as Ecg12LeadDto;
                    buff = Ecg12LeadTdrMapper.ToBinary(ecg12Lead.Ecg12Lead, false);
                }
            }
            else if (SelectedDataRecord is Ecg12LeadDto)
            {
                Ecg12LeadDto ecg12Lead = SelectedDataRecord as Ecg12LeadDto;
                buff = Ecg12LeadTdrMapper.ToBinary(ecg12Lead.Ecg12Lead, false);
            }
            if (buff != null)
            {
                fs.Write(buff, 0, buff.Length);
            }
            fs.Flush();
            fs.Close();
            if (saveAsBinaryEvent != null)
                saveAsBinaryEvent(fileName);
        }

        /// <summary>
        /// This method will create three AED_Advisory files from a given AED SingleAnalysis Record.
        /// Usually it also requires retrieving two additional records since the waveform
        /// analyzed also requires that the user provide two AED Waveform records that occur before the single analysis record.
        /// In the case that no waveform occurred before the single analysis record, no waveform file will be produced.
        /// A <filename>.ecg -- Ecg waveform containing the AED Waveforms and the Single Analysis Waveforms
        /// A <filename>.esb -- Raw and parsed Status from AED Waveforms and Single Analysis Waveforms
        /// A <filename>.ad2 -- ECG Analysis Values for each of the 3 analysis segments in a single analysis
        /// </summary>
        /// <param name="fullFileName"></param>
        public void SaveAedAdvisoryFiles(string fullFileName)
        {
            // Extract the common path sans extension.
            string fileName = Path.ChangeExtension(fullFileName, null);

            // One of the two records (3 single analysis or 1 waveform) has been passed into this function
            ContinuousWaveformDto caw = SelectedDataRecord is ContinuousWaveformDto ? SelectedDataRecord as ContinuousWaveformDto : null;
            // Exactly one of caw and single is set when the selection is one of these two types;
            // if it is neither, single is null and the next branch throws.
            AEDSingleAnalysisDto single = SelectedDataRecord is AEDSingleAnalysisDto ? SelectedDataRecord as AEDSingleAnalysisDto : null;
            
            // Get waveform and single analysis records that preceed the selected record.
            // There will be from one to three total that need to be gathered
            IEnumerable<DtoDataRecord> beforeWaveforms = null;
            IEnumerable<DtoDataRecord> singleAnalysisRecords = null;

            if (caw == null)
            {
                // the selected record is a single analysis record. Get the waveform records immediately before
                beforeWaveforms = GetRecordsBeforeMillisecond(single.AEDSingleAnalysis.Segments[0].StartTime, RecordId.ContinuousWaveform, single.Header.CaseListId);
                // The waveform to use for the ecg file is in the last record in the list.
                caw = beforeWaveforms.LastOrDefault() as ContinuousWaveformDto;

                // Get the single analysis records from the selected record forward. There should be three
                singleAnalysisRecords = GetRecordsFromRecordNumber(single.RecordNumber, RecordId.AEDSingleAnalysis, single.Header.CaseListId).Take(3);
            }
            else
            {
                // the selected record is a waveform record. Get the single analysis records immediately after the waveform record
                singleAnalysisRecords = GetRecordsFromRecordNumber(caw.RecordNumber,RecordId.AEDSingleAnalysis,caw.Header.CaseListId).Take(3);
            }
            // Get the three waveform records from the selected waveform record forward
            if (caw != null)
                beforeWaveforms = GetRecordsFromRecordNumber(caw.RecordNumber, RecordId.ContinuousWaveform, caw.Header.CaseListId).Take(3);

            // Create the three AED_Advisory files
            Stream fsEcg = caw != null ? new FileStream(fileName + ".ecg", FileMode.Create) : Stream.Null;
            // The files are named from fullFileName without its extension, so they land beside
            // fullFileName.
            StreamWriter swEcg = new StreamWriter(fsEcg);
            Stream fsEsb = caw != null ? new FileStream(fileName + ".esb", FileMode.Create) : Stream.Null;
            StreamWriter swEsb = new StreamWriter(fsEsb);
            FileStream fsAd2 = new FileStream(fileName + ".ad2", FileMode.Create);
            StreamWriter swAd2 = new StreamWriter(fsAd2);
            if (startFileSaveEvent != null)
                startFileSaveEvent(String.Format("{0}.ecg and {0}.esb", fileName));
            // For each waveform record, output the contents to the .ecg and the .esb files
            foreach (DtoDataRecord dataRecord in beforeWaveforms)
            {
                ContinuousWaveformDto waveform = dataRecord as ContinuousWaveformDto;
                // Only data channel 0 is written; every sample gives one .ecg line and one
                // matching .esb line, so both files have the same line count.
                for (int cnt = 0; cnt < waveform.ContinuousWaveform.NumberOfDataRecords(0); cnt++)
                {
                    swEcg.WriteLine((int)waveform.ContinuousWaveform.DataRecords[0].GetShort(cnt));
                    swEsb.WriteLine(String.Format("{0} {1}", waveform.ContinuousWaveform.DataRecords[0].GetMilliseconds(cnt), waveform.ContinuousWaveform.DataRecords[0].DataStatus(cnt)));
                }
            }

            if (startFileSaveEvent != null)
                startFileSaveEvent(String.Format("{0}.ad2", fileName));
            // For each single analysis record, output the analysis segments into the .ad2 file
            foreach (DtoDataRecord analysisRaw in singleAnalysisRecords)
            {
                AEDSingleAnalysis analysis = analysisRaw.DataRecord as AEDSingleAnalysis;
                // Each analysis record is assumed to hold three segments, one .ad2 line each, in
                // fixed-width columns of ten.
                for (int cnt = 0; cnt < 3; cnt++)
                {
                    AEDSegmentDataElement segment = analysis.Segments[cnt];                    
                    swAd2.WriteLine(String.Format("{0,10}{1,10}{2,10}{3,10}{4,10}{5,10}{6,10}{7,10}{8,10}{9,10}{10,10}{11,10}{12,10}{13,10}{14,10}{15,10}{16,10}{17,10}{18,10}{19,10}{20,10}{21,10}{22,10}", 
                        segment.ReportId, segment.StartTime, segment.EndTime, segment.Mode, segment.SegNum, segment.ShockResult, 
                        segment.ShockCase, segment.Na, segment.Qrsr, segment.Qrsv, segment.Pmax, segment.Pavg, segment.PercentWidth, 
                        segment.Nsr, segment.Avar, segment.AveWidth, segment.Npks, segment.CprFlags, segment.AdcAmsa, segment.AdcEfv, 
                        segment.AdcFlatness, segment.AdcNoiseCnt, segment.AdcDecision
                        ));
                }
            }

            swEcg.Flush();
            fsEcg.Flush();
            swEcg.Close();
            fsEcg.Close();
            swEsb.Flush();
            fsEsb.Flush();
            swEsb.Close();
            fsEsb.Close();
            swAd2.Flush();
            fsAd2.Flush();
            swAd2.Close();
            fsAd2.Close();
            if (saveAedAdvisoryEvent != null)
                saveAedAdvisoryEvent(fileName);
        }

        /// <summary>
        /// Get a list of records starting from the a record number and record ID
        /// </summary>
        /// <param name="recordNumber"></param>
        /// <param name="recordId"></param>
        /// <param name="caseListId"></param>
        /// <returns></returns>
        IEnumerable<DtoDataRecord> GetRecordsFromRecordNumber(uint recordNumber, byte recordId, ushort caseListId)
        {
            // The query is deferred, so it runs again on each enumeration and reflects
            // mDataRecordList at that moment.
            var result = 
                from DtoDataRecord dto in mDataRecordList.Values
                where dto.Header.CaseListId == caseListId && dto.Header.RecordId == recordId && dto.RecordNumber >= recordNumber && dto.MediaRecord.Exceptions.Count() == 0
                orderby dto.Header.MillisecondMarker
                select dto;
            return result;
        }

        /// <summary>
        /// Gets a list of records of a specific record ID that occur before a given millisecond marker
        /// </summary>
        /// <param name="msMarker">the millisecond marker</param>
        /// <param name="recordId">the record id</param>
        /// <param name="caseListId">the case list id in which to look for records</param>
        /// <returns></returns>
        IEnumerable<DtoDataRecord> GetRecordsBeforeMillisecond(UInt64 msMarker, byte recordId, ushort caseListId) 
        {
            var result =
                from DtoDataRecord dto in mDataRecordList.Values
                where dto.Header.CaseListId == caseListId && dto.Header.RecordId == recordId && dto.Header.MillisecondMarker < msMarker && dto.MediaRecord.Exceptions.Count() == 0 // Exclude Records with Exceptions
                orderby dto.Header.MillisecondMarker
                select dto;
            return result;
        }

        /// <summary>
        /// Compares the "tree view selected" data in the Viewer Model to a selected TDP file.
        /// </summary>
        /// <param name="fileName">TDP fileName to compare to selection</param>
        /// <returns>ObjectComparison instance containing the results</returns>
       public int CompareToTdp(string fileName, string reportFile)
        {
            int rc = 0;
            TdpFile tdpFile = new TdpFile(messageDelegate, readRecordDelegate);
            bool didOpen = tdpFile.Open(fileName);
            if (didOpen)
            {
                // Since the "active" file is not initially read, it will not have a TdpFileDescriptor - so we use the compare file type
                mFileDescriptor = tdpFile.FileDescriptor;
                // Case mode is used only when a CaseIndex partition exists and is active; data
                // record mode is reported as unsupported.
                TdrProperties.ProcessingModeEnum processingMode = !mFileDescriptor.Partitions.ContainsKey("CaseIndex") ||
                    mFileDescriptor.Partitions["CaseIndex"].IsActive == false ?
                    TdrProperties.ProcessingModeEnum.DataRecordInTdpMode : TdrProperties.ProcessingModeEnum.CaseInTdpMode;

                if (processingMode == TdrProperties.ProcessingModeEnum.CaseInTdpMode)
                {
                    try
                    {
                        rc = tdpFile.ReadCases();
                    } catch(Exception ex)
                    {                     
                        if (displayErrorEvent != null)
                            displayErrorEvent(new string[]{ex.Message, "File Read Error"});
                        else
                            throw ex;
                    }
                    finally
                    {
                        // The file is closed before comparing, so the comparison works only from
                        // what ReadCases loaded into memory.
                        tdpFile.Close();
                    }
                    try
                    {
                        ObjectComparison comparison = compareCurrentToTdpFile(tdpFile, reportFile);
                        if (tdpComparisonEvent != null)
                            tdpComparisonEvent(comparison);
                    } catch(Exception ex)
                    {
                        string exMsg = "Comparison error: " + ex.Message;
                        if (displayErrorEvent != null)
                            displayErrorEvent(new string[] { exMsg, "Comparision Error" });

                    }
                }
                else
                {
                    string exMsg = "Comparison to Data Record mode files is not currently supported";
                    if (displayErrorEvent != null)
                        displayErrorEvent(new string[] { exMsg, "Data Record Mode Not Supported" });
                }
                if (mFileDescriptor.HasPartitionCorruption)
                {
                    string exMsg = string.Format("Corruption has been found in the following partitions: {0}. This could be caused by a hardware failure. Check your device diagnostics. Displayed data may be incomplete.", mFileDescriptor.CorruptPartitionString);
                    if (displayErrorEvent != null)
                        displayErrorEvent(new string[] { exMsg, "File Corruption Detected" });
                }
            }
            else
                rc = -1;
            return rc;
        }

       /// <summary>
       /// Compares the "viewer currently selected" item to a file.
       /// </summary>
       /// <param name="tdpFile">TDP file</param>
       /// <returns>ObjectComparison instance containing the results</returns>
       private ObjectComparison compareCurrentToTdpFile(TdpFile tdpFile, string reportFile)
       {
            ObjectComparison comparison = null;
            // Selection types not listed leave the result null, and then nothing is sent to tdpComparisonEvent.
            switch (TreeSelection.NodeType)
           {
               case TreeSelectionDto.NodeTypeEnum.DataRecord:
                   comparison = CompareSelectedDataRecord(tdpFile);
                   break;
               case TreeSelectionDto.NodeTypeEnum.A1Report:
                   comparison = Compare12LeadReport(tdpFile);
                   break;
               case TreeSelectionDto.NodeTypeEnum.Case:
                   comparison = CompareSelectedCase(tdpFile, reportFile);
                   break;
               case TreeSelectionDto.NodeTypeEnum.CaseList:
                   comparison = CompareCaseList(tdpFile, reportFile);
                   break;
               case TreeSelectionDto.NodeTypeEnum.Top:
                   comparison = CompareRecordList(tdpFile, reportFile);
                   break;

           }
          return comparison;
       }

        /// <summary>
        /// Compares the list of cases in the currently selected file to a given TDP file
        /// </summary>
        /// <param name="tdpFile">TDP file to compare</param>
        /// <returns>ObjectComparison of all cases</returns>
       private ObjectComparison CompareCaseList(TdpFile tdpFile, string reportFile)
        {
            ObjectComparison comparison = new ObjectComparison(null, null);
            comparison.CompareFileName = tdpFile.DataSourceName;
            comparison.ViewerFileName = CurrentDataSource;
            // The result is stored per tab, and a later compare on the same tab overwrites it.
            if (mTabComparisonList.ContainsKey(TreeSelection.CurrentTabName))
            {
                mTabComparisonList[TreeSelection.CurrentTabName] = comparison;
            }
            else
            {
                mTabComparisonList.Add(TreeSelection.CurrentTabName, comparison);
            }
            // It is a bit of a hack to compare system counters and FRAM here, really these 
            // should be done as additional properties of the TdpFile!
            DtoDataRecord systemCounters = SystemCounters;
            if (systemCounters != null)
            {
                ObjectComparison countersComparison = FindMatchAndCompare(systemCounters, tdpFile.DataRecordList.Values);
                systemCounters.CompareFileName = tdpFile.DataSourceName;
                if (!countersComparison.AllEqual)
                {
                    comparison.AddComment("System Counters had one or more mismatches", comparison.RequiredEqual && countersComparison.RequiredEqual, comparison.AllEqual && countersComparison.AllEqual);
                }
            }
            DtoDataRecord fram = FRAM;
            if (fram != null)
            {
                ObjectComparison framComparison = FindMatchAndCompare(fram, tdpFile.DataRecordList.Values);
                fram.CompareFileName = tdpFile.DataSourceName;
                if (!framComparison.AllEqual)
                {
                    comparison.AddComment("FRAM had one or more mismatches", comparison.RequiredEqual && framComparison.RequiredEqual, comparison.AllEqual && framComparison.AllEqual);
                }
            }
            // Now compare the cases.
            int caseCnt = 0;
            bool allRequiredAreEqual = true;
            bool allAreEqual = true;
            // The report file is removed first because each CompareCase call is passed the same
            // path.
            if (File.Exists(reportFile))
                File.Delete(reportFile);
            foreach (CaseDto c in mCaseList.Values)
            {
                ObjectComparison thisComparison = CompareCase(tdpFile, c, reportFile, true);
                // Only mismatching cases are counted and feed the flags, since fully equal cases
                // do not change them.
                if (!thisComparison.AllEqual)
                {
                    caseCnt++;
                    allRequiredAreEqual &= thisComparison.RequiredEqual;
                    allAreEqual &= thisComparison.AllEqual;
                }
            }
            if (caseCnt > 0)
            {
                comparison.AddComment(string.Format("{0} contained cases had one or more mismatches", caseCnt), comparison.RequiredEqual && allRequiredAreEqual,
                    comparison.AllEqual && allAreEqual);
            }
            return comparison;
        }

        /// <summary>
        /// This function compares a 12 lead report and its associated records to a menu selected file
        /// Used by CompareToTdp()
        /// </summary>
        /// <param name="tdpFile">TdpFile to compare to the currently open 12 Lead report</param>
        /// <returns></returns>
        private ObjectComparison Compare12LeadReport(TdpFile tdpFile)
        {
            bool requiredEqual = true;
            bool allEqual = true;
            Report12LeadDto report = TreeSelection.Report12LeadDto;
            IEnumerable<CaseDto> cases = tdpFile.CaseList.Values.Where(dto => dto.UniqueCaseId == TreeSelection.Report12LeadDto.UniqueCaseId);
            // The match count must be exactly one; zero or several matches mark all four parts of
            // the report with the same error.
            if (cases.Count() == 1)
            {
                // There should only be one matching case since the unique case id hash includes case number
                // Get the three component records from the "opened" 12 Lead report:   
                ObjectComparison subobj = FindMatchAndCompare(report.NewCaseDto, cases.ElementAt(0).DataRecords.Values);
                requiredEqual &= subobj.RequiredEqual;
                allEqual &= subobj.AllEqual;
                subobj = FindMatchAndCompare(report.PatientDataDto, cases.ElementAt(0).DataRecords.Values);
                requiredEqual &= subobj.RequiredEqual;
                allEqual &= subobj.AllEqual;
                subobj = FindMatchAndCompareLinks(report.Ecg12LeadDto, cases.ElementAt(0).DataRecords.Values);
                requiredEqual &= subobj.RequiredEqual;
                allEqual &= subobj.AllEqual;
            }
            else
            {
                // The first format string has no placeholder, so its argument is ignored.
                string reason = cases.Count() == 0 ? string.Format("No records were found in the file matching this record", cases.Count()) :
                    string.Format("{0} cases were found in the file matching this record", cases.Count()); 
                report.NewCaseDto.DataRecord.Comparison.SetError(reason);
                report.PatientDataDto.DataRecord.Comparison.SetError(reason);
                report.Ecg12LeadDto.DataRecord.Comparison.SetError(reason);
                report.Report12Lead.Comparison.SetError(reason);
            }
            if (requiredEqual == true && allEqual == true)
            {
                report.Report12Lead.Comparison.AddComment("All required and optional elements for records in this 12 Lead Report are equal");
            }
            else
            {
                report.Report12Lead.Comparison.SetError("Some required or optional elements for records in this 12 Lead Report are NOT equal", requiredEqual, allEqual);
            }
            //Set Compared File Name for display
            report.NewCaseDto.CompareFileName = tdpFile.DataSourceName;
            report.PatientDataDto.CompareFileName = tdpFile.DataSourceName;
            report.Ecg12LeadDto.CompareFileName = tdpFile.DataSourceName;
            report.Report12Lead.Comparison.CompareFileName = tdpFile.DataSourceName;
            report.Report12Lead.Comparison.ViewerFileName = CurrentDataSource;
            return report.Report12Lead.Comparison;
        }

        /// <summary>
        /// Compares a dataRecord to a number of data records to find a match based on factors
        /// including header information, RecordID and content.
        /// </summary>
        /// <param name="dataRecord">Data record to locate and compare</param>
        /// <param name="recordsToSearch">Number of data records in which to find a match and compare</param>
        /// <returns>ObjectComparison that contains detailed compare results</returns>
        private ObjectComparison FindMatchAndCompare(DtoDataRecord dataRecord, IEnumerable<DtoDataRecord> recordsToSearch)
        {
            IEnumerable<DtoDataRecord> matchesinRecordsToSearch;
            // Due to a problem with TimeZone Changes resulting in the same LocalDateTime for different Event Records
            // we also must compare the XidCode which is unique
            if (dataRecord.DataRecord is DomainEventRecord)
            {
                DomainEventRecord eventRecord = dataRecord.DataRecord as DomainEventRecord;
                // Event records also have to match on XidCode, since time-zone changes can give
                // different events the same local time.
                matchesinRecordsToSearch = recordsToSearch.Where(dto => (dto.Header.MillisecondMarker == dataRecord.Header.MillisecondMarker &&
                    dto.Header.ElapsedTime == dataRecord.Header.ElapsedTime && dto.Header.DateTime == dataRecord.Header.DateTime &&
                    dto.Header.RecordId == dataRecord.Header.RecordId && (dto.DataRecord as DomainEventRecord).XidCode == eventRecord.XidCode));
            }
            else
            {
                matchesinRecordsToSearch = recordsToSearch.Where(dto => (dto.Header.MillisecondMarker == dataRecord.Header.MillisecondMarker &&
                    dto.Header.ElapsedTime == dataRecord.Header.ElapsedTime && dto.Header.DateTime == dataRecord.Header.DateTime &&
                    dto.Header.RecordId == dataRecord.Header.RecordId));
            }

            // Results are written into dataRecord's own Comparison object, which is then returned.
            compareMatchList(dataRecord, matchesinRecordsToSearch);
            return dataRecord.DataRecord.Comparison;
        }

        /// <summary>
        /// This method compares a data record that links within a 12 Lead Report to a record
        /// that might be in a list of other data records.
        /// 
        /// A match is when the header timing is identical on both records and the data record types are the same
        /// 
        /// Used by the Compare12LeadReport function
        /// </summary>
        /// <param name="dataRecord">A data record contained within a 12 Lead Report that needs to be located for comparison</param>
        /// <param name="recordsToSearch">The list of all data records to be searched for matching</param>
        /// <returns></returns>
        private ObjectComparison FindMatchAndCompareLinks(DtoDataRecord dataRecord, IEnumerable<DtoDataRecord> recordsToSearch)
        {
            IEnumerable<DtoDataRecord> matchesInRecordsToSearch;
            // Due to a problem with TimeZone Changes resulting in the same LocalDateTime for different Event Records
            // we also must compare the XidCode which is unique
            if (dataRecord.DataRecord is DomainEventRecord)
            {
                // The XidCode comes from the linked record, while the filter compares each
                // candidate's linked record against this record's own header.
                DomainEventRecord eventRecord = dataRecord.LinkDataRecord.DataRecord as DomainEventRecord;
                matchesInRecordsToSearch = from dto in recordsToSearch
                                           where dto.LinkDataRecord != null && dto.LinkDataRecord.Header.MillisecondMarker == dataRecord.Header.MillisecondMarker &&
                    dto.LinkDataRecord.Header.ElapsedTime == dataRecord.Header.ElapsedTime && dto.LinkDataRecord.Header.DateTime == dataRecord.Header.DateTime &&
                    dto.LinkDataRecord.Header.RecordId == dataRecord.Header.RecordId && (dto.LinkDataRecord.DataRecord as DomainEventRecord).XidCode == eventRecord.XidCode
                                           select dto.LinkDataRecord;
            }
            else
            {
                matchesInRecordsToSearch = from dto in recordsToSearch
                                           where dto.LinkDataRecord != null && dto.LinkDataRecord.Header.MillisecondMarker == dataRecord.Header.MillisecondMarker &&
                    dto.LinkDataRecord.Header.ElapsedTime == dataRecord.Header.ElapsedTime && dto.LinkDataRecord.Header.DateTime == dataRecord.Header.DateTime &&
                    dto.LinkDataRecord.Header.RecordId == dataRecord.Header.RecordId
                                           select dto.LinkDataRecord;
            }
            compareMatchList(dataRecord, matchesInRecordsToSearch);
            return dataRecord.DataRecord.Comparison;
        }
   }
}
