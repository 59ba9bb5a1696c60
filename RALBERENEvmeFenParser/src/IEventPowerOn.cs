namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for power on events
    /// </summary>
    public interface IEventPowerOn : IEvent
    {
        /// <summary>
        /// Indicates the way the power on occured - button vs. automatic
        /// </summary>
        PowerUpType PowerUpType
        {
            // Tells whether the unit was turned on by the button or automatically.
            get;

        }
    }
}
