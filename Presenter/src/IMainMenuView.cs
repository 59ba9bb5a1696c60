/*
 * Declares the main menu window as the presenter sees it. The Subscribe methods register a
 * callback for each menu command or option toggle, using ObjectDelegate where an object is handed
 * over and EventDelegate for plain commands. Properties expose checkable option states,
 * file-dialog filters, status text, the processing mode and enabled flags, so the presenter can
 * read and set them. Dialog, cursor and file-selection methods let it prompt the user. The last
 * five methods let the presenter start printing, previewing, TDR opening and saving directly.
 */
using System;
using System.Collections.Generic;
using DataTransfer;
using Domain;

namespace Presenter
{
    public interface IMainMenuView
    {
        /// <summary>
        /// Opening a generic file or a TDR takes an ObjectDelegate, so these listeners receive an
        /// object argument, while opening XML and JSON uses EventDelegate.
        /// </summary>
        void SubscribeOpenFile(ObjectDelegate listener);
        void SubscribeOpenXml(EventDelegate listener);
        void SubscribeOpenJson(EventDelegate listener);
        void SubscribeClientConnection(EventDelegate listener);
        void SubscribeSaveAsBinary(EventDelegate listener);
        void SubscribeSaveXml(EventDelegate listener);
        void SubscribeSaveXmlSegment(EventDelegate listener);
        void SubscribeOpenTdr(ObjectDelegate listener);
        void SubscribeSaveTdr(EventDelegate listener);
        void SubscribePrint(EventDelegate listener);
        void SubscribePrintPreview(EventDelegate listener);
        void SubscribePlaybackView(EventDelegate listener);
        void SubscribeDisplayRawData(EventDelegate listener);
        void SubscribeDisplayTreatmentSummary(EventDelegate listener);
        void SubscribeUseAnnotationEventPrefix(EventDelegate listener);
        /// <summary>
        /// The option subscriptions from here on are ObjectDelegate callbacks, and most pair with a
        /// Boolean property of the same name further down, such as KeepOriginalXml and ValidateXml.
        /// </summary>
        void SubscribeKeepOriginalXml(ObjectDelegate listener);
        void SubscribeValidateXml(ObjectDelegate listener);
        void SubscribeFormatXmlOutput(ObjectDelegate listener);
        void SubscribeOptionalXml(ObjectDelegate listener);
        void SubscribeShowXmlStats(ObjectDelegate listener);
        void SubscribeCompactDataFormat(ObjectDelegate listener);
        void SubscribeWaveFormatBase64Binary(ObjectDelegate listener);
        void SubscribeWaveFormatIntegerList(ObjectDelegate listener);
        void SubscribeSelectUtcTimeDisplay(ObjectDelegate listener);
        void SubscribeBigEndianFilesEvent(ObjectDelegate listener);
        void SubscribeAllDataDisplayEvent(ObjectDelegate listener);
        void SubscribeQuickSearchEvent(ObjectDelegate listener);
        void SubscribeLoadDefibTraceEvent(EventDelegate listener);
        void SubscribeSetMaxRecordsEvent(EventDelegate listener);
        void SubscribeCsvExportTraceEvent(ObjectDelegate listener);
        void SubscribeMenuClickEvent(EventDelegate listener);
        void SubscribeXslTransformExportEvent(EventDelegate listener);
        void SubscribeInstallAltovaXmlEvent(ObjectDelegate listener);
        void SubscribeInstallRalberenCertificateEvent(EventDelegate listener);
        void SubscribeXmlSchemaEvent(ObjectDelegate listener);
        void SubscribeIncludeXmlDiagnosticEvent(ObjectDelegate listener);
        void SubscribeIncludeXmlMaintenanceEvent(ObjectDelegate listener);
        void SubscribeIncludeXmlSystemEvent(ObjectDelegate listener);
        void SubscribeIncludeXmlTraceEvent(ObjectDelegate listener);
        void SubscribeAudioConvOptionsEvent(ObjectDelegate listener);
        void SubscribeSetDefaultTraceEvent(ObjectDelegate listener);
        void SubscribeApplicationClose(EventDelegate listener);

