// Written for this build: the R-series CPR post-processing was missing. How it finds
// compressions is in none of the files, so it finds none: each sample's filtered value is its
// raw value, valid where the sample is.
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    internal static class RSeries
    {
        public static void Filter(int puckFirstValue, int puckSecondValue, ref CprSample[] cprSamples, ref EcgSample[] ecgSamples, ref List<Compression> compressions)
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
    }
}
