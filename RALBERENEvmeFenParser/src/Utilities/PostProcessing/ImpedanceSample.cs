// Written for this build (see CprSample.cs).
using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    /// <summary>
    /// A raw impedance sample, its filtered value and whether a breath was detected at it.
    /// </summary>
    internal class ImpedanceSample
    {
        public double ElapsedMilliseconds { get; set; }

        public bool Valid { get; set; }

        public int Value { get; set; }

        public double FilteredValue { get; set; }

        public bool BreathDetected { get; set; }

        public static explicit operator DataSampleImpedance(ImpedanceSample sample)
        {
            return new DataSampleImpedance((int)(sample.ElapsedMilliseconds / 1000), (int)(sample.ElapsedMilliseconds % 1000), sample.FilteredValue, sample.Valid, sample.BreathDetected);
        }
    }
}
