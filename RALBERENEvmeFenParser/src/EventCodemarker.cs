/*
 * Event carrying a code marker's description text, always typed CodeMarker. It renders that
 * description inside the EventCodemarker resource format.
 */
using System.Runtime.InteropServices;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a user defined code marker event.</summary>
    [ComVisible(false)]
    internal class EventCodemarker : Event, IEventCodemarker
    {
        public EventCodemarker(int second, int millisecond, string description)
            : base(second, millisecond, EventType.CodeMarker)
        {
            Description = description;
        }

        /// <summary>
        /// Gets the Codemarker description text.
        /// </summary>
        public string Description { get; private set; }
        
        public override string ToString()
        {
            // A null description is formatted into the resource string as an empty value rather
            // than replaced.
            return string.Format(RsManager.EventCodemarker, Description);
        }
    }
}