        /// <summary>
        /// These have the same signatures as the dialog members of IFormattedDataViewAdapter and
        /// IMainView.
        /// </summary>
        void DisplayInfoDialog(string text, string caption);
        void DisplayErrorDialog(string text, string caption);
        Boolean DisplayYesNoDialog(string text, string caption);
        void DisplayAltovaInstallationMessage();

        string CurrentFile { set; }

        /// <summary>
        /// Each filter is a read-only string with the same type as the fileFilter parameter of
        /// GetOpenFileSelection and GetSaveFileSelection.
        /// </summary>
        String BinaryFileFilter { get; }
        String OpenFileFilter { get; }
        String XmlFileFilter { get; }
        String JsonFileFilter { get; }
        String TdrFileFilter { get; }
        String CsvFileFilter { get; }
        String XslFileFilter { get; }
        String XsdFileFilter { get; }
        String TransformFileFilter { get; }

        Boolean DisplayRawData { get; set; }
        Boolean DisplayTreatmentSummary { get; set; }
        Boolean UseAnnotationEventPrefix { get; set; }
        /// <summary>
        /// This is write-only, so the presenter can push a default trace count in but cannot read
        /// it back.
        /// </summary>
        int DefaultPlaybackTraceCount { set; }

        Boolean KeepOriginalXml { get; set; }
        Boolean ValidateXml { get; set; }
        Boolean FormatXmlOutput { get; set; }
        Boolean OptionalXml { get; set; }
        bool IncludeXmlDiagnostic { get; set; }
        bool IncludeXmlMaintenance { get; set; }
        bool IncludeXmlSystem { get; set; }
        bool IncludeXmlTrace { get; set; }

        /// <summary>
        /// These schema flags are write-only, unlike the readable Include flags above.
        /// </summary>
        bool SpecifyXmlSchema { set; }
        bool AbsoluteXmlSchema { set; }

        Boolean ShowXmlStats { get; set; }
        Boolean CompactDataFormat { get; set; }
        /// <summary>
        /// WaveformBase64Format and WaveformIntegerListFormat are separate booleans with separate
        /// subscriptions, so this interface alone does not keep them exclusive.
        /// </summary>
        Boolean WaveformBase64Format { get; set; }
        Boolean WaveformIntegerListFormat { get; set; }
        string MainStatus { set; }
        string TdrVersionDisplay { set; }
        /// <summary>
        /// Data-record mode is one value of TdrProperties.ProcessingModeEnum rather than a Boolean.
        /// </summary>
        TdrProperties.ProcessingModeEnum DataRecordMode { get; set; }
        bool BigEndianMode { get; set; }
        bool UtcDisplayMode { get; set; }
        String SearchResult { set; }
        Boolean LoadDefibTrace { get; set; }
        /// <summary>
        /// Unlike the Boolean options, the record limit is a String, so callers must convert it to
        /// and from a number themselves.
        /// </summary>
        String MaxRecords { get; set; }
        /// <summary>
        /// This is typed as Object, so users must cast it to the printer type they need.
        /// </summary>
        Object DocumentPrinterObj { get; }
        bool Print12LeadEcgEnabled { get; set; }
        bool SaveAsBinaryEnabled { get; set; }
        bool ExportGraphToCsvEnabled { get; set; }
        bool DisplayWaveformDataEnabled { get; set; }

        AudioOptions AudioOptions { get; set; }
        void CursorDefault();
        void CursorWait();
        void RefreshScreen();

        /// <summary>
        /// There are two overloads; the second adds a file name, like the fileName parameter of
        /// GetSaveFileSelection.
        /// </summary>
        String GetOpenFileSelection(String title, String startFolder, String fileFilter);
        String GetOpenFileSelection(String title, String startFolder, String fileFilter, string fileName);
        String GetSaveFileSelection(String title, String startFolder, String fileFilter, String fileName);

        void PrintReport(List<ReportSection> report);
        void PrintReportPreview(List<ReportSection> report);
        void OpenTdrFile(string filename);
        void SaveXmlSegmentEvent();
        void SaveAsBinaryEvent();
    }
}
