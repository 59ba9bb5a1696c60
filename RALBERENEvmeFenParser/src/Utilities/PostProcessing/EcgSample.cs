// Written for this build (see CprSample.cs).
using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    /// <summary>
    /// An ECG sample as the CPR filters read it, and its filtered value.
    /// </summary>
    internal class EcgSample
    {
        public double ElapsedMilliseconds { get; set; }

        public bool Valid { get; set; }

        /// <summary>
        /// Set for leads other than the pads, which the filters leave as they are.
        /// </summary>
        public bool DoNotFilter { get; set; }

        public int Value { get; set; }

        public double FilteredValue { get; set; }

        public bool FilteredValueValid { get; set; }

        public static explicit operator EcgSample(DataSampleEcg sample)
        {
            return new EcgSample
            {
                ElapsedMilliseconds = sample.AsTimeSpan.TotalMilliseconds,
                Valid = sample.Valid,
                DoNotFilter = sample.LeadType != LeadType.MFE,
                Value = DataSampleEcg.MillivoltsToSample(sample.Value)
            };
        }

        public static explicit operator DataSampleEcg(EcgSample sample)
        {
            return new DataSampleEcg((int)(sample.ElapsedMilliseconds / 1000), (int)(sample.ElapsedMilliseconds % 1000), sample.FilteredValueValid ? (short)sample.FilteredValue : (short)-1);
        }
    }
}
