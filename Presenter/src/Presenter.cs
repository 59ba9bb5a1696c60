using System;
using System.Collections.Generic;
using System.Net.Sockets;

using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using DataTransfer;

using Domain;


namespace Presenter
{
    /// <summary>
    /// ConnectSuccess delivers string[] {url, port}. ConnectFailure delivers object[] {url, port,
    /// Exception}. ReceiveEvent and MessageEvent deliver strings. ClientConnectionPresenter casts
    /// payloads to exactly these types.
    /// </summary>
    public interface IClientConnectionModel
    {
        void SubscribeConnectSuccess(ObjectDelegate listener);
        void SubscribeDisconnect(EventDelegate listener);
        void SubscribeConnectFailure(ObjectDelegate listener);
        void SubscribeReceiveEvent(ObjectDelegate listener);
        void SubscribeMessageEvent(ObjectDelegate listener);

        /// <summary>
        /// The port is passed as text, exactly as entered in the view.
        /// </summary>
        void ConnectToServer(string serverUrl, string serverPort);
        void DisconnectFromServer();
    }

    /// <summary>
    /// ServerUrl and ServerPort are read back on connect and saved as properties.
    /// </summary>
    public interface IClientConnectionView
    {
        void SubscribeConnectEvent(EventDelegate listener);
        void SubscribeDisconnectEvent(EventDelegate listener);

        string ServerUrl { get; set; }
        string ServerPort { get; set; }
        bool ConnectEnabled { set; }
        /// <summary>
        /// When false, only the length of each received message is logged.
        /// </summary>
        bool DisplayFullMessage { get; }

        void ShowClientConnection();
        void AddStatus(string msg);
        void MainStatus(string msg);
    }

    /// <summary>
    /// DeviceSelect delivers the selected DeviceConnection. CommStatus delivers a string message.
    /// </summary>
    public interface IDevice12LeadModel
    {
        void SubscribeDeviceSelect(ObjectDelegate listener);
        void SubscribeCommStatus(ObjectDelegate listener);

        /// <summary>
        /// The presenter calls Count() on the result, so a null return would throw. An empty list
        /// is allowed.
        /// </summary>
        List<Device12LeadEntry> Request12LeadList(bool json, TdrProperties.CompressionType compression);
        void RequestSelected12Leads(bool json, TdrProperties.CompressionType compression);
    }

    /// <summary>
    /// Setting Ecg12LeadList to null clears the list when the device changes.
    /// </summary>
    public interface IDevice12LeadView
    {
        void SubscribeGet12LeadList(EventDelegate listener);
        void SubscribeGetSelected12Leads(EventDelegate listener);

        string Ecg12LeadListTitle { set; }
        List<Device12LeadEntry> Ecg12LeadList { set; }

        void CommStatusMessage(string msg);
        bool FormatJson { get; }
        bool FormatXml { get; }

        TdrProperties.CompressionType Compression { get; }
    }

    /// <summary>
    /// Case-list counterpart of IDevice12LeadModel. It adds an event for when selected cases have
    /// been retrieved and a flag to fetch audio.
    /// </summary>
    public interface IDeviceCaseModel
    {
        void SubscribeDeviceSelect(ObjectDelegate listener);
        void SubscribeCommStatus(ObjectDelegate listener);
        void SubscribeSelectedCasesRetrieved(EventDelegate listener);

        List<DeviceCaseEntry> RequestCaseList(bool json, TdrProperties.CompressionType compression);
        void RequestSelectedCases(bool json,TdrProperties.CompressionType compression, bool retrieveAudio);
    }

    public interface IDeviceCaseView
    {
        void SubscribeGetCaseList(EventDelegate listener);
        void SubscribeGetSelectedCases(EventDelegate listener);

        string CaseListTitle { set; }
        List<DeviceCaseEntry> CaseList { set; }

        void CommStatusMessage(string msg);
        bool FormatJson { get; }
        bool FormatXml { get; }
        /// <summary>
        /// ContinuousReqestCount is held as text, as typed.
        /// </summary>
        bool ContinuousModeChecked { get; set;}
        string ContinuousReqestCount { get; set; }
        TdrProperties.CompressionType Compression { get; }
        bool RetrieveAuduio { get; }
    }
    /// <summary>
    /// The Model: manages interaction for DeviceConnectionView
    /// </summary>
    public interface IDeviceConnectionModel
    {
        void SubscribeDeviceSelect(ObjectDelegate listener);
        void SubscribeDiscoveryBroadcast(EventDelegate listener);
        void SubscribeDeviceChange(EventDelegate listener);
        void SubscribeDeviceChangeFailure(ObjectDelegate listener);
        void SubscribeDeviceRemove(ObjectDelegate listener);

