using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.SDK;
using Xunit;

namespace Tests
{
    public class RALBERENEvmeFenSDKTests : IDisposable
    {
        private readonly string _dir;

        public RALBERENEvmeFenSDKTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "SdkTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Tests begin behind the licence check: no licence is made for them, so a class whose
        /// constructor checks it is created without running that constructor.
        /// </summary>
        private static T BehindTheLicenceCheck<T>()
        {
            return (T)FormatterServices.GetUninitializedObject(typeof(T));
        }

        /// <summary>
        /// A case file: the length-prefixed device data, then the length-prefixed info text.
        /// </summary>
        private string MakeZol(string name, string info, byte[] defibData = null)
        {
            var path = Path.Combine(_dir, name);
            defibData = defibData ?? new byte[0];
            var infoBytes = Encoding.ASCII.GetBytes(info);
            using (var file = new BinaryWriter(File.Create(path)))
            {
                file.Write(defibData.Length);
                file.Write(defibData);
                file.Write(infoBytes.Length);
                file.Write(infoBytes);
            }
            return path;
        }

        private static byte[] DefibData(string path)
        {
            using (var file = new BinaryReader(File.OpenRead(path)))
            {
                return file.ReadBytes(file.ReadInt32());
            }
        }

        /// <summary>
        /// A PD 1600 recording: its header, a card id (serial 4.2, 12:34:56 on 21.07.2019) and a
        /// lead event.
        /// </summary>
        private static byte[] PdRecording()
        {
            var bytes = new byte[256];
            new byte[] { 0x13, 0x03, 0x43, 0x49, 0x53, 0x40, 0x16, 0x00 }.CopyTo(bytes, 0);
            new byte[] { 0x5A, 0x4F, 0x4C, 0x4C }.CopyTo(bytes, 16);
            Encoding.ASCII.GetBytes("PD 1600").CopyTo(bytes, 21);
            return bytes.Concat(new byte[80])
                .Concat(new byte[] { 0x01, 0x01, 4, 2, 0x56, 0x34, 0x12, 0x21, 0x07, 0x19, 3, 1 })
                .Concat(new byte[] { 0x04, 0x03 }).Concat(new byte[8]).ToArray();
        }

        [Fact]
        public void CaseLoadsTheRecordingAndSavesItsPartsBackIntoTheZolFile()
        {
            var zol = MakeZol("case.zol",
                "<root><Patient><PatientLastName>Doe</PatientLastName></Patient><Incident><Date>20240101</Date><Time>13:05:00</Time></Incident></root>",
                PdRecording());
            var loaded = new Case();
            var progress = new List<int>();
            loaded.LoadProgress += progress.Add;

            loaded.Load(zol, Path.Combine(_dir, "case.ogg"));

            Assert.Equal("Doe", loaded.Patient.LastName);
            Assert.Equal(DefibType.Pd1600, loaded.Defib.Model);
            Assert.Equal("4.2", loaded.DefibConfig.SerialNumber);
            Assert.Contains(loaded.Events, e => e is IEventLead);
            Assert.Equal(new DateTime(2024, 1, 1, 13, 5, 0), loaded.AdjustedPowerOnTime);
            Assert.Equal(100, progress.Last());

            loaded.Patient.FirstName = "John";
            loaded.Annotations.Items = new IAnnotation[] { new Annotation { DateTime = new DateTime(2019, 7, 21, 12, 35, 0), Title = "Airway", Text = "placed" } };
            loaded.HipaaEvents.AddUserViewedCaseHipaaEvent(DateTime.Now, "medic");
            loaded.CodeWriterTimeSyncDeltaInSeconds = 7;
            loaded.Save(zol);

            var reloaded = new Case();
            reloaded.Load(zol, null);
            Assert.Equal("John Doe", reloaded.Patient.Name);
            Assert.Equal(7, reloaded.CodeWriterTimeSyncDeltaInSeconds);
            Assert.Single(reloaded.HipaaEvents.Items);
            Assert.Equal(PdRecording(), DefibData(zol));
            // The annotation stands among the device's events, four seconds after the recorded start.
            var annotation = reloaded.Events.OfType<IEventAnnotation>().Single();
            Assert.Equal(4, annotation.Second);

            // Saved again without its annotations or audit trail being read, the case keeps both.
            var resaved = new Case();
            resaved.Load(zol, null);
            resaved.Save(zol);
            Assert.Single(new HipaaEvents(zol).Items);
            Assert.Single(new Annotations(zol).Items);
        }

