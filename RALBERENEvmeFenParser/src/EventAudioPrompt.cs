using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a audio prompted played to the provider when a specific events occurred.</summary>
    internal class EventAudioPrompt : Event, IEventAudioPrompt
    {
        /// <summary>
        /// Records an audio prompt played by the device. The event type is always AudioPrompt.
        /// </summary>
        public EventAudioPrompt(int second, int millisecond, AudioPrompt prompt)
            : base(second, millisecond, EventType.AudioPrompt)
        {
            Prompt = prompt;
        }

        /// <summary>Gets the Audio Generation Manager (AGM) prompt type.</summary>
        public AudioPrompt Prompt { get; private set; }
        
        public override string ToString()
        {
            return string.Format(RsManager.EventAudioPrompt, EnumUtils.Description(Prompt));
        }
    }
}
