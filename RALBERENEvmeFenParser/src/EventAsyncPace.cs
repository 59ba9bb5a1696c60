/*
 * Event that records async pacing being switched on or off, always typed AsyncPace. It is rendered
 * through a resource format with the localized Enabled or Disabled word.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Enabling or Disabling of Async Pacing</summary>
    [ComVisible(false)]
    internal class EventAsyncPace : Event, IEventAsyncPace
    {
        public EventAsyncPace(int second, int millisecond, bool enabled)
            : base(second, millisecond, EventType.AsyncPace)
        {
            Enabled = enabled;
        }

        /// <summary>Gets whether or not Async Pacing is enabled.</summary>
        public bool Enabled { get; private set; }
        
        public override string ToString()
        {
            // The flag picks one of the two resource words rather than printing a raw boolean.
            return string.Format(RsManager.EventAsyncPace, Enabled ? RsManager.Enabled : RsManager.Disabled);
        }
    }
}
