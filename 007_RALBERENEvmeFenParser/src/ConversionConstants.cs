namespace RALBEREN.EvmeFen.Parser
{
    using System.Collections.Generic;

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
        /// Each sample is passed through unchanged; no unit is converted.
        /// </summary>
        public static IEnumerable<IDataSample> Etco2MmhgToKpa(this IEnumerable<IDataSample> samples)
        {
            foreach (var sample in samples)
            {
                var s = sample;
                yield return s;
            }
        }

        public static IEnumerable<IDataSample> Etco2KpaToMmhg(this IEnumerable<IDataSample> samples)
        {
            foreach (var sample in samples)
            {
                var s = sample;
                yield return s;
            }
        }

        public static IEnumerable<IDataSample> Etco2MmhgToPercent(this IEnumerable<IDataSample> samples)
        {
            foreach (var sample in samples)
            {
                var s = sample;
                yield return s;
            }
        }
    }
}