        /// <summary>
        /// DeviceConnectionPresenter sets this on selection and reads it after a save to keep a
        /// single default.
        /// </summary>
        DeviceConnection SelectedDevice { get; set; }
        /// <summary>
        /// The presenter walks Values and matches devices by Name when clearing extra defaults.
        /// </summary>
        SortedDictionary<string,DeviceConnection> Devices { get; }
        /// <summary>
        /// Null when no device is marked default. The presenter checks for null before selecting
        /// it.
        /// </summary>
        DeviceConnection DefaultDevice { get; }

        void StartServiceDiscovery();
        /// <summary>
        /// Called on every DeviceChange event. It may include devices already listed, which the
        /// view's AddDevice must accept.
        /// </summary>
        IEnumerable<DeviceConnection> GetServiceList();

        void AddDevice(DeviceConnection device);
        /// <summary>
        /// deviceName is the name before the edit. The returned device is shown as the new
        /// selection.
        /// </summary>
        DeviceConnection UpdateDevice(string deviceName, DeviceConnection newDevice);
        void DeleteDevice(DeviceConnection device);

        bool ShowHeaders { get; set; }
        bool ShowResponse { get; set; }
        /// <summary>
        /// Set to null when the response-saving option is unchecked.
        /// </summary>
        string SaveResponseFolder { get; set; }
   }

    /// <summary>
    /// The View for the device connection selection.
    /// </summary>
    public interface IDeviceConnectionView
    {
        /// <summary>
        /// Cancel, Save and Delete pass the affected DeviceConnection in obj. ShowHeaders,
        /// ShowResponse and SaveResponse pass a boxed bool.
        /// </summary>
        void SubscribeSelectEvent(ObjectDelegate listener);
        void SubscribeAddEvent(ObjectDelegate listener);
        void SubscribeEditEvent(ObjectDelegate listener);
        void SubscribeDeleteEvent(ObjectDelegate listener);
        void SubscribeSaveEvent(ObjectDelegate listener);
        void SubscribeCancelEvent(ObjectDelegate listener);
        void SubscribeShowHeadersEvent(ObjectDelegate listener);
        void SubscribeShowResponseEvent(ObjectDelegate listener);
        void SubscribeSaveResponseEvent(ObjectDelegate listener);
        void SubscribeShowFormEvent(EventDelegate listener);

        #region ViewSpecificMethods
        void ShowDeviceConnection();
        void RefreshDeviceList();
        void FocusOnDeviceName();

        /// <summary>
        /// The presenter treats true as "the list changed" and writes discovery status messages
        /// only then.
        /// </summary>
        bool AddDevice(DeviceConnection device);
        bool RemoveDevice(DeviceConnection device);

        void CommStatusMessage(string msg);

        string GetFileFolder(string title, string startFolder);
        #endregion

        bool CancelEnabled { get; set; }
        bool AddEnabled { get; set; }
        bool DeleteEnabled { get; set; }
        bool SaveEnabled { get; set; }
        bool NewLabelVisible { get; set; }
        /// <summary>
        /// Controls whether discovery status messages are written.
        /// </summary>
        bool ShowDiscoveryChecked { get; set; }

