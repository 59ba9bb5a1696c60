/*
 * Saves the model's records in three forms: a raw binary file of record bytes, XML laid out for
 * the current processing mode (case list, data record or 12-lead report only), and XSLT transforms
 * of that XML to a file or a string. It also loads parsed 12-lead reports, and orders XML case
 * events by time before numbering them. mRecordNumber is the shared counter that numbers records
 * across all of these, and mDataRecordList, mCaseList and m12LeadReportList are the collections
 * the save paths read back. Schema-validation problems gather in mXmlExceptionList until
 * getXmlExceptions hands them to a record and resets the list. Most save paths raise
 * startFileSaveEvent first and a matching saved event after the file is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using DataTransfer;
using Domain;
using Platform;
using Presenter;
using XmlDomain;

namespace Model
{
    public partial class FormattedDataModel : IFormattedDataModel
    {
        /// <summary>
        /// Writes each record's raw bytes back to back, in the order mDataRecordList enumerates its
        /// values, with no separator or file header. This is allowed only in Data Record mode.
        /// </summary>
        public void SaveTdrFile(String fileName)
        {
            if (startFileSaveEvent != null)
            {
                startFileSaveEvent(fileName);
            }
            // This check comes after the startFileSaveEvent notification, so listeners are told a save started
            // even when the mode is wrong and it then throws.
            if (TdrProperties.ProcessingMode != TdrProperties.ProcessingModeEnum.DataRecord)
            {
                throw new NotImplementedException("Saving TDR files is currently only implemented for Data Record Mode files");
            }
            // The name is stored before the file is opened, so it changes even if creating the
            // file then fails.
            mTdrFileName = fileName;
            FileStream fs = new FileStream(fileName, FileMode.Create);
            BinaryWriter bwf = new BinaryWriter(fs);

            // Each record's Binary array is written whole, so the file length is the sum of all
            // the Binary lengths.
            foreach (DtoDataRecord record in mDataRecordList.Values)
            {
                // If a record's payload has changed size, its header length is brought in line
                // with the bytes being written, and OriginalBinary is cleared. For example, a
                // header that says 120 while Binary holds 128 bytes becomes 128.
                if (record.Header.Length != record.Binary.Length)
                {
                    record.Header.Length = (uint) record.Binary.Length;
                    record.Header.OriginalBinary = null;
                }
                bwf.Write(record.Binary);
            }
            // The stream and writer are flushed and closed by hand and not in a finally block, so
            // an exception in the loop leaves the file open.
            fs.Flush();
            bwf.Flush();
            fs.Close();
            bwf.Close();
            // saveTdrFileEvent is raised only after all records are written and the file is
            // closed.
            if (saveTdrFileEvent != null)
            {
                saveTdrFileEvent(fileName);
            }
        }

        /// <summary>
        /// Parses a block of 12-lead reports, one child element per report, whose children are data
        /// records. It registers every record in mDataRecordList, then links each report's NewCase,
        /// PatientData and Ecg12Lead records to one shared CaseDto. It returns true if any report's
        /// 12-lead ID was already loaded.
        /// </summary>
        public bool Add12LeadReport(String reportXmlString)
        {
            // Loading a report marks the model as no longer holding a plain data-record file.
            mFileIsDataRecords = false;
            Boolean twelveLeadsReplaced = false;

            // XElement.Parse throws on malformed XML before any record is added, so a bad string
            // changes only the flag above.
            XElement reports = XElement.Parse(reportXmlString);
            foreach (XElement report in reports.Elements())
            {
                Report12LeadDto report12LeadDto = new Report12LeadDto(new Report12Lead());
                foreach (XElement dataRecordXml in report.Elements())
                {
                    // Each record takes the next value of the shared counter. Records are added to
                    // mDataRecordList even when their report is later rejected as a duplicate or
                    // throws.
                    DtoDataRecord dataRecordDto = DtoObjectFactory.GetDtoObject(null, dataRecordXml, null);
                    dataRecordDto.RecordNumber = mRecordNumber++;
                    dataRecordDto.GetPayloadDetails(null);
                    dataRecordDto.GetConfigurations();
                    // getXmlExceptions empties the pending list, so only the first record
                    // processed after a validation run gets those messages. Records after it get
                    // an empty list.
                    dataRecordDto.MediaRecord.AddExceptions(getXmlExceptions());
                    dataRecordDto.OriginalXml = dataRecordXml;
                    report12LeadDto.AddDto(dataRecordDto);
                    mDataRecordList.Add(dataRecordDto.RecordNumber, dataRecordDto);
                }

                // The case summary is built here and not read from the input. It carries only the
                // patient taken from the report's PatientData record, if there is one.
                CaseSummaryDto caseSummaryDto = new CaseSummaryDto(new CaseSummary());
                if (report12LeadDto.PatientDataDto.PatientData != null)
                {
                    caseSummaryDto.CaseSummary.Patient = report12LeadDto.PatientDataDto.PatientData.Patient;
                }

                NewCaseDto newCaseDto = null;
                // A report must give a case in one of two ways: an explicit NewCase record, or
                // failing that, a NewCase made up from the Ecg12Lead record's header and unique
                // case ID.
                if (report12LeadDto.HasNewCase)
                {
                    newCaseDto = report12LeadDto.NewCaseDto;
                }
                else if (report12LeadDto.HasEcg12Lead)
                {
                    // The new Case is built with a reference to its owning NewCase, and the pair
                    // is wrapped in a DTO and attached to the report.
                    NewCase newCase = new NewCase();
                    newCase.Case = new Case(newCase);
                    newCaseDto = new NewCaseDto(newCase);

                    newCaseDto.NewCase.Header = report12LeadDto.Ecg12LeadDto.Ecg12Lead.Header;
                    newCaseDto.NewCase.UniqueCaseId = report12LeadDto.Ecg12LeadDto.Ecg12Lead.UniqueCaseId;
                    report12LeadDto.NewCaseDto = newCaseDto;
                }
                else
                {
                     // Neither a NewCase nor a 12-lead record was found. The message names the
                     // patient ID when patient data exists, and otherwise says the report is
                     // empty.
                     if (report12LeadDto.HasPatientData)
                    {
                        throw new ApplicationException(String.Format("ECG 12 Lead Report for patient {0} has no case or 12 lead data", report12LeadDto.PatientDataDto.PatientData.Patient.PatientId));
                    }
                    else 
                    {
                        throw new ApplicationException("ECG 12 Lead Report has no data");
                    }
                }

                // A single CaseDto is shared by the three parts of the report, so each of them
                // resolves to the same case and summary. This expects PatientDataDto and
                // Ecg12LeadDto to be present, since they are used without a null check.
                CaseDto caseDto = new CaseDto(newCaseDto, caseSummaryDto);
                report12LeadDto.NewCaseDto.CaseDto = caseDto;
                report12LeadDto.PatientDataDto.CaseDto = caseDto;
                report12LeadDto.Ecg12LeadDto.CaseDto = caseDto;

                string twelveLeadUid = report12LeadDto.Ecg12LeadDto.Ecg12Lead.TwelveLeadId;
                // The first report with a given 12-lead ID wins, and only a new one raises the addXml12LeadReportEvent
                // notification.
                if (!m12LeadReportList.ContainsKey(twelveLeadUid))
                {
                    m12LeadReportList.Add(twelveLeadUid, report12LeadDto);
                    if (addXml12LeadReportEvent != null)
                    {
                        addXml12LeadReportEvent(report12LeadDto);
                    }
                }
                else
                {
                    twelveLeadsReplaced = true;
                }
            }
            // True means at least one report in this batch had an ID that was already loaded and
            // was left out of m12LeadReportList.
            return twelveLeadsReplaced;
        }

        // XML Methods
        public void SaveXmlFile(String fileName, String xsltTransformFile)
        {
            // Transforms the current XML with the given stylesheet, and leaves out all three log
            // partitions.
            SaveTransformFile(fileName, xsltTransformFile, false, false, false);
        }

        /// <summary>
        /// Builds the model's XML, runs the stylesheet over it, and writes the result to fileName.
        /// TdrProperties.UseAltovaXml picks between an XSLT 2.0 COM engine and the framework's XSLT
        /// 1.0 XslCompiledTransform. xslTransformEvent reports which one is used.
        /// </summary>
        public void SaveTransformFile(String fileName, String xsltTransformFile, bool includeMaintenance, bool includeSystem, bool includeTrace)
        {
            // The XML is built once up front, and the include flags only add log partitions after
            // the mode-specific content.
            XElement currentXml = getCurrentXml(includeMaintenance, includeSystem, includeTrace);

            // On the XSLT 2.0 path, the XML is passed as text and the engine itself writes
            // fileName. DotNetExtensionsEnabled is set to 1 so the stylesheet may call .NET
            // extension functions.
            if (TdrProperties.UseAltovaXml)
            {
                Altova.AltovaXML.XSLT2 theEngine = null;
                try
                {
                    if (xslTransformEvent != null)
                    {
                        xslTransformEvent("Using XSLT 2.0");
                    }
                    Altova.AltovaXML.ApplicationClass appClass = new Altova.AltovaXML.ApplicationClass();
                    theEngine = appClass.XSLT2;
                    theEngine.InputXMLFromText = currentXml.ToString();
                    theEngine.XSLFileName = xsltTransformFile;
                    theEngine.DotNetExtensionsEnabled = 1;
                    theEngine.Execute(fileName);
                }
                catch (Exception ex)
                {
                    // If the engine exists and has its own error text, that text is used;
                    // otherwise a generic message is used. The original exception is kept as the
                    // inner exception.
                    String message = theEngine != null && theEngine.LastErrorMessage != null ? theEngine.LastErrorMessage : "Error on Altova XSL transform";
                    throw new ApplicationException(message, ex);
                }

            }
            else
            {

                if (xslTransformEvent != null)
                {
                    xslTransformEvent("Using XSLT 1.0");
                }
                // On the XSLT 1.0 path, the output file is opened before the stylesheet loads. The
                // finally block closes it even when loading or transforming throws.
                StreamWriter sw = new StreamWriter(fileName);
                try
                {
                    // The XPathDocument reads straight from the in-memory tree through
                    // CreateReader, so the XML is never serialized to text here.
                    XPathDocument xPath = new XPathDocument(currentXml.CreateReader());
                    XslCompiledTransform xsl = new XslCompiledTransform();
                    xsl.Load(xsltTransformFile);
                    xsl.Transform(xPath, null, sw);

                }
                finally
                {
                    sw.Close();
                }
            }



        }

        /// <summary>
        /// Does the same as SaveTransformFile, but returns the transform output as a string instead
        /// of writing a file. It uses the same choice of engine and the same error wrapping.
        /// </summary>
        public string GetTransformString(String xsltTransformFile, bool includeMaintenance, bool includeSystem, bool includeTrace)
        {
            XElement currentXml = getCurrentXml(includeMaintenance, includeSystem, includeTrace);

            if (TdrProperties.UseAltovaXml)
            {
                Altova.AltovaXML.XSLT2 theEngine = null;
                try
                {
                    if (xslTransformEvent != null)
                    {
                        xslTransformEvent("Using XSLT 2.0");
                    }
                    Altova.AltovaXML.ApplicationClass appClass = new Altova.AltovaXML.ApplicationClass();
                    theEngine = appClass.XSLT2;
                    theEngine.InputXMLFromText = currentXml.ToString();
                    theEngine.XSLFileName = xsltTransformFile;
                    theEngine.DotNetExtensionsEnabled = 1;
                    // The XSLT 2.0 engine returns its result text directly, so no file is
                    // involved.
                    return theEngine.ExecuteAndGetResultAsString();

                }
                catch (Exception ex)
                {
                    String message = theEngine != null && theEngine.LastErrorMessage != null ? theEngine.LastErrorMessage : "Error on Altova XSL transform";
                    throw new ApplicationException(message, ex);
                }

            }
            else
            {

                if (xslTransformEvent != null)
                {
                    xslTransformEvent("Using XSLT 1.0");
                }
                // The XSLT 1.0 result is collected in memory through a StringWriter and returned
                // whole.
                StringWriter sw = new StringWriter();
                XPathDocument xPath = new XPathDocument(currentXml.CreateReader());
                XslCompiledTransform xsl = new XslCompiledTransform();
                xsl.Load(xsltTransformFile);
                xsl.Transform(xPath, null, sw);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Builds a single in-memory RALBEREN tree for transforms. The root attributes come first,
        /// then the system counters and FRAM elements if present, then mode-specific records, then
        /// any requested log partitions. In ReportOnly mode, the switch adds no records.
        /// </summary>
        private XElement getCurrentXml(bool includeMaintenance, bool includeSystem, bool includeTrace)
        {
            // The root always carries SchemaVersion 5. TdrVersion is added only when
            // TdrProperties.OptionalXml is set.
            XElement currentXml = new XElement("RALBEREN");
            currentXml.Add(new XAttribute("SchemaVersion", 5));
            if (TdrProperties.OptionalXml)
            {
                currentXml.Add(new XAttribute("TdrVersion", MajorVersion));
            }

            if (TdrProperties.XmlSchemaFilePath != null)
            {
                currentXml.Add(new XAttribute("xsi", "http://www.w3.org/2001/XMLSchema-instance"));
                currentXml.Add(new XAttribute("noNamespaceSchemaLocation", TdrProperties.XmlSchemaFilePath));
            }

            // Both the wrapper object and its Xml must be non-null, or the section is skipped.
            if (mSystemCounters != null && mSystemCounters.Xml != null)
            {
                currentXml.Add(mSystemCounters.Xml);
            }
            if (mFRAM != null && mFRAM.Xml != null)
            {
                currentXml.Add(mFRAM.Xml);
            }

            // In CaseList mode, each case becomes a Case element with a UniqueCaseId attribute.
            // Its events come from GetCaseEvents, and each event is followed directly by its
            // linked record, if it has one.
            switch (TdrProperties.ProcessingMode)
            {
                case TdrProperties.ProcessingModeEnum.CaseList :

                    foreach (CaseDto caseDto in mCaseList.Values)
                    {
                        XElement caseXml = new XElement(XmlDomain.CaseXml.XNameCase, new XAttribute("UniqueCaseId", caseDto.UniqueCaseId));
                        currentXml.Add(caseXml);

                        List<DtoDataRecord> records = GetCaseEvents(caseDto.CaseListId);
                        foreach (DtoDataRecord record in records)
                        {
                            caseXml.Add(record.Xml);
                            if (record.LinkDataRecord != null)
                            {
                                caseXml.Add(record.LinkDataRecord.Xml);
                            }
                        }
                    }
                    break;

                // In DataRecord mode, every record goes under one TdrDataRecords child, which
                // carries a Version attribute, in mDataRecordList order.
                case TdrProperties.ProcessingModeEnum.DataRecord:

                    XElement dataRecordsXml = new XElement("TdrDataRecords");
                    dataRecordsXml.Add(new XAttribute("Version", MajorVersion.ToString()));
                    currentXml.Add(dataRecordsXml);
                    foreach (DtoDataRecord record in mDataRecordList.Values )
                    {
                        dataRecordsXml.Add(record.Xml);
                    }
                    break;
            }

            // Each flag adds its partition element even when that partition has no records, so the
            // output can hold empty log elements.
            if (includeMaintenance) { currentXml.Add(xmlForPartition("MaintenanceLog")); }
            if (includeSystem)  { currentXml.Add(xmlForPartition("SystemLog")); }
            if (includeTrace)  { currentXml.Add(xmlForPartition("TraceLog")); }
            return currentXml;
        }

        /// <summary>
        /// Wraps the records of one partition in an element named after the partition. With no
        /// records, it returns an empty element and not null.
        /// </summary>
        private XElement xmlForPartition (String partitionName)
        {
            XElement partitionXml = new XElement(partitionName);
            IEnumerable<DtoDataRecord> records = recordsForPartion(partitionName);
            // Count() enumerates the sequence once before the foreach enumerates it again. Either
            // way the result is the same list of record elements.
            if (records.Count() > 0)
            {
                foreach (DtoDataRecord record in records)
                {
                    partitionXml.Add(record.Xml);
                }
            }
            return partitionXml;
        }

        /// <summary>
        /// Advances the reader past text, whitespace, comments and other non-element nodes until it
        /// sits on an element start. It returns false once the reader runs out. Passing moreToRead
        /// as false returns false without reading.
        /// </summary>
        private bool ReadToNextElement(XmlReader nodeReader, bool moreToRead)
        {
            while (moreToRead && nodeReader.NodeType != XmlNodeType.Element)
            {
                moreToRead = nodeReader.Read();
            }
            return moreToRead;
        }

        /// <summary>
        /// Works like ReadToNextElement, but also stops on an end tag, so a caller can tell when
        /// the current parent element closes.
        /// </summary>
        private bool ReadToNextElementOrEnd(XmlReader nodeReader, bool moreToRead)
        {
            while (moreToRead && nodeReader.NodeType != XmlNodeType.Element && nodeReader.NodeType != XmlNodeType.EndElement)
            {
                moreToRead = nodeReader.Read();
            }
            return moreToRead;
        }

        /// <summary>
        /// Turns the raw XML events of one case into records and sorts them by time. It then gives
        /// them consecutive record numbers in that order and registers each one with the case and
        /// with mDataRecordList. caseListId must already be a key in mCaseList, or the indexer
        /// throws.
        /// </summary>
        private void addXmlEventsToCase(UInt16 caseListId, List<XmlEvent> eventList)
        {
            CaseDto caseDto = mCaseList[caseListId];

            SortedDictionary<UInt64, XmlEvent> orderedEvents = new SortedDictionary<UInt64, XmlEvent>();
            // The case's NewCase header time is the reference point for events that give no
            // elapsed time of their own.
            DateTime startTime = caseDto.NewCaseDto.Header.LocalDateTime;
            int index = 0;

            foreach (XmlEvent xmlEvent in eventList)
            {
                // The partition is worked out from each event's XML before the factory builds the
                // record, so the record is placed in its log partition when it is created.
                String partition = GetPartitionForCaseEvent(xmlEvent.Xml);
                DtoDataRecord record = DtoObjectFactory.GetDtoObject(caseDto.Case, xmlEvent.Xml, partition);

                record.Header.CaseListId = caseListId;
                if (record != null)
                {
                    UInt64 eventOrderKey;
                    xmlEvent.DataRecord = record;

                    // A nonzero header ElapsedTime is used as given. Otherwise the elapsed seconds
                    // are the event's local time minus the case start; for example, 12:00:05
                    // against a start of 12:00:00 gives 5.
                    UInt32 elapsedSeconds = record.Header.ElapsedTime > 0 ? record.Header.ElapsedTime : (UInt32)(record.Header.LocalDateTime - startTime).TotalSeconds;
                    // The key is packed as seconds times 10^10, plus the millisecond marker (taken
                    // modulo 10000) times 10^6, plus a running index. For example, seconds 3,
                    // marker 250 and index 7 give 30,250,000,007. Seconds sort first, then the
                    // marker, and the index keeps events that tie on both in input order and makes
                    // their keys distinct.
                    eventOrderKey = (((UInt64)elapsedSeconds) * 10000000000) + ((record.Header.MillisecondMarker % 10000) * 1000000) + (UInt64)index++;
                    // SortedDictionary.Add throws on a duplicate key. The index term prevents this
                    // while fewer than a million events tie on the same seconds and marker.
                    orderedEvents.Add(eventOrderKey, xmlEvent);
                }
            }

            // Record numbers are assigned in sorted time order, not file order, so a case's
            // numbers increase with event time.
            foreach (XmlEvent xmlEvent in orderedEvents.Values)
            {
                DtoDataRecord record = xmlEvent.DataRecord;

                // New Case
                if (record is NewCaseDto)
                {
                    // For a NewCase event, the parsed record only checks the unique case ID. The
                    // NewCaseDto already held by the case is the one that gets numbered, filled in
                    // and registered. A mismatch stops the load with an exception.
                    if ((record as NewCaseDto).UniqueCaseId != mCaseList[caseListId].UniqueCaseId)
                    {
                        throw new ApplicationException(String.Format("NewCase UID ({0}) does not match Case UID ({1})", (record as NewCaseDto).UniqueCaseId, mCaseList[caseListId].UniqueCaseId));
                    }
                    // The NewCase is stored under the current counter value, the same value used
                    // for the case event and the data-record entry.
                    mCaseList[caseListId].NewCaseDto.RecordNumber = mRecordNumber;
                    mCaseList[caseListId].NewCaseDto.GetPayloadDetails(mEcgRecordList);
                    mCaseList[caseListId].NewCaseDto.GetConfigurations();
                    mCaseList[caseListId].NewCaseDto.MediaRecord.AddExceptions(xmlEvent.ExceptionList);
                    mCaseList[caseListId].NewCaseDto.OriginalXml = xmlEvent.Xml;
                    mCaseList[caseListId].AddEvent(mRecordNumber, mCaseList[caseListId].NewCaseDto);
                    mDataRecordList.Add(mRecordNumber, mCaseList[caseListId].NewCaseDto);
                }

                // Case Summary
                else if (record is CaseSummaryDto)
                {
                    // A CaseSummary event is numbered and registered like any other event, and it
                    // also becomes the case's summary.
                    record.RecordNumber = mRecordNumber;
                    record.GetPayloadDetails(mEcgRecordList);
                    record.GetConfigurations();
                    record.MediaRecord.AddExceptions(xmlEvent.ExceptionList);
                    record.OriginalXml = xmlEvent.Xml;
                    mCaseList[caseListId].CaseSummaryDto = record as CaseSummaryDto;
                    mCaseList[caseListId].AddEvent(mRecordNumber, record);
                    mDataRecordList.Add(record.RecordNumber, record);
                }
                else
                {
                    record.RecordNumber = mRecordNumber;
                    record.GetPayloadDetails(mEcgRecordList);
                    record.GetConfigurations();
                    record.MediaRecord.AddExceptions(xmlEvent.ExceptionList);
                    record.OriginalXml = xmlEvent.Xml;
                    mCaseList[caseListId].AddEvent(mRecordNumber, record);
                    mDataRecordList.Add(record.RecordNumber, record);
                }

                // The counter moves on once per ordered event, whichever branch ran. For example,
                // three events starting at 40 take 40, 41 and 42 and leave the counter at 43.
                mRecordNumber++;
            }
        }

        public void SaveXmlFile(String fileName)
        {
            // Saves the current (not the originally loaded) XML, with no log partitions.
            SaveXmlFile(fileName, false, false, false, false);
        }

        /// <summary>
        /// Returns the configured schema path whatever file is being saved. The xmlFile argument is
        /// not used.
        /// </summary>
        private String SchemaFilePath(String xmlFile)
        {
            String schemaFile = TdrProperties.XmlSchemaFilePath;

            return schemaFile;
        }

        /// <summary>
        /// Writes the model as XML in the layout of the current processing mode. originalXml picks
        /// each record's XML as first loaded over its current XML. The include flags add log
        /// partitions in CaseList mode only. After writing, saveXmlFileEvent receives the file name
        /// and whether any audio files went with it.
        /// </summary>
        public void SaveXmlFile(String fileName, bool includeMaintenance, bool includeSystem, bool includeTrace, bool originalXml)
        {
            // This stays false except in CaseList mode, where it becomes true as soon as any case
            // has an audio file.
            bool filesCopied = false;
            if (startFileSaveEvent != null)
            {
                startFileSaveEvent(fileName);
            }

            switch (TdrProperties.ProcessingMode)
            {
                case TdrProperties.ProcessingModeEnum.CaseList:
                    {
                        // Indentation uses two spaces and the platform newline, and only when
                        // FormatXmlOutput is set. Otherwise the writer's default, unindented
                        // output is used.
                        XmlWriterSettings settings = new XmlWriterSettings();
                        if (TdrProperties.FormatXmlOutput)
                        {
                            settings.Indent = true;
                            settings.IndentChars = "  ";
                            settings.NewLineChars = Environment.NewLine;
                        }

                        // CaseList output is streamed through an XmlWriter, one case at a time,
                        // instead of building the whole document as a tree. The finally block
                        // disposes the writer, which also flushes it, even if writing fails
                        // partway.
                        XmlWriter writer = XmlWriter.Create(fileName, settings);
                        try
                        {
                            writer.WriteStartDocument();
                            writer.WriteStartElement("RALBEREN");
                            writer.WriteAttributeString("SchemaVersion", 5.ToString());
                            if (TdrProperties.OptionalXml)
                            {
                                writer.WriteAttributeString("TdrVersion", MajorVersion.ToString());
                            }

                            if (TdrProperties.XmlSchemaFilePath != null)
                            {
                                // This declares the xsi prefix, so the schema-location attribute
                                // on the next line resolves into the XML Schema instance
                                // namespace.
                                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                                writer.WriteAttributeString("xsi", "noNamespaceSchemaLocation", null, SchemaFilePath(fileName));
                            }

                            if (mSystemCounters != null && mSystemCounters.Xml != null)
                            {
                                // Whether the system counters section is written is decided by its
                                // current Xml, but the section written can still be the original
                                // one.
                                if (originalXml)
                                {
                                    mSystemCounters.OriginalXml.WriteTo(writer);
                                }
                                else
                                {
                                    mSystemCounters.Xml.WriteTo(writer);
                                }
                            }
                            if (mFRAM != null && mFRAM.Xml != null)
                            {
                                if (originalXml)
                                {
                                    mFRAM.OriginalXml.WriteTo(writer);
                                }
                                else
                                {
                                    mFRAM.Xml.WriteTo(writer);
                                }
                            }

                            foreach (CaseDto caseDto in mCaseList.Values)
                            {
                                // Each case's element gets its ordered event records, each
                                // followed by any linked record, before the element is written
                                // out.
                                XElement caseXml = caseDto.Xml;

                                List<DtoDataRecord> records = GetCaseEvents(caseDto.CaseListId);
                                // PrepCaseForXml runs on the case's records before any of their
                                // XML is read.
                                PrepCaseForXml(records);
                                foreach (DtoDataRecord record in records)
                                {
                                    if (originalXml)
                                    {
                                        caseXml.Add(record.OriginalXml);
                                    }
                                    else
                                    {
                                        caseXml.Add(record.Xml);
                                    }

                                    if (record.LinkDataRecord != null)
                                    {
                                        if (originalXml)
                                        {
                                            caseXml.Add(record.LinkDataRecord.OriginalXml);
                                        }
                                        else
                                        {
                                            caseXml.Add(record.LinkDataRecord.Xml);
                                        }
                                    }
                                }

                                // Each case element is written as soon as it is complete, so the
                                // output follows mCaseList order.
                                caseXml.WriteTo(writer);

                                String audioPath = GetAudioFileForCase(caseDto.CaseListId);
                                if (!string.IsNullOrEmpty(audioPath))
                                {
                                    // Each case's audio file is copied next to the saved XML,
                                    // overwriting any file of the same name, unless it is already
                                    // there. filesCopied reports this to the saveXmlFileEvent listener.
                                    String newAudio = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileName(audioPath));
                                    if (!String.Equals(Path.GetFullPath(audioPath), Path.GetFullPath(newAudio), StringComparison.OrdinalIgnoreCase))
                                    {
                                        File.Copy(audioPath, newAudio, true);
                                    }
                                    filesCopied = true;
                                }

                            }

                            // The partitions follow all cases and sit inside the RALBEREN root,
                            // just before it is closed.
                            if (includeMaintenance) { xmlForPartition("MaintenanceLog").WriteTo(writer); }
                            if (includeSystem) { xmlForPartition("SystemLog").WriteTo(writer); }
                            if (includeTrace) { xmlForPartition("TraceLog").WriteTo(writer); }


                            // This closes RALBEREN. WriteStartDocument has no matching
                            // WriteEndDocument, which is fine because disposing the writer closes
                            // anything left open.
                            writer.WriteEndElement();
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                writer.Dispose();
                            }
                        }
                    }
                    break;

                case TdrProperties.ProcessingModeEnum.DataRecord:

                    // Data Record mode writes a bare TdrDataRecords root with no RALBEREN wrapper,
                    // so the output has a different root than the other modes.
                    XElement dataRecordsXml = new XElement("TdrDataRecords");
                    // The TdrVersion attribute is added without the OptionalXml check used for the
                    // RALBEREN roots.
                    dataRecordsXml.Add(new XAttribute("TdrVersion", MajorVersion));
                    dataRecordsXml.Add(new XAttribute("SchemaVersion", 5));

                    foreach (DtoDataRecord record in mDataRecordList.Values)
                    {
                        if (originalXml)
                        {
                            dataRecordsXml.Add(record.OriginalXml);
                        }
                        else
                        {
                            dataRecordsXml.Add(record.Xml);
                        }
                    }
                    // The whole tree is serialized to one string and written in a single call.
                    // FormatXmlOutput decides between indented text and text with no formatting.
                    StreamWriter writer2 = new StreamWriter(fileName);
                    SaveOptions options = TdrProperties.FormatXmlOutput ? SaveOptions.None : SaveOptions.DisableFormatting;
                    writer2.Write(dataRecordsXml.ToString(options));
                    writer2.Close();
                    break;

                case TdrProperties.ProcessingModeEnum.ReportOnly:
                    {
                        XmlWriterSettings settings = new XmlWriterSettings();
                        if (TdrProperties.FormatXmlOutput)
                        {
                            settings.Indent = true;
                            settings.IndentChars = "  ";
                            settings.NewLineChars = Environment.NewLine;
                        }

                        XmlWriter reportWriter = XmlWriter.Create(fileName, settings);
                        try
                        {
                            reportWriter.WriteStartDocument();
                            reportWriter.WriteStartElement("RALBEREN");
                            reportWriter.WriteAttributeString("SchemaVersion", 5.ToString());
                            if (TdrProperties.OptionalXml)
                            {
                                reportWriter.WriteAttributeString("TdrVersion", MajorVersion.ToString());
                            }

                            if (TdrProperties.XmlSchemaFilePath != null)
                            {
                                reportWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                                reportWriter.WriteAttributeString("xsi", "noNamespaceSchemaLocation", null, SchemaFilePath(fileName));
                            }

                            // In ReportOnly mode, each report element gets its NewCase,
                            // PatientData and Ecg12Lead records, in that fixed order, and is
                            // written in m12LeadReportList order.
                            foreach (Report12LeadDto report in m12LeadReportList.Values)
                            {
                                XElement reportXml = report.Xml;
                                if (originalXml)
                                {
                                    reportXml.Add(report.NewCaseDto.OriginalXml);
                                    reportXml.Add(report.PatientDataDto.OriginalXml);
                                    reportXml.Add(report.Ecg12LeadDto.OriginalXml);
                                }
                                else
                                {
                                    reportXml.Add(report.NewCaseDto.Xml);
                                    reportXml.Add(report.PatientDataDto.Xml);
                                    reportXml.Add(report.Ecg12LeadDto.Xml);
                                }
                                reportXml.WriteTo(reportWriter);
                            }
                            reportWriter.WriteEndElement();
                        }
                        finally
                        {
                            if (reportWriter != null)
                            {
                                reportWriter.Dispose();
                            }
                        }
                    }
                    break;
            }
            // The event payload is an object array: the file name, then the boxed filesCopied
            // flag.
            if (saveXmlFileEvent != null)
            {
                saveXmlFileEvent(new object[] { fileName, filesCopied });
            }
        }

        /// <summary>
        /// Saves only the current tree selection. With no event selected, the whole selected case
        /// is wrapped in a RALBEREN root. Otherwise only the selected record and its linked record
        /// are saved.
        /// </summary>
        public void SaveXmlSegment(String fileName)
        {
            // xmlTime measures only how long the tree takes to build. zipTime is set only when
            // stats are shown.
            DateTime start;
            TimeSpan xmlTime;
            TimeSpan zipTime;
            XElement segmentXml = null;

            if (startFileSaveEvent != null)
            {
                startFileSaveEvent(fileName);
            }

            // With no event node selected, the whole case is saved. Its records come from the
            // case's DataRecordsList, not from GetCaseEvents, and the case's current Xml is used
            // instead of the original.
            if (TreeSelection.EventNodeKey == null)
            {
                start = DateTime.Now;
                segmentXml = new XElement("RALBEREN");
                segmentXml.Add(new XAttribute("SchemaVersion", 5));
                if (TdrProperties.OptionalXml)
                {
                    segmentXml.Add(new XAttribute("TdrVersion", MajorVersion));
                }

                if (TdrProperties.XmlSchemaFilePath != null)
                {
                    // Unlike the XmlWriter paths, this names the attributes with XNamespace. LINQ
                    // to XML then writes a real xmlns:xsi declaration and
                    // xsi:noNamespaceSchemaLocation.
                    segmentXml.Add(new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"));
                    XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
                    segmentXml.Add(new XAttribute(xsi + "noNamespaceSchemaLocation", TdrProperties.XmlSchemaFilePath));
                }

                CaseDto caseDto = TreeSelection.CaseDto;
                XElement caseXml = caseDto.Xml;
                segmentXml.Add(caseXml);
                foreach (DtoDataRecord record in caseDto.DataRecordsList)
                {
                    caseXml.Add(record.Xml);
                    if (record.LinkDataRecord != null)
                    {
                        caseXml.Add(record.LinkDataRecord.Xml);
                    }
                }
                xmlTime = DateTime.Now - start;
            }
            else
            {
                // With an event selected, the output has a bare TdrDataRecords root that holds
                // just that record and its linked record, if it has one.
                start = DateTime.Now;
                segmentXml = new XElement("TdrDataRecords");
                segmentXml.Add(new XAttribute("TdrVersion", MajorVersion));
                segmentXml.Add(new XAttribute("SchemaVersion", 5));
                segmentXml.Add(SelectedDataRecord.Xml);
                if (SelectedDataRecord.LinkDataRecord != null)
                {
                    segmentXml.Add(SelectedDataRecord.LinkDataRecord.Xml);
                }

                xmlTime = DateTime.Now - start;
            }
            {
                // The file is written before any stats are gathered, so the stats below measure
                // the file as saved.
                SaveOptions options = TdrProperties.FormatXmlOutput ? SaveOptions.None : SaveOptions.DisableFormatting;
                segmentXml.Save(fileName, options);
                {
                    if (TdrProperties.ShowXmlStats)
                    {
                        // The saved file is read back whole to get its size and the bytes to
                        // compress. A single Read call is trusted to fill the buffer.
                        FileStream fs = new FileStream(fileName, FileMode.Open);
                        long sizeA = fs.Length;
                        byte[] bytesIn = new byte[fs.Length];
                        fs.Read(bytesIn, 0, bytesIn.Length);
                        fs.Close();

                        start = DateTime.Now;
                        MemoryStream mem = new MemoryStream();
                        // leaveOpen is true, so closing the GZip stream flushes the compressed
                        // bytes into mem while mem stays open for its length and the write below.
                        System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(mem, System.IO.Compression.CompressionMode.Compress, true);
                        zip.Write(bytesIn, 0, bytesIn.Length);
                        zip.Close();
                        zipTime = DateTime.Now - start;

                        long sizeB = mem.Length;

                        // Times are Ticks / 10, in microseconds, because a tick is 100
                        // nanoseconds; for example, 25,000 ticks shows as 2,500.
                        ModelHelper.DisplayInfoDialog(string.Format("XML Size: {0}{1}XML Time: {2}{3}GZIP Size: {4}{5}GZIP Time: {6}{7}", sizeA, Environment.NewLine, xmlTime.Ticks / 10, Environment.NewLine, sizeB, Environment.NewLine, zipTime.Ticks / 10, Environment.NewLine),
                            "Convertion Stats");


                        // The compressed copy goes beside the XML with the extension changed to
                        // .xmz; for example, run.xml becomes run.xmz, replacing any existing file.
                        String zipName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".xmz");

                        FileStream fsb = new FileStream(zipName, FileMode.Create);
                        mem.WriteTo(fsb);
                        fsb.Close();
                    }
                }
            }
            // A segment save never copies audio files, so the flag is always false here.
            if (saveXmlFileEvent != null)
            {
                saveXmlFileEvent(new object[] { fileName, false });
            }
        }


        // Internal Methods

        private void xmlValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // The list is created on first use, because getXmlExceptions sets it back to null each
            // time it hands the list over.
            if (mXmlExceptionList == null)
            {
                mXmlExceptionList = new List<Exception>();
            }

            // Only warnings and errors are stored, with their severity as a text prefix.
            if (e.Severity == XmlSeverityType.Warning)
            {
                mXmlExceptionList.Add(new ApplicationException(string.Format("Warning: {0}", e.Message)));
            }
            else if (e.Severity == XmlSeverityType.Error)
            {
                mXmlExceptionList.Add(new ApplicationException(string.Format("Error: {0}", e.Message)));
            }

            // The count goes up for every validation callback and is never reset here, so it keeps
            // counting after the list is handed over.
            mXmlExceptionCount++;
        }

        /// <summary>
        /// Hands over the messages gathered since the last call and starts a new list, so each
        /// message reaches exactly one record. If nothing was gathered, it returns an empty list
        /// and never null.
        /// </summary>
        private List<Exception> getXmlExceptions()
        {

            List<Exception> exceptionCopy = mXmlExceptionList != null ? mXmlExceptionList : new List<Exception>();
            mXmlExceptionList = null;
            return exceptionCopy;
        }
    }
}
