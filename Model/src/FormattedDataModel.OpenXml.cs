using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using DataTransfer;
using Domain;
using Presenter;
using TdrDomain;
using XmlDomain;

using Newtonsoft.Json.Linq;

namespace Model
{
    /// <summary> 
    /// Class representing the TDR model layer for swtiching between the different display views of TDR data.
    /// </summary>
    public partial class FormattedDataModel : IFormattedDataModel
    {
        /// <summary>
        /// Method for loading an XML file
        /// </summary>
        public int OpenXmlFile(string fileName)
        {
            // If connected to a device, disconnect first
            if (TdrProperties.ServerConnected)
            {
                ModelHelper.ClientConnectionModel.DisconnectFromServer();
            }

            // Reset before reading so the returned count covers only validation problems raised by
            // this load.
            mXmlExceptionCount = 0;

            // If we're already viewing an open file, set the file replay time the the last time on the old file
            //      (prior to opening the new file)
            if (startFileOpenEvent != null)
            {
                // Raised before mXmlFileName is replaced, so subscribers still see the previous
                // file's state while handling the switch.
                startFileOpenEvent(fileName);
            }

            mXmlFileName = fileName;
            TdrProperties.CurrentSourceType = TdrProperties.TdrSourceType.Xml;
            mFileDescriptor = null;
            mDeviceConfigurationDto = null;
            // Record numbers restart at 1 and are used as dictionary keys, so a duplicate within
            // one load would make Add throw.
            mRecordNumber = 1;

            // Create the node readers for determining the XML file version
            var fileInfo = new FileInfo(fileName);
            // The reader is opened twice: this pass only reads root attributes to pick the schema
            // version, because the schema must be chosen before the validating reader is created.
            using (XmlReader nodeValidatingReader = XmlReader.Create(fileName))
            { 
                // Read to the first element in the XML
                nodeValidatingReader.MoveToContent();

                // Check the XML file schema version
                string xmlFileVersion = nodeValidatingReader.GetAttribute("SchemaVersion");
                // Newer files carry SchemaVersion; XmlVersion is only consulted when it is absent,
                // and a file with neither is treated as schema version 1.
                if (xmlFileVersion == null)
                {
                    xmlFileVersion = nodeValidatingReader.GetAttribute("XmlVersion");
                }

                if (xmlFileVersion != null)
                {
                    // Int32.Parse throws on a non-numeric attribute, so a malformed version aborts
                    // the open before any record lists are cleared.
                    TdrProperties.XmlFileVersion = Int32.Parse(xmlFileVersion);
                }
                else
                {
                    TdrProperties.XmlFileVersion = 1;
                }

                // Check the TDR app version the XML file was written with. If not TDR 6 or higher, the TdrVersion attribute 
                //      will not be in the XML and the default is that the file was written by TDR 4 (Version = "5" and "6" were 
                //      used for internal development). Device we add Version="0" if the device/viewer did not recognize the
                //      firmware version
                string appVersion = TdrProperties.XmlFileVersion > 3 ? nodeValidatingReader.GetAttribute("TdrVersion") : nodeValidatingReader.GetAttribute("Version");
                // Schema versions above 3 keep the app version in TdrVersion, older ones in
                // Version; a missing value or "0" both map to major version 4.
                mFileMajorVersion = (appVersion == null || appVersion == "0") ? 4 : Int32.Parse(appVersion);
                // The cast to ushort silently wraps values above 65535 or below zero.
                mFileDescriptor = new TdpFileDescriptor(fileInfo.Length, (ushort)mFileMajorVersion);
            }

            // Create a new XMLValidatingReader object to initially parse the data records from the 
            //      XML file.  XML data will be inserted into the data objects up to a max of 2000 RR 
            //      intervals and Events at one time. If the same information is requested, it may be 
            //      read once more (this is the nature of this variable length XML file format).

            // Create a validating XML reader. Get the runtime directory from the assembly loaded.   
            string schemaFile = Path.Combine("XmlSchema", "v" + TdrProperties.XmlFileVersion, "RALBERENRoot.xsd");
            // Settings come back without validation when ValidateXml is off or the schema file
            // cannot be added, so the load still proceeds unvalidated in those cases.
            XmlReaderSettings settings = getSchemaValidationSettings(schemaFile);

            using (XmlReader nodeValidatingReader = XmlReader.Create(fileName, settings))
            {
                // Always an initial read: opening a file replaces the current lists rather than
                // appending to them.
                readInitialXml(nodeValidatingReader);
            }
            
            // A non-zero result means the file opened but produced validation events; it is not an
            // error code for a failed open.
            return mXmlExceptionCount;
        }

        public void StartTransmission(string deviceName, string xmitDisplay)
        {
            // If we're already viewing a transmission, set the file replay time the the last time on the old transmission
            //      (prior to opening the new transmission)
            if (startDataXmitEvent != null)
            {
                startDataXmitEvent(new string[] { deviceName, xmitDisplay });
            }
        }

