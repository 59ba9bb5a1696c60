
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Generic interface for event data types
    /// </summary>
    public interface IEvent : IData
    {
        /// <summary>
        /// The type of event (e.g. SyncMode)
        /// </summary>
        EventType Type
        {
            // Type is what tells a reader which event interface to cast to.
            get;
        }
    }
}
