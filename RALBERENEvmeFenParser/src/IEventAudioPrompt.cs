namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for ad-hoc audio prompts
    /// </summary>
    public interface IEventAudioPrompt : IEvent
    {
        /// <summary>
        /// The type/topic of the audio prompt
        /// </summary>
        AudioPrompt Prompt
        {
            get;
        }
    }
}