        /// <summary>
        /// Method for loading a text stream of RALBEREN TDR 5.3+ XML (not other vendors EMS XML)
        /// </summary>
        public int LoadXml(string xml, bool initialize)
        {
            int initialCaseId = -1;
            return LoadXml(xml, initialize, true, ref initialCaseId);
        }

        public int LoadXml(string xml, bool initialize, bool fireEvents, ref int caseListId)
        {
            // If connected to a device, disconnect first
            if (TdrProperties.ServerConnected)
            {
                ModelHelper.ClientConnectionModel.DisconnectFromServer();
            }

            mXmlExceptionCount = 0;

            // Create a string reader to read in the XML using an XML reader, parse the XML file version and create an 
            //      FileDescriptor object.

            // First get the XML version to determine which XML schema to use
            using (var nodeValidatingReader = XmlReader.Create(new StringReader(xml)))
            {
                // Read to the first element in the XML
                nodeValidatingReader.MoveToContent();

                // Check the XML file schema version
                string xmlFileVersion = nodeValidatingReader.GetAttribute("SchemaVersion");
                if (xmlFileVersion == null)
                {
                    xmlFileVersion = nodeValidatingReader.GetAttribute("XmlVersion");
                }

                if (xmlFileVersion != null)
                {
                    TdrProperties.XmlFileVersion = Int32.Parse(xmlFileVersion);
                }
                else
                {
                    TdrProperties.XmlFileVersion = 1;
                }

                // Check the TDR app version the XML file was written with. If not TDR 6 or higher, the attribute will be absent
                string appVersion = TdrProperties.XmlFileVersion > 3 ? nodeValidatingReader.GetAttribute("TdrVersion") : nodeValidatingReader.GetAttribute("Version");
                mFileMajorVersion = (appVersion == null || appVersion == "0") ? 4 : Int32.Parse(appVersion);
                // Here the descriptor length is the character count of the string, not a byte
                // count as in the file path.
                mFileDescriptor = new TdpFileDescriptor(xml.Length, (ushort)mFileMajorVersion);
            }
            
            // Read the Xml data records and append to/overwrite the case ID in Case Library
            // Create a new XMLValidatingReader object to initially parse the data records from the           
            //      XML file.  XML data will be inserted into the data objects up to a max of 2000 RR 
            //      intervals and Events at one time. If the same information is requested, it may be 
            //      read once more (this is the nature of this variable length XML file format).

            // Create a validating XML reader. Get the runtime directory from the assembly loaded.            
            string schemaFile = Path.Combine("XmlSchema", "v" + TdrProperties.XmlFileVersion, "RALBERENRoot.xsd");
            XmlReaderSettings settings = getSchemaValidationSettings(schemaFile);

            using (XmlReader nodeValidatingReader = XmlReader.Create(new StringReader(xml), settings))
            {
                // initialize replaces everything; otherwise a negative caseListId appends new
                // cases, and a non-negative one adds events to that existing case.
                if (initialize)
                {
                    caseListId = readInitialXml(nodeValidatingReader, fireEvents);
                }
                else if (caseListId < 0)
                {
                    caseListId = addXmlContent(nodeValidatingReader, fireEvents);
                }
                else
                {
                    // The cast assumes caseListId fits in a ushort; the case list is keyed by
                    // ushort.
                    addXmlCaseEvents(nodeValidatingReader, (ushort)caseListId);
                }
            }
            
            return mXmlExceptionCount;
        }

        private XmlReaderSettings getSchemaValidationSettings(string xmlSchemaFile)
        {
            var settings = new XmlReaderSettings();
            if (TdrProperties.ValidateXml)
            {
                var schemaSet = new XmlSchemaSet();
                bool schemaAdded = false;
                try
                {
                    // Add throws if the schema file is missing or unreadable; the catch turns that
                    // into a dialog and leaves validation off instead of failing the load.
                    schemaSet.Add(null, Path.Combine(TdrProperties.ApplicationExecutablePath, xmlSchemaFile));
                    schemaAdded = true;
                }
                catch (Exception)
                {
                    ModelHelper.DisplayErrorDialog(String.Format("The TDR XML schema version {0} file could not be found at {1}. The XML will not be validated.", TdrProperties.XmlFileVersion, Path.Combine(TdrProperties.ApplicationExecutablePath, xmlSchemaFile)), "No XML Schema");
                }

                if (schemaAdded)
                {
                    settings.ValidationType = ValidationType.Schema;
                    settings.Schemas = schemaSet;
                    // Validation problems go to the handler rather than throwing, which lets the
                    // reader continue through an invalid document.
                    settings.ValidationEventHandler += xmlValidationEventHandler;
                }
            }

            return settings;
        }

