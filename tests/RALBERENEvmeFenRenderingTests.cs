/*
 * Exercises the reports and graph controls on synthetic 12-lead, ECG and SpO2 data built from the
 * parser's own classes through reflection. Most report entry points throw the licence refusal, so
 * the helpers either build an object that stops at that check or set by hand the fields a licensed
 * Plot would have set. The graphs are then judged by counting dark pixels or dark rows in their
 * snapshot bitmaps, comparing flat data with data that has spikes or gaps. Set, Get and Invoke
 * reach private members by walking the class hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Rendering;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reports and graph controls of 009. Every report entry checks the licence, which no key here
    /// passes: one test shows the refusal, the others begin behind the check.
    /// </summary>
    public class RALBERENEvmeFenRenderingTests
    {
        // --- Data the tests make: a 12-lead of the parser's own classes ---

        private static object NewParserObject(string type, params object[] args)
        {
            // Parser types are loaded from the assembly that defines IVitalTwl, by their full type
            // name.
            var t = typeof(IVitalTwl).Assembly.GetType("RALBEREN.EvmeFen.Parser." + type, true);
            return Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        /// <summary>
        /// A 12-lead whose every lead is flat, with a 0.8 mV spike each 100 samples unless spikes is
        /// false.
        /// </summary>
        private static IVitalTwl MakeTwelveLead(int samples, bool spikes = true)
        {
            var twl = (IVitalTwl)NewParserObject("VitalTwl", 0, 0, false, TwelveLeadPrintFormat.Standard, false, false);
            // One data object is shared by Ecg and ExtendedEcg, so both draw the same samples.
            var data = (IVitalTwlEcgData)NewParserObject("VitalTwlEcgData");
            data.SampleSets = Enumerable.Range(0, samples).Select(i =>
            {
                var set = (IVitalTwlEcgDataSampleSet)NewParserObject("VitalTwlEcgDataSampleSet");
                set.Leads = Enumerable.Range(0, 12).Select(lead =>
                {
                    var sample = (IVitalTwlEcgDataSample)NewParserObject("VitalTwlEcgDataSample");
                    // Samples 50, 150, 250 and so on carry 64, the 0.8 mV spike, so 2500 samples
                    // hold 25 spikes in each of the 12 leads.
                    sample.EcgSample = (sbyte)(spikes && i % 100 == 50 ? 64 : 0);
                    return sample;
                }).ToArray();
                return set;
            }).ToArray();
            twl.Ecg = data;
            twl.ExtendedEcg = data;
            return twl;
        }

        /// <summary>
        /// Counts pixels in columns fromX up to, but not including, toX whose R, G and B are all
        /// below 80.
        /// </summary>
        private static int DarkPixels(Bitmap image, int fromX, int toX)
        {
            var count = 0;
            for (var x = fromX; x < toX; x++)
            {
                for (var y = 0; y < image.Height; y++)
                {
                    var c = image.GetPixel(x, y);
                    if (c.R < 80 && c.G < 80 && c.B < 80)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Sets a property or field by name, searching from the runtime type up through its base
        /// types.
        /// </summary>
        private static void Set(object target, string name, object value)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                // DeclaredOnly is applied at each level because reflection on a derived type does
                // not return private members declared in its base classes.
                var property = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                // A read-only property is skipped, and a field of the same name is tried next.
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, value);
                    return;
                }
                var field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            // No level had a writable property or a field of that name.
            throw new MissingMemberException(target.GetType().Name, name);
        }

        /// <summary>
        /// Reads only fields, walking the same hierarchy as Set.
        /// </summary>
        private static object Get(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        private static object Invoke(object target, string name, params object[] args)
        {
            // A name shared by several overloads makes GetMethod throw AmbiguousMatchException.
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        private static IDefibConfig MakeDefibConfig(DefibType model)
        {
            // Model, date and time are set as strings on a fresh DefibConfig.
            var config = (IDefibConfig)NewParserObject("DefibConfig");
            Set(config, "Model", model);
            Set(config, "Date", "01/02/2024");
            Set(config, "Time", "10:00:00");
            return config;
        }

        /// <summary>
        /// SpO2 pleth samples every 40 ms, a triangle between 0 and 100, in the given seconds.
        /// </summary>
        private static List<IDataSample> MakeSpo2(double fromSecond, double toSecond)
        {
            var samples = new List<IDataSample>();
            // Steps of 40 ms from fromSecond up to, but not including, toSecond, so MakeSpo2(0, 3)
            // yields 75 samples.
            for (var ms = (int)(fromSecond * 1000); ms < toSecond * 1000; ms += 40)
            {
                // At 0 ms into a second the value is |0 − 500| / 5 = 100, at 500 ms it is 0, and
                // it climbs back to 100 by the next second.
                var value = Math.Abs(ms % 1000 - 500) / 5.0;
                samples.Add((IDataSample)NewParserObject("DataSampleSpo2", ms / 1000, ms % 1000, value, true));
            }
            return samples;
        }

        /// <summary>
        /// Counts rows that contain at least one dark pixel between fromX and toX; the break stops
        /// at the first one so a row counts once.
        /// </summary>
        private static int DarkRows(Bitmap image, int fromX, int toX)
        {
            var rows = 0;
            for (var y = 0; y < image.Height; y++)
            {
                for (var x = fromX; x < toX; x++)
                {
                    var c = image.GetPixel(x, y);
                    if (c.R < 80 && c.G < 80 && c.B < 80)
                    {
                        rows++;
                        break;
                    }
                }
            }
            return rows;
        }

        // --- The licence check ---

        [Fact]
        public void Reports_RefuseToLoadACaseWithoutALicence()
        {
            // An empty .cdc file in the temp folder is enough to reach the licence check.
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".cdc");
            System.IO.File.WriteAllText(path, string.Empty);
            try
            {
                var report = new HipaaDisclosureReport();
                // The refusal carries the LicenseNotValid resource text.
                var refusal = Assert.ThrowsAny<Exception>(() => report.SetSourcePath(path));
                Assert.Equal(RALBEREN.EvmeFen.Resource.Resources.LicenseNotValid, refusal.Message);
                // The refused path is not taken.
                Assert.Null(report.GetSourcePath());
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        // --- Reports behind the licence check ---

        /// <summary>
        /// A report object whose constructors ran up to the licence check: the field initializers
        /// and the base constructors ran, the check refused, and the test goes on behind it.
        /// </summary>
        private static T BehindTheLicenceCheck<T>(Type checkingClass)
        {
            // GetUninitializedObject runs no constructor or field initializer. Invoking the
            // checking class's parameterless constructor on that instance then runs its
            // initializers and base constructors until the check throws, wrapped in
            // TargetInvocationException.
            var report = (T)FormatterServices.GetUninitializedObject(typeof(T));
            var refusal = Assert.Throws<TargetInvocationException>(() => checkingClass.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(report, null));
            Assert.Equal(RALBEREN.EvmeFen.Resource.Resources.LicenseNotValid, refusal.InnerException.Message);
            return report;
        }

        [Fact]
        public void ReportGenerator_RefusesWithoutALicence()
        {
            // Its strip reports check the licence as they are made, so the generator itself refuses.
            var refusal = Assert.ThrowsAny<Exception>(() => new ReportGenerator());
            Assert.Equal(RALBEREN.EvmeFen.Resource.Resources.LicenseNotValid, refusal.Message);
        }

        [Fact]
        public void TwelveLeadReport_DrawsTheLeadsUnlessTheReadingCarriesItsImage()
        {
            // The whole PDF is not reachable: every report's footer adds the hidden
            // Resources.ReportPage, which is null here. The lead images are made behind that.
            var report = BehindTheLicenceCheck<TwelveLeadReport>(typeof(ReportTwelveLeadsBase));
            var addLeadImages = typeof(TwelveLeadReport).GetMethod("AddLeadImages", BindingFlags.Instance | BindingFlags.NonPublic);
            // A MigraDoc document with one section receives the images.
            var document = new MigraDocCore.DocumentObjectModel.Document();
            document.AddSection();

            var drawn = MakeTwelveLead(2500);
            var carried = MakeTwelveLead(2500);
            // A 4×4 PNG stands in as the image carried with the reading.
            using (var bitmap = new Bitmap(4, 4))
            using (var png = new MemoryStream())
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                carried.TwelveLeadImage = png.ToArray();
            }
            addLeadImages.Invoke(report, new object[] { document, drawn, null });
            addLeadImages.Invoke(report, new object[] { document, carried, null });

            // One image per call, in call order.
            var images = document.LastSection.Elements.OfType<MigraDocCore.DocumentObjectModel.Shapes.Image>().ToList();
            Assert.Equal(2, images.Count);
            try
            {
                // Source.Name is the path of the file that AddLeadImages wrote.
                using (var image = new Bitmap(images[0].Source.Name))
                {
                    // The report's own 12-lead graph drew it.
                    Assert.Equal(new TwelveLeadEcgGraph().Width, image.Width);
                }
                // The carried image is written out byte for byte.
                Assert.Equal(carried.TwelveLeadImage, File.ReadAllBytes(images[1].Source.Name));
            }
            finally
            {
                // The image files are deleted even when an assertion fails.
                images.ForEach(i => File.Delete(i.Source.Name));
            }
        }

        [Fact]
        public void ReportIncidentLog_FindsEveryIconItAddsToItsTables()
        {
            // The icons go in through Set(cell, name, height); the hidden texts beside them keep
            // the whole report out of reach here.
            var report = new ReportIncidentLog();
            // Picks the Set overload that takes exactly a Cell, a string and a string.
            var set = typeof(ReportIncidentLog).GetMethod("Set", BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(MigraDocCore.DocumentObjectModel.Tables.Cell), typeof(string), typeof(string) }, null);
            var table = new MigraDocCore.DocumentObjectModel.Tables.Table();
            table.AddColumn(Constants.k_Inch1_5);
            var cell = table.AddRow().Cells[0];
            // Four fixed icons plus one icon for each DefibType member.
            var names = new[] { "icon_clock.png", "icon_comment.png", "icon_user.png", "icon_white_file.png" }
                .Concat(Enum.GetValues(typeof(DefibType)).Cast<DefibType>().Select(model => $"icon_defibrillator{model}.png")).ToList();

            names.ForEach(name => set.Invoke(report, new object[] { cell, name, Constants.k_DefibimageHeight }));

            // Each name becomes an image in the cell, in the order of the calls.
            Assert.Equal(names, cell.Elements.OfType<MigraDocCore.DocumentObjectModel.Shapes.Image>().Select(i => i.Source.Name));
        }

        // --- Job 2: the graph controls draw their data to a bitmap ---

        [Fact]
        public void TwelveLeadFullEcgGraph_DrawsTheLeadsSamplesToItsSnapshot()
        {
            using (var graph = new TwelveLeadFullEcgGraph())
            {
                // The flat trace gives the baseline dark-pixel count.
                graph.Plot(MakeTwelveLead(2500, spikes: false), TwelveLeadType.II);
                int flat;
                using (var image = (Bitmap)graph.Snapshot())
                {
                    flat = DarkPixels(image, 0, image.Width);
                }

                graph.Plot(MakeTwelveLead(2500), TwelveLeadType.II);
                using (var image = (Bitmap)graph.Snapshot())
                {
                    // The snapshot has the control's own size.
                    Assert.Equal(graph.Width, image.Width);
                    Assert.Equal(graph.Height, image.Height);
                    // The 25 spikes of 0.8 mV each draw two tall strokes over the flat trace; five
                    // seconds of samples fill about half of the strip, its last quarter holds
                    // only the grid.
                    Assert.True(DarkPixels(image, 0, image.Width) > flat + 25 * 2 * 20);
                    // Five seconds of samples stop before the last quarter of the width, which
                    // stays free of dark pixels.
                    Assert.Equal(0, DarkPixels(image, image.Width * 3 / 4, image.Width));
                }
            }
        }
        [Fact]
        public void TwelveLeadEcgGraph_DrawsOneRowPerLeadAndTheExtendedLeadBelow()
        {
            using (var graph = new TwelveLeadEcgGraph { Monochrome = true })
            {
                graph.Plot(MakeTwelveLead(2500, spikes: false), "flat");
                // Height for the 13 rows drawn without the extended lead.
                var rowsHeight = graph.Height;
                int flat;
                using (var image = (Bitmap)graph.SnapShot)
                {
                    flat = DarkPixels(image, 0, image.Width);
                }

                graph.ShowExtendedEcg = true;
                graph.Plot(MakeTwelveLead(2500), "spikes");
                // The extended lead takes one more row of the same height.
                Assert.Equal(rowsHeight * 14 / 13, graph.Height);
                using (var image = (Bitmap)graph.SnapShot)
                {
                    Assert.Equal(graph.Height, image.Height);
                    // 13 rows of 25 spikes draw many more strokes than the flat traces.
                    Assert.True(DarkPixels(image, 0, image.Width) > flat + 13 * 25 * 2 * 5);
                }
            }
        }

        /// <summary>
        /// Hands a waveform graph what its Plot sets behind the licence check.
        /// </summary>
        private static void BehindThePlotsLicenceCheck(BaseWaveformGraph graph, BaseWaveformGraph.PlotCursor cursor, IDefibConfig config, Waveform waveform, List<IDataSample> samples)
        {
            // Sets what a licensed Plot would set: drawing enabled, the config, and the cursor's
            // waveform, samples and missing-data state taken from PlotUtils.
            graph.drawEnabled = true;
            Set(graph, "defibConfig", config);
            cursor.waveform = waveform;
            cursor.SetSamples(samples);
            cursor.missingState = PlotUtils.GetWaveformState(config, waveform);
        }

        [Fact]
        public void NonEcgWaveformGraph_DrawsItsWindowAndShowsAGapAsMissingOrAsBadData()
        {
            // The bitmap outlives the disposed graph, and each caller disposes it in a using.
            Func<bool, List<IDataSample>, Bitmap> draw = (continuous, samples) =>
            {
                using (var graph = new NonEcgWaveformGraph { Width = 600, Height = 200 })
                {
                    var config = MakeDefibConfig(DefibType.XSeries);
                    // ContinuousSpo2 decides whether a gap is drawn as missing or as bad data.
                    Set(config, "ContinuousSpo2", continuous);
                    BehindThePlotsLicenceCheck(graph, (BaseWaveformGraph.PlotCursor)Get(graph, "data"), config, Waveform.Spo2, samples);
                    Set(graph, "IncidentStart", new DateTime(2024, 1, 2, 10, 0, 0));
                    graph.YMinimum = 0;
                    graph.YSpan = 100;
                    // The window spans 10 s around second 5, and the middle fifth checked below is
                    // meant to fall inside the 3 to 8 s gap.
                    graph.XSpan = TimeSpan.FromSeconds(10);
                    graph.Second = 5;
                    return (Bitmap)graph.SnapShot;
                }
            };
            // Samples cover 0 to 3 s and 8 to 10 s, with nothing in between.
            var gap = MakeSpo2(0, 3).Concat(MakeSpo2(8, 10)).ToList();

            using (var whole = draw(false, MakeSpo2(0, 10)))
            using (var missing = draw(false, gap))
            using (var bad = draw(true, gap))
            {
                int middle = whole.Width * 2 / 5, end = whole.Width * 3 / 5;
                // The pleth triangle spans the height in every part of the window.
                Assert.True(DarkRows(whole, middle, end) > whole.Height * 3 / 4);
                // The first quarter of the gapped plot still has pleth data.
                Assert.True(DarkRows(missing, 0, whole.Width / 4) > whole.Height * 3 / 4);
                // A gap over the threshold leaves nothing where data is missing, and a flat
                // line where the device measures SpO2 continuously.
                Assert.Equal(0, DarkRows(missing, middle, end));
                // With continuous SpO2 the gap is a flat line only 1 to 3 rows tall.
                Assert.InRange(DarkRows(bad, middle, end), 1, 3);
            }
        }

        [Fact]
        public void Tiles_StartEachTileAtItsIndexTimesTheSpan()
        {
            var tiles = new Tiles { TileSpan = TimeSpan.FromSeconds(4) };
            // The tiles draw through a private CombinedWaveformGraph, and its SpO2 graph is taken
            // from its graphs dictionary.
            var combined = (CombinedWaveformGraph)Get(tiles, "_graph");
            var graph = (NonEcgWaveformGraph)((Dictionary<Waveform, BaseWaveformGraph>)Get(combined, "graphs"))[Waveform.Spo2];
            // What loading a case file does behind the licence check: the SpO2 graph plotted, the
            // file named.
            BehindThePlotsLicenceCheck(graph, (BaseWaveformGraph.PlotCursor)Get(graph, "data"), MakeDefibConfig(DefibType.XSeries), Waveform.Spo2, MakeSpo2(0, 10));
            Set(graph, "IncidentStart", new DateTime(2024, 1, 2, 10, 0, 0));
            ((HashSet<Waveform>)Get(combined, "plotted")).Add(Waveform.Spo2);
            Set(tiles, "_sourceFile", "case.zcf");

            // Tile n starts at IncidentStart plus n × 4 s.
            Assert.Equal(new DateTime(2024, 1, 2, 10, 0, 0), tiles[0].Min);
            Assert.Equal(new DateTime(2024, 1, 2, 10, 0, 4), tiles[1].Min);
            // Each read renders a new tile; the one of the same time and span is found.
            Set(graph, "IncidentLength", TimeSpan.FromSeconds(10));
            // Reading tiles[1] renders a new tile, and IndexOf still finds it by its time and
            // span.
            Assert.Equal(1, tiles.IndexOf(tiles[1]));
        }

        [Fact]
        public void EcgWaveformGraph_DrawsTheLeadsSamples()
        {
            Func<short, Bitmap> draw = spike =>
            {
                var samples = new List<IDataSample>();
                // Samples every 4 ms give 2500 over 10 s; the first 40 ms of each second carry the
                // spike, which makes ten runs of ten samples.
                for (var ms = 0; ms < 10000; ms += 4)
                {
                    samples.Add((IDataSample)NewParserObject("DataSampleEcg", ms / 1000, ms % 1000, (short)(ms % 1000 < 40 ? spike : 0), LeadType.Pads, GainSetting.One));
                }
                using (var graph = new EcgWaveformGraph { Width = 600, Height = 200 })
                {
                    var config = MakeDefibConfig(DefibType.XSeries);
                    Set(config, "Length", 10);
                    var cursors = (Dictionary<Waveform, BaseWaveformGraph.PlotCursor>)Get(graph, "waveForms");
                    BehindThePlotsLicenceCheck(graph, cursors[Waveform.Ecg], config, Waveform.Ecg, samples);
                    // Incident times are taken from the config and the samples.
                    Invoke(graph, "SetIncidentTimes", config, samples);
                    // The event texts are left out: they need the hidden Resources.ReportDefaultFont.
                    Invoke(graph, "PlotEvents", new List<IEvent>(), new List<EventType>(), new List<IVital>(), true);
                    graph.XSpan = TimeSpan.FromSeconds(10);
                    graph.Second = 5;
                    return (Bitmap)graph.SnapShot;
                }
            };

            using (var flat = draw(0))
            using (var spikes = draw(6000))
            {
                // Ten 0.9 mV spikes raise the trace over many rows; the flat lead keeps to one.
                Assert.InRange(DarkRows(flat, 0, flat.Width), 1, 40);
                Assert.True(DarkRows(spikes, 0, spikes.Width) > DarkRows(flat, 0, flat.Width) + 15);
                Assert.True(DarkPixels(spikes, 0, spikes.Width) > DarkPixels(flat, 0, flat.Width) + 10 * 2 * 15);
            }
        }

        [Fact]
        public void EcgWaveformGraph_ShowsTheVitalsReadout()
        {
            // Sample i falls at second i / 250 and millisecond (i % 250) × 4, which is 10 s of
            // flat ECG.
            var samples = Enumerable.Range(0, 2500).Select(i => (IDataSample)NewParserObject("DataSampleEcg", i / 250, i % 250 * 4, (short)0, LeadType.Pads, GainSetting.One)).ToList();
            using (var graph = new EcgWaveformGraph { Width = 600, Height = 200, ShowVitals = true })
            {
                var config = MakeDefibConfig(DefibType.XSeries);
                Set(config, "Length", 10);
                BehindThePlotsLicenceCheck(graph, ((Dictionary<Waveform, BaseWaveformGraph.PlotCursor>)Get(graph, "waveForms"))[Waveform.Ecg], config, Waveform.Ecg, samples);
                Invoke(graph, "SetIncidentTimes", config, samples);
                // A heart rate of 80 at second 2, which comes before second 5.
                var heartRate = (IVital)NewParserObject("VitalHeartRate", 2, 0, (short)80, VitalAlarm.None, HeartRateSource.Unspecified);
                Set(graph, "Measurements", new Measurements(config, new List<IEvent>(), new List<IVital> { heartRate }));
                graph.XSpan = TimeSpan.FromSeconds(10);

                // Moving to second 5 updates the vitals label with the latest heart rate.
                graph.Second = 5;

                // The label lives on the private plot1 control under the key VitalsLabel.
                Assert.Contains("80", ((Iocomp.Instrumentation.Plotting.Plot)Get(graph, "plot1")).Labels["VitalsLabel"].Text);

                // The channel setter must keep the value so it reads back as 2.
                graph.ActiveEcgChannel = 2;
                Assert.Equal(2, graph.ActiveEcgChannel);
            }
        }
    }
}
