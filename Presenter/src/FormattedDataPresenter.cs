/*
 * Connects a data model to a tree-and-panel view for device log files, 12-lead reports and case
 * lists. The constructor wires each model notification and view gesture to a private handler, and
 * registers one filter per tab that decides which tree nodes that tab shows. Model handlers
 * rebuild the trees after a file, a connection or a refresh, and they report the results of saves.
 * View handlers first store the current selection in model.TreeSelection, then fill the XML,
 * binary, clinical, waveform and comparison panels from the selected record. Case event nodes are
 * added lazily, and each CaseDto's Populated flag records whether they exist. The print handlers
 * turn the selected record into ReportSection lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Diagnostics;
using System.Linq;

using DataTransfer;
using Domain;

namespace Presenter
{
    /// <summary>
    /// handles the display of data in a type of TDR File
    /// </summary>
    public class FormattedDataPresenter
    {
        // strings for tab/tree prefixes
        public const string TreePrefixCaseList = "CaseList";
        /// <summary>
        /// The tree filters compare the strings they are offered against these prefixes with == or
        /// StartsWith, and ModelOpenXmlFileHandler tests the selected node key the same way.
        /// Changing a value therefore changes which root nodes every tab accepts.
        /// </summary>
        public const string TreePrefixCase = "Case";
        public const string TreePrefixDataRecordList = "DataRecords";
        public const string TreePrefixDataRecord = "DataRecord";
        public const string TreePrefixPartitonFolder = "PartFolder";
        public const string TreePrefix12LeadReportList = "12LeadReports";
        public const string TreePrefix12LeadReport = "R12Lead";
        // used to create placeholder tree nodes
        public const string TreeNodeNamePlaceholder = "Placeholder";

        /// <summary>
        /// Titles and prompt text for the export and comparison dialogs that the view handlers
        /// below open.
        /// </summary>
        public const string ExportCsvFileDialogTitle = "Export Data to CSV";
        public const string ExportAedAdvisoryDialogTitle = "Export AED Advisory Records";
        public const string SaveCompareReportDialogText = "Do you want to save a comparision report?";
        /// <summary>
        /// Separator line printed above and below the heading of each block written to the Compare
        /// Results pane by displayComparisonResults.
        /// </summary>
        private const string VerticalLine = "---------------------------------------------------------------------------------------";

        /// <summary>
        /// Both references are set once in the constructor. Every handler works through them, and
        /// model.TreeSelection holds what the user last selected, which several display helpers
        /// read.
        /// </summary>
        private IFormattedDataModel model;
        private IFormattedDataViewAdapter view;

        #region Constructors
        /// <summary>
        /// All registration happens here, so the presenter responds as soon as it is built. Each
        /// handler then runs whenever the model or view raises the matching notification.
        /// </summary>
        public FormattedDataPresenter(IFormattedDataModel model, IFormattedDataViewAdapter view)
        {
            this.model = model;
            this.view = view;

            // View gestures map one to one onto handlers below: tree selections and expansion,
            // waveform detail requests, printing and previews, exports, and the TDP comparison.
            view.SubscribeCaseListSelect(ViewCaseListSelectHandler);
            view.SubscribeDataRecordListSelect(ViewDataRecordListSelectHandler);
            view.SubscribeCaseSelect(ViewCaseSelectHandler);
            view.SubscribeEventSelect(ViewEventSelectHandler);
            view.SubscribeDataRecordSelect(ViewDataRecordSelectHandler);
            view.SubscribePartitionFolderSelect(ViewDataPartitionFolderHandler);
            view.SubscribeXmlTagSelect(ViewXmlTagSelectHandler);
            view.SubscribeTdrSelect(ViewTdrSelectHandler);
            view.SubscribeCaseExpand(ViewCaseExpandHandler);
            view.SubscribeShowWaveDetails(ViewShowWaveDetailsHandler);
            view.SubscribeChangeWaveDetails(ViewChangeWaveDetailsHandler);
            view.SubscribePrintRecord(ViewPrintRecordHandler);
            view.SubscribePrintRecordPreview(ViewPrintRecordPreviewHandler);
            view.SubscribePrint12Lead(ViewPrint12LeadHandler);
            view.SubscribePrint12LeadPreview(ViewPrint12LeadPreviewHandler);
            view.SubscribeExportGraphToCsv(ViewExportGraphToCsvHandler);
            view.SubscribeExportAedAdvisory(ViewExportAedAdvisoryHandler);
            view.SubscribeCompareToTdp(ViewCompareToTdpHandler);

            // set the filters for each tab/tree
            view.SetTreeFilter("tabPageEvents", ViewEventTreeFilter);
            // The first argument names a tab page. Each filter receives the depth of a candidate
            // node and the object behind it, and returns whether that tab's tree shows the node.
            view.SetTreeFilter("tabPageTrend", ViewTrendTreeFilter);
            view.SetTreeFilter("tabPageWaveform", ViewWaveformTreeFilter);
            view.SetTreeFilter("tabPageContinuous", ViewContinuousTreeFilter);
            view.SetTreeFilter("tabPageSystem", ViewSystemTreeFilter);
            view.SetTreeFilter("tabPageTrace", ViewTraceTreeFilter);
            view.SetTreeFilter("tabPageMaintenance", ViewMaintenanceTreeFilter);
            view.SetTreeFilter("tabPagePartition", ViewPartitionTreeFilter);
            view.SetTreeFilter("tabPageErrors", ViewErrorsTreeFilter);

            // Model notifications. The Open and Add events rebuild or extend the trees. The Start
            // events set the wait cursor and status text. The Save events reset both and confirm
            // the written file.
            model.SubscribeOpenXmlFile(ModelOpenXmlFileHandler);
            model.SubscribeAddXmlCases(ModelAddXmlCasesHandler);
            model.SubscribeOpenXmlDataRecord(ModelOpenXmlDataRecordHandler);
            model.SubscribeAddXmlDataRecords(ModelAddXmlDataRecordsHandler);
            model.SubscribeOpenXml12LeadReport(ModelOpenXml12LeadReportHandler);
            model.SubscribeOpen12LeadConnection(ModelOpen12LeadConnectionHandler);
            model.SubscribeAddXml12LeadReport(ModelAddXml12LeadReportHandler);
            model.SubscribeOpenTdrFile(ModelOpenTdrFileHandler);
            model.SubscribeOpenTdrDataRecord(ModelOpenTdrDataRecordHandler);
            model.SubscribeTdpComparison(ModelTdpComparisonHandler);
            model.SubscribeStartFileOpen(ModelStartFileOpenHandler);
            model.SubscribeStartDataXmit(ModelStartDataXmitHandler);
            model.SubscribeSaveAsBinary(ModelSaveAsBinaryHandler);
            model.SubscribeSaveAedAdvisoryFile(ModelSaveAedAdvisoryFileHandler);
            model.SubscribeSaveXmlFile(ModelSaveXmlFileHandler);
            model.SubscribeSaveTdrFile(ModelSaveTdrFileHandler);
            model.SubscribeSaveCsvFile(ModelSaveCsvFileHandler);
            model.SubscribeStartFileSave(ModelStartFileSaveHandler);
            model.SubscribeDisplayRawData(ModelDisplayRawDataHandler);
            model.SubscribeDisplayTreatmentSummary(ModelDisplayTreatmentSummaryHandler);
            model.SubscribeRefreshDisplay(ModelRefreshDisplayHandler);
            model.SubscribeReadRecord(ModelReadRecordHandler);
            model.SubscribeDisplayErrorEvent(ModelDisplayErrorHandler);
            model.SubscribeQuickSearchEvent(ModelQuickSearchHandler);

            // The graph starts hidden. displayWaveformData shows it only when a selected record
            // has wave data.
            view.HideWaveformGraph();
        }
        #endregion Constructors

        #region Model event handlers

        /// <summary>
        /// display an XML File
        /// </summary>
        /// <param name="obj"></param>
        private void ModelOpenXmlFileHandler(object obj)
        {
            // obj carries the parsed cases. The as cast gives null for any other type, and
            // ViewCaseList then adds no cases.
            List<CaseDto> caseList = obj as List<CaseDto>;

            // The version label is the model's major version rendered as plain text.
            view.TdrVersion = String.Format("{0}", model.MajorVersion);
            List<DtoDataRecord> eventList = model.GetRecordList();
            // An empty record list falls back to the fixed default date built here. Otherwise the
            // first record's time dates the root, local or UTC according to
            // TdrProperties.UseLocalTime.
            DateTime rootDateTime = eventList.Count() == 0 ? new DateTime(1970, 1, 1) :
                TdrProperties.UseLocalTime ? eventList[0].Header.LocalDateTime :
                eventList[0].Header.UtcDateTime;
            // Clearing comes before any root is set, so the new nodes are not mixed with the nodes
            // of the previous file.
            view.ClearDisplay(true);
            view.SetCaseListRoot(model.DeviceConfiguration);
            view.SetDataRecordRoot(rootDateTime);
            // Stand-alone records are added before the cases. ViewDataRecords shows an 'Empty Log'
            // dialog instead when the list has no entries.
            ViewDataRecords(eventList);
            ViewCaseList(caseList);
            // The binary row selected before the reload is read now, so that displaySelectedData
            // can reselect the row with the same title.
            BinaryDescriptor bin = view.GetSelectedTdr();
            TreeSelectionDto treeSelect = model.TreeSelection;
            // If the last selection was a node whose key starts with the case list prefix, the
            // device configuration record is displayed. Otherwise the record-type count summary is
            // displayed.
            if (treeSelect.EventNodeKey != null && treeSelect.EventNodeKey.StartsWith(FormattedDataPresenter.TreePrefixCaseList))
            {
                displaySelectedData(bin, model.DeviceConfiguration);
            }
            else
            {
                displayRecordTypes();
            }
            // The file header, status text and cursor are reset last. This matches the CursorWait
            // call made in ModelStartFileOpenHandler.
            view.DisplayFileHeader(model.FileDescriptor);

            view.MainStatus = "";
            view.CursorDefault();
        }

        /// <summary>
        /// Add new cases to ECG File
        /// </summary>
        /// <param name="obj"></param>
        private void ModelAddXmlCasesHandler(object obj)
        {
            // obj holds the cases the model has just added to the file already on display.
            List<CaseDto> caseList = obj as List<CaseDto>;

            view.TdrVersion = String.Format("{0}", model.MajorVersion);
            // add any new stand-alone records
            foreach (CaseDto caseData in caseList)
            {
                // Only cases that are not yet populated contribute their records to the data
                // record tree. ViewCaseList also skips populated cases, so sending a case a second
                // time adds no duplicate nodes.
                if (!caseData.Populated)
                {
                    ViewDataRecords(caseData.DataRecordsList);
                }
            }
            ViewCaseList(caseList);
            view.MainStatus = "";
            view.CursorDefault();
        }

        /// <summary>
        /// display 12lead file
        /// </summary>
        /// <param name="obj"></param>
        private void ModelOpenXml12LeadReportHandler(object obj)
        {
            List<Report12LeadDto> reportList = obj as List<Report12LeadDto>;

            // 12-lead files carry no TDR version, so the label is cleared.
            view.TdrVersion = "";
            List<DtoDataRecord> recordList = model.GetRecordList();
            // The first record dates both roots and is read with no empty-list default, so
            // recordList[0] has to exist.
            DateTime rootDateTime = TdrProperties.UseLocalTime ?
                recordList[0].Header.LocalDateTime :
                recordList[0].Header.UtcDateTime;
            view.ClearDisplay(true);
            // The report tree and the data record tree both receive roots before any of their
            // nodes are added.
            view.Set12LeadReportRoot(rootDateTime);
            view.SetDataRecordRoot(rootDateTime);
            ViewDataRecords(recordList);
            View12LeadReportList(reportList);
            view.MainStatus = "";
            view.CursorDefault();
        }

        /// <summary>
        /// display 12lead file
        /// </summary>
        private void ModelOpen12LeadConnectionHandler()
        {
            // A live 12-lead connection starts with no records. Both roots are dated with the
            // current time, the XML pane is emptied, and reports are then added one at a time
            // through ModelAddXml12LeadReportHandler.
            view.TdrVersion = "";
            view.ClearDisplay(true);
            view.Set12LeadReportRoot(DateTime.Now);
            view.SetDataRecordRoot(DateTime.Now);
            view.DisplayXml(null);
            view.SelectRootNode();
            view.MainStatus = "";
            view.CursorDefault();
        }

        private void ModelAddXml12LeadReportHandler(object obj)
        {
            // obj is a single report, not a list.
            Report12LeadDto reportDto = obj as Report12LeadDto;

            Add12LeadReport(reportDto);
            // Selecting the last child node after the append moves the selection to the report
            // that was just added.
            view.SelectLastChildNode();
        }

        /// <summary>
        /// display data from load of a file (.XML,.TDR,.BIN,.DAT) that contained a single record
        /// </summary>
        /// <param name="obj"></param>
        private void ModelOpenXmlDataRecordHandler(object obj)
        {
            // Single-record files fill only the data record tree. No case list root is set.
            view.ClearDisplay(true);
            List<DtoDataRecord> dataRecordList = obj as List<DtoDataRecord>;
            // The root date comes from the first record, so the list has to hold at least one
            // record.
            DateTime rootDateTime = TdrProperties.UseLocalTime ?
                dataRecordList[0].Header.LocalDateTime :
                dataRecordList[0].Header.UtcDateTime;
            view.SetDataRecordRoot(rootDateTime);
            ViewDataRecords(dataRecordList);
            view.MainStatus = "";
            view.CursorDefault();
        }

        private void ModelAddXmlDataRecordsHandler(object obj)
        {
        }

        /// <summary>
        /// display a TDR File
        /// </summary>
        /// <param name="obj"></param>
        private void ModelOpenTdrFileHandler(object obj)
        {
            List<CaseDto> caseList = obj as List<CaseDto>;

            // Follows the same sequence as ModelOpenXmlFileHandler. Here the root date is read
            // from the first record with no empty-list default.
            view.TdrVersion = String.Format("{0}", model.MajorVersion);
            List<DtoDataRecord> eventList = model.GetRecordList();
            DateTime rootDateTime = TdrProperties.UseLocalTime ? eventList[0].Header.LocalDateTime :
                eventList[0].Header.UtcDateTime;
            view.ClearDisplay(true);
            view.SetCaseListRoot(model.DeviceConfiguration);
            view.SetDataRecordRoot(rootDateTime);
            ViewDataRecords(eventList);
            ViewCaseList(caseList);
            // The previous binary row is captured before the display is rebuilt, so the same title
            // can be reselected afterwards.
            BinaryDescriptor bin = view.GetSelectedTdr();
            TreeSelectionDto treeSelect = model.TreeSelection;
            if (treeSelect.EventNodeKey != null && treeSelect.EventNodeKey.StartsWith(FormattedDataPresenter.TreePrefixCaseList))
            {
                displaySelectedData(bin, model.DeviceConfiguration);
            }
            else
            {
                displayRecordTypes();
            }
            view.DisplayFileHeader(model.FileDescriptor);
            view.MainStatus = "";
            view.CursorDefault();
        }

        /// <summary>
        /// display a TDR file that contained a single record
        /// </summary>
        /// <param name="obj"></param>
        private void ModelOpenTdrDataRecordHandler(object obj)
        {
            // ModelRefreshDisplayHandler also calls this handler directly in TdrOnly mode, so it
            // rebuilds the whole single-record display from obj alone.
            view.TdrVersion = String.Format("{0}", model.MajorVersion);
            view.ClearDisplay(true);
            List<DtoDataRecord> dataRecordList = obj as List<DtoDataRecord>;
            DateTime rootDateTime = TdrProperties.UseLocalTime ? dataRecordList[0].Header.LocalDateTime :
                dataRecordList[0].Header.UtcDateTime;
            view.SetDataRecordRoot(rootDateTime);
            // obj is cast a second time here. It is the same list read above.
            ViewDataRecords(obj as List<DtoDataRecord>);
            view.DisplayFileHeader(model.FileDescriptor);
            view.MainStatus = "";
            view.CursorDefault();
        }

        private void ModelTdpComparisonHandler(object obj)
        {
            // The direct cast throws InvalidCastException if obj is not an ObjectComparison,
            // unlike the as casts used elsewhere.
            var compare = (ObjectComparison)obj;
            // Tree colours are set first and the Compare Results pane is refilled for the selected
            // record. The summary dialog comes last.
            setComparisonColors();
            displayComparisonResults(model.SelectedDataRecord);
            var highlight = false;
            var msg = new StringBuilder();
            // The three outcomes exclude each other and are tested from strongest to weakest: all
            // fields equal, only required fields equal, or required fields differ. For example,
            // RequiredEqual true, AllEqual false and MissingChildCount 2 give the optional-fields
            // text, the highlight hint and the two-missing-records sentence.
            if (compare.AllEqual)
            {
                msg.Append("Comparison complete; selected record(s) are equal to the TDP file data. ");
            }
            else if (compare.RequiredEqual)
            {
                msg.Append("Comparison complete; all required fields are equal to the TDP file data. ");
                msg.Append("Some or all optional fields are NOT equal. ");
                highlight = true;
            }
            else
            {
                msg.Append("Comparison complete; selected record(s) are NOT equal to the TDP file data. ");
                highlight = true;
            }
            // The pointer to the Compare Results tab is added only when some fields differ.
            if (highlight) msg.Append("View the comparison details in the Compare Results tab for each highlighted record. ");
            if (compare.MissingChildCount > 0)
            {
                msg.AppendFormat("{0} record(s) are missing from the current file. ", compare.MissingChildCount);
                msg.Append("View the Compare Results tab of the case to see a list of the missing records. ");
            }
            // Missing and extra counts are reported independently, so one message can contain both
            // sentences.
            if (compare.ExtraChildCount > 0)
            {
                msg.AppendFormat("{0} extra record(s) were found in the current file. ", compare.ExtraChildCount);
                msg.Append("View the Compare Results tab of the case to see a list of the extra records, ");
                msg.Append("which are also highlighted in the case tree. ");
            }
            view.DisplayInfoDialog(msg.ToString(), "TDP Comparison Results");
        }

        private void setComparisonColors()
        {
            // The node type of the current selection sets how much of the tree is recoloured. An
            // R12LeadList selection recolours nothing.
            switch (model.TreeSelection.NodeType)
            {
                // For the whole case list, the system counters and FRAM records are coloured,
                // along with every case and each event the model returns for that case's list ID.
                case TreeSelectionDto.NodeTypeEnum.CaseList:
                    setDataRecordComparisonColor(model.SystemCounters);
                    setDataRecordComparisonColor(model.FRAM);
                    var cases = model.GetCaseList();
                    foreach (var caseDto in cases)
                    {
                        setDataRecordComparisonColor(caseDto);
                        var events = model.GetCaseEvents(caseDto.CaseListId);
                        foreach (var eventDto in events)
                        {
                            setDataRecordComparisonColor(eventDto);
                        }
                    }
                    break;

                // A single case colours itself and its own events only.
                case TreeSelectionDto.NodeTypeEnum.Case:
                    setDataRecordComparisonColor(model.TreeSelection.CaseDto);
                    var eventList = model.GetCaseEvents(model.TreeSelection.CaseDto.CaseListId);
                    foreach (var eventDto in eventList)
                    {
                        setDataRecordComparisonColor(eventDto);
                    }
                    break;

                case TreeSelectionDto.NodeTypeEnum.Event:
                    setDataRecordComparisonColor(model.SelectedDataRecord);
                    break;

                // Records are fetched for the current tab's name, so only the records that tab
                // lists are recoloured.
                case TreeSelectionDto.NodeTypeEnum.DataRecordList:
                    var records = model.GetRecordList(model.TreeSelection.CurrentTabName);
                    foreach (var dataDto in records)
                    {
                        setDataRecordComparisonColor(dataDto);
                    }
                    break;

                // A 12-lead report colours its three parts. The record overload ignores null
                // parts, so missing ones are skipped.
                case TreeSelectionDto.NodeTypeEnum.R12Lead:
                    setDataRecordComparisonColor(model.TreeSelection.Report12LeadDto.NewCaseDto);
                    setDataRecordComparisonColor(model.TreeSelection.Report12LeadDto.PatientDataDto);
                    setDataRecordComparisonColor(model.TreeSelection.Report12LeadDto.Ecg12LeadDto);
                    break;

                case TreeSelectionDto.NodeTypeEnum.R12LeadList:
                    break;
            }
        }

        /// <summary>
        /// Colour priority for a case, where the first match wins. Any field mismatch, required or
        /// optional, gives the high error colour. Otherwise, missing children give the low error
        /// colour, extra children the high warning colour, a non-blank comment the message colour,
        /// and anything else the normal colour.
        /// </summary>
        private void setDataRecordComparisonColor(CaseDto dto)
        {
            if (!dto.Case.Comparison.RequiredEqual)
            {
                view.SetHighErrorColor(dto);
            }
            else if (!dto.Case.Comparison.AllEqual)
            {
                view.SetHighErrorColor(dto);
            }
            else if (dto.Case.Comparison.MissingChildCount > 0)
            {
                view.SetLowErrorColor(dto);
            }
            else if (dto.Case.Comparison.ExtraChildCount > 0)
            {
                view.SetHighWarningColor(dto);
            }
            else if (!string.IsNullOrWhiteSpace(dto.Case.Comparison.Comment))
            {
                view.SetMessageColor(dto);
            }
            else
            {
                view.SetNormalColor(dto);
            }
        }

        private void setDataRecordComparisonColor(DtoDataRecord dto)
        {
            // A null dto is ignored, which covers the absent parts of a 12-lead report.
            if(dto != null)
            { 
                // A record with no Comparison has no results and is drawn in the normal colour.
                if (dto.DataRecord.Comparison != null)
                {
                    // The first two tests exclude IsExtra records. An extra record therefore
                    // always gets the high warning colour, even when its fields differ. For other
                    // records, a required mismatch gives high error, an optional mismatch gives
                    // low error, and a non-blank comment gives the message colour.
                    if (!dto.DataRecord.Comparison.RequiredEqual && !dto.DataRecord.Comparison.IsExtra)
                    {
                        view.SetHighErrorColor(dto);
                    }
                    else if (!dto.DataRecord.Comparison.AllEqual && !dto.DataRecord.Comparison.IsExtra)
                    {
                        view.SetLowErrorColor(dto);
                    }
                    else if (dto.DataRecord.Comparison.IsExtra)
                    {
                        view.SetHighWarningColor(dto);
                    }
                    else if (!string.IsNullOrWhiteSpace(dto.DataRecord.Comparison.Comment))
                    {
                        view.SetMessageColor(dto);
                    }
                    else
                    {
                        view.SetNormalColor(dto);
                    }
                }
                else
                {
                    view.SetNormalColor(dto);
                }
            }
        }

        /// <summary>
        /// display a start of file open
        /// </summary>
        /// <param name="obj"></param>
        private void ModelStartFileOpenHandler(object obj)
        {
            // This pairs with the CursorDefault call at the end of each open handler.
            view.CursorWait();
            view.MainStatus = string.Format("Opening file {0}...", obj as string);
        }

        /// <summary>
        /// display a start of data transmission
        /// </summary>
        /// <param name="obj"></param>
        private void ModelStartDataXmitHandler(object obj)
        {
            // obj is a string array. Index 0 names the source device and index 1 the data being
            // retrieved, so it needs at least two entries.
            string[] dataTypes = obj as string[];
            view.CursorWait();
            view.CurrentFile = "Source Device: " + dataTypes[0];
            view.MainStatus = string.Format("Retrieving data for {0}...", dataTypes[1]);
        }

        private void ModelStartFileSaveHandler(object obj)
        {
            // This pairs with the CursorDefault call in the save-complete handlers below.
            view.CursorWait();
            view.MainStatus = string.Format("Saving file {0}...", obj as string);
        }

        private void ModelSaveAsBinaryHandler(object obj)
        {
            // Every save-complete handler resets the status and cursor before showing its
            // confirmation dialog, so the wait cursor is already gone while the dialog is open.
            view.MainStatus = "";
            view.CursorDefault();

            string fileName = obj as string;
            view.DisplayInfoDialog(String.Format("Binary file written to {0}", fileName), "Binary File Saved");
        }

        /// <summary>
        /// create an xml file from the currently open file
        /// </summary>
        /// <param name="obj"></param>
        private void ModelSaveXmlFileHandler(object obj)
        {
            view.MainStatus = "";
            view.CursorDefault();

            // obj is an object array holding the written file name and a boxed bool that tells
            // whether audio files were saved. When the bool is false, the audio sentence is empty
            // and the message ends after the file name.
            object[] returnData = obj as object[];
            string fileName = returnData[0] as string;
            bool audioSaved = (bool)returnData[1];
            String audioStatus = audioSaved ? "Related audio files were saved to the same folder." : "";
            view.DisplayInfoDialog(String.Format("XML file written to {0}. {1}", fileName, audioStatus), "XML File Saved");
        }


        private void ModelSaveTdrFileHandler(object obj)
        {
            view.MainStatus = "";
            view.CursorDefault();

            string fileName = obj as string;
            view.DisplayInfoDialog(String.Format("TDR file written to {0}", fileName), "TDR File Saved");
        }

        private void ModelSaveCsvFileHandler(object obj)
        {
            view.MainStatus = "";
            view.CursorDefault();

            string fileName = obj as string;
            view.DisplayInfoDialog(String.Format("Data exported to CSV file {0}", fileName), "CSV Export Complete");
        }

        private void ModelSaveAedAdvisoryFileHandler(object obj)
        {
            view.MainStatus = "";
            view.CursorDefault();

            string fileName = obj as string;
            // One export produces three files. The message lists their extensions beside the
            // chosen .ad2 path.
            view.DisplayInfoDialog(String.Format("AED Advisory exported to {0} (.ecg, .esb, .ad2)",
                fileName), "AED Advisory Export Complete");
        }

        /// <summary>
        /// display or don't display the raw data panel
        /// </summary>
        /// <param name="obj"></param>
        private void ModelDisplayRawDataHandler(object obj)
        {
            // obj has to be a boxed bool. Unboxing anything else throws.
            view.DisplayRawDataPanel = (bool)obj;
        }

        private void ModelDisplayTreatmentSummaryHandler(object obj)
        {
        }

        private void ModelRefreshDisplayHandler(object obj)
        {
            // In TdrOnly mode obj is the record list and the single-record view is rebuilt. In the
            // other modes obj is the case list.
            if (TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrOnly)
            {
                // redraw any open raw data panels
                ModelOpenTdrDataRecordHandler(obj);
            }
            else
            {
                // collapse all cases
                var caseList = obj as List<CaseDto>;
                // ViewCaseList adds only cases whose Populated flag is false. Clearing the flag is
                // what makes the redraw add every case again together with its events.
                foreach (var caseData in caseList)
                {
                    caseData.Populated = false;
                }
                // redraw everything
                ModelOpenTdrFileHandler(caseList);
            }
        }
        
        private void ModelReadRecordHandler(object obj)
        {
        }

        private void ModelDisplayErrorHandler(object obj)
        {
            // obj is a two-entry string array: the message first, the dialog title second.
            string[] msgTitle = obj as string[];
            view.DisplayErrorDialog(msgTitle[0], msgTitle[1]);
        }

        private void ModelQuickSearchHandler(object obj)
        {
            // if searching on serial, make sure the tree is fully populated - this is slow
            if (obj != null && TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrAndEcg)
            {
                // Each case not yet populated gets its event nodes now, so the view's search can
                // reach events inside collapsed cases. A null search text, or any other processing
                // mode, skips this step.
                var caseList = model.GetCaseList();
                foreach (var caseDto in caseList)
                {
                    // The case list ID comes from the case's NewCase header, the same key that
                    // expandCase uses.
                    var eventList = model.GetCaseEvents(caseDto.NewCaseDto.NewCase.Header.CaseListId);
                    if(!caseDto.Populated)
                        populateCaseTree(caseDto, eventList);
                }
            }
            // pass the search text to the gui
            view.QuickSearch(obj as string);
        }

        private void populateCaseTree(CaseDto caseData, List<DtoDataRecord> eventList)
        {
            // Event nodes are added only when the view holds none for this case, so a case whose
            // nodes already exist gets no duplicates. Performance timers wrap the whole case and
            // each added node.
            if (view.GetEventCount(caseData) == 0)
            {
                Performance.StartNow("FormattedDataPresenter.populateCaseTree for " + caseData.UniqueCaseId);
                foreach (DtoDataRecord dataRecord in eventList)
                {
                    DateTime eventDateTime = TdrProperties.UseLocalTime ?
                        dataRecord.DataRecord.Header.LocalDateTime : dataRecord.DataRecord.Header.UtcDateTime;
                    Performance.Start("FormattedDataPresenter AddEventNode for " + dataRecord.Name);
                    view.AddEventNode(eventDateTime, caseData, dataRecord);
                    Performance.Stop("FormattedDataPresenter AddEventNode for " + dataRecord.Name);
                }
                Performance.StopNow("FormattedDataPresenter.populateCaseTree for " + caseData.UniqueCaseId);
            }
            // The flag is set on both paths, so later callers such as ViewCaseList, expandCase and
            // the quick search skip this case.
            caseData.Populated = true;
        }
        #endregion Model event handlers

        #region View event handlers

        private void ViewDataRecordListSelectHandler(object obj)
        {
            // ClearDisplay(false) is used for selection changes. The file-open handlers pass true.
            view.ClearDisplay(false);
            // The selection is stored before any display call, because displayComparisonResults
            // and setComparisonColors read model.TreeSelection.
            model.TreeSelection = obj as TreeSelectionDto;

            BinaryDescriptor bin = view.GetSelectedTdr();
            // A null record makes displaySelectedData do nothing, so the detail panes stay as
            // cleared above.
            displaySelectedData(bin, null);
            view.HideWaveformGraph();
            displayRecordTypes();
            // Passing null works here because the stored node type is DataRecordList, which
            // displayComparisonResults handles without reading the record.
            displayComparisonResults(null);
        }

        /// <summary>
        /// display the record types and counts when the event list is selected
        /// </summary>
        private void displayRecordTypes()
        {
            // The counts cover the model's full record list, whichever tab is active.
            List<DtoDataRecord> recordList = model.GetRecordList();
            var sortedTypes = model.SortRecordTypes(recordList);
            List<DisplayAttribute> typeDetails = getRecordTypeDisplayAttributes(sortedTypes);
            // The second DataDisplay argument is null here, as it is in the partition display.
            view.DataDisplay(typeDetails, null);
        }

        private static List<DisplayAttribute> getRecordTypeDisplayAttributes(SortedDictionary<string, int> recordTypes)
        {
            // The total is the sum of all per-type counts. For example, {Alarm: 2, Defib: 3} gives
            // a 'Total Record Count' of 5.
            var totalRecords = 0;
            foreach (var recordCount in recordTypes.Values)
            {
                totalRecords += recordCount;
            }

            var orderIndex = 1;
            var typeDetails = new List<DisplayAttribute>();
            typeDetails.Add(new DisplayAttribute("Record Types", orderIndex, "Total Record Count",
                totalRecords.ToString()));
            // Type rows start at order 3 and follow the dictionary's sorted key order, so order 2
            // is never used here. In the example, Alarm gets order 3 and Defib order 4.
            orderIndex = 3;
            foreach (var typeName in recordTypes.Keys)
            {
                typeDetails.Add(new DisplayAttribute("Record Types", orderIndex, typeName,
                    recordTypes[typeName].ToString()));
                orderIndex++;
            }
            return typeDetails;
        }

        private void ViewCaseListSelectHandler(object obj)
        {
            // The selection is stored first. The case list node then shows the device
            // configuration record, with the clinical pane cleared and the graph hidden.
            model.TreeSelection = obj as TreeSelectionDto;

            BinaryDescriptor bin = view.GetSelectedTdr();
            model.GetCaseList();
            view.ClearClinicalCase();
            displaySelectedData(bin, model.DeviceConfiguration);
            view.HideWaveformGraph();
        }


        /// <summary>
        /// display info associated with a selected case list record
        /// Delegate used by presenter
        /// </summary>
        /// <param name="obj"></param>
        private void ViewCaseSelectHandler(object obj)
        {
            // The previous binary row is read before the panes are rebuilt, so displaySelectedData
            // can reselect the same title.
            BinaryDescriptor bin = view.GetSelectedTdr();
            TreeSelectionDto treeSelect = obj as TreeSelectionDto;
            model.TreeSelection = treeSelect;
            // Expanding adds the case's event nodes on first use and returns its events, which
            // feed the record-type counts below.
            List<DtoDataRecord> eventList = expandCase(treeSelect.CaseDto);
            // The case's own XML, original or formatted according to
            // TdrProperties.ShowOriginalXml, replaces the NewCase record's XML in the XML pane.
            var xml = TdrProperties.ShowOriginalXml ? treeSelect.CaseDto.OriginalXml : treeSelect.CaseDto.Xml;
            displaySelectedData(bin, treeSelect.CaseDto.NewCaseDto, xml);


            // check and see if we have some summary data to append
            if (treeSelect.CaseDto.CaseSummaryDto != null)
            { 
                // Only attributes from the 'Case Summary' section are appended after the case's
                // own fields.
                var caseSummaryAttributes = treeSelect.CaseDto.CaseSummaryDto.DisplayAttributes;
                var newTypes = from attr in caseSummaryAttributes
                               where attr.Section == "Case Summary"
                               select attr;
                var typeDetails = new List<DisplayAttribute>(newTypes);
                view.AppendDataDisplay(typeDetails);
            }

            // The record-type counts for this case's events are appended last.
            var sortedTypes = model.SortRecordTypes(eventList);
            List<DisplayAttribute> recordDetails = getRecordTypeDisplayAttributes(sortedTypes);
            view.AppendDataDisplay(recordDetails);
            view.HideWaveformGraph();
        }

        /// <summary>
        /// display data associated with a selected data record (stand-alone or within a case event list)
        /// Delegate used by presenter
        /// </summary>
        /// <param name="obj"></param>
        private void ViewEventSelectHandler(object obj)
        {
            TreeSelectionDto treeSelect = obj as TreeSelectionDto;
            model.TreeSelection = treeSelect;
            // Nothing is displayed unless DataRecordIndex is positive. The selection is stored
            // either way.
            if (treeSelect.DataRecordIndex > 0)
            {
                BinaryDescriptor bin = view.GetSelectedTdr();
                // Events are looked up by the owning case's list ID together with the record
                // index. ViewDataRecordSelectHandler uses the index alone.
                DtoDataRecord dto = model.GetEvent(treeSelect.CaseDto.NewCaseDto.NewCase.Header.CaseListId, treeSelect.DataRecordIndex);
                // Suspending layout groups the panel and graph updates so that they redraw once,
                // at ResumeLayout.
                view.SuspendLayout();
                displaySelectedData(bin, dto);
                displayWaveformData(dto);
                view.ResumeLayout();
            }
        }

        private void ViewDataRecordSelectHandler(object obj)
        {
            TreeSelectionDto treeSelect = obj as TreeSelectionDto;
            model.TreeSelection = treeSelect;
            if (treeSelect.DataRecordIndex > 0)
            {
                BinaryDescriptor bin = view.GetSelectedTdr();
                // Stand-alone records are fetched by index alone. The display steps that follow
                // are the same as for case events.
                DtoDataRecord dto = model.GetDataRecord(treeSelect.DataRecordIndex);
                view.SuspendLayout();
                displaySelectedData(bin, dto);
                displayWaveformData(dto);
                view.ResumeLayout();
            }
        }

        private void ViewDataPartitionFolderHandler(object obj)
        {
            view.ClearDisplay(false);
            // give the name of the partition folder clicked, the tree view displayes your info
            PartitionDescriptor partition = model.FileDescriptor.Partitions[obj as string];
            List<DisplayAttribute> typeDetails = new List<DisplayAttribute>();
            typeDetails.Add(new DisplayAttribute("Partition", 1, "Partition Name", partition.PartitionName));
            typeDetails.Add(new DisplayAttribute("Partition", 3, "Partition Number", partition.PartitionNumber.ToString()));
            // Addresses are shown as eight hex digits, so 4096 becomes 0x00001000. The order
            // numbers are set explicitly and differ from insertion order: Start is 2 and Number is
            // 3.
            typeDetails.Add(new DisplayAttribute("Partition", 2, "Partition Start", String.Format("0x{0:X8}", partition.PartitionStart)));
            typeDetails.Add(new DisplayAttribute("Partition", 4, "Partition End", String.Format("0x{0:X8}", partition.PartitionEnd)));
            typeDetails.Add(new DisplayAttribute("Partition", 6, "First Record Offset", String.Format("0x{0:X8}", partition.FirstRecordOrOffset)));
            typeDetails.Add(new DisplayAttribute("Partition", 5, "Circular Partition", partition.IsCircular ? "Yes" : "No"));
            typeDetails.Add(new DisplayAttribute("Partition", 7, "Partition Corrupt", partition.IsCorrupt ? "Yes" : "No"));
            view.DataDisplay(typeDetails, null);
        }

        /// <summary>
        /// display the waveform for the specified record if it has waveform data
        /// </summary>
        /// <param name="dataRecord"></param>
        private void displayWaveformData(DtoDataRecord dataRecord)
        {
            // Annotations are added to the record's wave data before the graph is drawn, so the
            // graph includes them. Wave details are refreshed only while the details panel is
            // visible.
            if (dataRecord.HasWaveData)
            {
                try
                {
                    getAnnotationEvents(dataRecord);
                    var wave = view.DisplayWaveformGraph(dataRecord);
                    if (view.DataDetailsVisible)
                    {
                        model.DisplayWaveDetails(wave.Id);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while gathering annotations or drawing is reported with its
                    // message, and the graph is then hidden.
                    view.DisplayErrorDialog("Waveforms cannot be displayed: " + ex.Message, "Waveform Display Error");
                    view.HideWaveformGraph();
                }
            }
            else
            {
                view.HideWaveformGraph();
            }
        }

        /// <summary>
        /// find any extra events to display inside of a waveform
        /// </summary>
        /// <param name="dataRecord"></param>
        private void getAnnotationEvents(DtoDataRecord dataRecord)
        {
            // these are the only two annotations we know
            if (dataRecord is SnapshotReportDto)
            {
                // Alarm snapshots receive the related alarm's annotation and defib snapshots the
                // related defib fire event. Each is appended to the snapshot's EventRecords only
                // when the model finds a match. Other snapshot types and non-snapshot records are
                // left unchanged.
                SnapshotReportDto snapshotDto = dataRecord as SnapshotReportDto;
                switch (snapshotDto.SnapshotReport.SnapshotTypeAsEnum)
                {
                    case SnapshotReport.SnapshotTypeEnum.Alarm:
                        var alarmDto = model.GetRelatedAlarm(snapshotDto);
                        if (alarmDto != null)
                        {
                            snapshotDto.WaveDataInterface.EventRecords.Add(alarmDto.AnnotationAlarm);
                        }
                        break;

                    case SnapshotReport.SnapshotTypeEnum.Defib:
                        var defibDto = model.GetRelatedDefib(snapshotDto);
                        if (defibDto != null)
                        {
                            snapshotDto.WaveDataInterface.EventRecords.Add(defibDto.DefibFireEvent);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// find the raw data record that is selected in the tdr (right) panels, and show
        /// the corresponding data in the raw data panel
        /// </summary>
        /// <param name="obj"></param>
        private void ViewXmlTagSelectHandler(object obj)
        {
            // obj is an object array of the XML title, the occurrence and the count. The last two
            // have to be boxed ints.
            string xmlTitle = ((object[])obj)[0] as string;
            int occurance = (int)((object[])obj)[1];
            int count = (int)((object[])obj)[2];
            // The model maps the XML tag title to the matching binary row title. That row is then
            // selected with the same occurrence and count.
            string rawTitle = model.GetTitleForSelectedTag(xmlTitle);
            view.SelectTdrTitle(rawTitle, true, occurance, count);
        }

        /// <summary>
        /// find the raw xml element that should be selected in the xml window, based on rawTitle
        /// </summary>
        /// <param name="obj"></param>
        private void ViewTdrSelectHandler(object obj)
        {
            // This is the reverse of ViewXmlTagSelectHandler. The selected binary row's title is
            // mapped to an XML tag, which is selected at the row's occurrence and count.
            BinaryListDescriptor bin = obj as BinaryListDescriptor;
            string xmlTag = model.GetTagForSelectedTitle(bin.RawTitle);
            view.SelectXmlTag(xmlTag, bin.Occurrance, bin.Count);
        }

        private void ViewCaseExpandHandler(object obj)
        {
            // Expansion from the tree only needs the event nodes added. The returned event list is
            // discarded.
            expandCase(obj as CaseDto);
        }

        /// <summary>
        /// display the file offset and, if waveform data is present, the first sample count
        /// </summary>
        /// <param name="obj"></param>
        private void ViewShowWaveDetailsHandler(object obj)
        {
            // obj has to be a boxed ushort. A boxed int or any other type throws
            // InvalidCastException when unboxed.
            ushort waveformId = (ushort)obj;
            model.DisplayWaveDetails(waveformId);
        }

        /// <summary>
        /// redisplay the waveform with a different channel/start/sweep combination
        /// </summary>
        /// <param name="obj"></param>
        private void ViewChangeWaveDetailsHandler(object obj)
        {
            ushort waveformId = (ushort)obj;
            model.ChangeWaveDetails(waveformId);
        }

        // save both a printed and xml version of the presently selected record
        private void ViewPrintRecordHandler(object obj)
        {
            // obj is a boxed bool. When it is true, the XML section is appended after the record
            // report sections.
            bool printXml = (bool)obj;
            var reports = getRecordReport();
            if (printXml)
            {
                reports.Add(getRecordReportXml());
            }
            view.PrintRecord(reports);
        }

        // show a print preview of both a printed and xml version of the presently selected record
        private void ViewPrintRecordPreviewHandler(object obj)
        {
            // Builds the same sections as ViewPrintRecordHandler, but sends them to the preview.
            bool previewXml = (bool)obj;
            var reports = getRecordReport();
            if (previewXml)
            {
                reports.Add(getRecordReportXml());
            }
            view.PrintRecordPreview(reports);
        }

        // print the currently selected 12 Lead report
        private void ViewPrint12LeadHandler()
        {
            // 12-lead printing has no XML option. The report comes only from get12LeadReport.
            var reports = get12LeadReport();
            view.Print12Lead(reports);
        }

        // show a print preview with the currently selected 12 Lead report
        private void ViewPrint12LeadPreviewHandler()
        {
            var reports = get12LeadReport();
            view.Print12LeadPreview(reports);
        }

        // save a CSV export of the graph for the currently selected record
        private void ViewExportGraphToCsvHandler()
        {
            // For example, a file named f and a record shown as A:B give f-A-B- followed by the
            // record's local time as 14 digits and .csv. Colons are replaced because Windows does
            // not allow them in file names.
            var dto = model.SelectedDataRecord;
            var fileName = string.Format("{0}-{1}-{2}.csv", model.FileNameNoExt, dto.DisplayName.Replace(":", "-"),
                dto.Header.LocalDateTime.ToString("yyyyMMddHHmmss"));
            var saveFileName = view.GetSaveFileSelection(ExportCsvFileDialogTitle, model.LastCsvFolder,
                view.CsvFileFilter, fileName);
            // A null result skips the save. Otherwise the chosen path is stored as LastCsvFolder,
            // which is passed as the starting location of the next CSV dialog.
            if (saveFileName != null)
            {
                model.LastCsvFolder = saveFileName;
                model.SaveCsvGraphFile(saveFileName);
            }
        }

        // save a Aed Advisory export of the currently selected record
        private void ViewExportAedAdvisoryHandler()
        {
            var dto = model.SelectedDataRecord;
            // The default name is the loaded file's name with the .ad2 extension.
            var fileName = string.Format("{0}.ad2", model.FileNameNoExt);
            var saveFileName = view.GetSaveFileSelection(ExportAedAdvisoryDialogTitle, model.LastAedAdvisoryFolder,
                view.AedAdvisoryFilter, fileName);
            // A null selection skips the export. Otherwise the path is stored for the next AED
            // Advisory dialog.
            if (saveFileName != null)
            {
                model.LastAedAdvisoryFolder = saveFileName;
                model.SaveAedAdvisoryFiles(saveFileName);
            }
        }

        // open a TDP file and compare records with the same names aginst the currently loaded file
        private void ViewCompareToTdpHandler()
        {
            // A null file name from the open dialog ends the handler before any prompt appears.
            var tdpFileName = view.GetOpenFileSelection("Open TDP Data File", model.LastTdrFolder,
                view.TdrFileFilter);
            if (tdpFileName != null)
            {
                model.LastTdrFolder = tdpFileName;
                var createReport = view.DisplayYesNoDialog(SaveCompareReportDialogText, "Save Comparison Report File");
                // There are three outcomes. If the report is declined, the comparison runs with a
                // null report name. If it is accepted and a file is picked, the comparison writes
                // that file. If it is accepted but the save dialog returns null, no comparison
                // runs.
                var compareFileName = !createReport ? null :
                    view.GetSaveFileSelection("Save Comparison Report File", model.LastTdrFolder,
                    view.TextFileFilter, model.FileNameNoExt + "-CompareReport.txt");
                if (!createReport || compareFileName != null)
                {
                    model.CompareToTdp(tdpFileName, compareFileName);
                }
            }
        }

        /// <summary>
        /// build a record report for the selected record tree view node
        /// </summary>
        /// <returns></returns>
        private List<ReportSection> getRecordReport()
        {
            // The report is one top-level section. Further subsections hang off it, and the list
            // returned can receive the XML section from the print handlers.
            List<ReportSection> list = new List<ReportSection>();

            // The header section has two columns. Its title joins the display name with the
            // record's local short date and long time.
            var colCount = 2;
            ReportSection section = new ReportSection(String.Format("{0} Record --- {1} {2}",
                model.SelectedDataRecord.DisplayName,
                model.SelectedDataRecord.Header.LocalDateTime.ToShortDateString(),
                model.SelectedDataRecord.Header.LocalDateTime.ToLongTimeString()), colCount);
            list.Add(section);

            var col = 1;
            // The third AddText argument is false for labels and true on the call that ends each
            // entry, as the label and value pairs below show.
            section.AddText("ms Marker: ", col, false);
            section.AddText(model.SelectedDataRecord.Header.MillisecondMarker.ToString(), col, true);
            section.NewLine(col);

            // show the Case ID in the snapshot report
            col = 2;
            section.NewLine(col);
            section.NewLine(col);
            CaseDto caseDto = model.SelectedDataRecord.CaseDto;
            // Case fields are printed only for records that belong to a case. Labels are always
            // written, but values only when a case summary exists, so the values are left blank
            // without one.
            if (caseDto != null && caseDto.Case != null)
            {
                CaseSummary caseSummary = model.SelectedDataRecord.CaseDto.Case.CaseSummary;
                col = 1;
                section.AddText("Case ID: ", col, false);
                section.AddText(model.SelectedDataRecord.CaseDto.UniqueCaseId, col, true);
                section.AddText("Department: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.DepartmentId, col, true);
                section.AddText("Patient ID: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.PatientId, col, true);
                section.AddText("First Name: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.FirstName, col, true);
                section.AddText("Middle Name: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.MiddleName, col, true);
                section.AddText("Last Name: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.LastName, col, true);
                section.AddText("Room Number: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.RoomNumber, col, true);

                col = 2;
                section.AddText("Case List ID: ", col, false);
                section.AddText(model.SelectedDataRecord.CaseDto.CaseListId.ToString(), col, true);
                section.AddText("Unit ID: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.UnitId, col, true);
                section.AddText("Age: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.Age.ToString(), col, true);
                section.AddText("Mode: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.PatientModeName, col, true);
                section.AddText("Gender: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.GenderName, col, true);
                section.AddText("Height: ", col, false);
                // Height and weight are each written as value, space and units in a single entry.
                // Only the units call ends it.
                if (caseSummary != null) section.AddText(caseSummary.Patient.Height.ToString(), col, false);
                section.AddText(" ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.HeightUnits, col, true);
                section.AddText("Weight: ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.Weight.ToString(), col, false);
                section.AddText(" ", col, false);
                if (caseSummary != null) section.AddText(caseSummary.Patient.WeightUnits, col, true);
            }

            // The first subsection takes its name from the first display attribute's section, so
            // indexing [0] needs at least one attribute. AddReportSubsections opens a new
            // subsection whenever the section name changes.
            ReportSection currSubSection = section.AddSubsection(model.SelectedDataRecord.DisplayAttributes[0].Section, colCount);
            currSubSection = AddReportSubsections(section, currSubSection, model.SelectedDataRecord.DisplayAttributes, colCount);
            if (model.SelectedDataRecord.LinkDataRecord != null)
            {
                // Linked record attributes continue in the current subsection, or open new ones
                // when their sections differ.
                currSubSection = AddReportSubsections(section, currSubSection, model.SelectedDataRecord.LinkDataRecord.DisplayAttributes, colCount);
            }

            // if this is a case, add the case summary, record counts and event list
            if (model.SelectedDataRecord is NewCaseDto)
            {
                // here are the case Summary attributes
                var caseSummaryAttributes = model.SelectedDataRecord.CaseDto.CaseSummaryDto.DisplayAttributes;
                // Case records add three parts: their 'Case Summary' attributes, the record-type
                // counts of their events, and a single-column event list. Gathering the events
                // through expandCase also adds the case's tree nodes if they are not there yet.
                var newTypes = from attr in caseSummaryAttributes
                               where attr.Section == "Case Summary"
                               select attr;
                var typeDetails = new List<DisplayAttribute>(newTypes);
                currSubSection = AddReportSubsections(section, currSubSection, typeDetails, colCount);

                // here are the list of event count in the case
                List<DtoDataRecord> eventList = expandCase(model.SelectedDataRecord.CaseDto);
                var sortedTypes = model.SortRecordTypes(eventList);
                List<DisplayAttribute> recordDetails = getRecordTypeDisplayAttributes(sortedTypes);
                currSubSection = AddReportSubsections(section, currSubSection, recordDetails, colCount);

                // here are the list of events and date/time in the case
                currSubSection = section.AddSubsection("Event List", 1);
                // Each event line holds the local date and time, a dash and the display name.
                foreach (var dto in eventList)
                {
                    currSubSection.AddText(dto.DataRecord.Header.LocalDateTime.ToString(), false);
                    currSubSection.AddText(" - ", false);
                    currSubSection.AddText(dto.DisplayName, true);
                }
            }
            else if (model.SelectedDataRecord.DataRecord is IWaveData)
            {
                // Wave data comes from the record itself or, failing that, from its linked record.
                // Case reports take the branch above and carry none.
                section.WaveData = new List<IWaveData>();
                section.WaveData.Add(model.SelectedDataRecord.DataRecord as IWaveData);
            }
            else if (model.SelectedDataRecord.LinkDataRecord != null && model.SelectedDataRecord.LinkDataRecord.DataRecord is IWaveData)
            {
                section.WaveData = new List<IWaveData>();
                section.WaveData.Add(model.SelectedDataRecord.LinkDataRecord.DataRecord as IWaveData);
            }

            // if there was a media exceptions, add a subsection with error details
            if (model.SelectedDataRecord.MediaRecord != null && model.SelectedDataRecord.MediaRecord.HasExceptions)
            {
                // Media exceptions are listed with one message per line. Stack traces are not
                // included, unlike the on-screen exception text built by BuildExceptionText.
                currSubSection = section.AddSubsection("Error Details");
                currSubSection.NewLine();
                foreach (Exception ex in model.SelectedDataRecord.MediaRecord.Exceptions)
                {
                    currSubSection.AddText(ex.Message, true);
                    currSubSection.NewLine();
                }
            }

            return list;
        }

        private ReportSection getRecordReportXml()
        {
            // This separate single-section report holds the record's XML text. The print handlers
            // append it after the record report.
            ReportSection section = new ReportSection(String.Format("XML for {0} Record",
                model.SelectedDataRecord.DisplayName));
            section.AddText(model.SelectedDataRecord.Xml.ToString(), true);
            section.NewLine();
            return section;
        }

        /// <summary>
        /// build a record report for the selected record tree view node
        /// </summary>
        /// <returns></returns>
        private List<ReportSection> get12LeadReport()
        {
            List<ReportSection> list = new List<ReportSection>();

            // Three columns: identity and patient in column 1, demographics and location in column
            // 2, and ECG acquisition values in column 3.
            var colCount = 3;
            ReportSection section = new ReportSection(String.Format("{0} Record --- {1} {2}",
                model.SelectedDataRecord.DisplayName,
                model.SelectedDataRecord.Header.LocalDateTime.ToShortDateString(),
                model.SelectedDataRecord.Header.LocalDateTime.ToLongTimeString()), colCount);
            list.Add(section);

            CaseDto caseDto = model.SelectedDataRecord.CaseDto;
            // The ECG data comes from the selected record when it is an Ecg12LeadDto. Otherwise it
            // comes from the linked record, which the cast then requires to be one.
            Ecg12Lead ecg = model.SelectedDataRecord is Ecg12LeadDto ? (model.SelectedDataRecord as Ecg12LeadDto).Ecg12Lead :
                (model.SelectedDataRecord.LinkDataRecord as Ecg12LeadDto).Ecg12Lead;
            // Every labelled field below, including the ECG column, is printed only when the
            // record belongs to a case.
            if (caseDto != null && caseDto.Case != null)
            {
                var summary = model.SelectedDataRecord.CaseDto.Case.CaseSummary;
                var col = 1;
                section.AddText("Date/Time: ", col, false);
                section.AddText(model.SelectedDataRecord.Header.LocalDateTime.ToString(), col, true);
                section.AddText("Case ID: ", col, false);
                section.AddText(model.SelectedDataRecord.CaseDto.UniqueCaseId, col, true);
                section.AddText("Patient ID: ", col, false);
                if (summary != null) section.AddText(summary.Patient.PatientId, col, true);
                section.AddText("Patient Name: ", col, false);
                if (summary != null) section.AddText(summary.Patient.FirstName, col, false);
                // Name parts are joined with single spaces. An empty middle or last name adds
                // neither the space nor the part, so first name A with last name C and no middle
                // name prints as A C.
                if (summary != null && !string.IsNullOrEmpty(summary.Patient.MiddleName))
                {
                    section.AddText(" ", col, false);
                    section.AddText(summary.Patient.MiddleName, col, false);
                }
                if (summary != null && !string.IsNullOrEmpty(summary.Patient.LastName))
                {
                    section.AddText(" ", col, false);
                    section.AddText(summary.Patient.LastName, col, false);
                }

                section.NewLine(col);
                section.AddText("Mode: ", col, false);
                if (summary != null) section.AddText(summary.Patient.PatientModeName, col, true);
                section.AddText("Gender: ", col, false);
                if (summary != null) section.AddText(summary.Patient.GenderName, col, true);

                col = 2;
                section.AddText("Age: ", col, false);
                if (summary != null) section.AddText(summary.Patient.Age.ToString(), col, true);
                section.AddText("Height: ", col, false);
                if (summary != null) section.AddText(summary.Patient.Height.ToString(), col, false);
                section.AddText(" ", col, false);
                if (summary != null) section.AddText(summary.Patient.HeightUnits, 2, true);
                section.AddText("Weight: ", col, false);
                if (summary != null) section.AddText(summary.Patient.Weight.ToString(), col, false);
                section.AddText(" ", col, false);
                if (summary != null) section.AddText(summary.Patient.WeightUnits, col, true);
                section.AddText("Department: ", col, false);
                if (summary != null) section.AddText(summary.DepartmentId, col, true);
                section.AddText("Unit ID: ", col, false);
                if (summary != null) section.AddText(summary.UnitId, col, true);


                col = 3;
                section.AddText("12 Lead ID: ", col, false);
                section.AddText(ecg.TwelveLeadId, col, true);
                section.AddText("Cable: ", col, false);
                section.AddText(ecg.CableIdDisplay, col, true);
                section.AddText("Sample Rate: ", col, false);
                section.AddText(ecg.SampleRate.ToString(), col, true);
                section.AddText("Freq Resp: ", col, false);
                section.AddText(ecg.FrequencyResponseDisplay, col, true);
                section.AddText("Heart Rate: ", col, false);
                section.AddText(ecg.HeartRate.ToString(), col, true);
            }

            // Wave data prefers the linked record, which is the reverse of the order used in
            // getRecordReport.
            if (model.SelectedDataRecord.LinkDataRecord != null && model.SelectedDataRecord.LinkDataRecord.DataRecord is IWaveData)
            {
                section.WaveData = new List<IWaveData>();
                section.WaveData.Add(model.SelectedDataRecord.LinkDataRecord.DataRecord as IWaveData);
            }
            else if (model.SelectedDataRecord.DataRecord is IWaveData)
            {
                section.WaveData = new List<IWaveData>();
                section.WaveData.Add(model.SelectedDataRecord.DataRecord as IWaveData);
            }

            return list;
        }

        /// <summary>
        /// Single-column form of the overload below.
        /// </summary>
        private ReportSection AddReportSubsections(ReportSection section, ReportSection currSubSection,
            List<DisplayAttribute> attributes)
        {
            return AddReportSubsections(section, currSubSection, attributes, 1);
        }

        private ReportSection AddReportSubsections(ReportSection section, ReportSection currSubSection,
            List<DisplayAttribute> attributes, int colCount)
        {
            // col cycles from 1 to colCount across the attributes and marks the column the next
            // entry goes to.
            int col = 1;
            foreach (DisplayAttribute details in attributes)
            {
                // Entries whose label and value are both empty write nothing. col still advances
                // at the bottom of the loop, so their cell stays empty.
                if (!string.IsNullOrEmpty(details.DislplayLabel) || !string.IsNullOrEmpty(details.DislplayValue))
                {
                    // A section change pads each remaining column of the current row with NewLine,
                    // returns to column 1 and opens a new subsection named after the new section.
                    if (currSubSection.Header != details.Section)
                    {
                        while (col <= colCount)
                        {
                            currSubSection.NewLine(col++);
                        }
                        col = 1;
                        currSubSection = section.AddSubsection(details.Section, colCount);
                    }
                    currSubSection.AddText(details.DislplayLabel, col, false);
                    // The colon is added only after a non-empty label, so a value without a label
                    // is printed alone.
                    if (!string.IsNullOrEmpty(details.DislplayLabel))
                    {
                        currSubSection.AddText(": ", col, false);
                    }
                    currSubSection.AddText(details.DislplayValue, col, true);
                }
                // Example with colCount 2 and sections X, X, Y. The first X goes to column 1 and
                // the second to column 2, and col wraps to 1. Y pads columns 1 and 2, opens
                // subsection Y, writes in column 1, and col becomes 2.
                col = col < colCount ? col + 1 : 1;
            }
            // The remaining columns of the last row are padded. In the example, column 2 gets a
            // NewLine. The returned subsection lets the next call continue in it.
            while (col <= colCount)
            {
                currSubSection.NewLine(col++);
            }
            return currSubSection;
        }

        /// <summary>
        /// Select which records are specifically displayed on the event list tab of the UI
        /// </summary>
        private bool ViewEventTreeFilter(int level, object filterObject)
        {
            // level is the depth of the offered node. The comments below use level 1 for records
            // inside a case. Cases and 12-lead reports are always accepted on this tab.
            bool addRecord = false;
            if (filterObject is CaseDto)
            {
                addRecord = true;
            }
            else if (filterObject is Report12LeadDto)
            {
                addRecord = true;
            }
            else if (filterObject is string)
            {
                // Root keys by mode: TdrOnly accepts only the DataRecords root, TdrAndEcg accepts
                // any key starting with CaseList, and Ecg12Lead accepts only the 12-lead report
                // list root. Modes not listed accept none.
                switch (TdrProperties.ProcessingMode)
                {
                    case TdrProperties.ProcessingModeEnum.TdrOnly:
                        addRecord = (filterObject as string) == TreePrefixDataRecordList;
                        break;
                    case TdrProperties.ProcessingModeEnum.TdrAndEcg:
                        addRecord = (filterObject as string).StartsWith(TreePrefixCaseList);
                        break;
                    case TdrProperties.ProcessingModeEnum.Ecg12Lead:
                        addRecord = (filterObject as string) == TreePrefix12LeadReportList;
                        break;
                }
            }
            else if (filterObject is DtoDataRecord)
            {
                // Records inside a case, and any record in TdrOnly mode, go through the checks
                // below. In TdrOnly and Ecg12Lead modes every such record is shown.
                if (level == 1 || TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrOnly)
                {
                    DtoDataRecord dto = filterObject as DtoDataRecord;
                    MediaRecordDto mediaDto = dto.MediaRecord;
                    if (TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrOnly)
                    {
                        addRecord = true;
                    }
                    else if (TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.Ecg12Lead)
                    {
                        addRecord = true;
                    }
                    else if (mediaDto != null && mediaDto.Partition != null)
                    {
                        // don't display any 26 Case Starts
                        addRecord = mediaDto.Partition.PartitionName == "DisclosureLog" &&
                        (filterObject as DtoDataRecord).Header.RecordId != RecordId.ContinuousWaveform;
                    }
                    else
                    {
                        // CaseSummary record sends a null mediaDto - put this on the event list only when
                        // in a case (level == 1)
                        addRecord = filterObject is CaseSummaryDto;
                    }
                }
                else
                {
                    // SysCounter and FRAM both send mediaDto - have to check type here
                    if (filterObject is SystemCountersDto)
                    {
                        // Outside a case in the other modes, only SystemCountersDto and FRAMDto
                        // records are accepted.
                        addRecord = filterObject is SystemCountersDto;
                    }
                    else if (filterObject is FRAMDto)
                    {
                        addRecord = filterObject is FRAMDto; 
                    }
                    else
                    {
                        addRecord = filterObject is FRAMDto; 
                    }
                }
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records are specifically displayed on the trend list tab of the UI
        /// </summary>
        private bool ViewTrendTreeFilter(int level, object filterObject)
        {
            // Cases are always accepted. Outside TdrOnly the root key has to start with CaseList,
            // even in Ecg12Lead mode, whereas the event tab accepts the report list there.
            bool addRecord = false;
            if (filterObject is CaseDto)
            {
                addRecord = true;
            }
            else if (filterObject is string)
            {
                if (TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrOnly)
                {
                    addRecord = (filterObject as string) == TreePrefixDataRecordList;
                }
                else
                {
                    addRecord = (filterObject as string).StartsWith(TreePrefixCaseList);
                }
            }
            else if (filterObject is DtoDataRecord)
            {
                if (level == 1 || TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrOnly)
                {
                    // Trend records are chosen by the record's own PartitionName, not through its
                    // MediaRecord.
                    addRecord = (filterObject as DtoDataRecord).PartitionName == "TrendLog";
                }
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records should display waveforms on the waveform list tab of the UI
        /// </summary>
        private bool ViewWaveformTreeFilter(int level, object filterObject)
        {
            bool addRecord = false;
            if (filterObject is CaseDto)
            {
                addRecord = true;
            }
            else if (filterObject is string)
            {
                switch (TdrProperties.ProcessingMode)
                {
                    case TdrProperties.ProcessingModeEnum.TdrOnly:
                        addRecord = (filterObject as string) == TreePrefixDataRecordList;
                        break;
                    case TdrProperties.ProcessingModeEnum.TdrAndEcg:
                        addRecord = (filterObject as string).StartsWith(TreePrefixCaseList);
                        break;
                    case TdrProperties.ProcessingModeEnum.Ecg12Lead:
                        addRecord = (filterObject as string) == TreePrefix12LeadReportList;
                        break;
                }
            }
            else if (filterObject is DtoDataRecord)
            {
                // A record needs wave data, the DisclosureLog partition and a record ID other than
                // the continuous waveform. Continuous records appear on the continuous tab
                // instead.
                DtoDataRecord wfDto = filterObject as DtoDataRecord;
                if (level == 1 || TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrOnly)
                {
                    addRecord = (filterObject as DtoDataRecord).HasWaveData &&
                        wfDto.MediaRecord.Partition.PartitionName == "DisclosureLog" &&
                        (filterObject as DtoDataRecord).Header.RecordId != RecordId.ContinuousWaveform;
                }
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records are specifically displayed on the continuous tab of the UI
        /// </summary>
        private bool ViewContinuousTreeFilter(int level, object filterObject)
        {
            bool addRecord = false;
            if (filterObject is CaseDto)
            {
                addRecord = true;
            }
            else if (filterObject is string)
            {
                switch (TdrProperties.ProcessingMode)
                {
                    case TdrProperties.ProcessingModeEnum.TdrOnly:
                        addRecord = (filterObject as string) == TreePrefixDataRecordList;
                        break;
                    case TdrProperties.ProcessingModeEnum.TdrAndEcg:
                        addRecord = (filterObject as string).StartsWith(TreePrefixCaseList);
                        break;
                    case TdrProperties.ProcessingModeEnum.Ecg12Lead:
                        addRecord = (filterObject as string) == TreePrefix12LeadReportList;
                        break;
                }
            }
            else if (filterObject is DtoDataRecord)
            {
                if (level == 1 || TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.TdrOnly)
                {
                    // This accepts exactly the continuous-waveform records that the waveform tab
                    // rejects.
                    addRecord = (filterObject as DtoDataRecord).Header.RecordId == RecordId.ContinuousWaveform;
                }
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records are specifically displayed on the system list tab of the UI
        /// </summary>
        private bool ViewSystemTreeFilter(int level, object filterObject)
        {
            // Only the DataRecords root is accepted, so cases and case list roots never appear on
            // this tab. A record needs a media partition named SystemLog, and a missing media
            // record or partition rejects it.
            bool addRecord = false;
            if (filterObject is string)
            {
                addRecord = (filterObject as string) == TreePrefixDataRecordList;
            }
            else if (filterObject is DtoDataRecord)
            {
                MediaRecordDto mediaDto = (filterObject as DtoDataRecord).MediaRecord;
                if (mediaDto != null && mediaDto.Partition != null)
                {
                    addRecord = mediaDto.Partition.PartitionName == "SystemLog";
                }
                
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records are specifically displayed on the trace tab of the UI
        /// </summary>
        private bool ViewTraceTreeFilter(int level, object filterObject)
        {
            bool addRecord = false;
            if (filterObject is string)
            {
                // Same rule as the system tab, but with the TraceLog partition.
                addRecord = (filterObject as string) == TreePrefixDataRecordList;
            }
            else if (filterObject is DtoDataRecord)
            {
                MediaRecordDto mediaDto = (filterObject as DtoDataRecord).MediaRecord;
                if (mediaDto != null && mediaDto.Partition != null)
                {
                    addRecord = mediaDto.Partition.PartitionName == "TraceLog";
                }
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records are specifically displayed on the maintenance tab of the UI
        /// </summary>
        private bool ViewMaintenanceTreeFilter(int level, object filterObject)
        {
            bool addRecord = false;
            if (filterObject is string)
            {
                // Same rule as the system tab, but with the MaintenanceLog partition.
                addRecord = (filterObject as string) == TreePrefixDataRecordList;
            }
            else if (filterObject is DtoDataRecord)
            {
                MediaRecordDto mediaDto = (filterObject as DtoDataRecord).MediaRecord;
                if (mediaDto != null && mediaDto.Partition != null)
                {
                    addRecord = mediaDto.Partition.PartitionName == "MaintenanceLog";
                }
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records are specifically displayed on the partition tab of the UI
        /// </summary>
        private bool ViewPartitionTreeFilter(int level, object filterObject)
        {
            bool addRecord = false;
            if (filterObject is string)
            {
                addRecord = (filterObject as string) == TreePrefixDataRecordList;
            }
            else if (filterObject is DtoDataRecord)
            {
                MediaRecordDto mediaDto = (filterObject as DtoDataRecord).MediaRecord;
                // Any record that has a media record is shown, whatever its partition.
                addRecord = mediaDto != null;
            }
            return addRecord;
        }

        /// <summary>
        /// Select which records are specifically displayed on the errors tab of the UI
        /// </summary>
        private bool ViewErrorsTreeFilter(int level, object filterObject)
        {
            bool addRecord = false;
            if (filterObject is string)
            {
                addRecord = (filterObject as string) == TreePrefixDataRecordList;
            }
            else if (filterObject is DtoDataRecord)
            {
                DtoDataRecord dto = filterObject as DtoDataRecord;
                // Only log-file exceptions on the media record count here. Data exceptions do not
                // put a record on this tab.
                addRecord = (dto.MediaRecord != null && dto.MediaRecord.HasExceptions);
            }
            else if (filterObject is CaseDto)
            {
                CaseDto dto = filterObject as CaseDto;
                // A case is shown when its NewCase record's media record has exceptions.
                addRecord = (dto.NewCaseDto.MediaRecord != null && dto.NewCaseDto.MediaRecord.HasExceptions);
            }
            return addRecord;
        }

        private void ViewCaseList(List<CaseDto> caseList)
        {
            // A null list adds nothing and leaves the selection unchanged.
            if (caseList != null)
            {
                // The XML pane is emptied before case nodes are added.
                view.DisplayXml(null);
                foreach (CaseDto caseData in caseList)
                {
                    if (!caseData.Populated)
                    {
                        DateTime caseDateTime = TdrProperties.UseLocalTime ?
                            caseData.NewCaseDto.NewCase.Header.LocalDateTime :
                            caseData.NewCaseDto.NewCase.Header.UtcDateTime;
                        // Each new case node is filled with its own records at once through
                        // populateCaseTree, which marks it Populated.
                        view.AddCaseNode(caseDateTime, caseData.NewCaseDto.NewCase.UniqueCaseId, caseData);
                        populateCaseTree(caseData, caseData.DataRecordsList);
                    }
                }
                // expanding the root element causes all case elements to be added.  Too slow.
                view.SelectRootNode();
            }
        }

        private void View12LeadReportList(List<Report12LeadDto> report12LeadList)
        {
            // A null list adds nothing and leaves the XML pane as it was.
            if (report12LeadList != null)
            {
                view.DisplayXml(null);
                foreach (Report12LeadDto reportDto in report12LeadList)
                {
                    Add12LeadReport(reportDto);
                }
            }
        }

        private void Add12LeadReport(Report12LeadDto reportDto)
        {
            // The report node is dated by its ECG record. When the report is Populated, child
            // nodes follow: NewCase and patient data if present, then the ECG, each dated by its
            // own header.
            DateTime reportDateTime = TdrProperties.UseLocalTime ?
                reportDto.Ecg12LeadDto.DataRecord.Header.LocalDateTime :
                reportDto.Ecg12LeadDto.DataRecord.Header.UtcDateTime;
            view.Add12LeadReportNode(reportDateTime, reportDto);

            if (reportDto.Populated)
            {
                if (reportDto.NewCaseDto != null && reportDto.NewCaseDto.DataRecord != null)
                {
                    reportDateTime = TdrProperties.UseLocalTime ?
                        reportDto.NewCaseDto.DataRecord.Header.LocalDateTime :
                        reportDto.NewCaseDto.DataRecord.Header.UtcDateTime;
                    view.Add12LeadReportChildNode(reportDateTime, reportDto, reportDto.NewCaseDto);
                }
                if (reportDto.PatientDataDto != null && reportDto.PatientDataDto.DataRecord != null)
                {
                    reportDateTime = TdrProperties.UseLocalTime ?
                        reportDto.PatientDataDto.DataRecord.Header.LocalDateTime :
                        reportDto.PatientDataDto.DataRecord.Header.UtcDateTime;
                    view.Add12LeadReportChildNode(reportDateTime, reportDto, reportDto.PatientDataDto);
                }
                reportDateTime = TdrProperties.UseLocalTime ?
                    reportDto.Ecg12LeadDto.DataRecord.Header.LocalDateTime :
                    reportDto.Ecg12LeadDto.DataRecord.Header.UtcDateTime;
                view.Add12LeadReportChildNode(reportDateTime, reportDto, reportDto.Ecg12LeadDto);
            }
            // The report node is expanded whether or not children were added.
            view.Expand12LeadNode(reportDto);
        }


        private void ViewDataRecords(List<DtoDataRecord> dataRecordList)
        {
            // An empty list shows an 'Empty Log' dialog and adds no nodes.
            if (dataRecordList.Count > 0)
            {
                DateTime recordDateTime = TdrProperties.UseLocalTime ?
                    dataRecordList[0].Header.LocalDateTime : dataRecordList[0].Header.UtcDateTime;
                foreach (DtoDataRecord dataRecord in dataRecordList)
                {
                    recordDateTime = TdrProperties.UseLocalTime ?
                        dataRecord.Header.LocalDateTime : dataRecord.Header.UtcDateTime;
                    view.AddDataRecordNode(recordDateTime, dataRecord);
                }
                // The root is selected only after all record nodes exist.
                view.SelectRootNode();
            }
            else
            {
                view.DisplayInfoDialog("The log is empty", "Empty Log");
            }
        }

        /// <summary>
        /// Two-argument form with no XML override, so the record's own XML is shown.
        /// </summary>
        private void displaySelectedData(BinaryDescriptor selection, DtoDataRecord dataRecord)
        {
            displaySelectedData(selection, dataRecord, null);
        }

        private void displaySelectedData(BinaryDescriptor selection, DtoDataRecord dataRecord, XElement xml)
        {
            // A null record leaves every pane as it was.
            if (dataRecord != null)
            {
                bool hasWave = dataRecord.HasWaveData;
                long fileOffset = dataRecord.FileOffset;
                // The original-XML button appears only for the case file, case list folder and
                // single case source types.
                view.OriginalXmlButtonVisible = TdrProperties.CurrentSourceType == TdrProperties.TdrSourceType.CaseFile ||
                    TdrProperties.CurrentSourceType == TdrProperties.TdrSourceType.CaseListFolder ||
                    TdrProperties.CurrentSourceType == TdrProperties.TdrSourceType.SingleCase;

                XElement[] xmlList = null;
                // Without an override, the XML pane gets one element, or two when a linked record
                // exists, with the record's own element first. ShowOriginalXml chooses original or
                // formatted XML for both.
                if (xml == null)
                {
                    if (TdrProperties.ShowOriginalXml)
                    {
                        xmlList = dataRecord.LinkDataRecord == null ? new XElement[] { dataRecord.OriginalXml } :
                            new XElement[] { dataRecord.OriginalXml, dataRecord.LinkDataRecord.OriginalXml };
                    }
                    else
                    {
                        xmlList = dataRecord.LinkDataRecord == null ? new XElement[] { dataRecord.Xml } :
                            new XElement[] { dataRecord.Xml, dataRecord.LinkDataRecord.Xml };
                    }
                }
                else
                {
                    xmlList = new XElement[] { xml };
                }
                view.DisplayXmlList(xmlList);

                // The binary lists follow the same one-or-two pattern. The linked record's display
                // name titles its part, and is null when there is no linked record.
                List<BinaryDescriptor>[] tdrList = dataRecord.LinkDataRecord == null ? new List<BinaryDescriptor>[] { dataRecord.Tdr } :
                        new List<BinaryDescriptor>[] { dataRecord.Tdr, dataRecord.LinkDataRecord.Tdr };
                string linkTitle = dataRecord.LinkDataRecord == null ? null : dataRecord.LinkDataRecord.DisplayName;
                view.DisplayTdr(tdrList, linkTitle, hasWave);

                // The clinical, preamble, raw data, exception and comparison panes are all
                // refreshed from the same record before a binary row is selected.
                displayClinicalData(dataRecord);
                view.DisplayPreamble(dataRecord, model.FileDescriptor);
                view.DisplayRawData(dataRecord, "");
                view.ExceptionText = BuildExceptionText(dataRecord);

                displayComparisonResults(dataRecord);

                // If TopRecordOnSelect is set, or no row was selected before, the first row is
                // selected. Otherwise the row with the previous title is selected at its first
                // occurrence, so the same field stays selected when moving between records of the
                // same type.
                if (TdrProperties.TopRecordOnSelect || selection == null)
                {
                    view.SelectTdrRow(0);
                }
                else
                {
                    view.SelectTdrTitle(selection.DisplayTitle, false, 1, 0);
                }
                // Highlighting runs after the row selection, so the raw data highlight follows the
                // row just chosen.
                view.HighlightRawDataFromTdr();
            }
        }

        /// <summary>
        /// display any results from Compare function
        /// </summary>
        /// <param name="dataRecord"></param>
        private void displayComparisonResults(DtoDataRecord dataRecord)
        {
            // The pane is cleared and then refilled by node type. A 12-lead report shows its three
            // parts, a case its case-level comparison, and both list nodes the current tab's
            // comparison. Any other node shows the record and its linked record.
            view.ClearCompareResults();
            switch (model.TreeSelection.NodeType)
            {
                case TreeSelectionDto.NodeTypeEnum.R12Lead:
                    displayComparisonRecord(model.TreeSelection.Report12LeadDto.NewCaseDto);
                    displayComparisonRecord(model.TreeSelection.Report12LeadDto.PatientDataDto);
                    displayComparisonRecord(model.TreeSelection.Report12LeadDto.Ecg12LeadDto);
                    break;

                case TreeSelectionDto.NodeTypeEnum.Case:
                    view.AppendCompareResults(string.Format("{0}\r\nRecord Type: Case\r\n{0}", VerticalLine), true);
                    displayObjectComparison(model.TreeSelection.CaseDto.Case.Comparison);
                    break;

                case TreeSelectionDto.NodeTypeEnum.CaseList:
                    view.AppendCompareResults(string.Format("{0}\r\nCase List\r\n{0}", VerticalLine), true);
                    displayObjectComparison(model.CurrentTabComparison);
                    break;

                case TreeSelectionDto.NodeTypeEnum.DataRecordList:
                    view.AppendCompareResults(string.Format("{0}\r\nData Record List\r\n{0}", VerticalLine), true);
                    displayObjectComparison(model.CurrentTabComparison);
                    break;

                default:
                    displayComparisonRecord(dataRecord);
                    // dataRecord is used only in this branch, so callers that pass null rely on
                    // the selection being one of the node types handled above.
                    if (dataRecord.LinkDataRecord != null)
                    {
                        displayComparisonRecord(dataRecord.LinkDataRecord);
                    }
                    break;
            }
        }

        /// <summary>
        /// display the comparison data for one dto
        /// </summary>
        /// <param name="dto"></param>
        private void displayComparisonRecord(DtoDataRecord dto)
        {
            // Absent parts, such as a 12-lead report without patient data, are skipped with no
            // header.
            if (dto != null && dto.DataRecord!= null)
            {
                view.AppendCompareResults(model.CompareHeader(dto), true);
                displayObjectComparison(dto.DataRecord.Comparison);
            }
        }
        
        /// <summary>
        /// display an object comparison
        /// </summary>
        /// <param name="comp">comparison to format and display</param>
        private void displayObjectComparison(ObjectComparison comp)
        {
            // A null comparison prints a hint that explains how to run one instead.
            if (comp != null)
            {
                view.AppendCompareResults(comp.CompareReport, false);
            }
            else
            {
                view.AppendCompareResults("There are no comparison results for this data record. " + 
                    "Right click on the record and select 'Compare to TDP file...' for a comparison.", false);
            }
        }

        private string BuildExceptionText(DtoDataRecord dataRecord)
        {
            StringBuilder msg = new StringBuilder();

            // Up to four blocks in a fixed order: log exceptions and then data exceptions for the
            // record, then the same two for its linked record. An empty string means there were
            // none.
            bool hasMediaExceptions1 = dataRecord.MediaRecord != null && dataRecord.MediaRecord.HasExceptions;
            if (hasMediaExceptions1)
            {
                msg.Append(GetExceptionList("Log File Exceptions for " + dataRecord.DisplayName, dataRecord.MediaRecord.Exceptions));
            }

            bool hasDataExceptions1 = dataRecord.HasDataExceptions;
            if (hasDataExceptions1)
            {
                msg.Append(GetExceptionList("Data Exceptions for " + dataRecord.DisplayName, dataRecord.DataExceptions));
            }

            bool hasMediaExceptions2 = dataRecord.LinkDataRecord != null && dataRecord.LinkDataRecord.MediaRecord != null &&
                dataRecord.LinkDataRecord.MediaRecord.HasExceptions;
            if (hasMediaExceptions2)
            {
                msg.Append(GetExceptionList("Log File Exceptions for " + dataRecord.LinkDataRecord.DisplayName,
                    dataRecord.LinkDataRecord.MediaRecord.Exceptions));
            }

            bool hasDataExceptions2 = dataRecord.LinkDataRecord != null && dataRecord.LinkDataRecord.HasDataExceptions;
            if (hasDataExceptions2)
            {
                msg.Append(GetExceptionList("Data Exceptions for " + dataRecord.LinkDataRecord.DisplayName, dataRecord.LinkDataRecord.DataExceptions));
            }

            return msg.ToString();
        }

        /// <summary>
        /// Format: a dashed title line, then for each exception a blank line and its message,
        /// followed by its stack trace after another blank line if it has one, and then the same
        /// for each inner exception. Two newlines end the block. For example, one exception with
        /// one inner exception and no traces gives the title, the message and the inner message,
        /// separated by blank lines.
        /// </summary>
        private StringBuilder GetExceptionList(string title, List<Exception> exceptions)
        {
            StringBuilder msg = new StringBuilder();
            msg.Append("---------- ");
            msg.Append(title);
            msg.Append(" ----------");
            foreach (Exception ex in exceptions)
            {
                msg.Append(Environment.NewLine);
                msg.Append(Environment.NewLine);
                msg.Append(ex.Message);
                if (!String.IsNullOrEmpty(ex.StackTrace))
                {
                    msg.Append(Environment.NewLine);
                    msg.Append(Environment.NewLine);
                    msg.Append(ex.StackTrace);
                }
                Exception innerEx = ex.InnerException;
                // The InnerException chain is followed until it reaches null, so nested causes are
                // listed after their outer exception.
                while (innerEx != null)
                {
                    msg.Append(Environment.NewLine);
                    msg.Append(Environment.NewLine);
                    msg.Append(innerEx.Message);
                    if (!String.IsNullOrEmpty(innerEx.StackTrace))
                    {
                        msg.Append(Environment.NewLine);
                        msg.Append(Environment.NewLine);
                        msg.Append(innerEx.StackTrace);
                    }
                    innerEx = innerEx.InnerException;
                }
            }
            msg.Append(Environment.NewLine);
            msg.Append(Environment.NewLine);
            return msg;
        }

        private void displayClinicalData(DtoInterface dtoInterface)
        {
            // Cases go to the clinical case panel and other records to the event panel. Any other
            // type leaves the panel cleared.
            view.ClearClinicalCase();
            if (dtoInterface is CaseDto)
            {
                CaseDto dto = dtoInterface as CaseDto;
                DateTime dateTime = TdrProperties.UseLocalTime ?
                    dto.NewCaseDto.NewCase.Header.LocalDateTime :
                    dto.NewCaseDto.NewCase.Header.UtcDateTime;
                TimeZoneEnum? zone = TdrProperties.UseLocalTime ?
                    model.FileTimeZone : null;
                view.DisplayClinicalCase(dto);
            }
            else if (dtoInterface is DtoDataRecord)
            {
                DtoDataRecord dto = dtoInterface as DtoDataRecord;
                CaseDto caseDto = dto.CaseDto;
                DateTime dateTime = TdrProperties.UseLocalTime ?
                    dto.DataRecord.Header.LocalDateTime :
                    dto.DataRecord.Header.UtcDateTime;
                TimeZoneEnum? zone = TdrProperties.UseLocalTime ?
                    model.FileTimeZone :  null;
                // The 12-lead layout is used only for an Ecg12LeadDto while the processing mode is
                // Ecg12Lead.
                bool use12Lead = dtoInterface is Ecg12LeadDto && TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.Ecg12Lead;
                view.DisplayEventData(dto, use12Lead);
            }
            else
            {
                view.ClearClinicalCase();
            }
        }

        /// <param name="caseData"></param>
        private List<DtoDataRecord> expandCase(CaseDto caseData)
        {
            // Returns null for a null case. Otherwise it returns the case's events from the model,
            // whether or not nodes were added. Event nodes are added only on the first call and
            // only when the view holds none, as in populateCaseTree. The case node is expanded on
            // every call.
            List<DtoDataRecord> eventList = null;
            if (caseData != null)
            {
                eventList = model.GetCaseEvents(caseData.NewCaseDto.NewCase.Header.CaseListId);
                if (!caseData.Populated)
                {
                    if (view.GetEventCount(caseData) == 0)
                    {
                        foreach (DtoDataRecord dataRecord in eventList)
                        {
                            DateTime eventDateTime = TdrProperties.UseLocalTime ?
                                dataRecord.DataRecord.Header.LocalDateTime : dataRecord.DataRecord.Header.UtcDateTime;
                            view.AddEventNode(eventDateTime, caseData, dataRecord);
                        }
                    }
                    caseData.Populated = true;
                }
                view.ExpandCaseNode(caseData);
            }
            return eventList;
        }

        /// <summary>
        /// fetch/display a waveform when the case list node is selected
        /// </summary>
        /// <param name="treeSelect"></param>
        private void displayWaveformGraph(TreeSelectionDto treeSelect)
        {
            ushort currCaseListId = treeSelect.CaseDto.NewCaseDto.NewCase.Header.CaseListId;
            if (currCaseListId != model.CurrentCaseListId)
            {
                List<WaveformDataXXX> wfDataList = model.GetWaveformData(currCaseListId);
                if (wfDataList.Count > 0)
                {
                    view.DisplayWaveformGraph(wfDataList);
                }
                else
                {
                    view.HideWaveformGraph();
                }
            }
        }
        #endregion View event handlers
    }
}
