using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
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
            var data = (IVitalTwlEcgData)NewParserObject("VitalTwlEcgData");
            data.SampleSets = Enumerable.Range(0, samples).Select(i =>
            {
                var set = (IVitalTwlEcgDataSampleSet)NewParserObject("VitalTwlEcgDataSampleSet");
                set.Leads = Enumerable.Range(0, 12).Select(lead =>
                {
                    var sample = (IVitalTwlEcgDataSample)NewParserObject("VitalTwlEcgDataSample");
                    sample.EcgSample = (sbyte)(spikes && i % 100 == 50 ? 64 : 0);
                    return sample;
                }).ToArray();
                return set;
            }).ToArray();
            twl.Ecg = data;
            twl.ExtendedEcg = data;
            return twl;
        }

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

        // --- The licence check ---

        [Fact]
        public void Reports_RefuseToLoadACaseWithoutALicence()
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".cdc");
            System.IO.File.WriteAllText(path, string.Empty);
            try
            {
                var report = new HipaaDisclosureReport();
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

        // --- Job 2: the graph controls draw their data to a bitmap ---

        [Fact]
        public void TwelveLeadFullEcgGraph_DrawsTheLeadsSamplesToItsSnapshot()
        {
            using (var graph = new TwelveLeadFullEcgGraph())
            {
                graph.Plot(MakeTwelveLead(2500, spikes: false), TwelveLeadType.II);
                int flat;
                using (var image = (Bitmap)graph.Snapshot())
                {
                    flat = DarkPixels(image, 0, image.Width);
                }

                graph.Plot(MakeTwelveLead(2500), TwelveLeadType.II);
                using (var image = (Bitmap)graph.Snapshot())
                {
                    Assert.Equal(graph.Width, image.Width);
                    Assert.Equal(graph.Height, image.Height);
                    // The 25 spikes of 0.8 mV each draw two tall strokes over the flat trace; five
                    // seconds of samples fill about half of the strip, its last quarter holds
                    // only the grid.
                    Assert.True(DarkPixels(image, 0, image.Width) > flat + 25 * 2 * 20);
                    Assert.Equal(0, DarkPixels(image, image.Width * 3 / 4, image.Width));
                }
            }
        }
    }
}
