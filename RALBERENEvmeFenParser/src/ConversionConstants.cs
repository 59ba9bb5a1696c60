namespace RALBEREN.EvmeFen.Parser
{
    using System.Collections.Generic;
    using System.Linq;

    public static class ConversionConstants
    {
        public static double MmhgToKpa
        {
            // One mmHg is about 0.13322 kPa.
            get { return 0.13322; }
        }

        public static double InchesToCentimeters(double inches)
        {
            // 0.3937 is inches per centimeter, so 1 inch gives about 2.54 cm.
            return inches / 0.3937;
        }

        /// <summary>
        /// Converts ETCO2 samples from mmHg to kPa, multiplying by 0.13322; samples already in kPa
        /// come back as they are, and samples that are not ETCO2 samples are dropped.
        /// </summary>
        public static IEnumerable<IDataSample> Etco2MmhgToKpa(this IEnumerable<IDataSample> samples)
        {
            foreach (var sample in samples.OfType<DataSampleEtco2>())
            {
                yield return sample.Units != Co2Units.Kpa
                    ? new DataSampleEtco2(sample.Second, sample.Millisecond, sample.Value * MmhgToKpa, sample.Valid, Co2Units.Kpa, sample.BreathDetected)
                    : sample;
            }
        }

        /// <summary>
        /// Converts ETCO2 samples from kPa to mmHg, multiplying by 7.50062; samples already in mmHg
        /// come back as they are.
        /// </summary>
        public static IEnumerable<IDataSample> Etco2KpaToMmhg(this IEnumerable<IDataSample> samples)
        {
            foreach (var sample in samples.OfType<DataSampleEtco2>())
            {
                yield return sample.Units != Co2Units.Mmhg
                    ? new DataSampleEtco2(sample.Second, sample.Millisecond, sample.Value * 7.50062, sample.Valid, Co2Units.Mmhg, sample.BreathDetected)
                    : sample;
            }
        }

        /// <summary>
        /// Converts ETCO2 samples in mmHg to percent, multiplying by 0.13322; samples in other units
        /// come back as they are.
        /// </summary>
        public static IEnumerable<IDataSample> Etco2MmhgToPercent(this IEnumerable<IDataSample> samples)
        {
            foreach (var sample in samples.OfType<DataSampleEtco2>())
            {
                yield return sample.Units == Co2Units.Mmhg
                    ? new DataSampleEtco2(sample.Second, sample.Millisecond, sample.Value * MmhgToKpa, sample.Valid, Co2Units.Percent, sample.BreathDetected)
                    : sample;
            }
        }
    }
}
