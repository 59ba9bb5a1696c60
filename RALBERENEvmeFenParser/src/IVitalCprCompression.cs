namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for CPR compression events
    /// </summary>
    public interface IVitalCprCompression : IVital
    {
        /// <summary>
        /// The compression rate
        /// </summary>
        short Rate
        {
            // The compression rate as a short, with no unit given.
            get;
        }

        /// <summary>
        /// The compression depth
        /// </summary>
        float Depth
        {
            // A float with no unit given here.
            get;
        }
        /// <summary>
        /// The compression release velocity or decompression depth
        /// </summary>
        float ReleaseVelocity
        {
            // Holds either release velocity or decompression depth, so read it together with the
            // device type.
            get;
        }
        /// <summary>
        /// The type of compression, e.g. single or an average
        /// </summary>
        CompressionType CompressionType
        {
            // Tells whether this is one compression or an average.
            get;
        }
    }
}