        #region SelectedDevice data fields.
        /// <summary>
        /// The presenter may set this to null after a delete when no default device exists.
        /// </summary>
        DeviceConnection SelectedDevice { get; set; }
        string DeviceName { get; set; }
        string HostName { get; set; }
        string IpAddress { get; set; }
        string Serial { get; set; }
        string ClientId { get; set; }
        string Password { get; set; }
        bool Default { get; set; }
        #endregion
    }
    /// The Model: has the responsibility of reading, writing, and converting
    /// xml files, or bin files (tdr) and search directory and file
    public interface IFileToolModel
    {
        #region File Tool Subscriptions
        /// <summary>
        /// Every event here carries an object payload except SearchComplete, ValidationComplete and
        /// TransformComplete, which carry none.
        /// </summary>
        void SubscribeDisplaySearchFile(ObjectDelegate listener);
        void SubscribeDisplayValidationFile(ObjectDelegate listener);
        void SubscribeDisplayTransformFile(ObjectDelegate listener);
        void SubscribeSearchResult(ObjectDelegate listener);
        void SubscribeMessageResult(ObjectDelegate listener);
        void SubscribeValidationError(ObjectDelegate listener);
        void SubscribeTransformError(ObjectDelegate listener);
        void SubscribeFileSearched(ObjectDelegate listener);
        void SubscribeSearchComplete(EventDelegate listener);
        void SubscribeFileValidated(ObjectDelegate listener);
        void SubscribeValidationComplete(EventDelegate listener);
        void SubscribeStartTransform(ObjectDelegate listener);
        void SubscribeFileTransformed(ObjectDelegate listener);
        void SubscribeTransformComplete(EventDelegate listener);
        #endregion

        #region File Tool Source String Properties

        #region TdrString Variable Defs
        //
        // string ( last, current) file, folder names
        string LastTdrFolderName { get; set; }
        string LastXslFolder { get; set; }
        string LastXslOutputFolder { get; set; }
        string LastTransformFolder { get; set; }
        string CurrentSearchFolder { get; set; }
        string CurrentValidationFolder { get; set; }
        string CurrentTransformFolder { get; set; }
        string CurrentFileSelection { get; set; }

        // Transform Completed
        bool TransformInProgress { get; set; }
        #endregion
        #endregion

        #region Model Function Declarations

        #region Display, Search and  Folder Functions
        /// <summary>
        /// Displays the current folder of files to the user
        /// and sets the current file name and folder name to the passed in folderName.
        /// </summary>
        /// <param name="folderName">The string name of the folder that has been selected</param>
        void DisplaySearchList(string folderName);

        void StartSearch(RecordType recordType, string displayName);

        /// <summary>
        /// Displays the current folder of files to the user
        /// and sets the current file name and folder name to the passed in folderName.
        /// </summary>
        /// <param name="folderName">The string name of the folder that has been selected</param>
        void DisplayValidationList(string folderName);

        void ValidateFolder(string folderName);
        #endregion

        #region XslTransform Functions
        /// <summary>
        /// Displays the current folder of files to the user
        /// and sets the current file name and folder name to the passed in folderName.
        /// </summary>
        /// <param name="folderName">The string name of the folder that has been selected</param>
        void DisplayTransformList(string folderName);

        /// <summary>
        /// This overload takes an output folder and extension. The other takes a single output file
        /// plus header and footer files, matching the view's XslOneFile option. In both, the three
        /// flags choose which logs are included.
        /// </summary>
        void StartXslTransform(string folderName, string outputFolder, string outputExtension,
            string xslFile, bool includeMaintenance, bool includeSystem, bool includeTrace);
        void StartXslTransform(string folderName, string outputFile, string headerFile, string footerFile,
            string xslFile, bool includeMaintenance, bool includeSystem, bool includeTrace);

        void OpenTdpFile(string filename);

        #endregion

        #endregion
    }

    /// <summary>
    /// Search, validation and transform each have their own Add, Update, Reset and Complete members
    /// for folders and files.
    /// </summary>
    public interface IFileToolView
    {
        #region File Tool Subscriptions

        void SubscribeSearchFiles(EventDelegate listener);
        void SubscribeStartSearch(ObjectDelegate listener);
        void SubscribeSelectSearchFolder(ObjectDelegate listener);
        void SubscribeSelectSearchRecord(ObjectDelegate listener);

        void SubscribeValidateFiles(EventDelegate listener);
        void SubscribeStartValidation(EventDelegate listener);
        void SubscribeSelectValidationFolder(ObjectDelegate listener);
        void SubscribeSelectValidationRecord(ObjectDelegate listener);

        void SubscribeTransformFiles(EventDelegate listener);
        void SubscribeTransformChange(EventDelegate listener);
        void SubscribeStartTransform(EventDelegate listener);
        void SubscribeSelectTransformFolder(ObjectDelegate listener);
        void SubscribeSelectTransformRecord(ObjectDelegate listener);