        /// <summary>
        /// An R Series recording: a header (serial 42), a power-on at 10:15:30 on 02.03.2023 and a
        /// shock five seconds later.
        /// </summary>
        private static byte[] RSeriesRecording()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(new byte[] { 0x01, 0x1A, 0x01, 0x00 }); w.Write(new byte[8]); w.Write(42); w.Write(7); w.Write(new byte[8]);
            w.Write((byte)13); w.Write((byte)24); w.Write(1000);
            w.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }); w.Write((short)0); w.Write(new byte[] { 9, 10 });
            w.Write((byte)0); w.Write(new byte[] { 30, 15, 10, 2, 3, 23, 20 });
            w.Write((byte)4); w.Write((byte)16); w.Write(6000);
            w.Write((byte)20); w.Write((byte)0); w.Write((short)0); w.Write((short)1505); w.Write((short)750); w.Write((short)310); w.Write((short)0);
            w.Write(new byte[8]);
            w.Flush();
            return ms.ToArray();
        }

        [Fact]
        public void CaseTakesTheDataOfAnExtendedParserFromItsParseResults()
        {
            var zol = MakeZol("rseries.zol", "<root><CprDetails /></root>", RSeriesRecording());
            var loaded = new Case();

            loaded.Load(zol, null);

            Assert.Equal(DefibType.RSeries, loaded.Defib.Model);
            Assert.Equal(new DateTime(2023, 3, 2, 10, 15, 30), loaded.DefibConfig.Recorded);
            Assert.Equal(5, loaded.Events.OfType<IEventShock>().Single().Second);
            // Detected ventilations are taken once: the flags that say so are saved with the case.
            Assert.True(loaded.CprDetails.Etco2VentilationsParsed);
            loaded.Save(zol);
            var saved = new CprDetails(zol);
            Assert.True(saved.Etco2VentilationsParsed && saved.PadsImpedanceVentilationsParsed && saved.EcgImpedanceVentilationsParsed);
        }

        [Fact]
        public void LicenceCheckRefusesExportAndRealtime()
        {
            var licenceNotValid = RALBEREN.EvmeFen.Resource.Resources.LicenseNotValid;
            Assert.Equal(licenceNotValid, Assert.ThrowsAny<Exception>(() => new Export()).Message);
            Assert.Equal(licenceNotValid, Assert.ThrowsAny<Exception>(() => new Realtime()).Message);
        }

        [Fact]
        public void ExportWritesTheDeviceConfigurationOfAZolFileAsXml()
        {
            var zol = MakeZol("case.zol",
                "<root><device time-stamp=\"20240101 13:05:00\"><serialNumber>SN42</serialNumber><language>en</language><other>x</other></device></root>");
            var target = Path.Combine(_dir, "case.xml");
            var export = BehindTheLicenceCheck<Export>();
            export.TempFolder = _dir;
            var progress = new List<int>();
            export.ExportProgress += progress.Add;

            ((IExport)export).Export(zol, target);

            var configuration = XElement.Load(target).Elements().Single(e => e.Name.LocalName == "defib_configuration");
            Assert.Equal("20240101 13:05:00", configuration.Attribute("time-stamp").Value);
            Assert.Equal(new[] { "serialNumber", "language" }, configuration.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("SN42", configuration.Elements().First().Value);
            Assert.Equal(new[] { 20, 40, 60, 80, 100 }, progress);

            var unsupported = Path.Combine(_dir, "case.txt");
            File.WriteAllText(unsupported, "x");
            Assert.Throws<ApplicationException>(() => ((IExport)export).Export(unsupported, target));
        }

        [Fact]
        public void AnonymizeClearsTheParticipantsOfTheInfoAndTheDeviceData()
        {
            var zol = MakeZol("case.zol",
                "<root><Patient><PatientDOB>01/02/1950</PatientDOB><LastName>Doe</LastName></Patient>" +
                "<MLSEntryUUID>entry-1</MLSEntryUUID><MedicationEventEKUUID>med-1</MedicationEventEKUUID><Empty /></root>",
                Encoding.ASCII.GetBytes("{\"uniqueId\":\"device-1\",\"note\":\"kept\"}"));

            var output = new MemoryStream();
            var temp = Directory.CreateDirectory(Path.Combine(_dir, "temp")).FullName;
            var oldTemp = RALBEREN.EvmeFen.Utils.SafeFileOperations.DefaultTempFolder;
            RALBEREN.EvmeFen.Utils.SafeFileOperations.DefaultTempFolder = temp;
            try
            {
                using (var input = File.OpenRead(zol))
                {
                    new Anonymize().AnonymizeZolFile(input, output);
                }
            }
            finally
            {
                RALBEREN.EvmeFen.Utils.SafeFileOperations.DefaultTempFolder = oldTemp;
            }
            // No temporary file stays behind, least of all the copy of the original.
            Assert.Empty(Directory.GetFiles(temp));

            var anonymized = Path.Combine(_dir, "anonymized.zol");
            File.WriteAllBytes(anonymized, output.ToArray());
            var info = XElement.Parse(new ZolParser(anonymized, _dir).Info);
            Assert.Equal(string.Empty, info.Element("Patient").Element("PatientDOB").Value);
            Assert.Equal("Doe", info.Element("Patient").Element("LastName").Value);
            Assert.Equal(string.Empty, info.Element("MLSEntryUUID").Value);
            Assert.True(Guid.TryParse(info.Element("MedicationEventEKUUID").Value, out _));
            Assert.NotNull(info.Element("Empty"));

            var device = Encoding.ASCII.GetString(DefibData(anonymized));
            Assert.DoesNotContain("device-1", device);
            Assert.Contains("\"note\":\"kept\"", device);
        }

        [Fact]
        public void AnonymizeClearsTheNamesOfThePatientSavedInTheZolFile()
        {
            var zol = MakeZol("case.zol", "<root />", Encoding.ASCII.GetBytes("{\"uniqueId\":\"device-1\"}"));
            new Patient { TempFolder = _dir, FirstName = "Jane", Middle = "Q", LastName = "Doe" }.Save(zol);
            var anonymized = Path.Combine(_dir, "anonymized.zol");

            new Anonymize().AnonymizeZolFile(zol, anonymized);

            Assert.Equal("Jane Q Doe", new Patient(zol) { TempFolder = _dir }.Name);
            Assert.Equal(string.Empty, new Patient(anonymized) { TempFolder = _dir }.Name);
        }

        [Fact]
        public void SplitAudioTakesTheVoiceMessagesOutOfAZolFile()
        {
            var audio = new byte[] { 0x4F, 0x67, 0x67, 0x53, 1, 2, 3 };
            var report = "{\"records\":[{\"voiceMessage\":\"" + Convert.ToBase64String(audio) + "\"},{\"ecg\":5}]}";
            var zol = MakeZol("case.zol", "<root><Kept /></root>", Encoding.ASCII.GetBytes(report));
            var fullDisclosure = Path.Combine(_dir, "split.zol");
            var ogg = Path.Combine(_dir, "split.ogg");
            // Outputs of an earlier split, longer than the new ones, are replaced whole.
            MakeZol("split.zol", "<root />", Enumerable.Repeat((byte)0x90, 64).ToArray());
            File.WriteAllBytes(ogg, new byte[64]);

            XSeriesAudioInjector.SplitAudio(zol, fullDisclosure, ogg);

            Assert.Equal(audio, File.ReadAllBytes(ogg));
            Assert.Equal("{\"records\":[{\"ecg\":5}]}", Encoding.UTF8.GetString(DefibData(fullDisclosure)));
            Assert.NotNull(XElement.Parse(new ZolParser(fullDisclosure, _dir).Info).Element("Kept"));
            Assert.Throws<ArgumentException>(() => XSeriesAudioInjector.SplitAudio(zol, Path.Combine(_dir, "split.json"), ogg));
        }

        [Fact]
        public void HipaaEventsAreAddedToTheEventsAlreadyInTheZolFile()
        {
            var zol = MakeZol("case.zol", "<root><Other>kept</Other></root>");
            var time = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            var first = new HipaaEvents(zol);
            first.AddUserViewedCaseHipaaEvent(time, "alice");
            first.Save(zol);

            var second = new HipaaEvents(zol);
            second.AddUserAdjustedPowerOnTimeHipaaEvent(time.AddMinutes(1), "bob", "10:00:00", "10:05:00");
            second.Save(zol);

            var items = new HipaaEvents(zol).Items;
            Assert.Equal(new EnumHipaaEventType?[] { EnumHipaaEventType.UserViewedCase, EnumHipaaEventType.UserAdjustedPowerOnTime }, items.Select(i => i.EventType));
            Assert.Equal(new[] { "alice", "bob" }, items.Select(i => i.Username));
            Assert.Equal("Old power on time: 10:00:00, New power on time: 10:05:00", items[1].Details);
            Assert.Equal(time, items[0].DateTime.ToUniversalTime());
            Assert.Equal("kept", XElement.Parse(new ZolParser(zol, _dir).Info).Element("Other").Value);
        }

        [Fact]
        public void CaseReviewDetailsRoundTripThroughTheZolFile()
        {
            var zol = MakeZol("case.zol", "<root><FieldData /></root>");
            var simulated = new Guid("152BAC9C-D460-4ABC-BBAC-49DBB0A73420");
            var key = Guid.NewGuid();

            var details = new CaseReviewDetails(zol);
            Assert.Equal(new Guid("3A919D89-B246-4419-A06E-01C2DA9FE680"), details.CaseType);
            details.CaseTags = new List<string> { "training", "night" };
            details.CaseType = simulated;
            details.HasBeenReviewed = true;
            details.CwfFileKey = key;
            details.Save(zol);

            var cwf = XElement.Parse(new ZolParser(zol, _dir).Info).Element("FieldData").Element("CWFData");
            Assert.Equal("2", cwf.Element("CaseType").Value);

            var loaded = new CaseReviewDetails(zol);
            Assert.Equal(new[] { "training", "night" }, loaded.CaseTags);
            Assert.Equal(simulated, loaded.CaseType);
            Assert.True(loaded.HasBeenReviewed);
            Assert.Equal(key, loaded.CwfFileKey);
            Assert.Null(loaded.ParsedCaseDetailKey);
        }

        [Fact]
        public void CaseReviewDetailsLoadedAgainKeepNothingTheNewFileLacks()
        {
            var details = new CaseReviewDetails();
            details.Load(MakeZol("full.zol", "<root><FieldData><CWFData><CaseTags><CaseTag>night</CaseTag></CaseTags><ParsedCaseDetailKey>" + Guid.NewGuid()
                + "</ParsedCaseDetailKey><HasBeenReviewed>Yes</HasBeenReviewed><CwfFileKey>" + Guid.NewGuid() + "</CwfFileKey></CWFData></FieldData></root>"));
            Assert.True(details.HasBeenReviewed);
            details.Load(MakeZol("bare.zol", "<root><FieldData><CWFData /></FieldData></root>"));
            Assert.Null(details.CaseTags);
            Assert.Null(details.ParsedCaseDetailKey);
            Assert.False(details.HasBeenReviewed);
            Assert.Null(details.CwfFileKey);
        }

        [Fact]
        public void CprPerformanceTargetsIncludeTheirBoundsAndLeaveOpenEndsUnbounded()
        {
            var targets = new CprPerformanceTargets(5.0f, 6.0f, 100, 120);
            Assert.True(targets.RateRange.Includes(100));
            Assert.True(targets.RateRange.Includes(120));
            Assert.False(targets.RateRange.Includes(121));
            Assert.False(targets.DepthRange.Includes(4.9f));

            var open = new CprPerformanceTargets(targetRateLow: 100);
            Assert.True(open.RateRange.Includes(int.MaxValue));
            Assert.False(open.RateRange.Includes(99));
            Assert.True(open.DepthRange.Includes(float.MinValue));
        }

        [Fact]
        public void RealtimeReceivesFilesThroughTheReceiverAndMovesThemToTheDirectory()
        {
            var receiveFolder = Directory.CreateDirectory(Path.Combine(_dir, "receive")).FullName;
            var destination = Directory.CreateDirectory(Path.Combine(_dir, "destination")).FullName;
            var realtime = BehindTheLicenceCheck<Realtime>();
            realtime.TempFolder = receiveFolder;
            var percents = new List<int>();
            var completed = new List<string>();
            var errors = new List<int>();
            var done = new AutoResetEvent(false);
            realtime.ReceiveStatus += percents.Add;
            realtime.ReceiveComplete += file =>
            {
                // The file has been moved before the handler runs.
                Assert.True(File.Exists(Path.Combine(destination, file)));
                completed.Add(file);
                done.Set();
            };
            realtime.ReceiveError += code =>
            {
                errors.Add(code);
                done.Set();
            };

            var port = FakeService.FreePort();
            Assert.True(realtime.ReceiveStart(port, 9600, destination));
            try
            {
                var data = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var stream = client.GetStream();
                    var header = Encoding.UTF8.GetBytes("incident1.zol\n3000\n");
                    stream.Write(header, 0, header.Length);
                    stream.Write(data, 0, data.Length);
                    Assert.True(done.WaitOne(10000));
                }

                Assert.Equal(new[] { "incident1.zol" }, completed);
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(destination, "incident1.zol")));
                Assert.Empty(Directory.GetFiles(receiveFolder));
                Assert.Equal(100, percents.Last());
                Assert.True(percents.Count > 1 && percents.Zip(percents.Skip(1), (a, b) => a < b).All(up => up));

                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var header = Encoding.UTF8.GetBytes("incident2.zol\nnot a length\n");
                    client.GetStream().Write(header, 0, header.Length);
                    Assert.True(done.WaitOne(10000));
                }
                Assert.Single(errors);
                Assert.Single(completed);

                // A second receiver cannot listen on the same port.
                var other = BehindTheLicenceCheck<Realtime>();
                other.TempFolder = receiveFolder;
                Assert.False(other.ReceiveStart(port, 9600, destination));
            }
            finally
            {
                realtime.ReceiveStop();
            }
        }

        [Fact]
        public void SendMailDeliversTheMessageWithItsAttachmentsToTheSmtpServer()
        {
            var attachment = Path.Combine(_dir, "report.txt");
            File.WriteAllText(attachment, "case report body");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string received = null;
            var server = new Thread(() => received = ServeOneMessage(listener));
            server.Start();
            try
            {
                SendMail.Send("medic@example.org", "doctor@example.org", "Case 17", "See attached.", new[] { attachment }, true,
                    "127.0.0.1", port, false, null, null);
                Assert.True(server.Join(10000));
            }
            finally
            {
                listener.Stop();
            }

            Assert.Contains("Subject: Case 17", received);
            Assert.Contains("See attached.", received);
            Assert.Contains("report.txt", received);
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("case report body")), received);
            Assert.Throws<ArgumentNullException>(() => SendMail.Send(null, "doctor@example.org", "s", "b", new string[0], false, "127.0.0.1", port, false, null, null));
            Assert.Throws<ArgumentException>(() => SendMail.Send(new SendMailRequest { To = "doctor@example.org" }));
        }

        /// <summary>
        /// A minimal SMTP server on this machine: accepts one message and returns its data.
        /// </summary>
        private static string ServeOneMessage(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var data = new StringBuilder();
                writer.WriteLine("220 localhost ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go ahead");
                        while ((line = reader.ReadLine()) != null && line != ".")
                        {
                            data.AppendLine(line);
                        }
                        writer.WriteLine("250 queued");
                    }
                    else if (command.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                    {
                        writer.WriteLine("250 ok");
                    }
                }
                return data.ToString();
            }
        }

        [Fact]
        public void SendFaxChecksAndCleansNumbers()
        {
            Assert.True(SendFax.IsValidPhoneNumber("5551234x22"));
            Assert.True(SendFax.IsValidPhoneNumber("18005551234p9"));
            Assert.False(SendFax.IsValidPhoneNumber("555-1234"));
            Assert.False(SendFax.IsValidPhoneNumber("555x1x2"));
            Assert.Equal("5551234567x89", SendFax.RemoveNonDialableCharacters("(555) 123-4567 x89"));
            Assert.Throws<ArgumentNullException>(() => SendFax.IsValidPhoneNumber(null));
            Assert.Throws<ArgumentNullException>(() => SendFax.RemoveNonDialableCharacters(null));
        }
    }
}
