namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for NIBP events
    /// </summary>
    public interface IVitalNibp : IVital, IVitalPressure
    {
        /// <summary>
        /// True if artifact was detected
        /// </summary>
        bool Artifact
        {
            // True means artifact was detected in the reading.
            get;
        }

        /// <summary>
        /// The hour of the reading
        /// </summary>
        short Hour
        {
            // The hour and minute of the reading.
            get;
        }

        /// <summary>
        /// The minute of the reading
        /// </summary>
        short Minute
        {
            get;
        }
    }
}