        void SubscribeBrowseXslFile(EventDelegate listener);
        void SubscribeBrowseXslOutputFolder(EventDelegate listener);
        void SubscribeBrowseXslOneFile(EventDelegate listener);
        void SubscribeBrowseXslHeaderFile(EventDelegate listener);
        void SubscribeBrowseXslFooterFile(EventDelegate listener);

        void SubscribeSelectFile(ObjectDelegate listener);
        void SubscribeOpenFile(EventDelegate listener);

        #endregion

        #region File Tool Exposure Methods

        #region View Passthrough Wrappers

        // Show requested panels
        void ShowSearchPanel();
        void ShowValidatePanel();
        void ShowXslTransformPanel();
        void ShowDetailsPanel();
        void ShowFileOpenPanel();
        void ShowDataDisplayPanel();
        void HideAllPanels();
        #endregion
        #endregion

        // Boolean checked values from Gui
        #region File Tool State Gui Settings

        bool WaitCursor { get; set; }

        /// <summary>
        /// Main Tdr View status settter method: Sets the status message bar text.
        /// </summary>
        /// <param name="status">String to display on status bar.</param>
        string MainStatus { set; }

        bool AutoOpenFiles { get; set; }
        string CurrentViewerFile { set; }
        string XslFileFilter { get; }
        string TransformFileFilter { get; }

        /// <summary>
        /// Enables or Disables the File Tool Controls within the main form.
        /// </summary>
        /// <param name="enabled">Pass true to enable, or false to disable</param>
        void FormEnabled(bool enabled);

        void HideFileTool();
        void ShowFileTool();

        void DataDisplay(string section, int position, string text, string value);
        List<string> GetSectionList();
        void RemoveSection(string name);
        void ClearDataDisplay();

        #endregion
        // Standard Dialog Boxes
        #region Standard Dialog setter methods
        /// <summary>
        /// Display a folder dialog to get user response for a directory name.
        /// </summary>
        /// <param name="title">Title string for the folder dialog.</param>
        /// <param name="startFolder">The folder for the window to open at.</param>
        string GetFileFolder(string title, string startFolder);

        /// <summary>
        /// Display a file open dialog to get user respond for a file name.
        /// </summary>
        /// <param name="title">Title string for the open file dialog.</param>
        /// <param name="startFolder">The folder to start the dialog in.</param>
        /// <param name="fileFilter">String for the file filter to use.</param>
        /// <returns>String of the chosen file with path and file name.</returns>
        string GetOpenFileSelection(string title, string startFolder, string fileFilter);

        /// <summary>
        /// Display a file save dialog to get user respond for a file name.
        /// </summary>
        /// <param name="title">Title string for the save file dialog.</param>
        /// <param name="startFolder">The folder to start the dialog in.</param>
        /// <param name="fileFilter">String for the file filter to use.</param>
        /// <returns>String of the chosen file with path and file name.</returns>
        string GetSaveFileSelection(string title, string startFolder, string fileFilter, string fileName);
        #endregion
        // TextBox for Details
        #region Details Output data setter methods
        /// <summary>
        /// Clear the output of the details textbox.
        /// </summary>
        void ClearDetails();

        /// <summary>
        /// Add a message line to the details textbox.
        /// </summary>
        /// <param name="message">The message to add to the details textbox output.</param>
        void AddDetailsLine(string message);
        #endregion
        // TreeView Fields manage
        #region File System Search Results setter methods
        void SuspendTreeLayout();
        void ResumeTreeLayout();

        /// <summary>
        /// Reset the search progress bar to show a folder is loading
        /// </summary>
        void ResetSearchProgress(string folder);

        /// <summary>
        /// Clears the search tree node for a search folder and all nodes below it.
        /// </summary>
        /// <param name="folderName"></param>
        void ClearSearchFolder(string folderName);


        /// <summary>
        /// Add a folder node to the search tree node coll.
        /// </summary>
        /// <param name="folderName">The string folder name to add to the search tree node coll.</param>
        void AddSearchFolder(string folderName);

        /// <summary>
        /// Selects a folder node in the search tree node coll.
        /// </summary>
        /// <param name="folderName">The name of the folder to select.</param>
        void SelectSearchFolder(string folderName);

        void AddSearchFile(string folderName, string fileName, string display);
        void AddSearchResult(string folderName, string fileName, DataTransfer.DtoDataRecord ddr);
        void UpdateSearchFile(string folderName, string fileName, string display, bool alert);

