/*
 * Serves as the main menu's model: it stores last-used folders as properties, opens and saves
 * files, and builds printable reports. Most file work is passed straight to
 * ModelHelper.FormattedDataModel, after noting the base file name of what was opened. Printing has
 * two steps. GetPrintOptions or GetPrintPreviewOptions subscribes a handler and asks
 * PrintOptionsModel for options. The handler later builds the report sections and raises the print
 * or preview event for the view. The instance registers itself in ModelHelper when constructed, so
 * other models can reach it there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using DataTransfer;
using Domain;
using Presenter;

namespace Model
{
    public class MainMenuModel : IMainMenuModel
    {
        /// <summary>
        /// Raised with the finished List&lt;ReportSection&gt; once print options are chosen; the
        /// preview event below gets the same list for preview.
        /// </summary>
        private event ObjectDelegate printSelectionEvent;
        private event ObjectDelegate printPreviewSelectionEvent;
        private event EventDelegate applicationCloseEvent;

        /// <summary>
        /// Eight-space indent put in front of every detail label and used as the prefix of
        /// per-record report sections.
        /// </summary>
        private const string EventDetailsPrefix = "        ";

        /// <summary>
        /// Set by each Open*File call before the open is delegated, so it changes even if the open
        /// then fails.
        /// </summary>
        private string mFileNameNoExt;

        /// <summary>
        /// Neither flag is assigned in this class, so both keep their default of false unless set
        /// elsewhere.
        /// </summary>
        private bool mPrintEventDetails1;
        private bool mPrintEventDetails2;

        public MainMenuModel()
        {
            // Registers this instance globally; a second construction replaces the first in
            // ModelHelper.
            ModelHelper.MainMenuModel = this;
        }

        #region IMainMenuModel Members

        public void SubscribePrintSelection(ObjectDelegate listener)
        {
            this.printSelectionEvent += listener;
        }
        public void SubscribePrintPreviewSelection(ObjectDelegate listener)
        {
            this.printPreviewSelectionEvent += listener;
        }
        public void SubscribeApplicationClose(EventDelegate listener)
        {
            this.applicationCloseEvent += listener;
        }

        public string LastTdrFolder
        {
            get
            {
                // A null property means it was never stored, and the getter then falls back to the
                // process's current directory.
                string path = ModelHelper.GetProperty("LastTdrFolder");
                if (path == null)
                {
                    path = Environment.CurrentDirectory;
                }
                return path;
            }
            set
            {
                // The extension is lowercased, so "C:\data\run.TDR" is stored as "C:\data". A null
                // value gives a null extension and is stored as null.
                string ext = Path.GetExtension(value)?.ToLower();
                string val = (ext == ".tdp" || ext == ".tdf" || ext == ".tdr" || ext == ".bin") ? Path.GetDirectoryName(value) : value;
                ModelHelper.SetProperty("LastTdrFolder", val);
            }
        }
        public string LastXmlFolder
        {
            get
            {
                string path = ModelHelper.GetProperty("LastXmlFolder");
                if (path == null)
                {
                    path = Environment.CurrentDirectory;
                }
                return path;
            }
            set
            {
                // Unlike LastTdrFolder, this check is case-sensitive: "a.xml" is trimmed to its
                // directory, but "a.XML" is stored whole.
                string val = (value.EndsWith(".xml"))
                    ? Path.GetDirectoryName(value) : value;
                ModelHelper.SetProperty("LastXmlFolder", val);
            }
        }
        public string LastXslFolder
        {
            get
            {
                string path = ModelHelper.GetProperty("LastXslFolder");
                if (path == null)
                {
                    path = Environment.CurrentDirectory;
                }
                return path;
            }
            set
            {
                // Any dot in the path counts as a file, so a folder such as "C:\my.dir" is also
                // reduced to its parent "C:\".
                string val = (value.Contains("."))
                    ? Path.GetDirectoryName(value) : value;
                ModelHelper.SetProperty("LastXslFolder", val);
            }
        }
        public string LastXslOutputFolder
        {
            get
            {
                string path = ModelHelper.GetProperty("LastXslOutputFolder");
                if (path == null)
                {
                    path = Environment.CurrentDirectory;
                }
                return path;
            }
            set
            {
                string val = (value.Contains("."))
                    ? Path.GetDirectoryName(value) : value;
                ModelHelper.SetProperty("LastXslOutputFolder", val);
            }
        }
        public string LastAedAdvisoryFolder
        {
            get
            {
                string path = ModelHelper.GetProperty("LastAedAdvisoryFolder");
                if (path == null)
                {
                    path = Environment.CurrentDirectory;
                }
                return path;
            }
            set
            {
                // Only these three lowercase extensions are treated as file paths; any other value
                // is stored unchanged.
                string val = (value.EndsWith(".ad2")
                    || value.EndsWith(".ecg")
                    || value.EndsWith(".esb"))
                    ? Path.GetDirectoryName(value) : value;
                ModelHelper.SetProperty("LastAedAdvisoryFolder", val);
            }
        }
        public string LastCsvFolder
        {
            get
            {
                string path = ModelHelper.GetProperty("LastCsvFolder");
                if (path == null)
                {
                    path = Environment.CurrentDirectory;
                }
                return path;
            }
            set
            {
                string val = (value.EndsWith(".csv"))
                    ? Path.GetDirectoryName(value) : value;
                ModelHelper.SetProperty("LastCsvFolder", val);
            }
        }
        public string LastTransformFolder
        {
            get
            {
                string path = ModelHelper.GetProperty("LastTransformFolder");
                if (path == null)
                {
                    path = Environment.CurrentDirectory;
                }
                return path;
            }
            set
            {
                string val = (value.Contains("."))
                    ? Path.GetDirectoryName(value) : value;
                ModelHelper.SetProperty("LastTransformFolder", val);
            }
        }

        public string FileNameNoExt
        {
            get { return mFileNameNoExt; }
        }

        public int OpenXmlFile(string fileName)
        {
            // Records the name without extension, e.g. "C:\x\log.xml" becomes "log", for later use
            // through FileNameNoExt.
            mFileNameNoExt = Path.GetFileNameWithoutExtension(fileName);
            return ModelHelper.FormattedDataModel.OpenXmlFile(fileName);
        }
        public int OpenJsonFile(string fileName)
        {
            mFileNameNoExt = Path.GetFileNameWithoutExtension(fileName);
            return ModelHelper.FormattedDataModel.OpenJsonFile(fileName);
        }
        public void OpenTdrFile(string fileName)
        {
            mFileNameNoExt = Path.GetFileNameWithoutExtension(fileName);
            ModelHelper.FormattedDataModel.OpenTdrFile(fileName);
        }
        public int OpenTdpFile(string fileName)
        {
            mFileNameNoExt = Path.GetFileNameWithoutExtension(fileName);
            return ModelHelper.FormattedDataModel.OpenTdpFile(fileName);
        }

        public void SaveXmlFile(string fileName, bool originalXml)
        {
            // The three include flags come from the global TdrProperties settings, not from the
            // caller.
            ModelHelper.FormattedDataModel.SaveXmlFile(
                fileName, TdrProperties.IncludeXmlMaintenance, TdrProperties.IncludeXmlSystem,
                TdrProperties.IncludeXmlTrace, originalXml);
        }
        public void SaveBinaryRecord(string fileName)
        {
            ModelHelper.FormattedDataModel.SaveBinaryRecord(fileName);
        }
        public void SaveXmlSegment(string fileName)
        {
            ModelHelper.FormattedDataModel.SaveXmlSegment(fileName);
        }

        public DtoDataRecord SelectedDataRecord
        {
            get { return ModelHelper.FormattedDataModel.SelectedDataRecord; }
        }
        public void SaveTdrFile(string fileName)
        {
            ModelHelper.FormattedDataModel.SaveTdrFile(fileName);
        }
        public void SaveCsvFile(string fileName, byte recordTypeId)
        {
            ModelHelper.FormattedDataModel.SaveCsvFile(fileName, recordTypeId);
        }
        public void SaveCsvFile(string fileName, string partitionName)
        {
            ModelHelper.FormattedDataModel.SaveCsvFile(fileName, partitionName);
        }

        public void SaveTransformFile(string fileName, string xsltTransformFile,
            bool includeMaintenance, bool includeSystem, bool includeTrace)
        {
            ModelHelper.FormattedDataModel.SaveTransformFile(fileName, xsltTransformFile,
                includeMaintenance, includeSystem, includeTrace);
        }
        #endregion

        public void GetPrintOptions()
        {
            // The old subscription is cleared before this handler is added, and the options dialog
            // is requested only after that. The selection then reaches only the print handler, not
            // a leftover preview handler.
            ModelHelper.PrintOptionsModel.ClearPrintOptionsSelected();
            ModelHelper.PrintOptionsModel.SubscribePrintOptionsSelected(PrintOptionsSelectedHandler);

            // Pass selected record or main window title to print options
            DtoDataRecord dto = ModelHelper.FormattedDataModel.SelectedDataRecord;
            // The title is the selected record's local time and display name, or the fixed text
            // "Record List" when nothing is selected.
            string desc = (dto != null)
                ? dto.Header.LocalDateTime + " - " + dto.DisplayName : "Record List";

            ModelHelper.PrintOptionsModel.GetPrintOptions(desc);
        }

        public void GetPrintPreviewOptions()
        {
            ModelHelper.PrintOptionsModel.ClearPrintOptionsSelected();
            // Same sequence as GetPrintOptions, except that the selection goes to the preview
            // handler.
            ModelHelper.PrintOptionsModel.SubscribePrintOptionsSelected(PrintPreviewOptionsSelectedHandler);

            // Pass selected record or main window title to print options
            DtoDataRecord dto = ModelHelper.FormattedDataModel.SelectedDataRecord;
            string desc = (dto != null)
                ? dto.Header.LocalDateTime + " - " + dto.DisplayName : "Record List";

            ModelHelper.PrintOptionsModel.GetPrintOptions(desc);
        }

        public void PrintOptionsSelectedHandler(object obj)
        {
            // The selected record is read again at selection time, so it reflects the selection
            // when options are confirmed, not when they were requested.
            PrintOptions options = obj as PrintOptions;
            options.SelectedDtoDataRecord = ModelHelper.FormattedDataModel.SelectedDataRecord;

            // Build report sections
            List<ReportSection> reportSections = GetReportContents(options);

            // Print sections
            if (printSelectionEvent != null)
            {
                // Raised only when a listener exists; with no subscriber, the built sections are
                // discarded.
                printSelectionEvent(reportSections);
            }
        }

        public void PrintPreviewOptionsSelectedHandler(object obj)
        {
            PrintOptions options = obj as PrintOptions;
            options.SelectedDtoDataRecord = ModelHelper.FormattedDataModel.SelectedDataRecord;

            // Build report sections
            List<ReportSection> reportSections = GetReportContents(options);

            // Print Preview sections
            if (printPreviewSelectionEvent != null)
            {
                printPreviewSelectionEvent(reportSections);
            }
        }

        public List<ReportSection> GetReportContents(PrintOptions options)
        {
            List<ReportSection> sections = new List<ReportSection>();

            // Both modes produce two sections in order: an event count summary, then a list.
            // NonDefibType lists the flat record list; other modes list records grouped by case.
            if (TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.NonDefibType)
            {
                List<DtoDataRecord> records = ModelHelper.FormattedDataModel.GetRecordList();
                SortedDictionary<string, int> recordCounts = sortRecordTypes(records);
                sections.Add(eventCountSummarySection(recordCounts));
                sections.Add(eventListSection(records));
            }
            else
            {
                List<CaseDto> cases = ModelHelper.FormattedDataModel.GetCaseList();
                // Must run before caseListSection, because it fills empty case event lists that
                // the case section then prints.
                SortedDictionary<string, int> recordCounts = sortRecordTypes(cases);
                sections.Add(eventCountSummarySection(recordCounts));
                sections.Add(caseListSection(cases));
            }

            return sections;
        }

        private ReportSection caseListSection(List<CaseDto> cases)
        {
            // One section holds every case in turn: a ruled banner, the case summary attributes,
            // then one line per event as "time - name".
            ReportSection dllSection = new ReportSection("Case List");

            // Cycle through cases
            foreach (CaseDto dto in cases)
            {
                dllSection.AddText("", true);
                dllSection.AddText("-----------------------------------------------------------------------------", true);
                dllSection.AddText(String.Format("  Case {0} - {1}", dto.CaseIdLabel, dto.UniqueCaseId), true);
                dllSection.AddText("-----------------------------------------------------------------------------", true);
                dllSection.AddText("", true);
                dllSection.AddText("   --- Case Summary ---", true);

                // Print CaseSummaryRecord
                IEnumerable<DisplayAttribute> attrs = dto.CaseSummaryDto.DisplayAttributes.Select(attr => attr);
                foreach (DisplayAttribute attr in attrs)
                {
                    dllSection.AddText(String.Format("   {0}: {1}",
                        attr.DislplayLabel, attr.DislplayValue), true);
                }

                // Print CaseRecords
                dllSection.AddText("", true);
                dllSection.AddText("   --- Events ---", true);

                foreach (DtoDataRecord dtoDataRecord in dto.DataRecordsList)
                {
                    dllSection.AddText("    ", false);
                    dllSection.AddText(dtoDataRecord.DataRecord.Header.LocalDateTime.ToString(), false);
                    dllSection.AddText(" - ", false);
                    dllSection.AddText(dtoDataRecord.DisplayName, true);

                    if (mPrintEventDetails1)
                    {
                        // Assigning rather than appending means each record's detail subsections
                        // replace the previous record's on the shared section.
                        dllSection.SubSections = getRecordReport(dtoDataRecord);
                    }

                    if (mPrintEventDetails2)
                    {
                        // Inlines each detail subsection's text into the case section. Wave data
                        // is merged too, and the WaveData list is created on first use.
                        List<ReportSection> subSections = getRecordReport(dtoDataRecord);
                        foreach (ReportSection subSection in subSections)
                        {
                            dllSection.AddText(subSection.Text, false);
                            if (subSection.WaveData != null)
                            {
                                if (dllSection.WaveData == null)
                                {
                                    dllSection.WaveData = new List<IWaveData>();
                                }
                                foreach (IWaveData item in subSection.WaveData)
                                {
                                    dllSection.WaveData.Add(item);
                                }
                            }
                        }
                    }
                }
            }

            return dllSection;
        }
        private ReportSection eventListSection(List<DtoDataRecord> records)
        {
            ReportSection dllSection = new ReportSection("Event List");

            foreach (DtoDataRecord dto in records)
            {
                dllSection.AddText(dto.DataRecord.Header.LocalDateTime.ToString(), false);
                dllSection.AddText(" - ", false);
                dllSection.AddText(dto.DisplayName, true);
            }

            return dllSection;
        }

        List<ReportSection> getRecordReport(DtoDataRecord dto)
        {
            List<ReportSection> sections = new List<ReportSection>();

            // Record detail reports use a single column, so AddReportSubsections always writes to
            // column 1.
            int colCount = 1;

            // Create Subsection
            ReportSection dllSection = new ReportSection(
                String.Format("{0} Record --- {1} {2}",
                dto.DisplayName, dto.Header.LocalDateTime.ToShortDateString(), dto.Header.LocalDateTime.ToLongTimeString()),
                colCount, EventDetailsPrefix);

            sections.Add(dllSection);

            // Create DllSummarySection Other Subsections
            ReportSection subSection;

            // Reading index 0 means the record needs at least one display attribute. The first
            // subsection is named after that attribute's section.
            subSection = dllSection.AddSubsection(dto.DisplayAttributes[0].Section, colCount);
            // The current subsection is passed through, so linked-record attributes keep adding to
            // it while their section name matches.
            subSection = AddReportSubsections(dllSection, subSection, dto.DisplayAttributes, colCount);

            if (dto.LinkDataRecord != null)
            {
                subSection = AddReportSubsections(dllSection, subSection, dto.LinkDataRecord.DisplayAttributes, colCount);
            }

            // Waveform data comes from the record itself when it carries waves, otherwise from its
            // linked record. At most one waveform source is attached.
            if (dto.DataRecord is IWaveData)
            {
                dllSection.WaveData = new List<IWaveData>();
                dllSection.WaveData.Add(dto.DataRecord as IWaveData);
            }
            else if (dto.LinkDataRecord != null && dto.LinkDataRecord.DataRecord is IWaveData)
            {
                dllSection.WaveData = new List<IWaveData>();
                dllSection.WaveData.Add(dto.LinkDataRecord.DataRecord as IWaveData);
            }

            return sections;
        }

        private ReportSection AddReportSubsections(ReportSection section, ReportSection currSubSection,
          List<DisplayAttribute> attributes, int colCount)
        {
            // Columns fill cyclically from 1 to colCount. When the section name changes, the
            // remaining columns are padded with NewLine so rows stay aligned. Example with
            // colCount 2: A(S1) goes to col 1 and B(S1) to col 2. C(S2) pads cols 1 and 2, starts
            // S2, and is written in col 1.
            int col = 1;

            foreach (DisplayAttribute attr in attributes)
            {
                // Attributes whose label and value are both empty are skipped, but the column
                // still advances at the end of the loop.
                if (!String.IsNullOrEmpty(attr.DislplayLabel) || !String.IsNullOrEmpty(attr.DislplayValue))
                {
                    if (currSubSection.Header != attr.Section)
                    {
                        while (col <= colCount)
                        {
                            currSubSection.NewLine(col++);
                        }
                        col = 1;
                        currSubSection = section.AddSubsection(attr.Section, colCount);
                    }
                    currSubSection.AddText(EventDetailsPrefix + attr.DislplayLabel, col, false);
                    // The ": " separator appears only when there is a label, so a value-only
                    // attribute prints as the indent plus the value.
                    if (!String.IsNullOrEmpty(attr.DislplayLabel))
                    {
                        currSubSection.AddText(": ", col, false);
                    }
                    currSubSection.AddText(attr.DislplayValue, col, true);
                }
                col = (col < colCount) ? col + 1 : 1;
            }

            // Pads the final row so every column has the same line count. The open subsection is
            // returned so the next call can continue in it.
            while (col <= colCount)
            {
                currSubSection.NewLine(col++);
            }

            return currSubSection;
        }

        private ReportSection eventCountSummarySection(SortedDictionary<string, int> recordTypes)
        {
            // A two-column section. Entries go to columns 1 and 2 in turn, in the dictionary's
            // sorted key order.
            ReportSection summarySection = new ReportSection("Event Count Summary", 2);

            int totalCount = 0;
            int colCount = 1;
            foreach (string key in recordTypes.Keys)
            {
                summarySection.AddText(key, colCount, false);
                summarySection.AddText(": ", colCount, false);
                summarySection.AddText(recordTypes[key].ToString(), colCount, true);
                colCount = (colCount == 1) ? 2 : 1;

                // Sums every type's count, e.g. {ECG:3, Shock:2} gives a total of 5.
                totalCount += recordTypes[key];
            }

            // Prepend miscellaneous lines
            summarySection.PrependText("", 1, true);
            // Column 1 gets the total and a blank line; column 2 gets two blank lines, giving both
            // columns the same number of extra lines ahead of the counts.
            summarySection.PrependText(String.Format("Total Record Count: {0}", totalCount), 1, true);
            summarySection.PrependText("", 2, true);
            summarySection.PrependText("", 2, true);

            return summarySection;
        }

        /// <summary>
        /// Loads the events of any case whose list is empty and stores them back on the CaseDto.
        /// The case list section built later depends on this, so it must run first, as
        /// GetReportContents does. The result is empty when there are no cases, and the counts
        /// are accumulated by FormattedDataModel across cases.
        /// </summary>
        private SortedDictionary<string, int> sortRecordTypes(List<CaseDto> cases)
        {
            // Starts as null so the first SortRecordTypes call receives no dictionary; each later
            // call gets the result of the one before.
            SortedDictionary<string, int> recordCounts = null;
            foreach (CaseDto dto in cases)
            {
                if (dto.DataRecordsList.Count == 0)
                {
                    dto.DataRecordsList = ModelHelper.FormattedDataModel.GetCaseEvents(dto.CaseListId);
                }
                recordCounts = ModelHelper.FormattedDataModel.SortRecordTypes(recordCounts, dto.DataRecordsList);
            }
            return recordCounts ?? new SortedDictionary<string, int>();
        }

        private SortedDictionary<string, int> sortRecordTypes(List<DtoDataRecord> records)
        {
            // Counts records by DisplayName, e.g. ["ECG","Shock","ECG"] gives {ECG:2, Shock:1}. An
            // empty list gives an empty dictionary.
            SortedDictionary<string, int> recordCounts = new SortedDictionary<string, int>();
            foreach (DtoDataRecord dto in records)
            {
                if (recordCounts.ContainsKey(dto.DisplayName))
                {
                    recordCounts[dto.DisplayName] = recordCounts[dto.DisplayName] + 1;
                }
                else
                {
                    recordCounts.Add(dto.DisplayName, 1);
                }
            }
            return recordCounts;
        }

        public void ShowPlayback()
        {
            ModelHelper.PlaybackModel.ShowPlayback();
        }
        public void DisplayRawData(bool display)
        {
            ModelHelper.FormattedDataModel.DisplayRawData(display);
        }
        public void RefreshDisplay()
        {
            ModelHelper.FormattedDataModel.RefreshDisplay();
        }
        public void BigEndianFiles(bool bigEndian)
        {
            // Sets a static flag on ConversionUtil, so it affects every later conversion in the
            // process, not only this model.
            ConversionUtil.BigEndian = bigEndian;
        }
        public void RefreshDateTimeDisplays()
        {
            // Performs the same full display refresh as RefreshDisplay.
            ModelHelper.FormattedDataModel.RefreshDisplay();
        }
        public void QuickSearch(string searchText)
        {
            ModelHelper.FormattedDataModel.QuickSearch(searchText);
        }

        public void SetProperty(string propName, string propValue)
        {
            ModelHelper.SetProperty(propName, propValue);
        }
        public string GetProperty(string propName, string defaultValue)
        {
            string val = ModelHelper.GetProperty(propName);
            // Only a missing (null) property yields the default; a stored empty string is returned
            // as is.
            return (val == null) ? defaultValue : val;
        }

        public void InstallRalberenRootCertificate()
        {
            ModelHelper.InstallRalberenRootCertificate();
        }
        public void InstallAltovaXml()
        {
            ModelHelper.InstallAltova();
        }


        public void CloseApplication()
        {
            // Does nothing when no listener has subscribed through SubscribeApplicationClose.
            if (applicationCloseEvent != null)
            {
                applicationCloseEvent();
            }
        }

    }
}