        private int readInitialXml(XmlReader nodeReader)
        {
            return readInitialXml(nodeReader, true);
        }

        private int readInitialXml(XmlReader nodeReader, bool fireEvents)
        {
            // This call sets TdrProperties.ProcessingMode from the root element, so the switch
            // below depends on it running first.
            bool nextElementFound = initializeXmlInput(nodeReader);

            int initialCaseListId = -1;
            switch (TdrProperties.ProcessingMode)
            {
                case TdrProperties.ProcessingModeEnum.Standard:                   
                    // Case list is assigned as the data is read, starting with case ID zero to the last case parsed
                    mAssignedCaseListId = 0;

                    clearRecordLists();
                    mCaseList = new SortedDictionary<ushort, CaseDto>();
                    if (nextElementFound)
                    {
                        initialCaseListId = readXmlCase(nodeReader);
                    }

                    if (fireEvents && openXmlFileEvent != null)
                    {
                        openXmlFileEvent(mCaseList.Values.ToList());
                    }
                    break;

                case TdrProperties.ProcessingModeEnum.DataRecords:
                    mCaseList = null;
                    clearRecordLists();

                    // In data-records mode the reader is still on the root, so it must step past
                    // it to reach the first record.
                    nextElementFound = nodeReader.Read();
                    nextElementFound = ReadToNextElement(nodeReader, nextElementFound);

                    // Read the elements in the XML until nothing is left
                    if (nextElementFound)
                    {
                        readXmlDataRecords(nodeReader);
                    }

                    // Reset the tree selection to the root so the view does not keep pointing at a
                    // record from the previous load.
                    mTreeSelectionDto = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.TreeRoot, null);
                    var dataRecordList = mDataRecordList.Values.ToList();
                    if (fireEvents && openXmlDataRecordEvent != null)
                    {
                        openXmlDataRecordEvent(dataRecordList);
                    }
                    break;

                case TdrProperties.ProcessingModeEnum.Report12Lead:
                    mCaseList = null;
                    // Report mode builds fresh collections directly instead of calling
                    // clearRecordLists.
                    mDataRecordList = new SortedDictionary<uint, DtoDataRecord>();
                    mEcgRecordList = new SortedDictionary<string, DtoDataRecord>();
                    m12LeadReportList = new SortedDictionary<string, Report12LeadDto>();
                    mTabComparisonList = new Dictionary<string, ObjectComparison>();

                    if (nextElementFound)
                    {
                        readXml12LeadReport(nodeReader);
                    }

                    var report12LeadList = m12LeadReportList.Values.ToList();
                    if (fireEvents && openXml12LeadReportEvent != null)
                    {
                        openXml12LeadReportEvent(report12LeadList);
                    }
                    break;
            }

            // Stays -1 unless the standard case path ran, which callers use to tell that no case
            // was read.
            return initialCaseListId;
        }
        
        private int addXmlContent(XmlReader nodeReader)
        {
            return addXmlContent(nodeReader, true);
        }

        private int addXmlContent(XmlReader nodeReader, bool fireEvents)
        {
            bool nextElementFound = initializeXmlInput(nodeReader);

            int caseListId = -1;
            switch (TdrProperties.ProcessingMode)
            {
                // No lists are cleared here, so new cases and records append to the current ones;
                // mCaseList must already exist from an earlier standard load or this path fails.
                case TdrProperties.ProcessingModeEnum.Standard:                    
                    if (nextElementFound)
                    {
                        caseListId = readXmlCase(nodeReader);
                    }

                    if (fireEvents && addXmlCasesEvent != null)
                    {
                        addXmlCasesEvent(mCaseList.Values.ToList());
                    }
                    break;

                case TdrProperties.ProcessingModeEnum.DataRecords:
                    // Read the case XML until nothing is left
                    nextElementFound = nodeReader.Read();
                    nextElementFound = ReadToNextElement(nodeReader, nextElementFound);

                    if (nextElementFound)
                    {
                        readXmlDataRecords(nodeReader);
                    }

                    mTreeSelectionDto = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.TreeRoot, null);
                    var dataRecordList = mDataRecordList.Values.ToList();
                    if (fireEvents && addXmlDataRecordsEvent != null)
                    {
                        addXmlDataRecordsEvent(dataRecordList);
                    }
                    break;

                case TdrProperties.ProcessingModeEnum.Report12Lead:
                    if (nextElementFound)
                    {
                        readXml12LeadReport(nodeReader);
                    }

                    // Assumes m12LeadReportList was created by an earlier 12-lead load; appending
                    // also throws on a repeated TwelveLeadId.
                    var report12LeadList = m12LeadReportList.Values.ToList();
                    if (fireEvents && openXml12LeadReportEvent != null)
                    {
                        openXml12LeadReportEvent(report12LeadList);
                    }
                    break;
            }