        void ResetSearchFolder(string folderName);
        void CompleteSearch();

        void ResetValidationProgress(string folder);
        void AddValidationFolder(string folderName);
        void SelectValidationFolder(string folderName);
        void AddValidationFile(string folderName, string fileName);
        void AddValidationError(string folderName, string fileName, DataTransfer.DtoDataRecord ddr);
        void UpdateValidationFile(string folderName, string fileName, string display, bool alert);
        void ResetValidationFolder(string folderName);
        void CompleteValidation();

        void ResetTransformProgress(string folder, bool forceReset);
        void AdvanceTransformProgress();
        void AddTransformFolder(string folderName);
        void SelectTransformFolder(string folderName);
        void AddTransformFile(string folderName, string fileName);
        #endregion

        #region XslTransform Fields manage
        bool XslStartEnabled { get; set; }
        bool XslOneFile { get; set; }
        string XslTransformFile { get; set; }
        string XslOutputFolder { get; set; }
        string XslOutputExtension { get; set; }
        string XslOneFileOutput { get; set; }
        string XslHeaderFile { get; set; }
        string XslFooterFile { get; set; }
        bool XslMaintenanceLog { get; set; }
        bool XslSystemLog { get; set; }
        bool XslTraceLog { get; set; }
        void AddTransformError(string folderName, string fileName, DataTransfer.DtoDataRecord ddr);
        void UpdateTransformFile(string folderName, string fileName, string display, bool alert);
        void AddXslResultsLine(string message);
        void ClearXslResults();
        void ResetTransformFolder(string folderName);
        void CompleteTransform();
        #endregion
    }
    /// <summary>
    /// The model interface/contract/API.
    /// </summary>
    public interface IFormattedDataModel
    {
        #region Event Listener Subscriptions
        #region Interface Event Subs - ObjectDelegate Subscribers

        #region Open Session Sub
        /// <summary>
        /// Most subscriptions take ObjectDelegate. SubscribeOpen12LeadConnection takes
        /// EventDelegate and carries no payload.
        /// </summary>
        void SubscribeOpenXmlFile(ObjectDelegate listener);                     /// Open Xml File subscribe

        void SubscribeAddXmlCases(ObjectDelegate listener);                     /// Add Xml Cases subscribe

        void SubscribeOpenXmlDataRecord(ObjectDelegate listener);               /// Open Xml Data Record subscribe
        void SubscribeAddXmlDataRecords(ObjectDelegate listener);

        void SubscribeOpenXml12LeadReport(ObjectDelegate listener);             /// Open Xml 12-Lead Report subscribe

        void SubscribeOpen12LeadConnection(EventDelegate listener);             /// Open 12Lead uploader subscribe

        void SubscribeAddXml12LeadReport(ObjectDelegate listener);              /// Add Xml 12-Lead Report subscribe

        void SubscribeOpenTdrFile(ObjectDelegate listener);                     /// Open Tdr File subscribe

        void SubscribeOpenTdrDataRecord(ObjectDelegate listener);               /// Open Tdr Data Record subscribe

        void SubscribeTdpComparison(ObjectDelegate listener);                   /// Tdp Comparison subscribe
        #endregion

        #region Save Session Sub
        void SubscribeStartFileOpen(ObjectDelegate listener);                   /// Start Binary Open subscribe

        void SubscribeStartDataXmit(ObjectDelegate listener);                   /// Start Data Xmit subscribe

        void SubscribeSaveAsBinary(ObjectDelegate listener);                    /// Save as Binary File subscribe
        #endregion

        #region Save File Sessions

        void SubscribeSaveXmlFile(ObjectDelegate listener);             /// Save XML File subscribe

        void SubscribeSaveTdrFile(ObjectDelegate listener);

        void SubscribeSaveCsvFile(ObjectDelegate listener);

        void SubscribeSaveAedAdvisoryFile(ObjectDelegate listener);

        #endregion

        void SubscribeStartFileSave(ObjectDelegate listener);

        #region Data Display Subscribes

        void SubscribeDisplayRawData(ObjectDelegate listener);          /// Display raw data subscribe

        void SubscribeDisplayTreatmentSummary(ObjectDelegate listener); /// Display treatment summary subscribe

        #endregion


