/*
 * Runs three kinds of background batch work over the top-level *.tdp files of a folder: text
 * search, validation and XSL transformation. Progress goes out only through events that listeners
 * register with the Subscribe methods. Search and validation copy their inputs into fields, then
 * start a thread that opens each file with a TdpFile and reads records or cases according to the
 * processing mode. That thread raises one event per file and a completion event at the end.
 * Transforms configure a new XslProcessor, run its batch on a thread, and turn its callbacks into
 * this model's events. The folder-memory properties pass straight through to the main menu model
 * held by ModelHelper.
 */
using System;
using System.IO;
using Domain;
using Presenter;
using DataTransfer;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using DataSource;

namespace Model
{
    /// <summary>
    /// This is a class that implements the functionality for the File Convert Tool
    /// </summary>
    public class FileToolModel : IFileToolModel
    {
        #region Model Event handlers and current file selections
        /// <summary>
        /// Search events. Per-file payloads are object arrays that start with the folder and the
        /// short file name, so one listener can route updates for several folders.
        /// </summary>
        private event ObjectDelegate displaySearchFileEvent;
        private event ObjectDelegate searchResultEvent;
        private event ObjectDelegate fileSearchedEvent;
        private event EventDelegate searchCompleteEvent;

        /// <summary>
        /// Validation events use the same payload layout as search: folder, short name, then a
        /// message or record.
        /// </summary>
        private event ObjectDelegate displayValidationFileEvent;
        private event ObjectDelegate validationErrorEvent;
        private event ObjectDelegate fileValidatedEvent;
        private event EventDelegate validationCompleteEvent;
        /// <summary>
        /// Folder captured when a transform starts. It is echoed as the first element of every
        /// transform event payload, because the processor callbacks only pass file names.
        /// </summary>
        private string mTransformFolder;

        private event ObjectDelegate displayTransformFileEvent;
        private event ObjectDelegate startTransformEvent;
        private event ObjectDelegate transformResultEvent;
        private event ObjectDelegate transformErrorEvent;
        private event ObjectDelegate fileTransformedEvent;
        private event EventDelegate transformCompleteEvent;
        #endregion

        /// <summary>
        /// Built fresh by each StartXslTransform call and set to null by transformCompleteHandler
        /// once the batch reports completion.
        /// </summary>
        private XslProcessor mXslProcessor;

        /// <summary>
        /// Written by ValidateFolder just before the thread starts, and read only on that thread.
        /// </summary>
        private string mValidationFolderName;

        /// <summary>
        /// Search inputs handed from StartSearch to SearchThread. A null record type or a RecordId
        /// of 0 means records of every type are searched.
        /// </summary>
        private RecordType mSearchRecordType;
        private string mSearchDisplayName;

        #region Public properties
        /// <summary>
        /// SearchThread and DisplaySearchList list files from this property rather than from an
        /// argument, so it must be set before either is called.
        /// </summary>
        public string CurrentSearchFolder { get; set; }
        public string CurrentValidationFolder { get; set; }
        public string CurrentTransformFolder { get; set; }

        public string CurrentFileSelection { get; set; }

        /// <summary>
        /// Stored on the main menu model rather than here, so the value is shared with that model.
        /// </summary>
        public string LastTdrFolderName
        {
            get { return ModelHelper.MainMenuModel.LastTdrFolder; }
            set { ModelHelper.MainMenuModel.LastTdrFolder = value; }
        }

        /// <summary>
        /// Gets or sets the last folder selected that contains XSL transforms
        /// </summary>
        public string LastXslFolder
        {
            get { return ModelHelper.MainMenuModel.LastXslFolder; }
            set { ModelHelper.MainMenuModel.LastXslFolder = value; }
        }

        /// <summary>
        /// Gets or sets the last folder selected for XSL output
        /// </summary>
        public string LastXslOutputFolder
        {
            get { return ModelHelper.MainMenuModel.LastXslOutputFolder; }
            set { ModelHelper.MainMenuModel.LastXslOutputFolder = value; }
        }


