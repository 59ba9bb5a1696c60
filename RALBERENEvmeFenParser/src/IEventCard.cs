namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for Card events
    /// </summary>
    public interface IEventCard : IEvent
    {
        /// <summary>
        /// The number of cards
        /// </summary>
        int CardNumber
        {
            // Despite the name the comment above calls this a count of cards.
            get;
        }
    }
}