        #region Update Display Subscribes
        void SubscribeRefreshDisplay(ObjectDelegate listener);

        void SubscribeReadRecord(ObjectDelegate listener);              /// Read Record subscribe

        void SubscribeDisplayErrorEvent(ObjectDelegate listener);       /// Display Error Event subscribe
        #endregion

        void SubscribeQuickSearchEvent(ObjectDelegate listener);

        #region XslTransform Subs
        void SubscribeXslTransformEvent(ObjectDelegate listener);              /// Xsl Transform subscribe
        #endregion

        #region Form States Subs
        void SubscribeCaseSelectonChange(ObjectDelegate listener);      /// Case  subscribe
        #endregion
        #endregion
        #endregion

        #region Model Method Exposure
        #region XML File Session Methods
        /// <summary>
        /// Open an XML file for processing.
        /// </summary>
        /// <param name="fileName">String with file name and path of XML containing current TDR data.</param>
        int OpenXmlFile(string fileName);

        /// <summary>
        /// Start the device uploader transmission.
        /// </summary>
        /// <param name="deviceName">The name of the connected device to transmit from.</param>
        /// <param name="xmitDisplay">Transmission display text.</param>
        void StartTransmission(string deviceName, string xmitDisplay);
#endregion

        #region FormattedDataModel Passthrough Wrappers
        int LoadXml(string xml, bool initialize);
        /// <summary>
        /// caseListId is passed by ref, so the implementation can write a case list id back to the
        /// caller.
        /// </summary>
        int LoadXml(string xml, bool initialize, bool fireEvents, ref int caseListId);
        void FireXmlCasesEvent(bool initialize);
        void LoadXmlDocument(long length, XmlDocument xmlDoc);
        int OpenJsonFile(string fileName);
        #endregion
        #region Tdr Session Methods
        /// <summary>
        /// Open an TDR file for processing.
        /// </summary>
        /// <param name="fileName">String with file name and path of the TDR file.</param>
        void OpenTdrFile(string fileName);
        #endregion

        #region Comparison Session Methods
        /// <summary>
        /// Open an TDP file for processing.
        /// </summary>
        /// <param name="fileName">String with file name and path of the TDP file.</param>
        int OpenTdpFile(string fileName);
        #endregion

        void Start12LeadClientConnection();

        void Start12LeadUpload();

        void StartCaseUpload();

        bool Add12LeadReport(string reportXmlString);

        #region FormattedDataModel File Save Methods
        /// <summary>
        /// Save to current case to XML file.
        /// </summary>
        /// <param name="fileName">String with file name and path to write XML to.</param>
        void SaveXmlFile(string fileName);

        /// <summary>
        /// Save to current case to XML file.
        /// </summary>
        /// <param name="fileName">String with file name and path to write XML to.</param>
        void SaveXmlFile(string fileName, string xsltTransformFile);

        void SaveXmlFile(string fileName, bool includeMaintenance, bool includeSystem, bool includeTrace, bool originalXml);

        void SaveTransformFile(string fileName, string xsltTransformFile, bool includeMaintenance, bool includeSystem, bool includeTrace);
        string GetTransformString(string xsltTransformFile, bool includeMaintenance, bool includeSystem, bool includeTrace);
        
        /// <summary>
        /// Save the current data record as a TDR.
        /// </summary>
        /// <param name="fileName">String with file name and path to write TDR to.</param>
        void SaveBinaryRecord(string fileName);

        void SaveAedAdvisoryFiles(string fileName);

        void SaveXmlSegment(string fileName);

        void SaveTdrFile(string fileName);

        /// <summary>
        /// Two CSV overloads: one selects records by numeric record type id, the other by partition
        /// name.
        /// </summary>
        void SaveCsvFile(string fileName, byte recordTypeId);

        void SaveCsvFile(string fileName, string partitionName);

        void SaveCsvGraphFile(string fileName);
        #endregion

        #region FormattedDataModel Processing Methods
        /// <summary>
        /// Compare the data in the TDR (xml) to a TDP.
        /// </summary>
        /// <param name="fileName">String wtih the file name and path of the TDP to open.</param>
        /// <param name="reportFile">Output report file for comparison results.</param>
        int CompareToTdp(string fileName, string reportFile);

        string CompareHeader(DataTransfer.DtoDataRecord dto);
        #endregion

