/*
 * Declares the contract the presenter uses to drive a tree-and-detail display of cases, data
 * records and 12-lead reports, and declares two delegate types that the other presenter interfaces
 * share. The Subscribe methods register callbacks for user actions. ObjectDelegate carries the
 * selected item, while EventDelegate is used for the print, export and compare commands. The other
 * members push content the other way: they build the tree from roots and dated nodes, color nodes
 * by severity, and fill the raw data, XML, TDR, compare, waveform and report panels. Dialog,
 * cursor and file-selection members let callers prompt the user through the same interface.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using DataTransfer;
using Domain;

namespace Presenter
{
    /// <summary>
    /// Callback that receives the affected item as a plain Object, so each listener must cast it to
    /// the type it expects.
    /// </summary>
    public delegate void ObjectDelegate(Object item);
    /// <summary>
    /// Predicate passed to SetTreeFilter; it receives an int level together with the object being
    /// filtered and returns a bool for each node it is asked about.
    /// </summary>
    public delegate bool NodeFilterDelegate(int level, Object filterObject);

    public interface IFormattedDataViewAdapter
    {
        void SubscribeCaseListSelect(ObjectDelegate listener);
        void SubscribeDataRecordListSelect(ObjectDelegate listener);
        void SubscribeCaseSelect(ObjectDelegate listener);
        void SubscribeEventSelect(ObjectDelegate listener);
        void SubscribeDataRecordSelect(ObjectDelegate listener);
        void SubscribePartitionFolderSelect(ObjectDelegate listener);
        void SubscribeXmlTagSelect(ObjectDelegate listener);
        void SubscribeTdrSelect(ObjectDelegate listener);
        void SubscribeCaseExpand(ObjectDelegate listener);
        void SubscribeShowWaveDetails(ObjectDelegate listener);
        void SubscribeChangeWaveDetails(ObjectDelegate listener);
        void SubscribePrintRecord(ObjectDelegate listener);
        void SubscribePrintRecordPreview(ObjectDelegate listener);
        /// <summary>
        /// Unlike the selection subscriptions above, these five commands take EventDelegate rather
        /// than ObjectDelegate.
        /// </summary>
        void SubscribePrint12Lead(EventDelegate listener);
        void SubscribePrint12LeadPreview(EventDelegate listener);
        void SubscribeExportGraphToCsv(EventDelegate listener);
        void SubscribeExportAedAdvisory(EventDelegate listener);
        void SubscribeCompareToTdp(EventDelegate listener);

        void ClearDisplay(bool clearTree);

        string MainStatus { set; }
        string TdrVersion { get; set; }

        void SuspendLayout();
        void ResumeLayout();

        void CursorDefault();
        void CursorWait();

        string AedAdvisoryFilter { get; }
        string CsvFileFilter { get; }
        string TdrFileFilter { get; }
        string TextFileFilter { get; }
        string CurrentFile { set; }

        void DisplayInfoDialog(string text, string caption);
        void DisplayErrorDialog(string text, string caption);
        string GetSaveFileSelection(string title, string startFolder, string fileFilter, string defaultFileName);
        string GetOpenFileSelection(string title, string startFolder, string fileFilter);
        bool DisplayYesNoDialog(string text, string caption);

        /// <summary>
        /// The three root setters take either a device configuration or a start DateTime, and the
        /// Add methods below each pair a DateTime with the item to show.
        /// </summary>
        void SetCaseListRoot(DeviceConfigurationDto deviceConfigurationDto);
        void SetDataRecordRoot(DateTime startDt);
        void Set12LeadReportRoot(DateTime startDt);
        void Expand12LeadNode(Report12LeadDto report12Lead);

        void ClearRootNode();
        /// <summary>
        /// The filter is registered under a tab name string, so a different NodeFilterDelegate can
        /// be given for each named tab.
        /// </summary>
        void SetTreeFilter(string tabName, NodeFilterDelegate nodeFilter);

        int GetEventCount(CaseDto caseDto);
        void AddCaseNode(DateTime dateTime, string caseId, CaseDto caseData);
        void AddDataRecordNode(DateTime dateTime, DtoDataRecord tdrEvent);
        void Add12LeadReportNode(DateTime dateTime, Report12LeadDto report12Lead);
        void AddEventNode(DateTime dateTime, CaseDto caseDto, DtoDataRecord tdrEvent);
        /// <summary>
        /// Takes both the 12-lead report and a data record, which lets a record appear as a child
        /// under its report node rather than at top level.
        /// </summary>
        void Add12LeadReportChildNode(DateTime dateTime, Report12LeadDto report12Lead, DtoDataRecord tdrEvent);

        void SelectRootNode();
        void ExpandCaseNode(CaseDto caseData);
        void CollapseCaseNode(CaseDto caseData);

        void SelectNode(TreeSelectionDto treeSelect);
        void SelectFirstChildNode();
        void SelectLastChildNode();
        void QuickSearch(string searchText);

        /// <summary>
        /// There are six severity colors, from normal and message through low and high warning to
        /// low and high error; each is overloaded below for CaseDto so that both kinds of node can
        /// be colored.
        /// </summary>
        void SetNormalColor(DtoDataRecord dto);
        void SetMessageColor(DtoDataRecord dto);
        void SetLowWarningColor(DtoDataRecord dto);
        void SetHighWarningColor(DtoDataRecord dto);
        void SetLowErrorColor(DtoDataRecord dto);
        void SetHighErrorColor(DtoDataRecord dto);

        void SetNormalColor(CaseDto dto);
        void SetMessageColor(CaseDto dto);
        void SetLowWarningColor(CaseDto dto);
        void SetHighWarningColor(CaseDto dto);
        void SetLowErrorColor(CaseDto dto);
        void SetHighErrorColor(CaseDto dto);

        bool DisplayRawDataPanel { get; set; }
        void DisplayRawData(DtoDataRecord dataRecord, string subTitle);
        void HighlightRawDataFromTdr();

        bool OriginalXmlButtonVisible { set; }
        void DisplayXml(XElement xml);
        void DisplayXmlList(XElement[] xml);
        /// <summary>
        /// Takes a tag name, an occurrence index and a count; SelectTdrTitle uses the same
        /// occurrance and count pair for TDR titles.
        /// </summary>
        void SelectXmlTag(string tag, int occurrance, int count);

        void ClearCompareResults();
        void AppendCompareResults(string txt, bool newLine);

        /// <summary>
        /// Takes an array whose slots each hold a list of descriptors, plus the linked event name
        /// and a details flag; GetSelectedTdr hands back a single BinaryDescriptor.
        /// </summary>
        void DisplayTdr(List<BinaryDescriptor>[] tdrList, string linkedEventName, bool displayDetails);
        BinaryDescriptor GetSelectedTdr();
        void SelectTdrTitle(String title, bool useRawTitle, int occurrance, int count);
        void SelectTdrRow(int row);

        bool DataDetailsVisible { get; }
        void ClearClinicalCase();
        /// <summary>
        /// There are two overloads: one takes a list of waveform data and returns nothing, and the
        /// other takes a data record and returns a DataChannelUnitType.
        /// </summary>
        void DisplayWaveformGraph(List<WaveformDataXXX> waveformData);
        DataChannelUnitType DisplayWaveformGraph(DtoDataRecord dataRecord);
        void DisplayEventData(DtoDataRecord tdrEvent, Boolean use12LeadPatient);
        void HideWaveformGraph();
        void DisplayClinicalCase(CaseDto caseDto);
        /// <summary>
        /// Takes two attribute lists, displayAttributes and linkedAttributes, whereas
        /// AppendDataDisplay takes a single list.
        /// </summary>
        void DataDisplay(List<DisplayAttribute> displayAttributes, List<DisplayAttribute> linkedAttributes);
        void AppendDataDisplay(List<DisplayAttribute> displayAttributes);
        void DisplayPreamble(DtoDataRecord dtoDataRecord, TdpFileDescriptor fileDescriptor);
        void DisplayFileHeader(TdpFileDescriptor fileDescriptor);

        string ExceptionText { get; set; }
        /// <summary>
        /// Each print member takes the report as a list of ReportSection, so the caller assembles
        /// the sections before the call; the Preview variants take the same input.
        /// </summary>
        void PrintRecord(List<ReportSection> report);
        void PrintRecordPreview(List<ReportSection> report);
        void Print12Lead(List<ReportSection> report);
        void Print12LeadPreview(List<ReportSection> report);
    }
}
