// Written for this build: the post-processing sample types were missing; the parsers collect raw
// CPR samples in these and hand them to the series filters.
using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    /// <summary>
    /// A raw CPR sample and its filtered value.
    /// </summary>
    internal class CprSample
    {
        public double ElapsedMilliseconds { get; set; }

        public bool Valid { get; set; }

        public int Value { get; set; }

        public double FilteredValue { get; set; }

        public bool InCprPeriod { get; set; }

        public double ReleaseVelocityInchesPerSecond { get; set; }

        public static explicit operator DataSampleCpr(CprSample sample)
        {
            return new DataSampleCpr((int)(sample.ElapsedMilliseconds / 1000), (int)(sample.ElapsedMilliseconds % 1000), sample.FilteredValue, sample.Valid);
        }
    }
}
