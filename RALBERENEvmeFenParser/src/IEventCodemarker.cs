namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for codemarkers
    /// </summary>
    public interface IEventCodemarker : IEvent
    {
        /// <summary>
        /// The description/text of the codemarker
        /// </summary>
        string Description
        {
            // Free text from the device, shown as it was recorded.
            get;
        }
    }
}