            return caseListId;
        }

        private void addXmlCaseEvents(XmlReader nodeReader, ushort caseListId)
        {
            bool nextElementFound = true;
            // Events are added to an existing case, so the processing mode is not re-detected
            // here.
            nodeReader.MoveToContent();

            // Read the case XML until nothing is left
            nextElementFound = nodeReader.Read();
            nextElementFound = ReadToNextElement(nodeReader, nextElementFound);

            if (nextElementFound)
            {
                readXmlCaseEvents(nodeReader, caseListId);
            }
        }

        public void FireXmlCasesEvent(bool initialize)
        {
            // Nothing is raised for a null or empty case list, so listeners are not told about an
            // empty load.
            if (mCaseList != null && mCaseList.Count() > 0)
            {
                if (initialize)
                {
                    if (openXmlFileEvent != null)
                    {
                        openXmlFileEvent(mCaseList.Values.ToList());
                    }
                }
                else
                {
                    if (addXmlCasesEvent != null)
                    {
                        addXmlCasesEvent(mCaseList.Values.ToList());
                    }
                }
            }
        }

        private bool initializeXmlInput(XmlReader nodeReader)
        {
            bool nextElementFound = true;
            nodeReader.MoveToContent();
            // A TdrDataRecords root leaves the reader on the root element; the other modes advance
            // to the first child, so callers position the reader differently per mode.
            if (nodeReader.Name == "TdrDataRecords")
            {
                TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.DataRecords;
            }
            else
            {
                nextElementFound = nodeReader.Read();
                nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
                // The first child of the root decides between 12-lead reports and standard cases.
                if (nodeReader.Name == Report12LeadXml.XNameReport12Lead)
                {
                    TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.Report12Lead;
                }
                else
                {
                    TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.Standard;
                }
            }

            return nextElementFound;
        }
        
        private void readXml12LeadReport(XmlReader nodeReader)
        {
            bool nextElementFound = true;
            
            // Read the XML until nothing is left
            while (nextElementFound)
            {
                // A new report is created on every pass, including the last one that finds no more
                // content.
                var report12LeadDto = new Report12LeadDto(new Report12Lead());

                nextElementFound = nodeReader.Read();
                nextElementFound = ReadToNextElement(nodeReader, nextElementFound);

                NewCaseDto parentNewCaseDto = null;
                while (nextElementFound && nodeReader.NodeType != XmlNodeType.EndElement)
                {
                    string nodeXml = nodeReader.ReadOuterXml();
                    var nodeXElement = XElement.Parse(nodeXml);
                    // The factory result is cast with as, so an element that is not a
                    // DtoDataRecord gives null and fails on the next line.
                    var dataRecord = DtoObjectFactory.GetDtoObject(null, nodeXElement, null) as DtoDataRecord;
                    dataRecord.RecordNumber = mRecordNumber++;
                    dataRecord.GetPayloadDetails(null);
                    dataRecord.GetConfigurations();
                    // Exceptions collected by the validation handler since the last call are
                    // attached to this record.
                    dataRecord.MediaRecord.AddExceptions(getXmlExceptions());                   

                    dataRecord.OriginalXml = nodeXElement;
                    if (dataRecord is NewCaseDto)
                    {
                        // When several NewCase records appear, only the last one's case is linked
                        // to the report.
                        parentNewCaseDto = dataRecord as NewCaseDto;
                    }

                    report12LeadDto.AddDto(dataRecord);

                    mDataRecordList.Add(dataRecord.RecordNumber, dataRecord);
                    
                    // Check for the opening tag of a new element and read until element
                    nextElementFound = ReadToNextElementOrEnd(nodeReader, nextElementFound);
                }

                if (parentNewCaseDto != null)
                {
                    report12LeadDto.PatientDataDto.CaseDto = parentNewCaseDto.CaseDto;
                    report12LeadDto.Ecg12LeadDto.CaseDto = parentNewCaseDto.CaseDto;
                }

                // Reports are keyed by TwelveLeadId, so two reports with the same ID make Add
                // throw.
                m12LeadReportList.Add(report12LeadDto.Ecg12LeadDto.Ecg12Lead.TwelveLeadId, report12LeadDto);

                // Check for the opening tag of the next report and read until next element
                nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
            }

            mFileIsDataRecords = false;
        }

        private void readXmlDataRecords(XmlReader nodeReader)
        {
            bool nextElementFound = true;

            // Read the XML until nothing is left
            while (nextElementFound)
            {   
                // Process the record
                var dataRecordNode = nodeReader.ReadOuterXml();
                var dataRecordXElement = XElement.Parse(dataRecordNode);
                var dataRecord = DtoObjectFactory.GetDtoObject(null, dataRecordXElement, null);
                dataRecord.RecordNumber = mRecordNumber++;

                // Add the record to the data record lists
                mDataRecordList.Add(dataRecord.RecordNumber, dataRecord);
                // Passing the ECG list lets the record register its ECG payload there; the 12-lead
                // path passes null instead.
                dataRecord.GetPayloadDetails(mEcgRecordList);
                dataRecord.GetConfigurations();
                dataRecord.MediaRecord.AddExceptions(getXmlExceptions());
                
                if (readRecordEvent != null)
                {
                    readRecordEvent(dataRecord);
                }

                // Check for the opening tag of a new element and read until next element
                nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
            }

            mFileIsDataRecords = true;
        }

        private ushort readXmlCase(XmlReader nodeReader)
        {
            // Stays 0 when no Case element is found, and afterwards holds the list ID of the last
            // case read.
            ushort caseListId = 0; // Keep track of the last case list ID, for when no encounter/transmission is present in the file

            // First loop through top-level XML elements until elements are exhausted
            bool nextElementFound = true;
            while (nextElementFound)
            {
                // The checks are an if/else-if chain, so each top-level element is consumed by
                // exactly one branch.
                if (nodeReader.Name == SystemCountersXmlMapper.XNameSystemCounters)
                {
                    // Parse the element in the XML for system counters and instantiate the System Counters DTO
                    var xElement = XElement.Parse(nodeReader.ReadOuterXml());
                    mSystemCounters = new SystemCountersDto(xElement);
                    mSystemCounters.MediaRecord.AddExceptions(getXmlExceptions());
                    mSystemCounters.RecordNumber = mRecordNumber++;
                    mSystemCounters.OriginalXml = xElement;
                    mDataRecordList.Add(mSystemCounters.RecordNumber, mSystemCounters);
                }
                else if (nodeReader.Name == "Fram")
                {
                    // Parse the element in the XML for the FRAM data and instantiate the FRAMDto object
                    var framElement = XElement.Parse(nodeReader.ReadOuterXml());
                    mFRAM = new FRAMDto(framElement);
                    mFRAM.MediaRecord.AddExceptions(getXmlExceptions());
                    mFRAM.RecordNumber = mRecordNumber++;
                    mFRAM.OriginalXml = framElement;
                    mDataRecordList.Add(mFRAM.RecordNumber, mFRAM);
                }
                else if (nodeReader.Name == CaseXml.XNameCase)
                {
                    Performance.StartNow("XML - " + CaseXml.XNameCase);
                    var eventList = new List<XmlEvent>();

                    // Create an XML element to be used to save the data in the Case element of the entire 
                    //      file, only if we're saving the original XML
                    var caseElement = new XElement(CaseXml.XNameCase);
                    // Root attributes are copied only when original XML is kept; otherwise
                    // caseElement stays an empty Case element.
                    if (TdrProperties.KeepOriginalXml)
                    {
                        for (int i = 0; i < nodeReader.AttributeCount; ++i)
                        {
                            if (nodeReader.MoveToNextAttribute())
                            {
                                caseElement.Add(new XAttribute(nodeReader.Name, nodeReader.GetAttribute(nodeReader.Name)));
                            }
                        }
                    }

                    nextElementFound = nodeReader.Read();
                    // Skip to the first child element; comments between the Case tag and its first
                    // child are kept with the case.
                    while (nextElementFound && nodeReader.NodeType != XmlNodeType.Element)
                    {
                        if (nodeReader.NodeType == XmlNodeType.Comment)
                        {
                            caseElement.Add(new XComment(nodeReader.Value));
                        }
                        nextElementFound = nodeReader.Read();
                    }

                    // Get any exceptions from the exception generation process (called in the parser)
                    var dtoExceptions = getXmlExceptions();

                    // If there are events, get the case ID from the Case element, it may or may not exist
                    //      so create a case DTO to the case list dictionary object keyed to the next 
                    //      cumulative case list ID value
                    CaseDto caseDto = CaseDto.GenerateUnknownCase(++mAssignedCaseListId);
                    caseDto.NewCaseDto.MediaRecord.AddExceptions(dtoExceptions);

                    mCaseList.Add(caseDto.CaseListId, caseDto);
                    caseListId = caseDto.CaseListId;

                    // Next loop through the case elements one at a time until exhausted
                    while (nextElementFound && nodeReader.NodeType != XmlNodeType.EndElement)
                    {
                        nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
                        Performance.StartNow("XML - " + nodeReader.Name);

                        // Add to case list and read the next case element
                        var nodeXml = nodeReader.ReadOuterXml();
                        var nodeXElement = XElement.Parse(nodeXml);

                        // If the element is a new case in the TDR enumeration we'll update the 
                        //      case and ecg INodeDto objects with the XML. The ecg object doesn't 
                        //      have a case ID in the XML
                        if (nodeXElement.Name == NewCaseXmlMapper.XNameNewCase)
                        {
                            var newCaseDto = new NewCaseDto(nodeXElement);
                            caseDto = new CaseDto(newCaseDto);
                            caseDto.NewCaseDto.MediaRecord.AddExceptions(dtoExceptions);

                            // Check to see if there as an existing case in the existing case list object. If no
                            //      case ID in the case XML type (new or duplicate), the case DTO will assign the 
                            //      unique case list as the case list ID to avoid assigning the event to the wrong case
                            if (caseDto.CaseListId == 0)
                            {
                                caseDto.CaseListId = caseListId;
                                mCaseList[caseListId] = caseDto;
                            }
                            else
                            {
                                // A NewCase with its own ID replaces the placeholder; the
                                // duplicate check may change the ID before it is added, so
                                // caseListId is read back afterwards.
                                mCaseList.Remove(caseListId);
                                CheckDuplicateCaseId(caseDto);
                                mCaseList.Add(caseDto.CaseListId, caseDto);
                                caseListId = caseDto.CaseListId;
                            }
                        }

                        // Error elements are not turned into events; they are kept with the case
                        // XML and reported as exceptions on the case's NewCase record.
                        if (nodeXElement.Name == "Error")
                        {
                            caseElement.Add(nodeXElement);
                            dtoExceptions.Add(new ApplicationException("XML or transmission error: " + nodeXElement.Value));
                        }
                        else
                        {
                            eventList.Add(new XmlEvent(nodeXElement, getXmlExceptions()));
                            Performance.StopNow("XML - " + nodeXElement.Name);
                        }

                        nextElementFound = ReadToNextElementOrEnd(nodeReader, nextElementFound);
                    }

                    // Throw an exception if there's an XML error element and nothing else
                    var xmlErrorElement = from xmlEvent in eventList where xmlEvent.Xml.Name == "Error" select xmlEvent.Xml;
                    // The error check below reads eventList, but Error elements never go into
                    // eventList, so the branch is not reached here.
                    bool caseListExists = mCaseList.ContainsKey(caseListId);
                    if (xmlErrorElement.Count() > 0 && !caseListExists)
                    {
                        var errorMsg = new StringBuilder();
                        foreach (var errorElement in xmlErrorElement)
                        {
                            errorMsg.Append(errorElement.Value);
                            errorMsg.Append("; ");
                        }

                        throw new ApplicationException(errorMsg.ToString());
                    }
                    
                    // Save the original XML for the case
                    if (caseListExists)
                    {
                        mCaseList[caseListId].OriginalXml = caseElement;

                        Performance.StartNow("XML - Add Case Events");
                        // Events are never attached under list ID 0.
                        if (caseListId != 0)
                        {
                            // Add the XML info to the case transfer object with the list of TdrTransferObjects, first
                            //      removing any temp placeholders like we use for hemodynamic, touchscreen and other non-timed events
                            addXmlEventsToCase(caseListId, eventList);
                        }
                        Performance.StopNow("XML - Add Case Events");
                    }

                    Performance.StopNow("XML - " + CaseXml.XNameCase);

                    // Check for the opening tag of a new element and read until next element
                    nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
                }
                else
                {
                    // Read to next element
                    nextElementFound = nodeReader.Read();
                    nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
                }
            }

            // The above method is used for the RALBEREN 6000 (non-version 5.0) and for Persitence (device) case XML files
            mFileIsDataRecords = false;

            return caseListId;
        }

        private void readXmlCaseEvents(XmlReader nodeReader, ushort caseListId)
        {
            bool nextElementFound = true;
            while (nextElementFound)
            {
                // Unlike readXmlCase, this is a separate if, so a SystemCounters element is
                // followed by testing the reader's new current element against the Fram and Case
                // names.
                if (nodeReader.Name == SystemCountersXmlMapper.XNameSystemCounters)
                {
                    // Parse the element in the XML for system counters and instantiate the System Counters DTO
                    var xElement = XElement.Parse(nodeReader.ReadOuterXml());
                    mSystemCounters = new SystemCountersDto(xElement);
                    mSystemCounters.MediaRecord.AddExceptions(getXmlExceptions());
                    mSystemCounters.RecordNumber = mRecordNumber++;
                    mSystemCounters.OriginalXml = xElement;
                    mDataRecordList.Add(mSystemCounters.RecordNumber, mSystemCounters);
                }

                if (nodeReader.Name == "Fram")
                {
                    // Parse the element in the XML for the FRAM data and instantiate the FRAMDto object
                    var framElement = XElement.Parse(nodeReader.ReadOuterXml());
                    mFRAM = new FRAMDto(framElement);
                    mFRAM.MediaRecord.AddExceptions(getXmlExceptions());
                    mFRAM.RecordNumber = mRecordNumber++;
                    mFRAM.OriginalXml = framElement;
                    mDataRecordList.Add(mFRAM.RecordNumber, mFRAM);
                }
                else if (nodeReader.Name == CaseXml.XNameCase)
                {
                    Performance.StartNow("XML - " + CaseXml.XNameCase);
                    var eventList = new List<XmlEvent>();

                    // Comments before the first child are skipped here and not kept, since the
                    // existing case already owns its original XML.
                    nextElementFound = nodeReader.Read();
                    while (nextElementFound && nodeReader.NodeType != XmlNodeType.Element)
                    {
                        nextElementFound = nodeReader.Read();
                    }


                    var dtoExceptions = getXmlExceptions();
                    while (nextElementFound && nodeReader.NodeType != XmlNodeType.EndElement)
                    {
                        nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
                        Performance.StartNow("XML - " + nodeReader.Name);

                        // Add to case list and read the next case element
                        var nodeXml = nodeReader.ReadOuterXml();
                        var nodeXElement = XElement.Parse(nodeXml);

                        // If the element is a new case in the TDR enumeration we'll update the 
                        //      case and ecg INodeDto objects with the XML. The ecg object doesn't 
                        //      have a case ID in the XML
                        if (nodeXElement.Name == NewCaseXmlMapper.XNameNewCase)
                        {
                            var newCaseDto = new NewCaseDto(nodeXElement);
                            var caseDto = new CaseDto(newCaseDto);
                            caseDto.NewCaseDto.MediaRecord.AddExceptions(dtoExceptions);

                            // Check to see if there as an existing case in the existing case list object. If no
                            //      case ID in the case XML type (new or duplicate), the case DTO will assign the 
                            //      unique case list as the case list ID to avoid assigning the event to the wrong case
                            if (caseDto.CaseListId == 0)
                            {
                                caseDto.CaseListId = caseListId;
                                mCaseList[caseListId] = caseDto;
                            }
                            else
                            {
                                mCaseList.Remove(caseListId);
                                CheckDuplicateCaseId(caseDto);
                                mCaseList.Add(caseDto.CaseListId, caseDto);
                                caseListId = caseDto.CaseListId;
                            }
                        }

                        if (nodeXElement.Name == "Error")
                        {
                            if (TdrProperties.KeepOriginalXml)
                            {
                                // Assumes the case kept original XML when it was first loaded;
                                // otherwise OriginalXml may not be set.
                                mCaseList[caseListId].OriginalXml.Add(nodeXElement);
                            }

                            dtoExceptions.Add(new ApplicationException("XML or transmission error: " + nodeXElement.Value));
                        }
                        else
                        {
                            eventList.Add(new XmlEvent(nodeXElement, getXmlExceptions()));
                            Performance.StopNow("XML - " + nodeXElement.Name);
                        }

                        nextElementFound = ReadToNextElementOrEnd(nodeReader, nextElementFound);
                    }

                    // Throw an exception if there's an XML error element and nothing else
                    var xmlErrorElement = from xmlEvent in eventList where xmlEvent.Xml.Name == "Error" select xmlEvent.Xml;
                    if (xmlErrorElement.Count() > 0 && !mCaseList.ContainsKey(caseListId))
                    {
                        var errorMsg = new StringBuilder();
                        foreach (var errorElement in xmlErrorElement)
                        {
                            errorMsg.Append(errorElement.Value);
                            errorMsg.Append("; ");
                        }

                        throw new ApplicationException(errorMsg.ToString());
                    }

                    if (mCaseList.ContainsKey(caseListId))
                    {
                        Performance.StartNow("XML - Add Case Events");
                        if (caseListId != 0)
                        {
                            // Add the XML info to the case transfer object with the list of INodeDto objects, first
                            //      removing any temp placeholders like we use for hemodynamic, touchscreen and other non-timed events
                            addXmlEventsToCase(caseListId, eventList);
                        }
                        Performance.StopNow("XML - Add Case Events");
                    }

                    Performance.StopNow("XML - " + CaseXml.XNameCase);

                    // Check for the opening tag of a new element and read until next element
                    nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
                }
                else
                {
                    // Read to next element
                    nextElementFound = nodeReader.Read();
                    nextElementFound = ReadToNextElement(nodeReader, nextElementFound);
                }            
            }            
        
            mFileIsDataRecords = false;        
        }

        public void LoadXmlDocument(long length, System.Xml.XmlDocument xmlDoc)
        {
            // First get the XML version to determine which XML schema to use
            var schemaVersionAttr = xmlDoc.DocumentElement.Attributes["SchemaVersion"];
            string xmlFileVersion = schemaVersionAttr != null ? schemaVersionAttr.Value : null;
            if (xmlFileVersion == null)
            {
                var xmlVersionAttr = xmlDoc.DocumentElement.Attributes["XmlVersion"];
                xmlFileVersion = xmlVersionAttr != null ? xmlVersionAttr.Value : null;
            }

            if (xmlFileVersion != null)
            {
                TdrProperties.XmlFileVersion = Int32.Parse(xmlFileVersion);
            }
            else
            {
                // A document without a version attribute defaults to schema 5 here, unlike the
                // file and string loads which default to 1.
                TdrProperties.XmlFileVersion = 5;
            }

            // Create a validating XML reader. Get the runtime directory from the assembly loaded.
            string schemaFile = Path.Combine("XmlSchema", "v" + TdrProperties.XmlFileVersion, "RALBERENRoot.xsd");
            XmlReaderSettings settings = getSchemaValidationSettings(schemaFile);

            // Check the TDR app version the XML file was written with. If not TDR 6 or higher, the TdrVersion attribute 
            //      will not be in the XML and the default is that the file was written by TDR 4 (Version = "5" and "6" were 
            //      used for internal development). Device we add Version="0" if the device/viewer did not recognize the
            //      firmware version
            string fileAppVersion = null;
            // At schema version 3 or below no app version is read, so the major version falls back
            // to 4; the file and string loads read Version in that case.
            if (TdrProperties.XmlFileVersion > 3)
            {
                var tdrVersionAttr = xmlDoc.DocumentElement.Attributes["TdrVersion"];
                if (tdrVersionAttr != null)
                {
                    fileAppVersion = tdrVersionAttr.Value;
                }
                else
                {
                    var versionAttr = xmlDoc.DocumentElement.Attributes["Version"];
                    if (versionAttr != null)
                    {
                        fileAppVersion = versionAttr.Value;
                    }
                }
            }

            // Device we add Version="0" if the device/viewer did not recognize the firmware version
            mFileMajorVersion = (fileAppVersion == null || fileAppVersion == "0") ? 4 : Int32.Parse(fileAppVersion);
            mFileDescriptor = new TdpFileDescriptor(length, (ushort)mFileMajorVersion);

            // Read the Xml data records and append to/overwrite the case ID in Case Library
            // Create a new XMLValidatingReader object to initially parse the data records from the 
            //      XML file.  XML data will be inserted into the data objects up to a max of 2000 RR 
            //      intervals and Events at one time. If the same information is requested, it may be 
            //      read once more (this is the nature of this variable length XML file format).
            StringReader stringReader = new StringReader(xmlDoc.OuterXml);
            // The document is serialised back to text so it can go through the same validating
            // reader as files and strings.
            XmlReader nodeValidatingReader = XmlReader.Create(stringReader, settings);

            readInitialXml(nodeValidatingReader);
        }
        
        /// <summary>
        /// Method for loading an X Series or Beltavio monitor JSON file
        /// </summary>
        public int OpenJsonFile(string fileName)
        {
            // Always start from the top of the load process for a new file (and insures local case ID for cases/encounters in the XML files)
            mAssignedCaseListId = 0;

            // Clear out the data lists, keeping the subscriber status
            clearRecordLists();
            mCaseList = new SortedDictionary<ushort, CaseDto>();

            StreamReader textReader = null;
            try
            {
                textReader = new StreamReader(fileName);
                mJsonFileName = fileName;
                TdrProperties.CurrentSourceType = TdrProperties.TdrSourceType.Json;
                TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.Standard;
                // The length comes from the file on disk and is used for the file descriptor.
                parseJason(textReader, new FileInfo(fileName).Length);

                // Close the input file
                textReader.Close();

                if (openXmlFileEvent != null)
                {
                    openXmlFileEvent(mCaseList.Values.ToList());
                }
            }
            catch (Exception ex)
            {
                if (textReader != null)
                {
                    textReader.Close();
                }

                // Load errors are shown in a dialog and not rethrown, so callers only see the
                // returned count.
                ModelHelper.DisplayErrorDialog(String.Format("Error opening JSON file {0}. File may not be a properly formatted JSON X Series log file. {1}", fileName, ex.Message), "JSON File Open Error");
            }
            
            // Returns the count from the last XML load, because this method never resets it.
            return mXmlExceptionCount;
        }

        /// <summary>
        /// Collapses a JSON sample array into one space-separated string held as a single array
        /// item, e.g. [1,2,3] becomes ["1 2 3 "] with a trailing space.
        /// </summary>
        private static void reformatJsonSamples(JProperty waveRec, string sampleTag)
        {
            var samples = new StringBuilder();
            JToken sample = waveRec.Value[sampleTag];
            if (sample != null)
            {
                // Read out the ECG samples a string separated by spaces
                foreach (JToken s in sample.Values())
                {
                    samples.AppendFormat("{0} ", s);
                }
                
                // Replace the multiple tokens with the single string
                ((JArray)sample).RemoveAll();
                ((JArray)sample).Add(samples.ToString());
            }
        }
    }
}
