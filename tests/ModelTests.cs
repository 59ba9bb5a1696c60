/*
 * Exercises the record viewer's models together, the way the viewer wires them. The constructor
 * resets the static TdrProperties settings, creates the models and registers the event codes of
 * the test records. Helpers encode records with the TDR mappers and pack them into flat TDR files,
 * version 4 TDP files with linked partitions, JSON logs, or length-prefixed gzip messages for a
 * local socket server. Each test opens a file through MainMenuModel, or connects
 * ClientConnectionModel to that server, and then checks FormattedDataModel getters, values
 * captured by subscribed callbacks, or files written under a per-instance temporary folder that
 * Dispose removes. Background work is awaited with ManualResetEventSlim waits or thread joins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using DataTransfer;
using Domain;
using Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TdrDomain;
using XmlDomain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The record viewer's tests change the process-wide TdrProperties and the model singletons,
    /// so they run alone, after the parallel collections.
    /// </summary>
    [CollectionDefinition("RecordViewer", DisableParallelization = true)]
    public class RecordViewerCollection
    {
    }

    /// <summary>
    /// The record viewer's models (015 Model), created as the viewer creates them and called as
    /// its presenters call them.
    /// </summary>
    [Collection("RecordViewer")]
    public class ModelTests : IDisposable
    {
        /// <summary>
        /// Every NewCase built here carries this UniqueCaseId. The save and playback tests also use
        /// it as the base name of the "&lt;CaseId&gt;.ogg" audio file they place beside the data.
        /// </summary>
        private const string CaseId = "CASE-0001";
        /// <summary>
        /// Indexes into the TDP partition table. Tdp writes entry N at byte N*8, so Disclosure,
        /// CaseIndex, Maintenance and Trend sit at offsets 0, 16, 32 and 56 of the table.
        /// </summary>
        private const int Disclosure = 0, CaseIndex = 2, Maintenance = 4, Trend = 7;
        /// <summary>
        /// A GUID-named folder, so files left by one test instance never meet another's. Dispose
        /// deletes it together with its subfolders.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "ModelTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects the first string of every error payload that MainModel or FormattedDataModel
        /// publishes. Tests assert it is empty to catch errors that the models report instead of
        /// throwing.
        /// </summary>
        private readonly List<string> mErrors = new List<string>();
        private readonly MainMenuModel mMainMenu;
        private readonly FormattedDataModel mData;
        private readonly PrintOptionsModel mPrintOptions;
        private readonly PlaybackModel mPlayback;

        public ModelTests()
        {
            // The folder must exist before any helper writes test files into it.
            Directory.CreateDirectory(mFolder);
            // TdrProperties is static, so a value set by one test would reach the next. Each
            // setting a test here changes is put back to a known value, except
            // IncludeXmlMaintenance, which its only test clears itself.
            TdrProperties.ValidateXml = false;
            TdrProperties.KeepOriginalXml = false;
            TdrProperties.OptionalXml = false;
            TdrProperties.FormatXmlOutput = true;
            TdrProperties.ShowXmlStats = false;
            TdrProperties.UseAltovaXml = false;
            TdrProperties.XmlSchemaFilePath = null;
            TdrProperties.LoadDefibTraceData = false;
            // uint.MaxValue removes the record limit. OpenTdrFile_ReadsEveryRecordOfTheFile lowers
            // it to 2 to check the cut-off.
            TdrProperties.MaxDataRecords = uint.MaxValue;
            TdrProperties.ServerConnected = false;

            MainModel main = new MainModel();
            // The cast assumes the error payload is a string array; only its first element is
            // kept.
            main.SubscribeDisplayError(obj => mErrors.Add(((string[])obj)[0]));
            // Info messages are accepted and dropped so that publishing them finds a subscriber.
            main.SubscribeDisplayInfo(obj => { });
            mMainMenu = new MainMenuModel();
            mData = new FormattedDataModel();
            // The events of the test records, whatever the event table holds.
            foreach (uint xidCode in new uint[] { 0x13, 0x23, 0x24, 0x6C })
            {
                // Writing through the indexer adds the code or replaces whatever the table held
                // for it. Codes 0x13 and 0x23 are the case annotations, 0x24 the maintenance
                // annotation and 0x6C the trend record.
                TdrProperties.EventTable.EventTypes[xidCode] = new EventType(xidCode, false);
            }
            mData.SubscribeDisplayErrorEvent(obj => mErrors.Add(((string[])obj)[0]));
            mPrintOptions = new PrintOptionsModel();
            mPlayback = new PlaybackModel();
            // These three models are created but not stored; the tests reach them through
            // ModelHelper instead of fields.
            new WaveDetailsModel();
            new ClientConnectionModel();
            new FileToolModel();
        }

        public void Dispose()
        {
            // The recursive delete also removes output subfolders such as "out".
            Directory.Delete(mFolder, true);
        }

        #region Test data

        /// <summary>
        /// Builds a header whose times follow one elapsed-seconds value. For example, elapsed 5
        /// gives LocalDateTime 07:08:14 and MillisecondMarker 5000, which the comparison report
        /// shows as "ms Marker: 5000". CaseListId 3 is the id that GetCaseEvents(3) and the tree
        /// selections below rely on.
        /// </summary>
        internal static StandardHeader Header(ushort recordId, ushort recordVersion, uint elapsed)
        {
            return new StandardHeader
            {
                RecordId = recordId,
                RecordVersion = recordVersion,
                HeaderVersion = 1,
                CaseListId = 3,
                LocalDateTime = new DateTime(2024, 5, 6, 7, 8, 9).AddSeconds(elapsed),
                ElapsedTime = elapsed,
                MillisecondMarker = elapsed * 1000,
            };
        }

        internal static NewCase NewCase()
        {
            // The new case sits at elapsed 0, so it comes before every other record built here.
            return new NewCase { Header = Header(RecordId.NewCase, Domain.NewCase.CurrentRecordVersion, 0), UniqueCaseId = CaseId };
        }

        internal static AnnotationEvent Annotation(uint xidCode, uint elapsed)
        {
            // Only the header and the XID code are set; the payloads keep their defaults unless a
            // test changes them.
            return new AnnotationEvent { Header = Header(RecordId.AnnotationEvent, AnnotationEvent.CurrentRecordVersion, elapsed), XidCode = xidCode };
        }

        internal static byte[][] CaseRecords()
        {
            // Three encoded records: the new case, then annotations at 5 and 9 seconds. Callers
            // concatenate them into a TDR file or pass them as one TDP partition, and the tests
            // expect exactly three records or case events from them.
            return new[] { NewCaseTdrMapper.ToBinary(NewCase()), AnnotationEventTdrMapper.ToBinary(Annotation(0x13, 5)),
                           AnnotationEventTdrMapper.ToBinary(Annotation(0x23, 9)) };
        }

        private static byte[] TrendRecord()
        {
            // Elapsed 7 becomes the key that GetTrends and the playback payload are checked
            // against.
            return TrendEventTdrMapper.ToBinary(new TrendEvent { Header = Header(RecordId.TrendEvent, TrendEvent.CurrentRecordVersion, 7), XidCode = 0x6C });
        }

        private CaseDto SelectCase()
        {
            // Assert.Single fails the test unless the open produced exactly one case.
            CaseDto caseDto = Assert.Single(mData.GetCaseList());
            // Selecting the case summary node, keyed by the case list id as text, gives the model
            // the current case. Wave, segment and playback calls read that selection.
            mData.TreeSelection = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.CaseSummaryType, "tabPageEvents", caseDto.CaseListId.ToString(), caseDto);
            return caseDto;
        }

        private void Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(mFolder, name), text);
        }

        /// <summary>
        /// A continuous waveform record of one ECG channel of four samples.
        /// </summary>
        internal static byte[] WaveRecord()
        {
            // One waveform whose offset is 28 + 12 + 4 = 44.
            ContinuousWaveform wave = new ContinuousWaveform(1)
            {
                Header = Header(RecordId.ContinuousWaveform, ContinuousWaveform.CurrentRecordVersion, 4),
                WaveformCount = 1,
                WaveformOffset = new uint[] { 28 + 12 + 4 },
            };
            // The element gets its parent record; its four samples are default-constructed.
            wave.Waveforms[0] = new WaveformDataElement(wave)
            {
                DataChannelUnitType = DataChannelUnitType.ChannelIdEcg,
                Samples = Enumerable.Range(0, 4).Select(i => new WaveformDataRecord()).ToArray(),
            };
            // The mapper takes the list by ref, so it starts as null and any problems it meets may
            // be collected there.
            List<Exception> exceptions = null;
            byte[] waveRecord = ContinuousWaveformTdrMapper.ToBinary(wave, ref exceptions);
            // The mapper leaves the header's length field as the header holds it; a device writes the record's length.
            Put(waveRecord, 0, (uint)waveRecord.Length);
            return waveRecord;
        }

        /// <summary>
        /// Copies the four bytes that ConversionUtil.GetBytes produces for the value, in that
        /// helper's byte order. It is used both for partition table entries and for link fields.
        /// </summary>
        internal static void Put(byte[] buffer, int offset, uint value)
        {
            Buffer.BlockCopy(ConversionUtil.GetBytes(value), 0, buffer, offset, 4);
        }

        private static byte[] Link(ushort status, uint length, uint forward)
        {
            // Bytes not written below stay zero: offsets 2 to 3, 8 to 11, and anything past 20.
            byte[] link = new byte[PreambleLink.LinkSize];
            // Status is the two-byte field at offset 0. Record links use 0, and the end link uses
            // 0xFFFF.
            Buffer.BlockCopy(ConversionUtil.GetBytes(status), 0, link, 0, 2);
            Put(link, 4, length);
            // The forward pointer is written twice, at offsets 12 and 16.
            Put(link, 12, forward);
            Put(link, 16, forward);
            return link;
        }

        /// <summary>
        /// A version 4 TDP file: header, partition table, then each partition given by its index in
        /// the table, its records behind their preamble links and an end link last. Partitions
        /// not given are empty.
        /// </summary>
        private string Tdp(string name, params (int Index, byte[][] Records)[] partitions)
        {
            // Body offsets become file offsets by adding 96: a two-byte marker, a two-byte
            // version, then the 92-byte partition table.
            const int start = 4 + 92;
            // The table holds nine eight-byte entries at bytes 0 to 71 (an offset followed by a
            // flag) and, at byte 80, the end of the data.
            byte[] table = new byte[92];
            for (int i = 0; i < 9; i++)
            {
                // Every entry starts marked empty. Only the partitions passed in get an offset and
                // a cleared flag.
                Put(table, i * 8 + 4, PartitionDescriptor.EmptyPartitionFlag);
            }

            MemoryStream body = new MemoryStream();
            foreach (var partition in partitions)
            {
                // Record links point relative to this partition start, not to the file start.
                long partitionStart = body.Length;
                // For example, a first partition starting at body 0 gets table offset 96.
                Put(table, partition.Index * 8, (uint)(start + partitionStart));
                Put(table, partition.Index * 8 + 4, 0);
                foreach (byte[] record in partition.Records)
                {
                    // Points to the link after this record, measured from the partition start. For
                    // the first record of length L, this is 0 + LinkSize + L; for the second
                    // record, of length M, it is 2 * LinkSize + L + M.
                    uint next = (uint)(body.Length - partitionStart + PreambleLink.LinkSize + record.Length);
                    body.Write(Link(0, (uint)record.Length, next), 0, PreambleLink.LinkSize);
                    body.Write(record, 0, record.Length);
                }
                // An end link closes every partition, even one with no records. An empty CaseIndex
                // partition is therefore a single end link.
                body.Write(Link(0xFFFF, 0xFFFFFFFF, 0xFFFFFFFF), 0, PreambleLink.LinkSize);
            }
            // Byte 80 of the table holds the file position just past the last partition.
            Put(table, 80, (uint)(start + body.Length));

            string fileName = Path.Combine(mFolder, name);
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                // The marker and the version 4 come before the table, which is why start is 4 +
                // 92.
                fs.Write(ConversionUtil.GetBytes((ushort)0xC000), 0, 2);
                fs.Write(ConversionUtil.GetBytes((ushort)4), 0, 2);
                fs.Write(table, 0, table.Length);
                // Writes the whole buffer regardless of its position, so the body does not need
                // rewinding.
                body.WriteTo(fs);
            }
            return fileName;
        }

        private string OpenCaseList()
        {
            // A non-empty Disclosure partition plus an empty CaseIndex partition opens in case
            // list mode. The Maintenance partition holds one annotation at 30 seconds, which the
            // maintenance log, CSV and XSLT tests count.
            string fileName = Tdp("case.tdp", (Disclosure, CaseRecords()), (CaseIndex, new byte[0][]),
                (Maintenance, new[] { AnnotationEventTdrMapper.ToBinary(Annotation(0x24, 30)) }));
            // A return of 0 means a clean open; later tests show -1 for a non-TDP file and 1 when
            // an unknown record was read.
            Assert.Equal(0, mMainMenu.OpenTdpFile(fileName));
            return fileName;
        }

        /// <summary>
        /// Opens a TDR file of the case records: records mode.
        /// </summary>
        private void OpenRecords()
        {
            string fileName = Path.Combine(mFolder, "log.tdr");
            // A TDR file is just the records back to back, with no header or links.
            File.WriteAllBytes(fileName, CaseRecords().SelectMany(r => r).ToArray());
            mMainMenu.OpenTdrFile(fileName);
        }

        /// <summary>
        /// A JSON log of one case: its new case and one annotation.
        /// </summary>
        private string JsonLog()
        {
            MediaRecordDto media = new MediaRecordDto();
            // Each record is turned into its XML element and then into JSON by SerializeXNode. The
            // JSON therefore mirrors the XML mapping.
            JArray caseRecords = new JArray(
                JObject.Parse(JsonConvert.SerializeXNode(NewCaseXmlMapper.ToXml(NewCase(), media))),
                JObject.Parse(JsonConvert.SerializeXNode(AnnotationEventXmlMapper.ToXml(Annotation(0x13, 5), media))));
            JArray logCases = new JArray();
            // "Cases" is an array of arrays: one inner array of records per case.
            logCases.Add(caseRecords);
            string fileName = Path.Combine(mFolder, "log.json");
            File.WriteAllText(fileName, new JObject(new JProperty("SchemaVersion", 5), new JProperty("TdrVersion", 4),
                new JProperty("Cases", logCases)).ToString());
            return fileName;
        }

        #endregion

        /// <summary>
        /// The records come back in file order and in their DTO types. The same list is then saved
        /// as a TdrDataRecords XML root with one child per record.
        /// </summary>
        [Fact]
        public void OpenTdrFile_ReadsEveryRecordOfTheFile()
        {
            string fileName = Path.Combine(mFolder, "log.tdr");
            File.WriteAllBytes(fileName, CaseRecords().SelectMany(r => r).ToArray());
            List<DtoDataRecord> opened = null;
            // The model publishes the opened list through this event, and the callback keeps the
            // last one.
            mData.SubscribeOpenTdrDataRecord(obj => opened = (List<DtoDataRecord>)obj);

            mMainMenu.OpenTdrFile(fileName);

            Assert.Equal(new[] { typeof(NewCaseDto), typeof(AnnotationEventDto), typeof(AnnotationEventDto) }, opened.Select(r => r.GetType()));
            Assert.Equal(3, mData.GetRecordList().Count);
            Assert.Equal(fileName, mData.CurrentDataSource);
            // FileNameNoExt drops both the folder and the ".tdr" extension.
            Assert.Equal("log", mMainMenu.FileNameNoExt);

            string xmlFile = Path.Combine(mFolder, "log.xml");
            mMainMenu.SaveXmlFile(xmlFile, false);
            XElement saved = XElement.Load(xmlFile);
            Assert.Equal("TdrDataRecords", saved.Name.LocalName);
            Assert.Equal(3, saved.Elements().Count());

            // With a record limit, the record that reaches it is listed once.
            TdrProperties.MaxDataRecords = 2;
            // Reopening replaces the earlier list: the count is 2, not 3 + 2.
            mMainMenu.OpenTdrFile(fileName);
            Assert.Equal(2, mData.GetRecordList().Count);
        }

        /// <summary>
        /// The mode depends only on whether the file has a CaseIndex partition.
        /// </summary>
        [Fact]
        public void OpenTdpFile_ActiveCaseIndexGivesCases_OtherwiseRecords()
        {
            List<CaseDto> cases = null;
            List<DtoDataRecord> records = null;
            mData.SubscribeOpenTdrFile(obj => cases = (List<CaseDto>)obj);
            mData.SubscribeOpenTdrDataRecord(obj => records = (List<DtoDataRecord>)obj);

            OpenCaseList();

            Assert.Equal(TdrProperties.ProcessingModeEnum.CaseList, TdrProperties.ProcessingMode);
            Assert.Equal(CaseId, Assert.Single(cases).UniqueCaseId);
            // Case 3 holds the new case and both annotations. The maintenance annotation is not
            // among its events.
            Assert.Equal(3, mData.GetCaseEvents(3).Count);
            // In case list mode the records event is not raised, so the callback never ran.
            Assert.Null(records);

            Assert.Equal(0, mMainMenu.OpenTdpFile(Tdp("records.tdp", (Disclosure, CaseRecords()))));

            Assert.Equal(TdrProperties.ProcessingModeEnum.NormalDataProcessing, TdrProperties.ProcessingMode);
            Assert.Equal(3, records.Count);
            // Records of a partition carry its name, here the disclosure partition's.
            Assert.Equal(TdpFileDescriptor.NameDisclosure, records[0].PartitionName);
        }

        [Fact]
        public void OpenTdpFile_NotATdpFile_ReturnsMinusOne()
        {
            string fileName = Path.Combine(mFolder, "bad.tdp");
            // Six bytes are too short for the 96-byte header and table.
            File.WriteAllBytes(fileName, new byte[] { 1, 2, 3, 4, 5, 6 });

            Assert.Equal(-1, mMainMenu.OpenTdpFile(fileName));
        }

        /// <summary>
        /// Round trip: the case list is saved as XML, then reopened with schema validation switched
        /// on.
        /// </summary>
        [Fact]
        public void OpenXmlFile_ValidatesAgainstTheSchemaWhenAsked()
        {
            OpenCaseList();
            string xmlFile = Path.Combine(mFolder, "case.xml");
            mMainMenu.SaveXmlFile(xmlFile, false);
            TdrProperties.ValidateXml = true;

            Assert.Equal(0, mMainMenu.OpenXmlFile(xmlFile));
            Assert.Equal(CaseId, Assert.Single(mData.GetCaseList()).UniqueCaseId);
            Assert.Equal(3, mData.GetCaseEvents(mData.GetCaseList()[0].CaseListId).Count);

            XElement invalid = XElement.Load(xmlFile);
            // The added Version attribute is enough to fail validation.
            invalid.Add(new XAttribute("Version", "x"));
            invalid.Save(xmlFile);
            // A failed validation is reported as a positive return value; the next line checks
            // that no display error was published.
            Assert.True(mMainMenu.OpenXmlFile(xmlFile) > 0);
            Assert.Empty(mErrors);
        }

        [Fact]
        public void OpenJsonFile_ReadsTheCasesOfTheLog()
        {
            // Opening JSON raises the same open event as XML, so the test subscribes to
            // SubscribeOpenXmlFile.
            string fileName = JsonLog();
            List<CaseDto> cases = null;
            mData.SubscribeOpenXmlFile(obj => cases = (List<CaseDto>)obj);

            Assert.Equal(0, mMainMenu.OpenJsonFile(fileName));

            // On failure, the collected errors appear joined in the message.
            Assert.True(mErrors.Count == 0, string.Join("|", mErrors));
            Assert.Equal(CaseId, Assert.Single(cases).UniqueCaseId);
            Assert.Equal(new[] { typeof(NewCaseDto), typeof(AnnotationEventDto) }, mData.GetCaseEvents(cases[0].CaseListId).Select(r => r.GetType()));
            Assert.Equal(fileName, mData.CurrentDataSource);
        }

        /// <summary>
        /// After a records-mode open, opening a JSON log switches the viewer to its cases, so the
        /// saved XML has one Case element.
        /// </summary>
        [Fact]
        public void OpenJsonFile_AfterARecordsFile_SavesItsCases()
        {
            OpenRecords();

            Assert.Equal(0, mMainMenu.OpenJsonFile(JsonLog()));

            string xmlFile = Path.Combine(mFolder, "log.xml");
            mMainMenu.SaveXmlFile(xmlFile, false);
            Assert.Single(XElement.Load(xmlFile).Elements(CaseXml.XNameCase));
        }

        [Fact]
        public void Browse_CaseEventsErrorsTrendsAndSearch()
        {
            // Overwriting the two bytes at offset 8 with 200 makes the viewer read this record as
            // an UnknownRecordDto, as the assertions below check.
            byte[] unknown = AnnotationEventTdrMapper.ToBinary(Annotation(0x24, 11));
            Buffer.BlockCopy(ConversionUtil.GetBytes((ushort)200), 0, unknown, 8, 2);
            string fileName = Tdp("browse.tdp", (Disclosure, CaseRecords().Concat(new[] { unknown }).ToArray()),
                (CaseIndex, new byte[0][]), (Trend, new[] { TrendRecord() }));
            string searched = null;
            mData.SubscribeQuickSearchEvent(obj => searched = (string)obj);

            // A file holding an unknown record still opens, but the open returns 1 instead of 0.
            Assert.Equal(1, mMainMenu.OpenTdpFile(fileName));

            // Five records: three case records, the unknown one and the trend record.
            Assert.Equal(5, mData.GetRecordList().Count);
            Assert.IsType<UnknownRecordDto>(Assert.Single(mData.GetErrorEvents()));
            CaseDto caseDto = SelectCase();
            Assert.Contains(mData.GetCaseEvents(caseDto.CaseListId), r => r is TrendEventDto);
            // Trends are keyed by elapsed seconds: the trend record's 7.
            Assert.Equal(new uint[] { 7 }, mData.GetTrends().Keys);
            Assert.Empty(mData.GetContinuousWaves());
            mMainMenu.QuickSearch("Annotation");
            Assert.Equal("Annotation", searched);
        }

        /// <summary>
        /// Both waves have elapsed 4, and only the eight-byte marker at offset 20 differs. The
        /// cases cover the second marker coming later (700 after 200) and earlier (300 after 500).
        /// </summary>
        [Theory]
        [InlineData(200UL, 700UL)]
        [InlineData(500UL, 300UL)]
        public void GetContinuousWaves_TwoWavesOfOneElapsedSecond_GetTheirOwnSecondsInOrder(ulong firstMarker, ulong secondMarker)
        {
            byte[][] waves = { WaveRecord(), WaveRecord() };
            Buffer.BlockCopy(ConversionUtil.GetBytes(firstMarker), 0, waves[0], 20, 8);
            Buffer.BlockCopy(ConversionUtil.GetBytes(secondMarker), 0, waves[1], 20, 8);
            Assert.Equal(0, mMainMenu.OpenTdpFile(Tdp("waves.tdp", (Disclosure, CaseRecords().Concat(waves).ToArray()), (CaseIndex, new byte[0][]))));
            SelectCase();

            SortedDictionary<uint, ContinuousWaveformDto> keyed = mData.GetContinuousWaves();

            // The keys are 0 and 1 in file order for either marker order. Key 0 holds the first
            // wave even when its marker is the larger.
            Assert.Equal(new uint[] { 0, 1 }, keyed.Keys);
            Assert.Equal(firstMarker, keyed[0].Header.MillisecondMarker);
        }

        [Fact]
        public void SaveXmlFile_WritesCasesAndLogs_AndCopiesTheCaseAudio()
        {
            // This test only runs with IncludeXmlMaintenance set, and it clears the setting right
            // after saving because the constructor does not reset it.
            OpenCaseList();
            Write(CaseId + ".ogg", "audio");
            // Saving into another folder is what makes the audio beside the opened file get
            // copied.
            string outFolder = Directory.CreateDirectory(Path.Combine(mFolder, "out")).FullName;
            string xmlFile = Path.Combine(outFolder, "case.xml");
            object[] saved = null;
            mData.SubscribeSaveXmlFile(obj => saved = (object[])obj);
            TdrProperties.IncludeXmlMaintenance = true;

            mMainMenu.SaveXmlFile(xmlFile, false);

            TdrProperties.IncludeXmlMaintenance = false;
            XElement root = XElement.Load(xmlFile);
            Assert.Equal("5", root.Attribute("SchemaVersion").Value);
            // One Case element holding the new case and both annotations; the maintenance
            // annotation goes to MaintenanceLog.
            Assert.Equal(3, Assert.Single(root.Elements(CaseXml.XNameCase)).Elements().Count());
            Assert.Single(root.Element("MaintenanceLog").Elements());
            Assert.Equal("audio", File.ReadAllText(Path.Combine(outFolder, CaseId + ".ogg")));
            // The save event carries the XML path and true.
            Assert.Equal(new object[] { xmlFile, true }, saved);
        }

        /// <summary>
        /// The audio is already in the output folder here, and saving must not lose or change it.
        /// </summary>
        [Fact]
        public void SaveXmlFile_BesideTheCaseAudio_LeavesItInPlace()
        {
            OpenCaseList();
            Write(CaseId + ".ogg", "audio");

            mMainMenu.SaveXmlFile(Path.Combine(mFolder, "case.xml"), false);

            Assert.Equal("audio", File.ReadAllText(Path.Combine(mFolder, CaseId + ".ogg")));
        }

        /// <summary>
        /// With ShowXmlStats on, the selected case is written both as XML and as a gzip file with
        /// the same base name and an .xmz extension.
        /// </summary>
        [Fact]
        public void SaveXmlSegment_WritesTheSelectedCase_AndItsGzipWithStats()
        {
            OpenCaseList();
            SelectCase();
            TdrProperties.ShowXmlStats = true;
            string segmentFile = Path.Combine(mFolder, "segment.xml");

            mMainMenu.SaveXmlSegment(segmentFile);

            Assert.Equal(3, XElement.Load(segmentFile).Element(CaseXml.XNameCase).Elements().Count());
            using (GZipStream zip = new GZipStream(File.OpenRead(Path.Combine(mFolder, "segment.xmz")), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip))
            {
                // The decompressed text must match the XML file exactly.
                Assert.Equal(File.ReadAllText(segmentFile), reader.ReadToEnd());
            }
        }

        [Fact]
        public void Transform_Xslt1InProcess_Xslt2ThroughTheEngine()
        {
            OpenCaseList();
            // The stylesheet counts Case elements, their child records and MaintenanceLog children
            // under the RALBEREN root.
            Write("count.xsl", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>" +
                "<xsl:template match=\"/\">cases=<xsl:value-of select=\"count(RALBEREN/" + CaseXml.XNameCase + ")\"/> records=<xsl:value-of select=\"count(RALBEREN/" +
                CaseXml.XNameCase + "/*)\"/>" +
                " maintenance=<xsl:value-of select=\"count(RALBEREN/MaintenanceLog/*)\"/></xsl:template></xsl:stylesheet>");
            string xsl = Path.Combine(mFolder, "count.xsl");
            List<string> messages = new List<string>();
            mData.SubscribeXslTransformEvent(obj => messages.Add((string)obj));

            // The in-process call passes true as its first flag and counts one maintenance record.
            Assert.Equal("cases=1 records=3 maintenance=1", mData.GetTransformString(xsl, true, false, false));
            // With UseAltovaXml set, the transform goes through the engine; the constructor resets
            // this setting for the next test.
            TdrProperties.UseAltovaXml = true;
            string outputFile = Path.Combine(mFolder, "count.txt");
            mMainMenu.SaveTransformFile(outputFile, xsl, false, false, false);

            // The engine call passes false as its first flag, and its output counts no maintenance
            // records.
            Assert.Equal("cases=1 records=3 maintenance=0", File.ReadAllText(outputFile));
            // Messages arrive in call order, one XSLT version per call.
            Assert.Equal(new[] { "Using XSLT 1.0", "Using XSLT 2.0" }, messages);
        }

        [Fact]
        public void SaveCsvFile_WritesTheRecordsOfThePartition()
        {
            OpenCaseList();
            string csvFile = Path.Combine(mFolder, "maintenance.csv");

            // The partition is chosen by its XML element name.
            mMainMenu.SaveCsvFile(csvFile, "MaintenanceLog");

            string[] lines = File.ReadAllLines(csvFile);
            // A header line plus one line for the single maintenance annotation.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("TdrRecVer,", lines[0]);
            // 36 is 0x24, the XID code of the maintenance annotation, written in decimal.
            Assert.Contains(",36,", lines[1]);
        }

        /// <summary>
        /// In records mode the saved records are byte-identical to the file they came from; after a
        /// case list open, saving throws.
        /// </summary>
        [Fact]
        public void SaveTdrFile_WritesTheRecordsBack_OnlyInDataRecordMode()
        {
            string tdrFile = Path.Combine(mFolder, "log.tdr");
            File.WriteAllBytes(tdrFile, CaseRecords().SelectMany(r => r).ToArray());
            mMainMenu.OpenTdrFile(tdrFile);
            string copy = Path.Combine(mFolder, "copy.tdr");

            mMainMenu.SaveTdrFile(copy);

            Assert.Equal(File.ReadAllBytes(tdrFile), File.ReadAllBytes(copy));
            OpenCaseList();
            Assert.Throws<NotImplementedException>(() => mMainMenu.SaveTdrFile(copy));
        }

        [Fact]
        public void SaveBinaryRecord_WritesTheSelected12LeadWithoutItsHeader()
        {
            // The 12-lead record goes after a new case, so it is the file's second record.
            Ecg12Lead ecg = new Ecg12Lead { Header = Header(RecordId.Ecg12Lead, Ecg12Lead.CurrentRecordVersion, 2), TwelveLeadId = "12L-1", UniqueCaseId = CaseId };
            string tdrFile = Path.Combine(mFolder, "ecg.tdr");
            File.WriteAllBytes(tdrFile, NewCaseTdrMapper.ToBinary(NewCase()).Concat(Ecg12LeadTdrMapper.ToBinary(ecg)).ToArray());
            mMainMenu.OpenTdrFile(tdrFile);
            // Record number 2 selects the 12-lead, as the SelectedDataRecord check confirms.
            mData.TreeSelection = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.DataRecordType, null, null, null, null, 2);
            string binaryFile = Path.Combine(mFolder, "ecg.bin");

            mMainMenu.SaveBinaryRecord(binaryFile);

            Assert.IsType<Ecg12LeadDto>(mMainMenu.SelectedDataRecord);
            // Guards the comparison below against both sides being empty.
            Assert.NotEmpty(File.ReadAllBytes(binaryFile));
            // The expected bytes come from the mapper called with false, which leaves the header
            // out.
            Assert.Equal(Ecg12LeadTdrMapper.ToBinary(ecg, false), File.ReadAllBytes(binaryFile));
        }

        [Fact]
        public void CompareToTdp_ReportsEqualAndMismatchedRecords()
        {
            string tdpFile = OpenCaseList();
            // The whole case list is selected before comparing.
            mData.TreeSelection = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.CaseList, "tabPageEvents");
            ObjectComparison comparison = null;
            mData.SubscribeTdpComparison(obj => comparison = (ObjectComparison)obj);
            string report = Path.Combine(mFolder, "compare.txt");

            // The report file is written on each call, and ObjectComparison comes through the
            // subscribed event.
            Assert.Equal(0, mData.CompareToTdp(tdpFile, report));

            Assert.True(comparison.AllEqual);
            Assert.Contains("ms Marker: 5000", File.ReadAllText(report));

            byte[][] changed = CaseRecords();
            AnnotationEvent annotation = Annotation(0x13, 5);
            // Only one payload changes, and that is enough to make the records unequal.
            annotation.Payload1 = 99;
            changed[1] = AnnotationEventTdrMapper.ToBinary(annotation);
            mData.CompareToTdp(Tdp("changed.tdp", (Disclosure, changed), (CaseIndex, new byte[0][])), report);

            Assert.False(comparison.AllEqual);

            // A file record of the same time and type that no viewer record matches is listed as missing.
            mData.CompareToTdp(Tdp("extra.tdp", (Disclosure, new[] { changed[0], changed[1], CaseRecords()[1], changed[2] }), (CaseIndex, new byte[0][])), report);
            Assert.Contains("Total missing records: 1", File.ReadAllText(report));
            Assert.Empty(mErrors);
        }

        [Fact]
        public void PrintOptions_AskTheViewThenBuildTheReportSections()
        {
            OpenCaseList();
            string request = null;
            mPrintOptions.SubscribePrintOptionsRequest(obj => request = (string)obj);
            List<List<ReportSection>> printed = new List<List<ReportSection>>();
            List<ReportSection> preview = null;
            mMainMenu.SubscribePrintSelection(obj => printed.Add((List<ReportSection>)obj));
            mMainMenu.SubscribePrintPreviewSelection(obj => preview = (List<ReportSection>)obj);

            mMainMenu.GetPrintOptions();
            Assert.Equal("Record List", request);
            mPrintOptions.PrintOptions = new PrintOptions { Clinical = true };

            // A case list prints an event count summary followed by the case list.
            Assert.Equal(new[] { "Event Count Summary", "Case List" }, Assert.Single(printed).Select(section => section.Header));
            mMainMenu.GetPrintPreviewOptions();
            mPrintOptions.PrintOptions = new PrintOptions { Clinical = true };
            // Options set after GetPrintPreviewOptions go to the preview event instead, so printed
            // still holds one entry.
            Assert.Single(printed);
            Assert.Equal(2, preview.Count);

            // A case list without cases prints an empty count summary.
            Assert.Equal(0, mMainMenu.OpenTdpFile(Tdp("empty.tdp", (CaseIndex, new byte[0][]))));
            mMainMenu.GetPrintOptions();
            mPrintOptions.PrintOptions = new PrintOptions { Clinical = true };
            Assert.Equal(new[] { "Event Count Summary", "Case List" }, printed.Last().Select(section => section.Header));
        }

        [Fact]
        public void PrintOptions_OfARecordsFile_ListTheRecords()
        {
            OpenRecords();
            List<ReportSection> printed = null;
            mMainMenu.SubscribePrintSelection(obj => printed = (List<ReportSection>)obj);

            mMainMenu.GetPrintOptions();
            mPrintOptions.PrintOptions = new PrintOptions { Clinical = true };

            // In records mode the second section is an event list instead of a case list.
            Assert.Equal(new[] { "Event Count Summary", "Event List" }, printed.Select(section => section.Header));
        }

        [Fact]
        public void ShowPlayback_SendsTheSelectedCaseWithItsTrendsAndAudio()
        {
            // The trend partition gives the playback its trends, and the audio is found beside the
            // opened file.
            Assert.Equal(0, mMainMenu.OpenTdpFile(Tdp("play.tdp", (Disclosure, CaseRecords()), (CaseIndex, new byte[0][]), (Trend, new[] { TrendRecord() }))));
            Write(CaseId + ".ogg", "audio");
            object[] changed = null;
            object[] shown = null;
            mPlayback.SubscribeChangeCase(obj => changed = (object[])obj);
            mPlayback.SubscribeShowPlayback(obj => shown = (object[])obj);

            SelectCase();
            mMainMenu.ShowPlayback();

            // Selecting the case changes the playback case to its UniqueCaseId before the show
            // event is raised.
            Assert.Equal(CaseId, changed[0]);
            Assert.Equal(CaseId, shown[0]);
            // The show payload carries the case id at index 0, the trends keyed by elapsed second
            // at index 2, and the audio at index 3.
            Assert.Equal(new uint[] { 7 }, ((SortedDictionary<uint, TrendEventDto>)shown[2]).Keys);
            Assert.Equal(Path.Combine(mFolder, CaseId + ".ogg"), ((AudioPlayback)shown[3]).AudioInputFile);
        }

        [Fact]
        public void FileTool_SearchValidateAndTransformAFolder_ThenOpenAFile()
        {
            FileToolModel fileTool = (FileToolModel)ModelHelper.FileToolModel;
            // Records without events: the transform reads the files with the event table as shipped.
            byte[] unknown = NewCaseTdrMapper.ToBinary(NewCase());
            // The new case copy with 200 at offset 8 is read as an error record, as the "(1
            // errors)" rows for b.tdp show.
            Buffer.BlockCopy(ConversionUtil.GetBytes((ushort)200), 0, unknown, 8, 2);
            // a.tdp has two valid new cases; b.tdp has one valid new case and the error record.
            // Neither has a CaseIndex partition.
            Tdp("a.tdp", (Disclosure, new[] { NewCaseTdrMapper.ToBinary(NewCase()), NewCaseTdrMapper.ToBinary(NewCase()) }));
            string withError = Tdp("b.tdp", (Disclosure, new[] { NewCaseTdrMapper.ToBinary(NewCase()), unknown }));
            Write("count.xsl", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>" +
                "<xsl:template match=\"/\">records=<xsl:value-of select=\"count(RALBEREN/TdrDataRecords/*)\"/></xsl:template></xsl:stylesheet>");
            // One event serves all three folder runs, so it is reset after each wait.
            ManualResetEventSlim done = new ManualResetEventSlim();
            List<string> rows = new List<string>();
            List<string> messages = new List<string>();
            // Each row is the third element of the event payload; transform errors are labelled
            // with the payload's second element.
            fileTool.SubscribeFileSearched(obj => rows.Add((string)((object[])obj)[2]));
            fileTool.SubscribeFileValidated(obj => rows.Add((string)((object[])obj)[2]));
            fileTool.SubscribeFileTransformed(obj => rows.Add((string)((object[])obj)[2]));
            fileTool.SubscribeMessageResult(obj => messages.Add((string)obj));
            fileTool.SubscribeTransformError(obj => rows.Add("error in " + ((object[])obj)[1]));
            fileTool.SubscribeSearchComplete(done.Set);
            fileTool.SubscribeValidationComplete(done.Set);
            fileTool.SubscribeTransformComplete(done.Set);
            // Results are reported in any order and sorted below, so the assertions do not depend
            // on timing.
            fileTool.CurrentSearchFolder = mFolder;

            fileTool.StartSearch(new RecordType(RecordId.NewCase, "New Case"), "");
            Assert.True(done.Wait(20000));
            done.Reset();
            fileTool.ValidateFolder(mFolder);
            Assert.True(done.Wait(20000));
            done.Reset();
            string outFolder = Directory.CreateDirectory(Path.Combine(mFolder, "out")).FullName;
            // The transform fails on b.tdp, which is why only a.txt is checked.
            fileTool.StartXslTransform(mFolder, outFolder, "txt", Path.Combine(mFolder, "count.xsl"), false, false, false);
            Assert.True(done.Wait(20000));

            // Each file gets a validation row, a search row and a transform row. b.tdp's transform
            // row reports the error, and a separate error row follows.
            Assert.Equal(new[] { "a.tdp - (0 errors)", "a.tdp - (2 found)", "a.tdp - Complete", "b.tdp - (1 errors)", "b.tdp - (1 found)",
                                 "b.tdp - Complete (1 errors)", "error in b.tdp" }, rows.OrderBy(row => row, StringComparer.Ordinal));
            Assert.Equal("records=2", File.ReadAllText(Path.Combine(outFolder, "a.txt")));
            Assert.Contains("Using XSLT 1.0", messages);
            Assert.False(fileTool.TransformInProgress);

            // No record type searches every record.
            rows.Clear();
            done.Reset();
            // Searching with a null record type counts both records of b.tdp, including the error
            // record.
            fileTool.StartSearch(null, "");
            Assert.True(done.Wait(20000));
            Assert.Equal(new[] { "a.tdp - (2 found)", "b.tdp - (2 found)" }, rows.OrderBy(row => row, StringComparer.Ordinal));

            // Opening from the file tool loads the file into the main viewer: two records, since
            // b.tdp has no CaseIndex partition.
            fileTool.OpenTdpFile(withError);
            Assert.Equal("b", mMainMenu.FileNameNoExt);
            Assert.Equal(2, mData.GetRecordList().Count);
        }

        /// <summary>
        /// A folder transform must leave the viewer's opened TDR file and its event table as they
        /// were.
        /// </summary>
        [Fact]
        public void FileTool_TransformAFolder_LeavesTheViewersFileAsItWas()
        {
            FileToolModel fileTool = (FileToolModel)ModelHelper.FileToolModel;
            OpenRecords();
            EventTable eventTable = TdrProperties.EventTable;
            Tdp("a.tdp", (Disclosure, new[] { NewCaseTdrMapper.ToBinary(NewCase()) }), (CaseIndex, new byte[0][]));
            Write("copy.xsl", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:template match=\"/\"><xsl:copy-of select=\".\"/></xsl:template></xsl:stylesheet>");
            ManualResetEventSlim done = new ManualResetEventSlim();
            fileTool.SubscribeTransformComplete(done.Set);

            fileTool.StartXslTransform(mFolder, Directory.CreateDirectory(Path.Combine(mFolder, "out")).FullName, "xml", Path.Combine(mFolder, "copy.xsl"), false, false, false);
            Assert.True(done.Wait(20000));

            // The same event table instance, not just an equal one.
            Assert.Same(eventTable, TdrProperties.EventTable);
            string xmlFile = Path.Combine(mFolder, "log.xml");
            mMainMenu.SaveXmlFile(xmlFile, false);
            // The three records of log.tdr are still the viewer's records after the transform.
            Assert.Equal(3, XElement.Load(xmlFile).Elements().Count());
        }

        [Fact]
        public void ConnectToServer_LogsInAndAddsTheCompressed12LeadReports()
        {
            ClientConnectionModel client = (ClientConnectionModel)ModelHelper.ClientConnectionModel;
            XElement reports = Reports("12L-1");
            // Port 0 lets the operating system choose a free port, which the client then reads
            // back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string login = null;
            ManualResetEventSlim added = new ManualResetEventSlim();
            Report12LeadDto report = null;
            string received = null;
            string[] connected = null;
            client.SubscribeConnectSuccess(obj => connected = (string[])obj);
            client.SubscribeReceiveEvent(obj => received = (string)obj);
            mData.SubscribeAddXml12LeadReport(obj => { report = (Report12LeadDto)obj; added.Set(); });
            // The server waits until the connect success event has fired before it sends the
            // message.
            Thread server = Serve(listener, Message(reports), () => connected != null, obj => login = obj);

            // The finally block disconnects, joins the server thread and stops the listener, so a
            // failed wait does not leave the thread or the port behind.
            try
            {
                client.ConnectToServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
                Assert.True(added.Wait(10000));
            }
            finally
            {
                client.DisconnectFromServer();
                server.Join();
                listener.Stop();
            }

            // Serve joins what the client sent after each "?" prompt with a slash.
            Assert.Equal("TDRV-Client/YOUR_AUTH_TOKEN", login);
            Assert.Equal("127.0.0.1", connected[0]);
            // The receive event carries the decompressed XML text.
            Assert.Equal(reports.ToString(), received);
            Assert.Equal("12L-1", report.Ecg12LeadDto.Ecg12Lead.TwelveLeadId);
            // Disconnecting clears the static ServerConnected flag.
            Assert.False(TdrProperties.ServerConnected);
        }

        [Fact]
        public void ConnectToServer_TwoReportsInOneReceive_AddsBoth()
        {
            // Both messages go in a single send, so the client must split them by their length
            // prefixes.
            Assert.Equal(new[] { "12L-1", "12L-2" }, Added12Leads(0, Message(Reports("12L-1")).Concat(Message(Reports("12L-2"))).ToArray()));
        }

        [Fact]
        public void ConnectToServer_LengthSplitAcrossReceives_AddsBothReports()
        {
            byte[] first = Message(Reports("12L-1"));
            // The first receive ends two bytes into the second report's length.
            Assert.Equal(new[] { "12L-1", "12L-2" }, Added12Leads(first.Length + 2, first.Concat(Message(Reports("12L-2"))).ToArray()));
        }

        [Fact]
        public void ConnectToServer_MessageThatDoesNotDecompress_IsReportedAndTheNextIsAdded()
        {
            List<string> said = new List<string>();
            ModelHelper.ClientConnectionModel.SubscribeMessageEvent(obj => said.Add((string)obj));
            byte[] notZipped = Encoding.UTF8.GetBytes("<Reports/>");
            // A valid four-byte length is followed by plain text instead of gzip data.
            byte[] bad = ConversionUtil.GetBytes(notZipped.Length).Concat(notZipped).ToArray();

            // The bad message is reported and skipped, and the valid one after it is still added.
            Assert.Equal(new[] { "12L-2" }, Added12Leads(0, bad.Concat(Message(Reports("12L-2"))).ToArray()));
            Assert.Contains(said, line => line.StartsWith("Error reading data from socket"));
        }

        [Fact]
        public void ConnectToServer_AfterAConnectionEndedPartwayThroughAMessage_AddsTheNewConnectionsReport()
        {
            byte[] first = Message(Reports("12L-1"));
            // The first connection sends half a message and closes. Only the second connection's
            // report is added.
            Assert.Equal(new[] { "12L-2" }, Added12Leads(0, first.Take(first.Length / 2).ToArray(), Message(Reports("12L-2"))));
        }

        /// <summary>
        /// Connects the client to a local 12-lead server once for each of the given sends (split as
        /// Serve splits them) and returns the ids of the 12-lead reports the model added.
        /// </summary>
        private List<string> Added12Leads(int split, params byte[][] connections)
        {
            // The listener is shared by every connection in the loop, and each connection gets a
            // new server thread.
            ClientConnectionModel client = (ClientConnectionModel)ModelHelper.ClientConnectionModel;
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            bool connected = false;
            List<string> added = new List<string>();
            client.SubscribeConnectSuccess(obj => connected = true);
            // Each added report's 12-lead id is appended in the order the model raises the event.
            mData.SubscribeAddXml12LeadReport(obj => added.Add(((Report12LeadDto)obj).Ecg12LeadDto.Ecg12Lead.TwelveLeadId));
            foreach (byte[] messages in connections)
            {
                // Reset for each connection so the server waits for the new connect success event.
                connected = false;
                Thread server = Serve(listener, messages, () => connected, obj => { }, split);
                client.ConnectToServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
                // The server holds the connection for two seconds after sending, so joining it
                // gives the client time to read before disconnecting.
                server.Join();
                client.DisconnectFromServer();
            }
            listener.Stop();
            return added;
        }

        [Fact]
        public void SelectedWaveform_DetailsShowItsChannel_AndItsGraphExportsToCsv()
        {
            byte[] waveRecord = WaveRecord();
            Assert.Equal(0, mMainMenu.OpenTdpFile(Tdp("wave.tdp", (Disclosure, CaseRecords().Concat(new[] { waveRecord }).ToArray()), (CaseIndex, new byte[0][]))));
            CaseDto caseDto = Assert.Single(mData.GetCaseList());
            DtoDataRecord waveDto = mData.GetCaseEvents(caseDto.CaseListId).OfType<ContinuousWaveformDto>().Single();
            // Selecting the wave as a data record of the case makes it the waveform that
            // DisplayWaveDetails and SaveCsvGraphFile act on.
            mData.TreeSelection = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.DataRecordType, "tabPageEvents", "3", "wave", caseDto, waveDto.RecordNumber);
            object[] shown = null;
            ModelHelper.WaveDetailsModel.SubscribeDisplayWaveDetails(obj => shown = (object[])obj);

            mData.DisplayWaveDetails(DataChannelUnitType.ChannelIdEcg);

            // The payload holds the channel array at index 0 and the wave DTO at index 1;
            // WaveDetailsModel keeps the same array instance.
            Assert.Same(waveDto, shown[1]);
            Assert.Same(shown[0], ModelHelper.WaveDetailsModel.CurrentChannelArray);
            Assert.Equal(0, ModelHelper.WaveDetailsModel.CurrentWaveNumber);

            string csvFile = Path.Combine(mFolder, "graph.csv");
            mData.SaveCsvGraphFile(csvFile);
            // The graph CSV is the wave's CSV header followed by its rows, with nothing between
            // them.
            Assert.Equal(waveDto.CsvHeader + waveDto.Csv, File.ReadAllText(csvFile));
            Assert.NotEqual("", File.ReadAllText(csvFile));
        }

        /// <summary>
        /// The reports XML of one 12-lead report, as the 12-lead server sends it.
        /// </summary>
        private static XElement Reports(string twelveLeadId)
        {
            MediaRecordDto media = new MediaRecordDto();
            // One Report12Lead element holds the new case, patient data and a 12-lead record, each
            // produced by its XML mapper.
            return new XElement("Reports", new XElement(Report12LeadXml.XNameReport12Lead,
                NewCaseXmlMapper.ToXml(NewCase(), media),
                PatientDataXmlMapper.ToXml(new PatientData { Header = Header(RecordId.PatientData, 1, 1) }, media),
                Ecg12LeadXmlMapper.ToXml(new Ecg12Lead { Header = Header(RecordId.Ecg12Lead, 1, 2), TwelveLeadId = twelveLeadId, UniqueCaseId = CaseId }, media)));
        }

        /// <summary>
        /// A message of the 12-lead server: the gzipped XML behind its length.
        /// </summary>
        private static byte[] Message(XElement reports)
        {
            // The GZipStream is created with leaveOpen true and is disposed before the length is
            // read. Disposing writes the last compressed block while keeping the MemoryStream
            // usable.
            MemoryStream zipped = new MemoryStream();
            using (GZipStream zip = new GZipStream(zipped, CompressionMode.Compress, true))
            {
                byte[] xml = Encoding.UTF8.GetBytes(reports.ToString());
                zip.Write(xml, 0, xml.Length);
            }
            // The prefix is the compressed length as a four-byte int, followed by the gzip bytes.
            return ConversionUtil.GetBytes((int)zipped.Length).Concat(zipped.ToArray()).ToArray();
        }

        /// <summary>
        /// A local 12-lead server: it answers the client's login, sends the messages in one send once
        /// the client is connected (in two, half a second apart, when split gives the first one's
        /// length), and holds the connection for two seconds.
        /// </summary>
        private static Thread Serve(TcpListener listener, byte[] messages, Func<bool> connected, Action<string> login, int split = 0)
        {
            // The exchange is fixed: send "?", read the realm, send "?", read the token. Each read
            // expects exactly the byte length of the string the client sends.
            Thread server = new Thread(() =>
            {
                using (Socket socket = listener.AcceptSocket())
                {
                    socket.Send(Encoding.UTF8.GetBytes("?"));
                    string realm = Encoding.UTF8.GetString(Receive(socket, "TDRV-Client".Length));
                    socket.Send(Encoding.UTF8.GetBytes("?"));
                    login(realm + "/" + Encoding.UTF8.GetString(Receive(socket, "YOUR_AUTH_TOKEN".Length)));
                    // Waits up to ten seconds for the predicate, then sends even if it is still
                    // false.
                    SpinWait.SpinUntil(connected, 10000);
                    if (split > 0)
                    {
                        socket.Send(messages, split, SocketFlags.None);
                        Thread.Sleep(500);
                    }
                    // With split 0 this one send carries everything; otherwise it sends the rest
                    // after the first part.
                    socket.Send(messages, split, messages.Length - split, SocketFlags.None);
                    // Keeps the socket open so the client can read everything before the
                    // connection closes.
                    Thread.Sleep(2000);
                }
            });
            server.Start();
            return server;
        }

        private static byte[] Receive(Socket socket, int count)
        {
            // Socket.Receive may return fewer bytes than asked for, so the loop keeps reading into
            // the rest of the buffer until count bytes have arrived.
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                read += socket.Receive(buffer, read, count - read, SocketFlags.None);
            }
            return buffer;
        }
    }
}