        public string LastTransformFolder
        {
            get { return ModelHelper.MainMenuModel.LastTransformFolder; }
            set { ModelHelper.MainMenuModel.LastTransformFolder = value; }
        }
        /// <summary>
        /// Set to true before a transform thread starts and back to false only in
        /// transformCompleteHandler. transformExceptionHandler leaves it unchanged.
        /// </summary>
        public bool TransformInProgress { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the FileToolModel class
        /// </summary>
        public FileToolModel()
        {
            // Registers this instance with ModelHelper. Each new instance replaces the previously
            // registered one.
            ModelHelper.FileToolModel = this;
        }
        #endregion

        #region Public Subscription methods
        /// <summary>
        /// Each Subscribe method adds to a multicast event. No removal exists here, and a listener
        /// added twice is invoked twice.
        /// </summary>
        public void SubscribeDisplaySearchFile(ObjectDelegate listener)
        {
            displaySearchFileEvent += listener;
        }

        public void SubscribeDisplayValidationFile(ObjectDelegate listener)
        {
            displayValidationFileEvent += listener;
        }

        public void SubscribeDisplayTransformFile(ObjectDelegate listener)
        {
            displayTransformFileEvent += listener;
        }

        public void SubscribeSearchResult(ObjectDelegate listener)
        {
            searchResultEvent += listener;
        }

        /// <summary>
        /// Listeners added here receive the plain message strings that the XSL processor reports
        /// through transformMessageHandler.
        /// </summary>
        public void SubscribeMessageResult(ObjectDelegate listener)
        {
            transformResultEvent += listener;
        }

        public void SubscribeValidationError(ObjectDelegate listener)
        {
            validationErrorEvent += listener;
        }

        public void SubscribeTransformError(ObjectDelegate listener)
        {
            transformErrorEvent += listener;
        }

        public void SubscribeFileSearched(ObjectDelegate listener)
        {
            fileSearchedEvent += listener;
        }

        public void SubscribeSearchComplete(EventDelegate listener)
        {
            searchCompleteEvent += listener;
        }

        public void SubscribeFileValidated(ObjectDelegate listener)
        {
            fileValidatedEvent += listener;
        }

        public void SubscribeValidationComplete(EventDelegate listener)
        {
            validationCompleteEvent += listener;
        }

        public void SubscribeStartTransform(ObjectDelegate listener)
        {
            startTransformEvent += listener;
        }

        public void SubscribeFileTransformed(ObjectDelegate listener)
        {
            fileTransformedEvent += listener;
        }

        public void SubscribeTransformComplete(EventDelegate listener)
        {
            transformCompleteEvent += listener;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Enumerates CurrentSearchFolder; folderName only labels the payloads. Each payload is a
        /// string array holding the folder label and the file name.
        /// </summary>
        public void DisplaySearchList(string folderName)
        {
            string[] filenames = Directory.GetFiles(CurrentSearchFolder, "*.tdp", SearchOption.TopDirectoryOnly);

            foreach (string filename in filenames)
            {
                if (displaySearchFileEvent != null)
                    displaySearchFileEvent(new string[] { folderName, Path.GetFileName(filename) });
            }
        }

        /// <summary>
        /// Returns at once. Every search event is raised on the new thread, so listeners run off
        /// the caller's thread.
        /// </summary>
        public void StartSearch(RecordType searchRecordType, string searchDisplayName)
        {
            mSearchRecordType = searchRecordType;
            mSearchDisplayName = searchDisplayName;
            Thread thread = new Thread(SearchThread);
            thread.Start();
        }

        /// <summary>
        /// Thread body for StartSearch. It searches each file in turn, reporting matches and a
        /// per-file summary, then raises searchCompleteEvent.
        /// </summary>
        public void SearchThread()
        {
            string[] filenames = Directory.GetFiles(CurrentSearchFolder, "*.tdp", SearchOption.TopDirectoryOnly);

            // Global reader settings are saved here and restored after the loop, so the temporary
            // changes below are undone once every file has been searched.
            bool loadTraceData = TdrProperties.LoadDefibTraceData;
            // Trace loading is on only when a record type is given and it is a trace record. For
            // example, a null record type switches trace loading off for the search even if the
            // user had it on.
            TdrProperties.LoadDefibTraceData = mSearchRecordType != null && RecordTypes.IsTraceRecord(mSearchRecordType.RecordId);
            uint maxDataRecordsTemp = TdrProperties.MaxDataRecords;
            // uint.MaxValue removes the record limit, so the whole of each file is searched.
            TdrProperties.MaxDataRecords = uint.MaxValue;

            // The dialog appears only when this search turned trace loading on, not when the user
            // already had it enabled.
            if (TdrProperties.LoadDefibTraceData && !loadTraceData)
            {
                ModelHelper.DisplayInfoDialog(string.Format(
                    "To search for the {0} record, the Load Trace Data option will be temporarily enabled. " +
                    "If you want to see the {0} records in the main viewer, you will need to turn on the Load Trace Data option before opening a file which contains the records.",
                    mSearchRecordType.RecordName), "Loading Trace Data");
            }
            

            foreach (string filename in filenames)
            {
                string shortFilename = Path.GetFileName(filename);
                // The no-op delegates discard any reader messages and per-record callbacks during
                // the batch.
                TdpFile tdpFile = new TdpFile(messageDelegate, readRecordDelegate);
                if (tdpFile.Open(filename, false))
                {
                    try
                    {
                        // The processing mode chooses between reading records and reading cases.
                        // The matching below works on DataRecordList either way.
                        if (TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.Normal)
                        {
                            tdpFile.ReadRecords();
                        }
                        else
                        {
                            tdpFile.ReadCases();
                        }

                        // Both sides are lowercased, so matching ignores case: "shock" matches a
                        // display name of "SHOCK Delivered". An empty search string matches every
                        // record.
                        string displayNameLower = mSearchDisplayName.ToLower();

                        //If searchRecordType == 0, this means that the user entered a search string, but did not want to specify a record type, so search all records. Else, restrict the search to records
                        //of only one recordID
                        IEnumerable<DtoDataRecord> matches;
                        // The query is lazy. Count() and the foreach below each run the filter
                        // again over DataRecordList.
                        matches = mSearchRecordType != null && mSearchRecordType.RecordId != 0 ? tdpFile.DataRecordList.Values.Where(ddr => ddr.Header.RecordId == mSearchRecordType.RecordId && ddr.DisplayName.ToLower().Contains(displayNameLower)) :
                            tdpFile.DataRecordList.Values.Where(ddr => ddr.DisplayName.ToLower().Contains(displayNameLower));

                        // Matches are reported only when displaySearchFileEvent also has
                        // listeners.
                        if (matches.Count() > 0 && searchResultEvent != null && displaySearchFileEvent != null)
                        {
                            foreach (DtoDataRecord ddr in matches)
                                searchResultEvent(new object[] { CurrentSearchFolder, shortFilename, ddr });
                        }

                        // Produces, for example, "a.tdp - (3 found)". The trailing false in the
                        // payload marks a file that was read without error.
                        string smsg = string.Format("{0} - ({1} found)", shortFilename, matches.Count());
                        fileSearchedEvent(new object[] { CurrentSearchFolder, shortFilename, smsg, false });
                    }
                    catch (Exception ex)
                    {
                        // Any exception while reading or matching becomes a per-file message
                        // flagged true, and the loop goes on to the next file.
                        string vmsg = string.Format("{0} - (File read error: {1})", shortFilename, ex.Message);
                        fileSearchedEvent(new object[] { CurrentSearchFolder, shortFilename, vmsg, true });
                    }
                    finally
                    {
                        // The file is closed whether reading succeeded or threw.
                        tdpFile.Close();
                    }
                }
                else
                {
                    // A file that cannot be opened is reported with the error flag and is never
                    // closed, since it was not opened.
                    string vmsg = string.Format("{0} - (File open error)", shortFilename);
                    fileSearchedEvent(new object[] { CurrentSearchFolder, shortFilename, vmsg, true });
                }
            }

            TdrProperties.LoadDefibTraceData = loadTraceData;
            TdrProperties.MaxDataRecords = maxDataRecordsTemp;

            // Raised once, after the trace and record-limit settings are restored.
            if (searchCompleteEvent != null)
                searchCompleteEvent();
        }

        /// <summary>
        /// Unlike DisplaySearchList, this method lists and labels the folder that is passed in.
        /// </summary>
        public void DisplayValidationList(string folderName)
        {
            string[] filenames = Directory.GetFiles(folderName, "*.tdp", SearchOption.TopDirectoryOnly);

            foreach (string filename in filenames)
            {
                if (displayValidationFileEvent != null)
                    displayValidationFileEvent(new string[] { folderName, Path.GetFileName(filename) });
            }
        }

        /// <summary>
        /// Returns at once, and all validation events are raised on the new thread.
        /// </summary>
        public void ValidateFolder(string validationFolderName)
        {
            mValidationFolderName = validationFolderName;
            Thread thread = new Thread(ValidateFolderThread);
            thread.Start();
        }

        /// <summary>
        /// Reads each file fully and reports its error count. Files with errors also have their
        /// problem records reported through validationErrorEvent.
        /// </summary>
        public void ValidateFolderThread()
        {
            string[] filenames = Directory.GetFiles(mValidationFolderName, "*.tdp", SearchOption.TopDirectoryOnly);

            foreach (string filename in filenames)
            {
                string shortFilename = Path.GetFileName(filename);
                TdpFile tdpFile = new TdpFile(messageDelegate, readRecordDelegate);
                if (tdpFile.Open(filename, false))
                {
                    int errors = 0;
                    try
                    {
                        // The value returned by the read is used as the file's error count.
                        errors = TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.Normal ? tdpFile.ReadRecords() : tdpFile.ReadCases();
                        string smsg = string.Format("{0} - ({1} errors)", shortFilename, errors);
                        // With no fileValidatedEvent listener, validationErrorEvent is not raised
                        // either, because both are inside this block.
                        if (fileValidatedEvent != null)
                        {
                            //Determine whether or not to display clear button, which is true only if there is a problem record in the file
                            bool clearButtonDisplay = false;
                            // For example, 2 errors produce "x.tdp - (2 errors)" with the flag
                            // true. The records reported are those whose MediaRecord has
                            // exceptions.
                            if (errors > 0)
                            {
                                clearButtonDisplay = true;
                                IEnumerable<DtoDataRecord> exceptionRecords = tdpFile.DataRecordList.Values.Where(ddr => ddr.MediaRecord != null && ddr.MediaRecord.HasExceptions);
                                foreach (DtoDataRecord ddr in exceptionRecords)
                                {
                                    if (validationErrorEvent != null)
                                        validationErrorEvent(new object[] { mValidationFolderName, shortFilename, ddr });
                                }
                            }
                            fileValidatedEvent(new object[] { mValidationFolderName, shortFilename, smsg, clearButtonDisplay });
                        }
                    }
                    catch (Exception ex)
                    {
                        string vmsg = string.Format("{0} - (File read error: {1})", shortFilename, ex.Message);
                        // A read failure also sets the flag to true, so the file gets the same
                        // clear-button treatment as one with errors.
                        fileValidatedEvent(new object[] { mValidationFolderName, shortFilename, vmsg, true });
                    }
                    finally
                    {
                        tdpFile.Close();
                    }
                }
                else
                {
                    string vmsg = string.Format("{0} - (File open error)", shortFilename);
                    fileValidatedEvent(new object[] { mValidationFolderName, shortFilename, vmsg, true });
                }
            }

            if (validationCompleteEvent != null)
                validationCompleteEvent();
        }

        /// <summary>
        /// Intentionally empty callbacks that are passed to every batch TdpFile, so batch reads
        /// stay silent.
        /// </summary>
        private void messageDelegate(string message, string title)
        {
        }

        private void readRecordDelegate(DtoDataRecord ddr)
        {
        }

        /// <summary>
        /// This method opens the file with the specified filename in the main viewer
        /// </summary>
        /// <param name="filename">The path of the file to open</param>
        public void OpenTdpFile(string filename)
        {
            // The file is opened by the main menu model rather than by this model.
            ModelHelper.MainMenuModel.OpenTdpFile(filename);
        }

        public void DisplayTransformList(string folderName)
        {
            string[] filenames = Directory.GetFiles(folderName, "*.tdp", SearchOption.TopDirectoryOnly);

            foreach (string filename in filenames)
            {
                if (displayTransformFileEvent != null)
                    displayTransformFileEvent(new string[] { folderName, Path.GetFileName(filename) });
            }
        }

        /// <summary>
        /// Per-file mode: each input is transformed into its own file in outputFolder, using
        /// outputExtension.
        /// </summary>
        public void StartXslTransform(string folderName, string outputFolder, string outputExtension, string xslFile,
            bool includeMaintenance, bool includeSystem, bool includeTrace)
        {
            mTransformFolder = folderName;
            // The processor calls back into the handlers below, and those handlers raise this
            // model's transform events.
            mXslProcessor = new XslProcessor(fileStartHandler, fileTransformedHandler, transformMessageHandler, transformErrorHandler, transformCompleteHandler, transformExceptionHandler);
            mXslProcessor.BatchFolder = folderName;
            mXslProcessor.BatchOutFolder = outputFolder;
            mXslProcessor.OutputExt = outputExtension;
            mXslProcessor.XsltFile = xslFile;
            mXslProcessor.IncludeMaintenanceLog = includeMaintenance;
            mXslProcessor.IncludeSystemLog = includeSystem;
            mXslProcessor.IncludeTraceLog = includeTrace;

            Thread thread = new Thread(xslBatchProcessorThread);
            // Set before Start, so the completion handler's reset to false cannot be overwritten
            // if the batch finishes quickly.
            TransformInProgress = true;
            thread.Start();
        }

        /// <summary>
        /// Single-output mode: all inputs go into one file wrapped by header and footer files. For
        /// example, an outputFile of "reports\summary.xml" gives a BatchOutFolder of "reports" and
        /// an OutputFile of "summary.xml".
        /// </summary>
        public void StartXslTransform(string folderName, string outputFile, string headerFile, string footerFile, string xslFile,
            bool includeMaintenance, bool includeSystem, bool includeTrace)
        {
            mTransformFolder = folderName;
            mXslProcessor = new XslProcessor(fileStartHandler, fileTransformedHandler, transformMessageHandler, transformErrorHandler, transformCompleteHandler, transformExceptionHandler);
            mXslProcessor.BatchFolder = folderName;
            mXslProcessor.OneFile = true;
            mXslProcessor.BatchOutFolder = System.IO.Path.GetDirectoryName(outputFile);
            mXslProcessor.OutputFile = System.IO.Path.GetFileName(outputFile);
            mXslProcessor.OneFileHeader = headerFile;
            mXslProcessor.OneFileFooter = footerFile;
            mXslProcessor.XsltFile = xslFile;
            mXslProcessor.IncludeMaintenanceLog = includeMaintenance;
            mXslProcessor.IncludeSystemLog = includeSystem;
            mXslProcessor.IncludeTraceLog = includeTrace;

            Thread thread = new Thread(xslBatchProcessorThread);
            TransformInProgress = true;
            thread.Start();
        }

        /// <summary>
        /// Thread body. Every transform event is raised on this thread through the processor's
        /// callbacks.
        /// </summary>
        private void xslBatchProcessorThread()
        {
            mXslProcessor.ProcessBatch();
        }

        /// <summary>
        /// Marks a file as started. The false flag means no error so far.
        /// </summary>
        private void fileStartHandler(string fileName)
        {
            if (startTransformEvent != null)
            {
                string shortFilename = System.IO.Path.GetFileName(fileName);
                string tmsg = string.Format("{0} - Processing...", shortFilename);
                startTransformEvent(new object[] { mTransformFolder, shortFilename, tmsg, false });
            }
        }

        /// <summary>
        /// An errorCount of 0 gives "a.tdp - Complete" with the flag false. An errorCount of 3
        /// gives "a.tdp - Complete (3 errors)" with the flag true.
        /// </summary>
        private void fileTransformedHandler(string fileName, int errorCount)
        {
            if (fileTransformedEvent != null)
            {
                string shortFilename = System.IO.Path.GetFileName(fileName);
                if (errorCount == 0)
                {
                    string tmsg = string.Format("{0} - Complete", shortFilename);
                    fileTransformedEvent(new object[] { mTransformFolder, shortFilename, tmsg, false });
                }
                else
                {
                    string tmsg = string.Format("{0} - Complete ({1} errors)", shortFilename, errorCount);
                    fileTransformedEvent(new object[] { mTransformFolder, shortFilename, tmsg, true });
                }
            }
        }

        /// <summary>
        /// A per-file exception is reported as a completed file with the error flag set.
        /// TransformInProgress is not cleared here.
        /// </summary>
        private void transformExceptionHandler(string fileName, Exception ex)
        {
            string shortFilename = System.IO.Path.GetFileName(fileName);
            string tmsg = string.Format("{0} - Exception ({1})", shortFilename, ex.Message);
            fileTransformedEvent(new object[] { mTransformFolder, shortFilename, tmsg, true });
        }

        private void transformMessageHandler(string message)
        {
            if (transformResultEvent != null)
                transformResultEvent(message);
        }

        /// <summary>
        /// Forwards one problem record for a file, using the same folder and short-name payload
        /// layout as the other transform events.
        /// </summary>
        private void transformErrorHandler(string fileName, DtoDataRecord ddr)
        {
            string shortFilename = System.IO.Path.GetFileName(fileName);
            transformErrorEvent(new object[] { mTransformFolder, shortFilename, ddr });
        }

        /// <summary>
        /// State is cleared before listeners are notified, so a listener reacting to completion
        /// sees TransformInProgress as false and can start another transform.
        /// </summary>
        private void transformCompleteHandler()
        {
            TransformInProgress = false;
            mXslProcessor = null;
            if (transformCompleteEvent != null)
                transformCompleteEvent();
        }
        #endregion
    }
}