        #region Session Methods
        /// <summary>
        /// Gets a list of the user cases that are known.
        /// </summary>
        /// <returns>A list of user cases.</returns>
        List<CaseDto> GetCaseList();

        /// <summary>
        /// Gets a complete event, both sensor data and record data for on case event. 
        /// </summary>
        /// <param name="caseListId">The current case.</param>
        /// <param name="eventIndex">The event effective time.</param>
        /// <returns>DtoDataRecord with all event information.</returns>
        DtoDataRecord GetEvent(ushort caseListId, uint eventIndex);

        /// <summary>
        /// Returns a list of event records with errors for the current open TDR file.
        /// </summary>
        List<DtoDataRecord> GetErrorEvents();

        DtoDataRecord GetDataRecord(uint dataRecordNumber);

        /// <summary>
        /// Returs a list of all records in the file
        /// </summary>
        List<DtoDataRecord> GetRecordList();

        /// <summary>
        /// Get the dictionary of continuous wave numbers.
        /// </summary>
        SortedDictionary<uint, ContinuousWaveformDto> GetContinuousWaves();

        /// <summary>
        /// Get the dictionary of trend numbers.
        /// </summary>
        SortedDictionary<uint, TrendEventDto> GetTrends();

        SortedDictionary<string, int> SortRecordTypes(List<DtoDataRecord> records);
        /// <summary>
        /// This overload takes an existing dictionary, so a caller can pass in the result of an
        /// earlier call.
        /// </summary>
        SortedDictionary<string, int> SortRecordTypes(SortedDictionary<string, int> sortedRecordTypes, List<DtoDataRecord> records);

        /// <summary>
        /// Parses all the waveform data from the file for the provided case
        /// Returns a list of waveform data objects.
        /// </summary>
        /// <param name="caseListId"></param>
        List<WaveformDataXXX> GetWaveformData(ushort caseListId);

        /// <summary>
        /// Gets the event records of a case.
        /// </summary>
        /// <param name="caseListId"></param>
        List<DtoDataRecord> GetCaseEvents(string caseListId);

        /// <summary>
        /// Same as the string overload but takes the numeric case list id.
        /// </summary>
        List<DtoDataRecord> GetCaseEvents(ushort caseListId);

        DefibFireEventDto GetRelatedDefib(SnapshotReportDto snapshotDto);

        AnnotationAlarmDto GetRelatedAlarm(SnapshotReportDto snapshotDto);


        string GetTitleForSelectedTag(string tag);
        string GetTagForSelectedTitle(string title);
        #endregion

        #region Data Display Methods

        void DisplayRawData(bool display);
        void DisplayTreatmentSummary(bool display);
        #endregion

        #region Update and Refresh Methods

        void DisplayWaveDetails(ushort dataChannelUnitTypeId);

        void ChangeWaveDetails(ushort dataChannelUnitTypeId);

        /// <summary>
        /// Refresh the display for the current case, tab, and current toggle states for types.
        /// </summary>
        void RefreshDisplay();

        void QuickSearch(string searchText);

        IEnumerable<DtoDataRecord> GetRecordList(string tabName);
        #endregion
        #endregion

        TreeSelectionDto TreeSelection { get; set; }
        DtoDataRecord SelectedDataRecord { get; }
        /// <summary>
        /// A ushort, so case list ids range from 0 to 65535, matching the ushort parameters above.
        /// </summary>
        ushort CurrentCaseListId { get; }

        string GetAudioFileForCase(ushort caseListId);
        string CreateAudioFilePath(string UniqueCaseId);

        // Properties for public use
        int MajorVersion { get; }
        int MinorVersion { get; }
        TdpFileDescriptor FileDescriptor { get; }
        string CurrentDataSource { get; }
        string FileNameNoExt { get; }

        string CurrentCaseAudioFile { get; }
        ulong CurrentCaseAudioStart { get; }

        string LastAedAdvisoryFolder { get; set; }
        string LastCsvFolder { get; set; }
        string LastTdrFolder { get; set; }

        // Used for Demographics presentation
        DeviceConfigurationDto DeviceConfiguration { get; }
        TimeZoneEnum FileTimeZone { get; }
        ObjectComparison CurrentTabComparison { get; }
        DtoDataRecord SystemCounters { get; }
        DtoDataRecord FRAM { get; }

    }
}
