// Written for this build (see CprSample.cs): a compression that a series filter finds.
using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    /// <summary>
    /// A plain holder of measured values. Its only behaviour is the explicit conversion below,
    /// which callers must write as a cast: (VitalCprCompression)compression.
    /// </summary>
    internal class Compression
    {
        public double ElapsedMilliseconds { get; set; }

        public double DepthInches { get; set; }

        public double Rate { get; set; }

        public double ReleaseVelocityInchesPerSecond { get; set; }

        public static explicit operator VitalCprCompression(Compression compression)
        {
            // Elapsed time is split by truncation into whole seconds and the millisecond
            // remainder: 12345.6 ms gives 12 s and 345 ms. Rate is truncated to short, the two
            // distances are narrowed to float, and the compression type is always Automatic.
            return new VitalCprCompression((int)(compression.ElapsedMilliseconds / 1000), (int)(compression.ElapsedMilliseconds % 1000), (float)compression.DepthInches, (short)compression.Rate, (float)compression.ReleaseVelocityInchesPerSecond, CompressionType.Automatic);
        }
    }
}
