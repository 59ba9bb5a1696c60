/*
 * Compares viewer records and cases against the records of a loaded TdpFile and records the
 * outcome in ObjectComparison objects attached to each record, case and tab. A viewer record can
 * be compared alone, with every record on the current tab, or as part of a whole case, where
 * linked records are also compared and file-only and viewer-only records are listed. When a file
 * record is paired with a viewer record, it takes that record's Comparison object, so both sides
 * share one result. Reports write each result's CompareReport under a header to a text file. The
 * remaining members look up mDataRecordList and mCaseList: per-tab filters, waveform and trend
 * maps cached per case id, and per-name record counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Domain;
using DataSource;
using DataTransfer;
using Presenter;

namespace Model
{
    public partial class FormattedDataModel : IFormattedDataModel
    {
        /// <summary>
        /// Pairs a viewer record with the file records that share its time and type. One candidate
        /// compares directly; several are tried until one matches exactly; none marks the record as
        /// extra. The candidate it is paired with receives this record's Comparison object, so
        /// viewer and file records then share a single result.
        /// </summary>
        private void compareMatchList(DtoDataRecord dataRecord, IEnumerable<DtoDataRecord> dtoList)
        {
            // Cleared first so that the messages added below for this run start from an empty
            // comment on the viewer record's Comparison.
            dataRecord.DataRecord.Comparison.ClearComment();
            // dtoList is a sequence, and every Count() and ElementAt call enumerates it again, so
            // it must yield the same candidates in the same order each time.
            if (dtoList.Count() == 1)
            {
                dataRecord.Compare(dtoList.ElementAt(0));
                // The file record is given the viewer record's Comparison object, so both records
                // now refer to one shared result.
                dtoList.ElementAt(0).DataRecord.Comparison = dataRecord.DataRecord.Comparison;
            }
            else if (dtoList.Count() > 1)
            {
                bool foundMatch = false;
                int reqEqual = -1;
                for (int x = 0; x < dtoList.Count(); x++)
                {
                    // A candidate that has already compared fully equal is skipped because another
                    // viewer record has taken it. Candidates that compared with differences are
                    // still tried again.
                    bool hasCompare = dtoList.ElementAt(x).DataRecord.Comparison.DidCompare && dtoList.ElementAt(x).DataRecord.Comparison.AllEqual;
                    if (hasCompare == false)
                    {
                        foundMatch = dataRecord.Compare(dtoList.ElementAt(x));
                        // Only the matching candidate is tagged. A candidate rejected here stays
                        // free for later viewer records and is reported as missing if never paired.
                        if (foundMatch)
                        {
                            dtoList.ElementAt(x).DataRecord.Comparison = dataRecord.DataRecord.Comparison;
                            break;
                        }
                        else if (dataRecord.DataRecord.Comparison.RequiredEqual)
                        {
                            // Keeps the last candidate whose required fields matched. For example,
                            // if candidates 0 and 2 both meet the required fields and none matches
                            // exactly, reqEqual ends as 2.
                            reqEqual = x;
                        }
                    }
                }

                if (foundMatch)
                {
                    dataRecord.DataRecord.Comparison.AddComment(string.Format("{0} records were found in the file matching this record time and type. At least one exact match was found", dtoList.Count()));
                }
                else if (reqEqual > -1)
                {
                    // The comparison is run again against the chosen candidate because the viewer
                    // Comparison may still hold state from whichever candidate was tried last in
                    // the loop.
                    dataRecord.Compare(dtoList.ElementAt(reqEqual));
                    dtoList.ElementAt(reqEqual).DataRecord.Comparison = dataRecord.DataRecord.Comparison;
                    dataRecord.DataRecord.Comparison.SetError(string.Format("{0} records were found in the file matching this record time and type. At least one record matched the required elements", dtoList.Count()), true, false);
                }
                else
                {
                    dataRecord.DataRecord.Comparison.SetError(string.Format("{0} records were found in the file matching this record time and type. No exact match was found", dtoList.Count()));
                }                
            }
            else
            {
                // IsExtra marks a viewer record with no counterpart in the file. CompareCase
                // leaves such records out of its match flags and mismatch counters.
                dataRecord.DataRecord.Comparison.IsExtra = true;
                dataRecord.DataRecord.Comparison.SetError("No records were found in the file matching this record");
            }
        }

        /// <summary>
        /// Records inside a case are searched only within the file case with the same UniqueCaseId,
        /// and Ecg12LeadDto records go through the link comparison. Other records search the whole
        /// file record list. rval stays null when the case lookup fails.
        /// </summary>
        private ObjectComparison CompareSelectedDataRecord(TdpFile tdpFile)
        {
            ObjectComparison rval = null;

            if (SelectedDataRecord.IsPartOfCase)
            {
                IEnumerable<CaseDto> dtoList = tdpFile.CaseList.Values.Where((dto) => dto.UniqueCaseId == SelectedDataRecord.CaseDto.UniqueCaseId);
                // Exactly one file case must match. Zero or several matches put an error on the
                // record and skip the comparison.
                if (dtoList.Count() == 1)
                {
                    if (SelectedDataRecord is Ecg12LeadDto)
                    {
                        rval = FindMatchAndCompareLinks(SelectedDataRecord, dtoList.ElementAt(0).DataRecords.Values);
                    }
                    else
                    {
                        rval = FindMatchAndCompare(SelectedDataRecord, dtoList.ElementAt(0).DataRecords.Values);
                    }
                }
                else
                {
                    string error = dtoList.Count() == 0 ? string.Format("No records were found in the file matching this record", dtoList.Count()) : string.Format("{0} cases were found in the file matching this record", dtoList.Count());
                    SelectedDataRecord.DataRecord.Comparison.SetError(error);
                }
            }
            else
            {
                rval = FindMatchAndCompare(SelectedDataRecord, tdpFile.DataRecordList.Values);
            }

            // Both file names are stamped whatever the outcome, including the failed case lookup.
            SelectedDataRecord.CompareFileName = tdpFile.DataSourceName;
            SelectedDataRecord.DataRecord.Comparison.ViewerFileName = CurrentDataSource;

            return rval;
        }

        /// <summary>
        /// Compares every record of the current tab against all file records and sums the results
        /// into one ObjectComparison per tab name, stored in mTabComparisonList. If any record
        /// threw, this method throws after the tab result and the report are written.
        /// </summary>
        private ObjectComparison CompareRecordList(TdpFile tdpFile, string reportFile)
        {
            // An existing tab result object is reused rather than replaced. A tab seen for the
            // first time gets a fresh ObjectComparison with no source objects.
            ObjectComparison rval = mTabComparisonList.ContainsKey(TreeSelection.CurrentTabName) ? mTabComparisonList[TreeSelection.CurrentTabName] : new ObjectComparison(null, null);
            if (mTabComparisonList.ContainsKey(TreeSelection.CurrentTabName))
            {
                mTabComparisonList[TreeSelection.CurrentTabName] = rval;
            }
            else
            {
                mTabComparisonList.Add(TreeSelection.CurrentTabName, rval);
            }

            // GetRecordList throws for the events tab and returns null for a tab name it does not
            // know. A null list skips the loop, so both flags stay true.
            IEnumerable<DtoDataRecord> selectedRecords = GetRecordList(TreeSelection.CurrentTabName);
            int recordCount = 0;
            int nonMatchOptional = 0;
            int nonMatchRequired = 0;
            int errorCount = 0;
            int matchWithComments = 0;
            // Holds the loop index of the first record that threw, so the final message can name
            // it.
            int firsterror = -1;
            bool requiredMatch = true;
            bool allMatch = true;

            if (selectedRecords != null)
            {
                foreach (DtoDataRecord dataRecord in selectedRecords)
                {
                    // A failure is caught per record so that the rest of the tab is still
                    // compared. Failures are counted and raised together after the loop.
                    try
                    {
                        FindMatchAndCompare(dataRecord, tdpFile.DataRecordList.Values);                  
                        allMatch &= dataRecord.DataRecord.Comparison.RequiredEqual;
                        requiredMatch &= dataRecord.DataRecord.Comparison.AllEqual;

                        // This counter is filled from RequiredEqual and printed as the first,
                        // "required fields", line of the tab message.
                        if (!dataRecord.DataRecord.Comparison.RequiredEqual)
                        {
                            ++nonMatchOptional;
                        }

                        // A fully equal record that still carries a comment, such as a note about
                        // several candidates, is counted separately for the extra summary line.
                        if (!dataRecord.DataRecord.Comparison.AllEqual)
                        {
                            ++nonMatchRequired;
                        }
                        else if (!string.IsNullOrWhiteSpace(dataRecord.DataRecord.Comparison.Comment))
                        {
                            ++matchWithComments;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (firsterror < 0)
                        {
                            firsterror = recordCount;
                        }

                        ++errorCount;
                        // The failing record keeps the exception message and stack trace in its
                        // own Comparison, so it appears in the report.
                        dataRecord.DataRecord.Comparison.SetError(string.Format("Comparsion error during case compare: {0}\r\n{1}", ex.Message, ex.StackTrace));
                    }

                    // Stamped even for a record that threw, so every listed record names both
                    // sources.
                    dataRecord.CompareFileName = tdpFile.DataSourceName;
                    dataRecord.DataRecord.Comparison.ViewerFileName = CurrentDataSource;
                    ++recordCount;
                }

                rval.CompareFileName = tdpFile.DataSourceName;
                rval.ViewerFileName = CurrentDataSource;
            }

            // An empty tab leaves both flags true and is reported as all equal.
            if (requiredMatch && allMatch)
            {
                rval.AddComment(string.Format("All required and optional elements for records on this tab are equal"));
            }
            else
            {
                rval.SetError(string.Format("\r\n{0} of {2} records on this tab had a mismatch on one or more required fields\r\n{1} of {2} records on this tab had a mismatch on one or more optional fields", nonMatchOptional, nonMatchRequired, recordCount), allMatch, requiredMatch);
            }

            if (matchWithComments > 0)
            {
                rval.AddComment(string.Format("\r\n{0} of {1} records on this tab have comments even though their fields matched", matchWithComments, recordCount));
            }

            // The report is written before the error check below, so a run with failures still
            // saves every record's result.
            if (reportFile != null)
            {
                SaveCompareResults(selectedRecords, reportFile);
            }

            if (errorCount > 0)
            {
                // firsterror is used as an index into the filter query, which ElementAt evaluates
                // again. For example, failures at records 3 and 7 give "2 errors" and "record
                // index 3".
                string exMessage = string.Format("{0} errors occurred during the comparision. The first error occurred for {1} - {2} (record index {3})", errorCount, selectedRecords.ElementAt(firsterror).Header.LocalDateTime, selectedRecords.ElementAt(firsterror).DisplayName, firsterror);
                rval.SetError(exMessage);
                rval.CompareFileName = tdpFile.DataSourceName;
                rval.ViewerFileName = CurrentDataSource;
                // The tab result already holds the message, so the object kept in
                // mTabComparisonList shows the failure after the exception propagates.
                throw new ApplicationException(exMessage);
            }

            return rval;
        }

        /// <summary>
        /// Compares the case selected in the tree, with append false so the report file is
        /// overwritten.
        /// </summary>
        private ObjectComparison CompareSelectedCase(TdpFile tdpFile, string reportFile)
        {
            return CompareCase(tdpFile, TreeSelection.CaseDto, reportFile, false);
        }

        /// <summary>
        /// Finds the single file case with the same UniqueCaseId, stores it in mComparedCaseList
        /// and gives the viewer case a fresh result over both cases. It then compares each viewer
        /// record and its linked record, totals the mismatches, and lists file-only and viewer-only
        /// records. With zero or several matching cases, each record's Comparison is set to null,
        /// so reports skip them. append lets several cases share one report file.
        /// </summary>
        private ObjectComparison CompareCase(TdpFile tdpFile, CaseDto caseDto, string reportFile, bool append)
        {
            bool allMatch = false;
            // Both comments are cleared. The viewer case's Comparison is replaced at 234 only when
            // one case matches, so the clear matters on the error path.
            caseDto.NewCaseDto.NewCase.Comparison.ClearComment();
            caseDto.Case.Comparison.ClearComment();

            IEnumerable<CaseDto> dtoList = tdpFile.CaseList.Values.Where((dto) => dto.UniqueCaseId == caseDto.UniqueCaseId);
            if (dtoList.Count() == 1)
            {
                allMatch = true;
                bool requiredMatch = true;
                CaseDto selectedCase = dtoList.ElementAt(0);

                // Keeps the last file case compared for each id. Comparing the same case again
                // overwrites the entry.
                if (mComparedCaseList.ContainsKey(selectedCase.UniqueCaseId))
                {
                    mComparedCaseList[selectedCase.UniqueCaseId] = selectedCase;
                }
                else
                {
                    mComparedCaseList.Add(selectedCase.UniqueCaseId, selectedCase);
                }

                // A new object on every run, so comments and counts from an earlier comparison of
                // this case are not carried over.
                caseDto.Case.Comparison = new ObjectComparison(caseDto, selectedCase);

                int recordCount = 0;
                int nonMatchOptional = 0;
                int nonMatchRequired = 0;
                int errorCount = 0;
                int firsterror = -1;

                foreach (DtoDataRecord dataRecord in caseDto.DataRecordsList)
                {
                    try
                    {
                        FindMatchAndCompare(dataRecord, selectedCase.DataRecordsList);                       
                        // Extra records are left out of the flags and counters, but recordCount
                        // still includes them.
                        if (!dataRecord.DataRecord.Comparison.IsExtra)
                        {
                            requiredMatch &= dataRecord.DataRecord.Comparison.RequiredEqual;
                            allMatch &= dataRecord.DataRecord.Comparison.AllEqual;

                            if (!dataRecord.DataRecord.Comparison.RequiredEqual)
                            {
                                ++nonMatchOptional;
                            }

                            if (!dataRecord.DataRecord.Comparison.AllEqual)
                            {
                                ++nonMatchRequired;
                            }

                            // The linked record is compared against the same file case and feeds
                            // the same counters. A record and its link can therefore add 2 to a
                            // counter while recordCount grows by 1.
                            if (dataRecord.LinkDataRecord != null)
                            {
                                FindMatchAndCompareLinks(dataRecord.LinkDataRecord, selectedCase.DataRecordsList);
                                requiredMatch &= dataRecord.LinkDataRecord.DataRecord.Comparison.RequiredEqual;
                                allMatch &= dataRecord.LinkDataRecord.DataRecord.Comparison.AllEqual;

                                if (!dataRecord.LinkDataRecord.DataRecord.Comparison.RequiredEqual)
                                {
                                    ++nonMatchOptional;
                                }

                                if (!dataRecord.LinkDataRecord.DataRecord.Comparison.AllEqual)
                                {
                                    ++nonMatchRequired;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (firsterror < 0)
                        {
                            firsterror = recordCount;
                        }

                        ++errorCount;
                        dataRecord.DataRecord.Comparison.SetError(string.Format("Comparsion error during case compare: {0}\r\n{1}", ex.Message, ex.StackTrace));
                    }

                    dataRecord.CompareFileName = tdpFile.DataSourceName;
                    dataRecord.DataRecord.Comparison.ViewerFileName = CurrentDataSource;
                    ++recordCount;
                }

                if (requiredMatch && allMatch)
                {
                    caseDto.Case.Comparison.AddComment(string.Format("All required and optional elements for records in this case are equal"));
                }
                else
                {
                    caseDto.Case.Comparison.SetError(string.Format("\r\n{0} of {2} records in this case had a mismatch on one or more required fields\r\n{1} of {2} records in this case had a mismatch on one or more optional fields", nonMatchOptional, nonMatchRequired, recordCount), requiredMatch, allMatch);
                }

                if (errorCount > 0)
                {
                    // firsterror indexes caseDto.DataRecordsList, the same list the loop walked.
                    // Throwing here skips the missing and extra listing, the report, and the
                    // stamping at 361, which is why the file names are set just above.
                    string exMessage = string.Format("{0} errors occurred during the case comparision. The first error occurred for {1} - {2} (record index {3})", errorCount, caseDto.DataRecordsList[firsterror].Header.LocalDateTime, caseDto.DataRecordsList[firsterror].DisplayName, firsterror);
                    caseDto.Case.Comparison.SetError(exMessage);
                    caseDto.Case.Comparison.CompareFileName = tdpFile.DataSourceName;
                    caseDto.Case.Comparison.ViewerFileName = CurrentDataSource;
                    throw new ApplicationException(exMessage);
                }

                // File records never paired by FindMatchAndCompare still hold a Comparison that
                // never ran. Those records exist only in the file.
                foreach (DtoDataRecord dataRecord in selectedCase.DataRecordsList)
                {
                    // The heading is added only while MissingChildCount is still 0, so it appears
                    // once, just before the first missing entry.
                    if (!dataRecord.DataRecord.Comparison.DidCompare)
                    {
                        if (caseDto.Case.Comparison.MissingChildCount == 0)
                        {
                            caseDto.Case.Comparison.AddComment("\r\n\r\nThe following record(s) were found in the TDP file but not in the viewer file:");
                        }
                        // Each entry is indented and shows the record time as a long time string
                        // followed by the display name.
                        caseDto.Case.Comparison.AddComment(string.Format("\r\n     {0} - {1}", dataRecord.Header.LocalDateTime.ToLongTimeString(), dataRecord.DisplayName));
                        caseDto.Case.Comparison.MissingChildCount += 1;
                    }
                }
                if (caseDto.Case.Comparison.MissingChildCount > 0)
                {
                    caseDto.Case.Comparison.AddComment(string.Format("\r\nTotal missing records: {0}", caseDto.Case.Comparison.MissingChildCount));
                }

                foreach (DtoDataRecord dataRecord in caseDto.DataRecordsList)
                {
                    // Viewer records whose Comparison never ran are listed as extra, under a
                    // heading added once in the same way as the missing list.
                    if (!dataRecord.DataRecord.Comparison.DidCompare)
                    {
                        if (caseDto.Case.Comparison.ExtraChildCount == 0)
                        {
                            caseDto.Case.Comparison.AddComment("\r\n\r\nThe following record(s) were found in the viewer but not in the TDP file:");
                        }
                        caseDto.Case.Comparison.AddComment(string.Format("\r\n     {0} - {1}", dataRecord.Header.LocalDateTime.ToLongTimeString(), dataRecord.DisplayName));
                        caseDto.Case.Comparison.ExtraChildCount += 1;
                    }
                }
                if (caseDto.Case.Comparison.ExtraChildCount > 0)
                {
                    caseDto.Case.Comparison.AddComment(string.Format("\r\nTotal extra records: {0}", caseDto.Case.Comparison.ExtraChildCount));
                }
            }
            else
            {
                string error = dtoList.Count() == 0 ? string.Format("No cases were found in the file matching this case", dtoList.Count()) : string.Format("{0} cases were found in the file matching this case", dtoList.Count());
                caseDto.Case.Comparison.SetError(error);

                foreach (DtoDataRecord dataRecord in caseDto.DataRecordsList)
                {
                    // Nulling each record's result makes WriteDataRecordComparison skip every
                    // record of a case that could not be matched.
                    dataRecord.DataRecord.Comparison = null;
                }
            }

            // Stamped on both paths, so even the error result names the two sources.
            caseDto.Case.Comparison.CompareFileName = tdpFile.DataSourceName;
            caseDto.Case.Comparison.ViewerFileName = CurrentDataSource;

            if (reportFile != null)
            {
                SaveCompareResults(caseDto, reportFile, append);
            }

            return caseDto.Case.Comparison;
        }

        /// <summary>
        /// Writes the case report first and then each record's report. append true adds to an
        /// existing file, and false overwrites it.
        /// </summary>
        private void SaveCompareResults(CaseDto caseDto, string compareResultFile, bool append)
        {
            StreamWriter sw = new StreamWriter(compareResultFile, append);

            sw.Write(caseDto.Case.Comparison.CompareReport);
            foreach (DtoDataRecord dto in caseDto.DataRecords.Values)
            {
                WriteDataRecordComparison(sw, dto);
            }

            sw.Flush();
            sw.Close();
        }

        private void SaveCompareResults(IEnumerable<DtoDataRecord> recordList, string compareResultFile)
        {
            // The path-only StreamWriter constructor overwrites an existing file, so a tab report
            // always replaces the previous one.
            StreamWriter sw = new StreamWriter(compareResultFile);

            foreach (DtoDataRecord dto in recordList)
            {
                WriteDataRecordComparison(sw, dto);
            }

            sw.Flush();
            sw.Close();
        }

        private void WriteDataRecordComparison(StreamWriter writer, DtoDataRecord dto)
        {
            // A record whose Comparison is null produces no output, not even a header.
            if (dto.DataRecord.Comparison != null)
            {
                writer.WriteLine(CompareHeader(dto));
                writer.Write(dto.DataRecord.Comparison.CompareReport);
            }
        }

        public string CompareHeader(DtoDataRecord dto)
        {
            // VerticalLine frames the block above and below the title line. The title shows the
            // local time before the display name, and the millisecond marker is on the last line.
            return string.Format("{0}\r\n {2} - {1}\r\n{4}\r\nms Marker: {3}", VerticalLine, 
                                                                               dto.DisplayName, 
                                                                               dto.DataRecord.Header.LocalDateTime,
                                                                               dto.DataRecord.Header.MillisecondMarker,
                                                                               VerticalLine);
        }

        /// <summary>
        /// An unknown record number returns null instead of throwing.
        /// </summary>
        public DtoDataRecord GetDataRecord(uint dataRecordNumber)
        {
            if (!mDataRecordList.ContainsKey(dataRecordNumber))
            {
                return null;
            }

            return mDataRecordList[dataRecordNumber];
        }

        public List<DtoDataRecord> GetRecordList()
        {
            // Returns an empty list rather than null when no records are loaded. The result is a
            // new list, separate from the dictionary.
            if (mDataRecordList == null)
            {
                return new List<DtoDataRecord>();
            }

            return mDataRecordList.Values.ToList();
        }

        /// <summary>
        /// Maps a tab control name to a filter over mDataRecordList. The filters are lazy queries,
        /// so they reflect the dictionary at the time they are enumerated.
        /// </summary>
        public IEnumerable<DtoDataRecord> GetRecordList(string tabName)
        {
            IEnumerable<DtoDataRecord> recordList = null;

            switch (tabName)
            {
                case "tabPageEvents":
                    throw new NotImplementedException("FormattedDataModel.GetRecordList(string tab) not yet implemented for Event tab");

                case "tabPageTrend":
                    // The null checks on MediaRecord and Partition drop records without a
                    // partition instead of throwing.
                    recordList = mDataRecordList.Values.Where((ddr) => ddr.MediaRecord != null && ddr.MediaRecord.Partition != null && ddr.MediaRecord.Partition.PartitionName == "TrendLog");
                    break;

                case "tabPageWaveform":
                    recordList = mDataRecordList.Values.Where((ddr) => ddr.HasWaveData);
                    break;

                case "tabPageSystem":
                    recordList = mDataRecordList.Values.Where((ddr) => ddr.MediaRecord != null && ddr.MediaRecord.Partition != null && ddr.MediaRecord.Partition.PartitionName == "SystemLog");
                    break;

                case "tabPageTrace":
                    recordList = mDataRecordList.Values.Where((ddr) => ddr.MediaRecord != null && ddr.MediaRecord.Partition != null && ddr.MediaRecord.Partition.PartitionName == "TraceLog");
                    break;

                case "tabPageMaintenance":
                    recordList = mDataRecordList.Values.Where((ddr) => ddr.MediaRecord != null && ddr.MediaRecord.Partition != null && ddr.MediaRecord.Partition.PartitionName == "MaintenanceLog");
                    break;

                case "tabPageErrors":
                    // The errors tab filters only on HasExceptions, across all partitions.
                    recordList = mDataRecordList.Values.Where((ddr) => ddr.MediaRecord != null && ddr.MediaRecord.HasExceptions);
                    break;

                case "tabPagePartition":
                    // The partition tab gets every record, unfiltered.
                    recordList = mDataRecordList.Values;
                    break;
            }

            return recordList; 
        }

        /// <summary>
        /// Returns the continuous-waveform records of the current case keyed by elapsed seconds.
        /// The map is cached in mCurrentContinuous and rebuilt when the case id changes.
        /// </summary>
        public SortedDictionary<uint, ContinuousWaveformDto> GetContinuousWaves()
        {
            int currentCase = CurrentCaseListId;
            // The cached case id is read from the first entry. An absent or empty cache gives -1,
            // so with a positive case id a rebuild is tried on each call.
            int firstCaseListId = (mCurrentContinuous != null && mCurrentContinuous.Count != 0) ? mCurrentContinuous.ElementAt(0).Value.Header.CaseListId : -1;
            // A case id of 0 or below never forces a rebuild, so the cached map is returned as it
            // stands unless it is null.
            bool needNewList = (currentCase > 0 && currentCase != firstCaseListId && mDataRecordList != null);

            if ((mCurrentContinuous == null) || needNewList)
            {
                // A null cache is always replaced, but it is filled only when records are loaded.
                // Otherwise an empty map is returned.
                needNewList = (mDataRecordList != null);
                mCurrentContinuous = new SortedDictionary<uint, ContinuousWaveformDto>();
            }

            if (needNewList)
            {
                // Ordering by DateTime gives the millisecond-marker branch its records in time
                // order.
                IEnumerable<DtoDataRecord> recordList = from ddr in mDataRecordList.Values where (ddr.Header.RecordId == RecordId.ContinuousWaveform) && (ddr.Header.CaseListId == currentCase) orderby ddr.Header.DateTime select ddr;
                if (recordList.Count() > 0)
                {
                    // One record, or a first pair with different elapsed times, means the stored
                    // elapsed times are used as the keys. A shared elapsed time in the first pair
                    // means keys are derived from the millisecond markers instead.
                    if (recordList.Count() == 1 || recordList.ElementAt(0).Header.ElapsedTime != recordList.ElementAt(1).Header.ElapsedTime)
                    {
                        foreach (DtoDataRecord ddr in recordList)
                        {
                            mCurrentContinuous.Add(ddr.Header.ElapsedTime, ddr as ContinuousWaveformDto);
                        }
                    }
                    else
                    {
                        for (int x = 0; x < recordList.Count(); x++)
                        {
                            int millisec = 0;
                            if (x > 0)
                            {
                                millisec = (int)recordList.ElementAt(x).Header.MillisecondMarker;
                            }
                            else if (recordList.ElementAt(0).Header.MillisecondMarker > recordList.ElementAt(1).Header.MillisecondMarker)
                            {
                                // If the first marker is higher than the second, it is taken as
                                // having wrapped. The first record then gets the second marker
                                // minus 2000 ms, but not below 0, so it sorts ahead. For example,
                                // markers of 500 and 300 give 0 for the first record.
                                millisec = Math.Max(0, (int)recordList.ElementAt(1).Header.MillisecondMarker - 2000);
                            }
                            else
                            {
                                millisec = (int)recordList.ElementAt(x).Header.MillisecondMarker;
                            }
                            TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, millisec);
                            // The cast truncates to whole seconds. A record whose second is taken
                            // already goes to the next free second, so markers 200 and 700 give 0
                            // and 1.
                            uint addOneSec = (uint)timeSpan.TotalSeconds;
                            while (mCurrentContinuous.ContainsKey(addOneSec))
                            {
                                addOneSec++;
                            }
                            // The derived second is written back into the record header, so later
                            // readers of ElapsedTime see the adjusted value.
                            recordList.ElementAt(x).Header.ElapsedTime = addOneSec;
                            mCurrentContinuous.Add(addOneSec, recordList.ElementAt(x) as ContinuousWaveformDto);
                        }
                    }
                }
            }

            return mCurrentContinuous;
        }

        /// <summary>
        /// Returns the current case's TrendEvent records from the TrendLog partition, keyed by
        /// elapsed time. The map is cached and rebuilt by the same case-id rules as the waveform
        /// map.
        /// </summary>
        public SortedDictionary<uint, TrendEventDto> GetTrends()
        {
            int currentCase = CurrentCaseListId;
            int firstCaseListId = (mCurrentTrends != null && mCurrentTrends.Count != 0) ? mCurrentTrends.ElementAt(0).Value.Header.CaseListId : -1;
            bool needNewList = (currentCase > 0 && currentCase != firstCaseListId && mDataRecordList != null);

            if ((mCurrentTrends == null) || needNewList)
            {
                needNewList = (mDataRecordList != null);

                mCurrentTrends = new SortedDictionary<uint, TrendEventDto>();
            }

            if (needNewList)
            {
                IEnumerable<DtoDataRecord> recordList = from ddr in mDataRecordList.Values where (ddr.Header.RecordId == RecordId.TrendEvent) && (ddr.Header.CaseListId == currentCase) && (ddr.MediaRecord.Partition.PartitionName == "TrendLog") select ddr;
                foreach (DtoDataRecord ddr in recordList)
                {
                    mCurrentTrends.Add(ddr.Header.ElapsedTime, ddr as TrendEventDto);
                }
            }

            return mCurrentTrends;
        }

        /// <summary>
        /// Starts a fresh tally.
        /// </summary>
        public SortedDictionary<string, int> SortRecordTypes(List<DtoDataRecord> records)
        {
            return SortRecordTypes(null, records);
        }

        /// <summary>
        /// Counts records per DisplayName into the given dictionary, or into a new one when null is
        /// passed. Passing an earlier result accumulates counts, for example names A, B, A give
        /// A=2, B=1. Keys are ordered by the default string comparer.
        /// </summary>
        public SortedDictionary<string, int> SortRecordTypes(SortedDictionary<string, int> recordTypes, List<DtoDataRecord> records)
        {
            if (recordTypes == null)
            {
                recordTypes = new SortedDictionary<string, int>();
            }

            foreach (var record in records)
            {
                if (recordTypes.ContainsKey(record.DisplayName))
                {
                    recordTypes[record.DisplayName] = recordTypes[record.DisplayName] + 1;
                }
                else
                {
                    recordTypes.Add(record.DisplayName, 1);
                }
            }

            return recordTypes;
        }

        public List<CaseDto> GetCaseList()
        {
            // Returns an empty list rather than null when no cases are loaded.
            if (mCaseList == null)
            {
                return new List<CaseDto>();
            }

            return mCaseList.Values.ToList();
        }

        public DtoDataRecord GetEvent(ushort caseListId, uint eventIndex)
        {
            DtoDataRecord result = null;

            // Returns null when either the case id or the event index is unknown.
            if (mCaseList.ContainsKey(caseListId) && mCaseList[caseListId].DataRecords.ContainsKey(eventIndex))
            {
                result = mCaseList[caseListId].DataRecords[eventIndex];
            }

            return result;
        }

        public List<DtoDataRecord> GetErrorEvents()
        {
            // The matches are copied into a new list, so later changes to mDataRecordList do not
            // alter the returned list.
            IEnumerable<DtoDataRecord> errorList = mDataRecordList.Values.Where((ddr) => ddr.MediaRecord.HasExceptions);
            return new List<DtoDataRecord>(errorList);
        }
    }
}
