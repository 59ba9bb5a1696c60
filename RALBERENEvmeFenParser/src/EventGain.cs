using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// IEventGain 
    ///  Represents a Gain Event
    /// </summary>
    [ComVisible(false)]
    internal class EventGain : Event, IEventGain
    {
        /// <summary>
        /// Creates a gain event for the given gain setting.
        /// </summary>
        public EventGain(int second, int millisecond, GainSetting gainSetting)
            : base(second, millisecond, EventType.Gain)
        {
            Gain = gainSetting;
        }

        /// <summary>
        /// Gets the Gain Selection
        /// </summary>
        public GainSetting Gain { get; private set; }
        
        /// <summary>
        /// Uses the localized template with the description of the gain setting.
        /// </summary>
        public override string ToString()
        {
            return string.Format(RsManager.EventGain,
                                 EnumUtils.Description(Gain));
        }
    }
}
