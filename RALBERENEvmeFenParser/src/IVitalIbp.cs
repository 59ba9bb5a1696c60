namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for IBP events
    /// </summary>
    public interface IVitalIbp : IVital, IVitalPressure
    {
        /// <summary>
        /// The IBP channel - IBP1, IBP2 or IBP3
        /// </summary>
        short Channel
        {
            // Channel number, IBP1 to IBP3.
            get;
        }

        /// <summary>
        /// True if the IBP is zeroed
        /// </summary>
        bool Zeroed
        {
            // Readings may not be reliable unless this is true.
            get;
        }

        /// <summary>
        /// The site label for this channel.
        /// </summary>
        IbpLabel Label
        {
            get;
        }

        /// <summary>
        /// How the values are laid out for display.
        /// </summary>
        IbpDisplayFormat DisplayFormat
        {
            get;
        }
    }
}
