/*
 * Exercises the shared utility layer through xUnit facts: path checks, copying that never
 * overwrites, XML and JSON serialization, XElement helpers, Ogg Vorbis padding and conversion,
 * report-to-XElement conversion, the Worker state machine, pinned buffers, a sortable binding list
 * and two WinForms controls. xUnit builds a new instance of the first class for every fact, so
 * each fact gets its own temporary directory, made in the constructor and deleted with everything
 * in it by Dispose. The audio facts make sine tones with the library's own encoder and decode them
 * back to float samples, so they can check sample counts, silent stretches and loudness. The
 * second class builds a small .tdp file byte by byte and reads it through the record viewer model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Domain;
using Newtonsoft.Json.Linq;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;
using Xunit;
using OggVorbis = RALBEREN.EvmeFen.Utilities.OggVorbis;

namespace Tests
{
    /// <summary>
    /// xUnit calls Dispose after each fact, so any files a fact leaves in _dir are removed even
    /// when its assertions fail.
    /// </summary>
    public class RALBERENEvmeFenUtilsTests : IDisposable
    {
        private readonly string _dir;

        public RALBERENEvmeFenUtilsTests()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each instance gets a
            // directory name that no other instance uses.
            _dir = Path.Combine(Path.GetTempPath(), "UtilsTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes subdirectories that facts create under _dir, such
            // as "out" and "sub".
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Writes the text to a file in the fact's directory, replacing any file already there, and
        /// returns the full path.
        /// </summary>
        private string MakeFile(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void VerifyPathResolvesExistingTargetsAndRejectsOthers()
        {
            // The upper-case extension checks that ".XML" is accepted by a list holding ".xml" and
            // that the result comes back as ".xml".
            var path = MakeFile("Report.XML", "<a/>");

            // The "." segment must be normalized away, because the result is compared with the
            // plain path.
            Assert.Equal(path, VerifyPath.File(Path.Combine(_dir, ".", "Report.XML")));
            Assert.Equal(".xml", VerifyPath.Extension(path, new[] { ".xml" }));
            Assert.Equal(_dir, VerifyPath.ParentDirectory(path));
            // An empty string is expected to resolve to the process's current directory rather
            // than fail.
            Assert.Equal(Directory.GetCurrentDirectory(), VerifyPath.Directory(string.Empty));

            // The second argument is the parameter name that ArgumentNullException reports.
            Assert.Equal("filePath", Assert.Throws<ArgumentNullException>(() => VerifyPath.File(null, "filePath")).ParamName);
            Assert.Throws<FileNotFoundException>(() => VerifyPath.File(Path.Combine(_dir, "missing.xml")));
            // An existing file passed where a directory is expected is rejected just as a missing
            // directory would be.
            Assert.Throws<DirectoryNotFoundException>(() => VerifyPath.Directory(path));
            var unsupported = Assert.Throws<NotSupportedException>(() => VerifyPath.Extension(path, new[] { ".json" }));
            // The exception text is expected to be the resource string, not a message built by the
            // framework.
            Assert.Equal(Resources.FileNotSupported, unsupported.Message);
            // The three-list overload: no supported list allows any extension but the unsupported ones.
            Assert.Equal(".xml", VerifyPath.Extension(path, null, new[] { ".tdp" }));
            Assert.Throws<NotSupportedException>(() => VerifyPath.Extension(path, null, new[] { ".xml" }));
        }

        [Fact]
        public void SafeFileOperationsMakeTempFilesAndCopyWithoutOverwriting()
        {
            // GetTempFileName is expected to create the file in the given directory and leave it
            // empty.
            var temp = SafeFileOperations.GetTempFileName(_dir);
            Assert.True(File.Exists(temp));
            Assert.Equal(0, new FileInfo(temp).Length);

            var withExtension = SafeFileOperations.GetTempFileNameWithExtension(".ogg", _dir);
            Assert.Equal(".ogg", Path.GetExtension(withExtension));
            Assert.True(File.Exists(withExtension));

            var source = MakeFile("clip.wav", "0123456789");
            var target = Path.Combine(_dir, "out");
            // The "out" directory does not exist yet, so this first copy is expected to create it.
            var first = SafeFileOperations.SafeCopy(source, "copy.wav", target);
            var second = SafeFileOperations.SafeCopy(source, "copy.wav", target);
            Assert.Equal(Path.Combine(target, "copy.wav"), first);
            // A second copy under the same name gets "(1)" before the extension instead of
            // replacing the first copy.
            Assert.Equal(Path.Combine(target, "copy(1).wav"), second);
            Assert.Equal("0123456789", File.ReadAllText(second));

            // Offset 2 and length 5 over "0123456789" select the characters 2 to 6, giving
            // "23456".
            var part = SafeFileOperations.SafeCopyPartial(source, "part.bin", target, 2, 5);
            Assert.Equal("23456", File.ReadAllText(part));

            var moved = SafeFileOperations.SafeMove(source, "copy.wav", target);
            // With copy.wav and copy(1).wav both taken, the move picks the next free name,
            // copy(2).wav, and removes the source.
            Assert.Equal(Path.Combine(target, "copy(2).wav"), moved);
            Assert.False(File.Exists(source));
        }

        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void SerializationUtilsRoundTripsXmlAndJson()
        {
            // The angle brackets in Name check that both formats escape and unescape markup
            // characters.
            var sample = new Sample { Name = "Case <X>", Count = 3 };

            var xml = SerializationUtils<Sample>.FromXml(SerializationUtils<Sample>.ToXml(sample));
            var json = SerializationUtils<Sample>.FromJSON(SerializationUtils<Sample>.ToJSON(sample));
            Assert.Equal(("Case <X>", 3), (xml.Name, xml.Count));
            Assert.Equal(("Case <X>", 3), (json.Name, json.Count));

            var xmlFile = Path.Combine(_dir, "s.xml");
            var jsonFile = Path.Combine(_dir, "s.json");
            SerializationUtils<Sample>.ToXmlFile(sample, xmlFile);
            SerializationUtils<Sample>.ToJSONFile(sample, jsonFile);
            Assert.Equal(3, SerializationUtils<Sample>.FromXmlFile(xmlFile).Count);
            Assert.Equal("Case <X>", SerializationUtils<Sample>.FromJSONFile(jsonFile).Name);
            // A missing file is expected to give null rather than an exception.
            Assert.Null(SerializationUtils<Sample>.FromXmlFile(Path.Combine(_dir, "missing.xml")));
        }

        [Fact]
        public void XmlHelperWritesAndReadsTypedValues()
        {
            // AddChild and AddChildWithAttribute store typed values as text, which the typed
            // readers below parse back.
            var root = new XElement("Root");
            root.AddChild("Rate", 72);
            root.AddChildWithAttribute("Lead", "gain", 2.5);
            root.AddChild("Serial", "1F");
            root.Add(new XElement("Spaced", "1 2 3"));
            root.Add(new XElement("Item", "4"), new XElement("Item", "5"));

            Assert.Equal(72, root.TextValue<int>("Rate"));
            // "1F" is read as hexadecimal: 0x1F is 31.
            Assert.Equal(31, root.TextHexValue<int>("Serial"));
            Assert.Equal(2.5, root.Element("Lead").AttributeValue<double>("gain"));
            // One element with space-separated text and several elements of the same name both
            // come back as a list.
            Assert.Equal(new[] { 1, 2, 3 }, root.TextListValue<int>("Spaced"));
            Assert.Equal(new[] { 4, 5 }, root.TextListValue<int>("Item"));

            // Missing or unreadable values come back as the default.
            Assert.Equal(0, root.TextValue<int>("Missing"));
            // "1 2 3" cannot be parsed as one int, so TextValue gives the default 0 instead of
            // throwing.
            Assert.Equal(0, root.TextValue<int>("Spaced"));
            Assert.Empty(root.TextListValue<int>("Missing"));

            root.RemoveChild("Rate");
            Assert.Null(root.Element("Rate"));

            var file = Path.Combine(_dir, "sub", "root.xml");
            // The "sub" directory does not exist, so WriteToFile is expected to create it before
            // saving.
            root.WriteToFile(file);
            Assert.Equal(root.ToString(), XElement.Load(file).ToString());
            // The test expects a bare relative file name to be refused with
            // DirectoryNotFoundException.
            Assert.Throws<DirectoryNotFoundException>(() => root.WriteToFile("root.xml"));
        }

        /// <summary>
        /// Writes `samples` 32-bit floats of a sine with amplitude 0.5 and encodes them as mono Ogg
        /// Vorbis. The RMS of such a sine is 0.5 / √2 ≈ 0.354, which the loudness checks below test
        /// with a margin of 0.3 to 0.42.
        /// </summary>
        private static byte[] EncodeTone(int sampleRate, int samples, double frequency)
        {
            var pcm = new MemoryStream();
            var writer = new BinaryWriter(pcm);
            for (int i = 0; i < samples; i++)
                writer.Write((float)(0.5 * Math.Sin(2 * Math.PI * frequency * i / sampleRate)));
            // The PCM stream is rewound so the encoder reads it from the first sample.
            pcm.Position = 0;
            var ogg = new MemoryStream();
            OggVorbis.Encoder.Encode(pcm, ogg, new OggVorbis.EncoderOptions { SampleRate = sampleRate, ChannelCount = 1, Quality = 0.3f });
            return ogg.ToArray();
        }

        /// <summary>
        /// Decodes every logical stream of a possibly chained file, in order, into one buffer. The
        /// bytes are then read back as 4-byte floats; any partial float left over by the integer
        /// division is dropped.
        /// </summary>
        private static float[] DecodeAll(byte[] ogg)
        {
            using (var decoder = new OggVorbis.Decoder())
            {
                decoder.Open(new MemoryStream(ogg));
                var pcm = new MemoryStream();
                var writer = new BinaryWriter(pcm);
                for (int stream = 0; stream < decoder.StreamCount; stream++)
                    decoder.Decode(stream, writer);
                var bytes = pcm.ToArray();
                return Enumerable.Range(0, bytes.Length / 4).Select(i => BitConverter.ToSingle(bytes, i * 4)).ToArray();
            }
        }

        [Fact]
        public void OggUtilsPadsChainedClipsWithSilenceAndReencodes()
        {
            // Two recorded clips of 0.2 s at 8 kHz, chained in one file.
            var path = Path.Combine(_dir, "audio.ogg");
            // Joining two encoded files byte for byte gives a chained Ogg file with two logical
            // streams of 1600 samples (0.2 s) each.
            File.WriteAllBytes(path, EncodeTone(8000, 1600, 440).Concat(EncodeTone(8000, 1600, 880)).ToArray());

            // The surplus first start time is dropped: clip 1 starts at 500 ms, clip 2 at 1000 ms.
            var flattened = path.FlattenAndPrependSilence(new List<long> { 0, 500, 1000 });

            var samples = DecodeAll(flattened);
            // At 8000 Hz, 500 ms is 4000 silent samples. Clip 1 follows, 1600 samples, ending at
            // sample 5600 (700 ms). Silence then runs to 1000 ms (sample 8000), which is 2400
            // samples, and clip 2 adds 1600, giving 9600 in all.
            Assert.Equal(4000 + 1600 + 2400 + 1600, samples.Length);
            // Only the first 3700 of the 4000 leading samples are checked, leaving room for the
            // codec to spread the tone's onset slightly.
            Assert.True(samples.Take(3700).All(s => Math.Abs(s) < 0.01));
            // Samples 5900 to 7699 lie inside the gap from 5600 to 8000, clear of both clip edges.
            Assert.True(samples.Skip(5900).Take(1800).All(s => Math.Abs(s) < 0.01));
            double Rms(IEnumerable<float> part) => Math.Sqrt(part.Average(s => (double)s * s));
            // Both windows lie inside a clip, from 4100 to 5499 and from 8100 to 9499, so their
            // RMS should be close to the sine's 0.354.
            Assert.InRange(Rms(samples.Skip(4100).Take(1400)), 0.3, 0.42);
            Assert.InRange(Rms(samples.Skip(8100).Take(1400)), 0.3, 0.42);
        }

        [Fact]
        public void OggUtilsRepeatsTheLastStartTimeForTheClipsAfterIt()
        {
            // Same chained input as above, this time given to the stream overload.
            var input = new MemoryStream(EncodeTone(8000, 1600, 440).Concat(EncodeTone(8000, 1600, 880)).ToArray());
            var output = new MemoryStream();

            // One start time, as the report converters pass when they find no silence segment: the
            // second clip follows the first at once.
            input.FlattenAndPrependSilence(output, new List<long> { 500 });

            // The second clip reuses the 500 ms start, which lies before the end of clip 1 (700
            // ms), so no gap is added: 4000 + 1600 + 1600 = 7200 samples.
            Assert.Equal(4000 + 1600 + 1600, DecodeAll(output.ToArray()).Length);
        }

        [Fact]
        public void OggUtilsReportsBadInputThroughInformationInsteadOfThrowing()
        {
            var path = Path.Combine(_dir, "broken.ogg");
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes("not an ogg file at all"));
            var messages = new List<string>();
            // Information is a static event, so the handler is removed in finally; otherwise it
            // would stay subscribed and keep collecting messages in later facts.
            OggUtils.Info handler = text => { lock (messages) messages.Add(text); };
            OggUtils.Information += handler;
            try
            {
                // A file that cannot be decoded is expected to give an empty result and raise a
                // message rather than throw.
                Assert.Empty(path.FlattenAndPrependSilence(new List<long> { 0 }));
            }
            finally
            {
                OggUtils.Information -= handler;
            }
            Assert.Contains(messages, m => m.StartsWith("OGG.DecodeCompress exception"));
            // A .wav path is refused up front with NotSupportedException; only decode failures are
            // reported through Information.
            Assert.Throws<NotSupportedException>(() => MakeFile("clip.wav", "x").FlattenAndPrependSilence(new List<long> { 0 }));
        }

        [Fact]
        public void OggUtilsConvertsOggToWavBesideTheSource()
        {
            var path = Path.Combine(_dir, "voice.ogg");
            File.WriteAllBytes(path, EncodeTone(8000, 1600, 440));
            // Taking voice.wav first forces the converter to choose the free name voice(1).wav
            // beside the source.
            MakeFile("voice.wav", "taken");

            var wav = path.OggToWav();

            Assert.Equal(Path.Combine(_dir, "voice(1).wav"), wav);
            // Reads the standard RIFF/WAVE header field by field: the RIFF and fmt chunk sizes are
            // skipped; then format 1 (PCM), one channel and 8000 Hz are checked; the 8 skipped
            // bytes are the byte rate, block align and bits per sample; and the data size is 1600
            // samples × 2 bytes, so the samples are 16-bit.
            using (var reader = new BinaryReader(File.OpenRead(wav)))
            {
                Assert.Equal("RIFF", Encoding.ASCII.GetString(reader.ReadBytes(4)));
                reader.ReadInt32();
                Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(reader.ReadBytes(8)));
                reader.ReadInt32();
                Assert.Equal(1, reader.ReadInt16());
                Assert.Equal(1, reader.ReadInt16());
                Assert.Equal(8000, reader.ReadInt32());
                reader.ReadBytes(8);
                Assert.Equal("data", Encoding.ASCII.GetString(reader.ReadBytes(4)));
                Assert.Equal(1600 * 2, reader.ReadInt32());
            }
            // The description is expected to include the stream count and the sample rate.
            Assert.Contains("1 stream(s), 8000 Hz", path.DescribeOggVorbisFile());
        }

        /// <summary>
        /// A full disclosure report: its markup entries in the information list below the Grid root.
        /// </summary>
        private static string Report(params string[] markupEntries)
        {
            return "{\"Grid\":{\"Format\":3,\"ZlInfo\":[{\"MarkupInfo\":[" + string.Join(",", markupEntries) + "]}]}}";
        }

        /// <summary>
        /// A markup entry for a silence segment of 0 s and 500 ms. The converters use its duration
        /// as the start time of the audio.
        /// </summary>
        private const string SilenceSegment = "{\"PhraseList\":{\"AudioType\":\"Silence\",\"SegmentDuration\":{\"Seconds\":0,\"Milliseconds\":500}}}";

        [Fact]
        public void ToXElementReadsAFullDisclosureJsonWithTheAudioBesideIt()
        {
            var path = MakeFile("report.json", Report(SilenceSegment, "{\"SegmentText\":\"hello <silence> there\"}",
                "{\"RepeatedText\":\"again\"}", "{\"RawData\":{\"SpaceNodes\":[1,2],\"SegmentNodes\":[3]}}"));
            // The audio shares the report's base name, which is how the conversion below finds it
            // and embeds it as AudioData.
            File.WriteAllBytes(Path.Combine(_dir, "report.ogg"), EncodeTone(8000, 1600, 440));

            var report = path.ToXElement();

            Assert.Equal("Grid", report.Name.LocalName);
            Assert.Equal("5", (string)report.Element("Format"));
            var markup = report.Element("MarkupInfo");
            Assert.Equal("500", (string)markup.Element("PhraseList").Element("SegmentDuration").Element("Milliseconds"));
            // Angle brackets in segment text are expected to come back as parentheses.
            Assert.Equal("hello (silence) there", (string)markup.Element("SegmentText"));
            // The RepeatedText entry is expected to become a Text element.
            Assert.Equal("again", (string)markup.Element("Text"));
            // Node arrays are expected to become one string with "//" before each number: [1,2]
            // gives "//1//2".
            Assert.Equal("//1//2", (string)markup.Element("RawData").Element("SpaceNodes"));
            Assert.Equal("//3", (string)markup.Element("RawData").Element("SegmentNodes"));
            // The audio beside the report starts after the silence of its segment: 500 ms at 8 kHz.
            var samples = DecodeAll(Convert.FromBase64String((string)markup.Element("AudioData")));
            // 500 ms of silence at 8 kHz is 4000 samples, followed by the clip's 1600 samples.
            Assert.Equal(4000 + 1600, samples.Length);
            Assert.True(samples.Take(3700).All(s => Math.Abs(s) < 0.01));

            // Inline XML is parsed, and JSON without the Grid root is converted as it stands.
            Assert.Equal("b", "<a><b/></a>".ToXElement().Elements().Single().Name.LocalName);
            // Without the Grid root, the JSON's own root, Case, becomes the element that holds Id.
            Assert.Equal("7", (string)MakeFile("case.json", "{\"Case\":{\"Id\":7}}").ToXElement().Element("Id"));
            // An empty string is expected to be refused with ArgumentNullException, not read as a
            // path or as markup.
            Assert.Throws<ArgumentNullException>(() => string.Empty.ToXElement());
        }

        [Fact]
        public void InjectAudioFilePutsTheAudioInTheMarkupOnce()
        {
            var report = Report(SilenceSegment, "{\"SegmentText\":\"hi\"}");
            // No AudioData entry yet, so the check must report false before injection.
            Assert.False(report.ContainsAudioFile());

            var withAudio = report.InjectAudioFile(Convert.ToBase64String(EncodeTone(8000, 1600, 440)));

            Assert.True(withAudio.ContainsAudioFile());
            var markup = (JArray)JObject.Parse(withAudio)["Grid"]["ZlInfo"][0]["MarkupInfo"];
            // The audio is expected to be inserted as the first MarkupInfo entry, with each entry
            // keeping a single property.
            Assert.Equal(new[] { "AudioData", "PhraseList", "SegmentText" }, markup.Select(entry => ((JObject)entry).Properties().Single().Name));
            // Converted, the embedded audio is padded with the silence of the segment as well.
            var samples = DecodeAll(Convert.FromBase64String((string)withAudio.ToXElementFromJSONText(null).Element("MarkupInfo").Element("AudioData")));
            Assert.Equal(4000 + 1600, samples.Length);

            // Injecting into a report that already holds audio is refused, as is a report without
            // the markup list. A null audio string gives ArgumentNullException.
            Assert.Throws<ArgumentException>(() => withAudio.InjectAudioFile("QUJD"));
            Assert.Throws<ArgumentException>(() => "{\"Grid\":{}}".InjectAudioFile("QUJD"));
            Assert.Throws<ArgumentNullException>(() => report.InjectAudioFile(null));
        }

        [Fact]
        public void WorkerRunsItsStatesAndSurvivesAFailingHandler()
        {
            // The short WaitTime makes the worker cycle quickly, so the handler runs twice well
            // within the timeout.
            var worker = new Worker { WaitTime = TimeSpan.FromMilliseconds(5) };
            var states = new List<Worker.WorkerState>();
            // StateChanged is raised from the worker, so the list is locked both here and when the
            // assertions read it.
            worker.StateChanged += (oldState, newState) => { lock (states) states.Add(newState); };
            int runs = 0;
            var twice = new ManualResetEvent(false);
            // The handler throws on every run. Reaching a second run shows that the worker caught
            // the first failure and kept going.
            worker.DoWork += () =>
            {
                if (Interlocked.Increment(ref runs) == 2)
                    twice.Set();
                throw new InvalidOperationException("handler failure");
            };

            // Initialize and then Run are signalled to move the worker from its initial state into
            // its working cycle.
            worker.Initialize.Set();
            worker.Run.Set();
            Assert.True(twice.WaitOne(10000));
            worker.Exit.Set();
            var stopwatch = Stopwatch.StartNew();
            // Polls for up to 10 s, since the state changes to Final on the worker's own schedule
            // after Exit is signalled.
            while (worker.State != Worker.WorkerState.Final && stopwatch.ElapsedMilliseconds < 10000)
                Thread.Sleep(5);

            Assert.Equal(Worker.WorkerState.Final, worker.State);
            lock (states)
            {
                // The expected first changes are Idle, Running, Working and back to Idle, and the
                // last one must be Final.
                Assert.Equal(new[] { "Idle", "Running", "Working", "Idle" }, states.Take(4).Select(s => s.ToString()));
                Assert.Equal(Worker.WorkerState.Final, states.Last());
            }
        }

        [Fact]
        public void WorkerExitBeforeInitializeGoesStraightToFinal()
        {
            var worker = new Worker();
            var states = new List<Worker.WorkerState>();
            var final = new ManualResetEvent(false);
            worker.StateChanged += (oldState, newState) => { states.Add(newState); if (newState == Worker.WorkerState.Final) final.Set(); };
            // Exit is signalled before Initialize, so the only change expected is the move to
            // Final.
            worker.Exit.Set();
            Assert.True(final.WaitOne(10000));
            Assert.Equal(Worker.WorkerState.Final, Assert.Single(states));
        }

        [Fact]
        public void PinnedObjectsRemoveReleasesOnlyTheRemovedObject()
        {
            var pinned = new PinnedObjects();
            byte[] first = pinned.Add(new byte[4]), second = pinned.Add(new byte[4]);
            // The freed handle of the first must leave the list, or the next Remove reads it.
            pinned.Remove(first);
            pinned.Remove(second);
            // The fact passes if removing both objects and then clearing the rest throws nothing.
            pinned.Clear();
        }

        public class Row
        {
            public int Number { get; set; }
        }

        [Fact]
        public void SortableBindingListAlternatesTheOrderOfOneColumn()
        {
            // The rows start unsorted as 2, 1, 3.
            var list = new SortableBindingList<Row>(new[] { 2, 1, 3 }.Select(n => new Row { Number = n }));
            var property = TypeDescriptor.GetProperties(typeof(Row))["Number"];
            var bindingList = (IBindingList)list;

            // The direction argument does not decide the order. The first sort of a column gives
            // descending order, and the next sort of the same column gives ascending.
            bindingList.ApplySort(property, ListSortDirection.Ascending);
            Assert.Equal(new[] { 3, 2, 1 }, list.Select(r => r.Number));
            bindingList.ApplySort(property, ListSortDirection.Ascending);
            Assert.Equal(new[] { 1, 2, 3 }, list.Select(r => r.Number));

            var changes = 0;
            list.ListChanged += (sender, e) => changes++;
            list.Add(new Row { Number = 0 });
            // Adding a row is expected to raise ListChanged exactly once.
            Assert.Equal(1, changes);
            // The alternation continues after the add: this third sort is descending again, so the
            // new 0 goes last.
            bindingList.ApplySort(property, ListSortDirection.Ascending);
            Assert.Equal(new[] { 3, 2, 1, 0 }, list.Select(r => r.Number));
        }

        // The WinForms tests need an X display under Mono (Xvfb in CI); no window is shown.
        [Fact]
        public void PathChooserMarksChangesAndFollowsEnabled()
        {
            using (var chooser = new PathChooser())
            {
                int changes = 0;
                chooser.TextChanged += (sender, e) => changes++;

                // Setting Text is expected to mark pending changes, raise TextChanged and keep the
                // text as given.
                chooser.Text = @"C:\Cases";
                Assert.True(chooser.ChangesPending);
                Assert.True(changes > 0);
                Assert.Equal(@"C:\Cases", chooser.Text);
                // A new chooser is expected to pick directories and to use the all-files filter
                // resource.
                Assert.Equal(PathChooser.ChoiceMode.Directory, chooser.Mode);
                Assert.Equal(Resources.FileFilterAll, chooser.Filter);

                chooser.Enabled = false;
                // Disabling the chooser must disable its inner controls, found recursively by the
                // names "textBox" and "btChoose".
                Assert.False(chooser.Controls.Find("textBox", true)[0].Enabled);
                Assert.False(chooser.Controls.Find("btChoose", true)[0].Enabled);
            }
        }

        [Fact]
        public void TextBoxTraceListenerAppendsTraceLinesToTheBox()
        {
            using (var textBox = new TextBox())
            {
                // Creating the control and reading Handle give the box a window handle before the
                // listener is attached. DoEvents then processes pending messages before Text is
                // read.
                textBox.CreateControl();
                var handle = textBox.Handle;
                // The test relies on the constructor to add the listener to Trace.Listeners. The
                // finally removes it so later traces do not reach a disposed box.
                var listener = new TextBoxTraceListener(textBox);
                try
                {
                    Trace.WriteLine("defib connected");
                    Application.DoEvents();
                    Assert.Contains("defib connected" + Environment.NewLine, textBox.Text);
                }
                finally
                {
                    Trace.Listeners.Remove(listener);
                }
            }

            // The control's listener leaves the trace listeners when the control is disposed.
            var control = new TextboxAutoscrollTraceListener();
            control.CreateControl();
            // After CreateControl the control's listener is expected among the global trace
            // listeners, and gone once the control is disposed.
            var controlListener = control.TextBoxTrace;
            Assert.Contains(controlListener, Trace.Listeners.Cast<TraceListener>());
            control.Dispose();
            Assert.DoesNotContain(controlListener, Trace.Listeners.Cast<TraceListener>());
        }
    }

    /// <summary>
    /// TDP to XML goes through the record viewer's shared model and settings, so it runs with the
    /// record viewer's tests.
    /// </summary>
    [Collection("RecordViewer")]
    public class RALBERENEvmeFenUtilsTdpTests : IDisposable
    {
        /// <summary>
        /// A unique .tdp path in the temporary directory, deleted in Dispose.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "UtilsTests" + Guid.NewGuid().ToString("N") + ".tdp");
        /// <summary>
        /// The static executable path is saved here and restored in Dispose, because the property
        /// is shared with the other facts of the RecordViewer collection.
        /// </summary>
        private readonly string _applicationPath = TdrProperties.ApplicationExecutablePath;

        public void Dispose()
        {
            TdrProperties.ApplicationExecutablePath = _applicationPath;
            File.Delete(_path);
        }

        /// <summary>
        /// Builds one link of PreambleLink.LinkSize bytes: the status in the first two bytes, the
        /// length at offset 4, and the same forward value at offsets 12 and 16; all other bytes
        /// stay zero.
        /// </summary>
        private static byte[] Link(ushort status, uint length, uint forward)
        {
            var link = new byte[PreambleLink.LinkSize];
            Buffer.BlockCopy(ConversionUtil.GetBytes(status), 0, link, 0, 2);
            ModelTests.Put(link, 4, length);
            ModelTests.Put(link, 12, forward);
            ModelTests.Put(link, 16, forward);
            return link;
        }

        [Fact]
        public void ToXElementReadsATdpFileThroughTheRecordViewerModel()
        {
            // A version 4 .tdp file: header, partition table, and the disclosure partition alone,
            // holding a case's three records.
            var body = new MemoryStream();
            foreach (var record in ModelTests.CaseRecords())
            {
                // Each link's forward value is the offset of the next link within the body: the
                // current body length plus this link plus the record. For example, a first record
                // of length L gives LinkSize + L.
                body.Write(Link(0, (uint)record.Length, (uint)(body.Length + PreambleLink.LinkSize + record.Length)), 0, PreambleLink.LinkSize);
                body.Write(record, 0, record.Length);
            }
            // After the last record comes a link with status 0xFFFF and all-ones length and
            // forward values.
            body.Write(Link(0xFFFF, uint.MaxValue, uint.MaxValue), 0, PreambleLink.LinkSize);
            var table = new byte[92];
            // Entries 1 to 8 of the 92-byte table, 8 bytes apart, get EmptyPartitionFlag at their
            // fourth byte; entry 0 is left for the body.
            for (int i = 1; i < 9; i++)
                ModelTests.Put(table, i * 8 + 4, PartitionDescriptor.EmptyPartitionFlag);
            // 4 + 92 = 96 is where the body starts: after the 4-byte file header and the table.
            // Offset 80 gets 96 plus the body length, which is where the body ends.
            ModelTests.Put(table, 0, 4 + 92);
            ModelTests.Put(table, 80, (uint)(4 + 92 + body.Length));
            // The file is laid out as two ushort values, 0xC000 and version 4, then the table,
            // then the body.
            File.WriteAllBytes(_path, ConversionUtil.GetBytes((ushort)0xC000).Concat(ConversionUtil.GetBytes((ushort)4)).Concat(table).Concat(body.ToArray()).ToArray());
            // The temporary-file count is taken before the conversion to show that it leaves no
            // temporary files behind.
            var tempFiles = Directory.GetFiles(Path.GetTempPath()).Length;

            var records = _path.ToXElement();

            Assert.Equal("TdrDataRecords", records.Name.LocalName);
            // All three case records are expected as child elements of TdrDataRecords.
            Assert.Equal(3, records.Elements().Count());
            Assert.Equal(tempFiles, Directory.GetFiles(Path.GetTempPath()).Length);
        }
    }
}
