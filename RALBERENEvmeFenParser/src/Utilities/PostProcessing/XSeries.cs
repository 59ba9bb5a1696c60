// Written for this build: the X-series post-processing was missing. How it finds compressions in
// the CPR signal and breaths in the impedance signal is in none of the files, so it finds none:
// each sample's filtered value is its raw value, valid where
// the sample is.
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    internal static class XSeries
    {
        public static void Filter(int plus1G, int minus1G, int sampleRate, CprMode mode, ref CprSample[] cprSamples, ref EcgSample[] ecgSamples, ref List<Compression> compressions, ref List<TimePeriod> nonCprPeriods)
        {
            foreach (var sample in cprSamples)
            {
                sample.FilteredValue = sample.Value;
            }

            foreach (var sample in ecgSamples ?? new EcgSample[0])
            {
                sample.FilteredValue = sample.Value;
                sample.FilteredValueValid = sample.Valid;
            }
        }

        public static void Filter(ref ImpedanceSample[] impedanceSamples, ref List<Ventilation> ventilations)
        {
            foreach (var sample in impedanceSamples)
            {
                sample.FilteredValue = sample.Value;
            }
        }
    }
}
