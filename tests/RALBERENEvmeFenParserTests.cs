/*
 * Tests run through the three jobs the parser library offers: it identifies a recording by its
 * first bytes or extension and picks a parser, it parses each supported format into a
 * ParseResults, and it splits card images or full-disclosure exports into per-incident files.
 * Helpers build small synthetic recordings byte by byte, so every expected value in the assertions
 * can be traced back to a byte written here. Each test instance writes its files into its own
 * temporary directory, and Dispose removes that directory. The last tests reach internal types and
 * private methods through reflection to check temperature trends and the FromInterval thinning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance of this class for every test, so each test gets a directory of
    /// its own and disposes it afterwards.
    /// </summary>
    public class RALBERENEvmeFenParserTests : IDisposable
    {
        private readonly string _dir;

        public RALBERENEvmeFenParserTests()
        {
            // The "N" format gives 32 hex digits with no hyphens, so tests that run in parallel
            // never share a directory.
            _dir = Path.Combine(Path.GetTempPath(), "parser-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so a file that is still held open does not fail the
            // run; any other exception still propagates.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Overwrites any file of the same name in the test directory and returns its full path,
        /// which the parsers then open.
        /// </summary>
        private string WriteFile(string name, byte[] content)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        // --- The licence check ---

        [Fact]
        public void Licence_WithoutValidKey_ReportsNoneAndRefuses()
        {
            var licence = new License();
            // The result is cast to, or compared with, three different enum types, so these checks
            // depend only on its numeric value staying at zero, below the Active and Valid
            // members.
            Assert.Equal(LicenseType.None, (LicenseType)licence.ValidateLicense());
            Assert.True(licence.ValidateLicense() < LicenseState.Active);

            // Setting a key string that is not valid still leaves the result at 0.
            licence.Key = "ANY-KEY";
            Assert.Equal(0, (int)licence.ValidateLicense());
            Assert.True(licence.ValidateLicense() < LicenseValidationResult.Valid);

            // The static check throws even for DisplayOnly.
            Assert.ThrowsAny<Exception>(() => License.RequireMinimumLicense(LicenseType.DisplayOnly));
            // The device check parser requires a licence, so its parsing job is not reachable.
            Assert.ThrowsAny<Exception>(() => new DeviceCheckParser());
        }

        // --- Job 1: identify a recording by its first bytes and by its extension ---

        private static byte[] Header(string modelTag, byte lastByte = 0x00)
        {
            // A 256-byte header: fixed bytes at offsets 0 and 16, the ASCII model tag from offset
            // 21, and a chosen byte at offset 255. Every tag used here is seven characters long,
            // so it fills offsets 21 to 27.
            var bytes = new byte[256];
            new byte[] { 0x13, 0x03, 0x43, 0x49, 0x53, 0x40, 0x16, 0x00 }.CopyTo(bytes, 0);
            new byte[] { 0x5A, 0x4F, 0x4C, 0x4C }.CopyTo(bytes, 16);
            Encoding.ASCII.GetBytes(modelTag).CopyTo(bytes, 21);
            // The tests show what this byte does with the tag "UNKNOWN": 0x01 gives
            // DefibType.Unknown, 0xFF gives BlankCard and 0x07 gives NotIncidentData. Known tags
            // use 0x00.
            bytes[255] = lastByte;
            return bytes;
        }

        /// <summary>
        /// MemberData rows of first bytes and the expected model. Text that starts with '&lt;' or
        /// '{' maps to XSeries, and the rows that follow cover binary signatures and each header
        /// tag.
        /// </summary>
        public static IEnumerable<object[]> BytePatterns()
        {
            yield return new object[] { Encoding.ASCII.GetBytes("<logData/>"), DefibType.XSeries };
            yield return new object[] { Encoding.ASCII.GetBytes("{\"a\":1}"), DefibType.XSeries };
            // Five bytes are enough for the pattern, so identification does not need a full
            // 256-byte block for these signatures.
            yield return new object[] { new byte[] { 0x01, 0x1A, 0x01, 0x00, 0x05 }, DefibType.RSeries };
            yield return new object[] { new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x14 }, DefibType.AedG5 };
            yield return new object[] { Header("PD 1600"), DefibType.Pd1600 };
            yield return new object[] { Header("REVIVER"), DefibType.MSeries };
            yield return new object[] { Header("AEDPLUS"), DefibType.AedPlus };
            yield return new object[] { Header("AED PRO"), DefibType.AedPro };
            yield return new object[] { Header("AEDSTAR"), DefibType.Aed3 };
            yield return new object[] { Header("ESERIES"), DefibType.ESeries };
            // With last byte 0x01 an unknown tag yields DefibType.Unknown rather than an
            // exception; compare the throwing cases below.
            yield return new object[] { Header("UNKNOWN", 0x01), DefibType.Unknown };
        }

        [Theory]
        [MemberData(nameof(BytePatterns))]
        public void IdentifyByBytes_PicksTheModel(byte[] firstBytes, DefibType expected)
        {
            // The stream is at position 0, so the pattern is read from its first byte.
            Assert.Equal(expected, ParserFactory.IdentifyDefibrillatorByBytePattern(new MemoryStream(firstBytes)));
        }

        [Fact]
        public void IdentifyByBytes_RefusesBlankCardsAndOtherData()
        {
            // A card of 256 bytes that are all 0xFF is reported as blank.
            var blank = Enumerable.Repeat((byte)0xFF, 256).ToArray();
            Assert.Equal(ExceptionCode.BlankCard, Assert.Throws<ParserException>(() => ParserFactory.IdentifyDefibrillatorByBytePattern(new MemoryStream(blank))).Number);
            Assert.Equal(ExceptionCode.BlankCard, Assert.Throws<ParserException>(() => ParserFactory.IdentifyDefibrillatorByBytePattern(new MemoryStream(Header("UNKNOWN", 0xFF)))).Number);
            Assert.Equal(ExceptionCode.NotIncidentData, Assert.Throws<ParserException>(() => ParserFactory.IdentifyDefibrillatorByBytePattern(new MemoryStream(Header("UNKNOWN", 0x07)))).Number);
            Assert.Equal(ExceptionCode.UnknownDataFormat, Assert.Throws<ParserException>(() => ParserFactory.IdentifyDefibrillatorByBytePattern(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }))).Number);
        }

        [Fact]
        public void CreateParser_ChoosesByExtensionThenByBytes()
        {
            var factory = new ParserFactory();
            // One-byte bodies still produce these parsers, so the extensions .lif, .mdtx, .mac and
            // .aed-ecg decide before the content is looked at.
            Assert.IsType<RParser>(factory.CreateParser(WriteFile("case.lif", new byte[] { 1 })));
            Assert.IsType<EParser>(factory.CreateParser(WriteFile("FIL0001.mdtx", new byte[] { 1 })));
            Assert.IsType<MParser>(factory.CreateParser(WriteFile("case.mac", new byte[] { 1 })));
            Assert.IsType<AedG5Parser>(factory.CreateParser(WriteFile("case.aed-ecg", new byte[] { 1 })));

            // Both XML files go through content inspection: underlying-System 3 selects M2Parser
            // and 1 selects VersatileXParser.
            var m2 = "<logData><complex-data><underlying-System>3</underlying-System></complex-data></logData>";
            Assert.IsType<M2Parser>(factory.CreateParser(WriteFile("m2.xml", Encoding.UTF8.GetBytes(m2))));
            var x = "<logData><complex-data><underlying-System>1</underlying-System></complex-data></logData>";
            Assert.IsType<VersatileXParser>(factory.CreateParser(WriteFile("x.xml", Encoding.UTF8.GetBytes(x))));

            // Without a known extension the first bytes decide, read from dataStart on.
            var image = new byte[] { 0xEE, 0xEE }.Concat(Header("PD 1600")).ToArray();
            // The second argument is dataStart. A value of 2 skips the two 0xEE bytes, so the PD
            // 1600 header is read from its real start.
            Assert.IsType<PdParser>(factory.CreateParser(WriteFile("image.bin", image), 2));
            // .dat is not a known extension, so the leading '{' picks the XSeries parser.
            Assert.IsType<VersatileXParser>(factory.CreateParser(WriteFile("full.dat", Encoding.ASCII.GetBytes("{\"x\":1}"))));
            // When identification gives Unknown, CreateParser turns it into an
            // UnknownDefibrillator ParserException.
            Assert.Equal(ExceptionCode.UnknownDefibrillator, Assert.Throws<ParserException>(() => factory.CreateParser(WriteFile("unknown.bin", Header("UNKNOWN", 0x01)))).Number);
        }

        // --- Job 2: parse a recording of each format whose logic the part holds ---

        private static byte[] RSeriesCase(int serial, byte shockStage, short deliveredTenths, int cases = 1, byte[] tail = null)
        {
            // Each block is an id byte, then a size byte that counts only the payload after those
            // two bytes, then the payload. BinaryWriter writes integers little-endian. The header
            // payload of 18 bytes is 10 header bytes, a 4-byte serial and a 4-byte recording id.
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // Header block: id, size, ten header bytes, serial number, recording id.
            w.Write((byte)1); w.Write((byte)18); w.Write(new byte[10]); w.Write(serial); w.Write(7);
            for (var i = 0; i < cases; i++)
            {
                // Power-on block: id, size, tick, versions, ADC mode, POP version, cold start, date.
                w.Write((byte)13); w.Write((byte)24); w.Write(1000);
                w.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }); w.Write((short)0); w.Write(new byte[] { 9, 10 });
                w.Write((byte)0); w.Write(new byte[] { 30, 15, 10, 2, 3, 23, 20 });
                // Shock block five seconds later: id, size, timestamp, stage, reserved, energies.
                w.Write((byte)4); w.Write((byte)16); w.Write(6000);
                w.Write(shockStage); w.Write((byte)0); w.Write((short)0); w.Write(deliveredTenths); w.Write((short)750); w.Write((short)310); w.Write((short)0);
                // Heart rate block two seconds after power-on: id, size, timestamp, rate.
                w.Write((byte)14); w.Write((byte)6); w.Write(3000); w.Write((short)72);
            }
            // Extra blocks go after the last case, so they belong to the final power-on.
            w.Write(tail ?? new byte[0]);
            // Trailing bytes that are not a block.
            w.Write(new byte[8]);
            // Flushed so that every written byte is in the MemoryStream before ToArray copies it.
            w.Flush();
            return ms.ToArray();
        }

        [Fact]
        public void RParser_ParsesHeaderPowerOnShockAndHeartRate()
        {
            var path = WriteFile("case.lif", RSeriesCase(42, 20, 1505));
            IDefibParser parser = new ParserFactory().CreateParser(path);

            var results = new ParseResults { Events = new List<IEvent>(), Vitals = new List<IVital>() };
            ((IDefibParserExtended)parser).Parse(path, ref results);
            var config = results.DefibConfig;
            var events = results.Events;

            // Serial 42 comes out zero-padded to five digits after "SB" and a leading soft hyphen
            // (U+00AD).
            Assert.Equal("\u00ADSB00042", config.SerialNumber);
            Assert.Equal(new DateTime(2023, 3, 2, 10, 15, 30), config.Recorded);
            // The two version bytes 9 and 10 are joined with a dot.
            Assert.Equal("9.10", config.Software);
            var shock = events.OfType<IEventShock>().Single();
            // Pins 200 J for stage byte 20 together with a delivered value of 1505 tenths.
            Assert.Equal(200, shock.Joules);
            Assert.Equal(5, shock.Second);
            Assert.Contains(events, e => e is IEventPowerOn);
            var heartRate = results.Vitals.OfType<IVitalHeartRate>().Single();
            Assert.Equal(72, heartRate.Rate);
            Assert.Equal(2, heartRate.Second);

            // A recording without ECG status blocks: CPR puck data (id, size, timestamp, the two
            // puck values, reserved, mode), then an ECG (channel 1) and a CPR (channel 2) waveform
            // block (id, size, channel, reserved, timestamp, UTC time, two samples, flags, 4 ms
            // interval, two reserved shorts, the samples).
            var waveforms = new byte[] { 36, 10, 0xB8, 0x0B, 0, 0, 10, 0, 20, 0, 0, 1 }
                .Concat(new byte[] { 2, 22, 1, 0, 0xB8, 0x0B, 0, 0, 0, 0, 0, 0, 2, 0, 0, 4, 0, 0, 0, 0, 5, 0, 6, 0 })
                .Concat(new byte[] { 2, 22, 2, 0, 0xB8, 0x0B, 0, 0, 0, 0, 0, 0, 2, 0, 0, 4, 0, 0, 0, 0, 7, 0, 8, 0 }).ToArray();
            // Each waveform block carries two samples. Its size of 22 counts channel and reserved
            // (2), timestamp (4), UTC time (4), sample count (2), flags (1), interval (1),
            // reserved (4) and samples (4).
            var wavePath = WriteFile("waves.lif", RSeriesCase(42, 20, 1505, tail: waveforms));
            var withEcg = new ParseResults { Ecg = new List<IDataSample>(), Cpr = new List<IDataSample>() };
            new RParser().Parse(wavePath, ref withEcg);
            // One ECG block on channel 1 and one CPR block on channel 2 give two samples each.
            Assert.Equal(2, withEcg.Ecg.Count);
            Assert.Equal(2, withEcg.Cpr.Count);
            // CPR samples asked for without the ECG.
            var cprOnly = new ParseResults { Cpr = new List<IDataSample>() };
            new RParser().Parse(wavePath, ref cprOnly);
            Assert.Equal(2, cprOnly.Cpr.Count);
        }

        [Fact]
        public void RParser_Nibp_KeepsSystolicDiastolicMeanAndPulseApart()
        {
            // NIBP block: id, size, timestamp, 150/90 mean 105 (shorts), pulse 81, valid flag,
            // reserved, cuff mode and status, one spare byte.
            var nibpBlock = new byte[] { 56, 16, 0xA0, 0x0F, 0, 0, 150, 0, 90, 0, 105, 0, 81, 0x40, 0, 0, 0, 0 };
            var path = WriteFile("nibp.lif", RSeriesCase(42, 20, 1505, tail: nibpBlock));
            var results = new ParseResults { Events = new List<IEvent>(), Vitals = new List<IVital>() };

            ((IDefibParserExtended)new ParserFactory().CreateParser(path)).Parse(path, ref results);

            var nibp = results.Vitals.OfType<IVitalNibp>().Single();
            // Systolic, diastolic, mean and pulse each land in their own property and do not shift
            // into one another.
            Assert.Equal(new short[] { 150, 90, 105, 81 }, new[] { nibp.Systolic, nibp.Diastolic, nibp.Mean, nibp.Pulse });
        }

        [Fact]
        public void RParser_RecordingInsideALargerFile_KeepsItsLastBlock()
        {
            // A code marker block ends the recording; the 8 bytes after it stand for the rest of
            // the case file the recording is stored in.
            var marker = new byte[] { 8, 7, 0xA0, 0x0F, 0, 0, (byte)'E', (byte)'P', (byte)'I' };
            var bytes = RSeriesCase(42, 20, 1505, tail: marker);
            var path = WriteFile("case.zol", bytes);
            var results = new ParseResults { Events = new List<IEvent>(), Vitals = new List<IVital>() };

            // Start 0 and a length of bytes.Length − 8 end the range right after the marker block,
            // so that block is the last one inside it and must still be read.
            new RParser().Parse(path, 0, bytes.Length - 8, ref results);

            // The marker's three ASCII bytes become the event description.
            Assert.Equal("EPI", results.Events.OfType<IEventCodemarker>().Single().Description);
        }

        private static byte[] PdCase(byte leadCode)
        {
            // The layout is a 256-byte header, 80 zero bytes, then events as a code byte and its
            // payload (CARD_ID 0x01 with 11 bytes, LEAD_MODE 0x04 with 1), then 8 trailing zero
            // bytes.
            var bytes = new List<byte>();
            bytes.AddRange(Header("PD 1600"));
            bytes.AddRange(new byte[80]);
            // CARD_ID: card type 1, serial 4.2, time 12:34:56 on 21.07.2019 (packed BCD), software 3.1.
            bytes.Add(0x01);
            // The BCD bytes run second, minute, hour, day, month, year: 0x56 0x34 0x12 gives
            // 12:34:56 and 0x21 0x07 0x19 gives 21.07.2019. The serial 4,2 and the software 3,1
            // become "4.2" and "3.1".
            bytes.AddRange(new byte[] { 0x01, 4, 2, 0x56, 0x34, 0x12, 0x21, 0x07, 0x19, 3, 1 });
            // LEAD_MODE event.
            bytes.Add(0x04);
            bytes.Add(leadCode);
            bytes.AddRange(new byte[8]);
            return bytes.ToArray();
        }

        [Fact]
        public void PdParser_ParsesCardIdAndLeadEvents()
        {
            var path = WriteFile("pd.crd", PdCase(0x03));
            var parser = new PdParser();

            // Only the config and the event list are kept; the other outputs are discarded.
            parser.ParseCase(path, out var config, out _, out _, out _, out var events, out _);

            Assert.Equal("4.2", config.SerialNumber);
            Assert.Equal("3.1", config.Software);
            // The date comes out as month/day/year.
            Assert.Equal("07/21/2019", config.Date);
            Assert.Equal("12:34:56", config.Time);
            Assert.Equal(1, events.OfType<IEventCard>().Single().CardNumber);
            // Lead code 0x03 maps to LeadType.I.
            Assert.Equal(LeadType.I, events.OfType<IEventLead>().Single().Lead);
        }

        [Fact]
        public void VersatileXParser_ParseInfo_TakesTheRecordedTimeOfAHookFile()
        {
            // ParseInfo reads the time from Hook/Recorded/Date_Time/SystemTime.
            var hook = "<Hook><Recorded><Date_Time><SystemTime>2020-01-02T03:04:05</SystemTime></Date_Time></Recorded></Hook>";
            var path = WriteFile("hook.crd", Encoding.UTF8.GetBytes(hook));

            new VersatileXParser().ParseInfo(path, out var config, out _, out _, out _);

            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), config.Recorded);
            Assert.Equal(DefibType.XSeries, config.Model);

            // The time in a CDATA section, beside two empty elements of one name.
            hook = "<Hook><Recorded><Date_Time><SystemTime><![CDATA[2021-02-03T04:05:06]]></SystemTime></Date_Time><Note/><Note/></Recorded></Hook>";
            path = WriteFile("hook2.crd", Encoding.UTF8.GetBytes(hook));
            new VersatileXParser().ParseInfo(path, out config, out _, out _, out _);
            Assert.Equal(new DateTime(2021, 2, 3, 4, 5, 6), config.Recorded);
        }

        [Fact]
        public void VersatileXParser_Parse_EndsAtTheEndOfAFileWithoutARecordedBlock()
        {
            // Neither root holds a Recorded block, and the parse must still come to an end.
            foreach (var root in new[] { "Hook", "Real" })
            {
                var path = WriteFile(root + ".crd", Encoding.UTF8.GetBytes("<" + root + "><Note>x</Note></" + root + ">"));
                var parser = (IDefibParserExtended)new ParserFactory().CreateParser(path);
                // ParseResults.All is passed so that every category is parsed.
                var results = ParseResults.All;
                // The parse runs on a pool thread so that one that never returns makes the
                // assertion fail after 10 s instead of hanging the run.
                var parse = System.Threading.Tasks.Task.Run(() => parser.Parse(path, ref results));
                var ended = parse.Wait(TimeSpan.FromSeconds(10));
                ((IDefibParser)parser).Cancel();
                Assert.True(ended, root);
            }
        }

        [Fact]
        public void M2Parser_Parse_FindsItsOwnParseData()
        {
            var m2 = "<logData><complex-data><underlying-System>3</underlying-System></complex-data></logData>";
            var path = WriteFile("m2.crd", Encoding.UTF8.GetBytes(m2));
            var parser = (IDefibParserExtended)new ParserFactory().CreateParser(path);
            var results = ParseResults.All;

            parser.Parse(path, ref results);

            // M2Parser reports M2 as its own model, not XSeries.
            Assert.Equal(DefibType.M2, results.DefibConfig.Model);
        }

        [Fact]
        public void VersatileXParser_ParsesTheXmlAndJsonFilesRoutedToIt()
        {
            var x = "<logData><complex-data><underlying-System>1</underlying-System></complex-data></logData>";
            var xml = WriteFile("x.xml", Encoding.UTF8.GetBytes(x));
            var results = ParseResults.All;
            ((IDefibParserExtended)new ParserFactory().CreateParser(xml)).Parse(xml, ref results);
            Assert.Equal(DefibType.XSeries, results.DefibConfig.Model);

            // A downloaded 12-lead report, as the telemetry converter hands it on.
            var json = WriteFile("report.json", Encoding.UTF8.GetBytes("{\"logData\":{\"complex-data\":{\"underlying-System\":1}}}"));
            // ParseRealTime hands back an empty 12-lead list for this report.
            new ParserFactory().CreateParser(json).ParseRealTime(json, out _, out var twelveLeads);
            Assert.Empty(twelveLeads);
        }

        // --- Job 3: split a card image into per-incident files ---

        [Fact]
        public void PdParser_ImageToFiles_SplitsWhereTheCardIdChanges()
        {
            var bytes = new List<byte>(PdCase(0x03));
            // A second incident: another CARD_ID.
            bytes.Add(0x01);
            // A second time of 13:20:10 on 22.07.2019 (BCD) and lead code 0x00 follow this
            // CARD_ID.
            bytes.AddRange(new byte[] { 0x01, 4, 2, 0x10, 0x20, 0x13, 0x22, 0x07, 0x19, 3, 1 });
            bytes.Add(0x04);
            bytes.Add(0x00);
            bytes.AddRange(new byte[8]);
            var path = WriteFile("image.crd", bytes.ToArray());
            var outDir = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;

            // The returned array holds the paths of the files written into outDir.
            var files = new PdParser().ImageToFiles(path, outDir);

            Assert.Equal(2, files.Length);
            Assert.All(files, f => Assert.True(File.Exists(f)));
            // The two incidents get different names because their CARD_ID times differ.
            Assert.NotEqual(files[0], files[1]);
        }

        [Fact]
        public void PdParser_ImageToFiles_NamesEachIncidentByItsOwnTimeInfo()
        {
            var bytes = new List<byte>(Header("PD 1600"));
            bytes.AddRange(new byte[80]);
            // Two incidents of card type 2, each a CARD_ID, a TIME_INFO (BCD second up to year)
            // and a LEAD_MODE event.
            foreach (var day in new byte[] { 0x21, 0x22 })
            {
                // Card type 2 here, against type 1 in PdCase.
                bytes.Add(0x01);
                bytes.AddRange(new byte[] { 0x02, 4, 2, 0x00, 0x00, 0x10, day, 0x07, 0x19, 3, 1 });
                // TIME_INFO is code 0x0E with six BCD bytes from second to year, here 10:30:00 on
                // the given day of July 2019.
                bytes.Add(0x0E);
                bytes.AddRange(new byte[] { 0x00, 0x30, 0x10, day, 0x07, 0x19 });
                bytes.AddRange(new byte[] { 0x04, 0x03 });
            }
            bytes.AddRange(new byte[8]);
            var outDir = Directory.CreateDirectory(Path.Combine(_dir, "timed")).FullName;

            var files = new PdParser().ImageToFiles(WriteFile("timed.crd", bytes.ToArray()), outDir);

            // Names are year.month.day_hour.minute.second, then the serial 4.2 and .CRD. The day
            // in each name follows that incident's own TIME_INFO, 21 and 22.
            Assert.Equal(new[] { "2019.07.21_10.29.59_4.2.CRD", "2019.07.22_10.29.59_4.2.CRD" }, files.Select(Path.GetFileName));
        }

        [Fact]
        public void RParser_ImageToFiles_StartsACaseAtEachColdStart()
        {
            var path = WriteFile("image.lif", RSeriesCase(42, 20, 1505, cases: 2));
            var outDir = Directory.CreateDirectory(Path.Combine(_dir, "rcases")).FullName;

            var files = new RParser().ImageToFiles(path, outDir);

            // One file per power-on block of the image.
            Assert.Equal(2, files.Length);
            Assert.All(files, f => Assert.True(File.Exists(f)));
        }

        [Fact]
        public void VersatileXParser_ImageToFiles_WritesOneCardFilePerRhythm()
        {
            // Two Hook elements share one Events element under a root that carries a name
            // attribute.
            var crd = "<xml_doc name=\"CrdData\"><Hook id=\"1\"/><Hook id=\"2\"/><Events><E/></Events></xml_doc>";
            var path = WriteFile("card.Crd", Encoding.UTF8.GetBytes(crd));
            var outDir = Directory.CreateDirectory(Path.Combine(_dir, "xcases")).FullName;

            var files = new VersatileXParser().ImageToFiles(path, outDir);

            Assert.Equal(2, files.Length);
            var second = System.Xml.Linq.XElement.Load(files[1]);
            // The second file keeps the second Hook only, together with the shared Events element
            // and the root's name attribute.
            Assert.Equal("2", (string)second.Element("Hook").Attribute("id"));
            Assert.NotNull(second.Element("Events"));
            Assert.Equal("CrdData", (string)second.Attribute("name"));
        }

        // --- Job 5: split out the audio, anonymize ---

        [Fact]
        public void VersatileXParser_SplitAudio_MovesVoiceMessagesToTheAudioStream()
        {
            var audio = new byte[] { 1, 2, 3, 250 };
            // A JSON array of three objects; the middle one holds the audio as base64.
            var json = "[{\"a\":1},{\"voiceMessage\":\"" + Convert.ToBase64String(audio) + "\"},{\"b\":2}]";
            var fullDisclosure = new MemoryStream();
            var audioOut = new MemoryStream();

            new VersatileXParser().SplitAudio(new MemoryStream(Encoding.UTF8.GetBytes(json)), fullDisclosure, audioOut);

            // The audio stream receives the decoded bytes exactly, including 250.
            Assert.Equal(audio, audioOut.ToArray());
            var text = Encoding.UTF8.GetString(fullDisclosure.ToArray());
            // The voiceMessage entry is dropped from the full-disclosure output, and the other
            // objects stay.
            Assert.DoesNotContain("voiceMessage", text);
            Assert.Contains("\"a\":1", text);
            Assert.Contains("\"b\":2", text);
        }

        [Fact]
        public void VersatileXParser_Anonymize_ReplacesUniqueIdsAndKeepsEndReferencesConsistent()
        {
            // The first two end values repeat and the third differs, which tests how replacements
            // are mapped.
            var xml = "<root><uniqueId>secret-1</uniqueId><end>E1</end><end>E1</end><end>E2</end><name>kept</name></root>";
            var output = new MemoryStream();

            new VersatileXParser().Anonymize(new MemoryStream(Encoding.UTF8.GetBytes(xml)), output);

            // Any leading byte-order mark is trimmed so the text handed to XElement.Parse starts
            // at the root element.
            var doc = System.Xml.Linq.XElement.Parse(Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF'));
            Assert.NotEqual("secret-1", (string)doc.Element("uniqueId"));
            // The uniqueId is replaced by a GUID string.
            Assert.True(Guid.TryParse((string)doc.Element("uniqueId"), out _));
            var ends = doc.Elements("end").Select(e => (string)e).ToList();
            // Equal end values get equal replacements and different ones get different
            // replacements; no original value is kept, and other elements are untouched.
            Assert.Equal(ends[0], ends[1]);
            Assert.NotEqual(ends[0], ends[2]);
            Assert.DoesNotContain("E1", ends);
            Assert.Equal("kept", (string)doc.Element("name"));
        }

        [Fact]
        public void XSeriesSplitter_SplitFullDisclosure_WritesOneSegmentPerCase()
        {
            var json = "{\"Cases\":[" +
                       "{\"CaseInfo\":{\"UniqueCaseId\":\"case-1\",\"EventReport\":{\"DeviceTimestamp\":\"2020-05-01T10:00:00\",\"RelativeTimeMsecs\":0}}}" +
                       "]}";
            var path = WriteFile("full.json", Encoding.UTF8.GetBytes(json));
            var outDir = Directory.CreateDirectory(Path.Combine(_dir, "split")).FullName;

            // SplitFullDisclosure is an extension method on the input path string.
            var files = path.SplitFullDisclosure(outDir);

            var segment = Assert.Single(files);
            // The name is the input's base name followed by the DeviceTimestamp as
            // yyyyMMdd_HHmmss.
            Assert.Equal("full_20200501_100000.json", Path.GetFileName(segment));
            Assert.Contains("case-1", File.ReadAllText(segment));
        }

        [Fact]
        public void XSeriesSplitter_SplitFullDisclosure_WritesJsonSegmentsByHour()
        {
            // The records sit at relative 0, 5400000 (90 min) and 6300000 (105 min) from 10:00.
            var json = "{\"Cases\":[" +
                       "{\"CaseInfo\":{\"UniqueCaseId\":\"case-1\",\"EventReport\":{\"DeviceTimestamp\":\"2020-05-01 10:00:00\",\"RelativeTimeMsecs\":0}}}," +
                       "{\"PatientVitals\":{\"XidCode\":7,\"EventReport\":{\"DeviceTimestamp\":\"2020-05-01 11:30:00\",\"RelativeTimeMsecs\":5400000}}}," +
                       "{\"CaseSummary\":{\"RecordedTime\":\"2020-05-01 10:00:00\",\"EventReport\":{\"DeviceTimestamp\":\"2020-05-01 11:45:00\",\"RelativeTimeMsecs\":6300000}}}" +
                       "]}";
            var path = WriteFile("hours.json", Encoding.UTF8.GetBytes(json));
            var outDir = Directory.CreateDirectory(Path.Combine(_dir, "hours")).FullName;

            var files = path.SplitFullDisclosure(outDir);

            // Ninety minutes of data cross into a second hour, so two files are written.
            Assert.Equal(2, files.Length);
            var second = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(files[1]));
            // 5400000 − 3600000 = 1800000: relative times are rebased to the start of the segment
            // they fall in.
            Assert.Equal(1800000L, (long)second.SelectToken("$..PatientVitals.EventReport.RelativeTimeMsecs"));
            // The case summary of the first, full hour spans that hour from its own start.
            var first = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(files[0]));
            // The case summary in the first file spans exactly one hour, 3600000 ms.
            Assert.Equal(3600000L, (long)first.SelectToken("$..CaseSummary.EventReport.RelativeTimeMsecs"));
            Assert.Equal("2020-05-01 10:00:00", (string)first.SelectToken("$..CaseSummary.RecordedTime"));
            var other = WriteFile("other.json", Encoding.UTF8.GetBytes("{\"Other\":[]}"));
            // A document without a Cases array is refused with this message.
            Assert.Equal("Unsupported version of Full Disclosure input", Assert.ThrowsAny<Exception>(() => other.SplitFullDisclosure(outDir)).Message);
        }
        // --- FromInterval, which the trend report reads its rows through ---

        private static object NewParserObject(string type, params object[] args)
        {
            // throwOnError true makes a missing type fail here with an exception instead of
            // returning null.
            var t = typeof(IDefibParser).Assembly.GetType("RALBEREN.EvmeFen.Parser." + type, true);
            // NonPublic is included so that internal and private constructors are reachable, and
            // the constructor is chosen by the runtime types of args.
            return Activator.CreateInstance(t, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, args, null);
        }

        private static void SetProperty(object target, string name, object value)
        {
            // Only public properties are found; an unknown name returns null and the call then
            // throws.
            target.GetType().GetProperty(name).SetValue(target, value);
        }

        [Fact]
        public void VersatileXParser_TemperatureTrend_WithOneProbeAddsItsVital()
        {
            // A trend whose temperature array holds channel 1 only; the element names are the
            // part's hidden strings, which this build hands back undecoded.
            var probe = (IDictionary<string, object>)NewParserObject("ReaderObject");
            probe["-2013773415"] = 1;
            var array = (IList<object>)NewParserObject("ReaderArray");
            array.Add(probe);
            var root = (IDictionary<string, object>)NewParserObject("ReaderObject");
            root["-2013771097"] = array;
            var parser = new VersatileXParser();
            // InternalData is a nonpublic nested type; passing true allows its nonpublic
            // parameterless constructor.
            var data = Activator.CreateInstance(typeof(VersatileXParser).GetNestedType("InternalData", System.Reflection.BindingFlags.NonPublic), true);
            var results = new ParseResults { Vitals = new List<IVital>() };

            // A private instance method, called with the root, the results, a new Trend and the
            // data object.
            var processTemperatureInfo = typeof(VersatileXParser).GetMethod("ProcessTemperatureInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            processTemperatureInfo.Invoke(parser, new[] { root, results, NewParserObject("Trend"), data });

            // With no reading, a single temperature vital is added with Temperature1Alarm None.
            Assert.Equal(VitalAlarm.None, Assert.IsAssignableFrom<IVitalTemperature>(Assert.Single(results.Vitals)).Temperature1Alarm);

            // An alarmed reading of 400 against channel 1's high limit of 380 is a high alarm.
            data.GetType().GetMethod("SetHighAlarmLimit").Invoke(data, new object[] { (short)380, AlarmType.Temperature, (short)1 });
            var reading = (IDictionary<string, object>)NewParserObject("ReaderObject");
            reading["value"] = 400;
            reading["alarm"] = 1;
            reading["downloadTimestamp"] = NewParserObject("ReaderObject");
            // The probe is the same object already stored in the array, so the root sees the new
            // state and reading.
            probe["state"] = 0;
            probe["reading"] = reading;
            // Cleared so that Single counts only the vital from the next call.
            results.Vitals.Clear();
            processTemperatureInfo.Invoke(parser, new[] { root, results, NewParserObject("Trend"), data });
            // Value 400 is above 380 with the alarm flag set, and the result is High on
            // Temperature0Alarm.
            Assert.Equal(VitalAlarm.High, Assert.IsAssignableFrom<IVitalTemperature>(Assert.Single(results.Vitals)).Temperature0Alarm);
        }

        [Fact]
        public void FromInterval_ThinsTheSecondsAndThePeriodicTrends()
        {
            var config = (IDefibConfig)NewParserObject("DefibConfig");
            // A length of 120 seconds is the last second that intervals count back from.
            SetProperty(config, "Length", 120);
            var vitals = new IVital[]
            {
                (IVital)NewParserObject("VitalHeartRate", 10, 0, (short)80, VitalAlarm.None, HeartRateSource.Unspecified),
                (IVital)NewParserObject("VitalHeartRate", 95, 0, (short)120, VitalAlarm.High, HeartRateSource.Unspecified),
            };
            // No event list is given, only the vitals.
            var measurements = new Measurements(config, null, vitals);

            // A positive interval counts back from the last second; rows come earliest first and
            // carry the latest reading.
            var thinned = measurements.FromInterval(30).ToList();
            Assert.Equal(new[] { 0, 30, 60, 90, 120 }, thinned.Select(d => d.Second));
            // The row at 90 holds the 80 read at second 10; the row at 120 holds the 120 read at
            // second 95.
            Assert.Equal(80, thinned[3].HeartRate.Rate);
            Assert.Equal(120, thinned[4].HeartRate.Rate);
            // Zero keeps every minute and each alarmed second.
            Assert.Equal(new[] { 0, 60, 95, 120 }, measurements.FromInterval(0).Select(d => d.Second));

            var start = new DateTime(2024, 1, 2, 10, 0, 0);
            // Only second 15 is an NIBP trend; the others are periodic.
            var trends = new[] { 0, 10, 15, 20, 30 }.Select(s =>
            {
                var trend = NewParserObject("Trend");
                SetProperty(trend, "TimeStamp", start.AddSeconds(s));
                SetProperty(trend, "TrendOrigin", s == 15 ? TrendOrigin.Nibp : TrendOrigin.Periodic);
                return (ITrend)trend;
            }).ToList();
            // Periodic trends only, latest first, at least the interval apart.
            Assert.Equal(new[] { 30, 10 }, trends.FromInterval(15).Select(t => (int)(t.TimeStamp - start).TotalSeconds));
            // Zero keeps every trend, in reverse order.
            Assert.Equal(new[] { 30, 20, 15, 10, 0 }, trends.FromInterval(0).Select(t => (int)(t.TimeStamp - start).TotalSeconds));
        }
    }
}
