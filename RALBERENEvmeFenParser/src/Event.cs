using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Base class for an event recorded at a point in time.</summary>
    [ComVisible(false)]
    public class Event : Data, IEvent
    {
        /// <summary>
        /// Text is optional. When it is null, ToString falls back to the description of the event
        /// type.
        /// </summary>
        public Event(int second, int millisecond, EventType type, string text = null)
            : base(second, millisecond)
        {
            Type = type;
            Text = text;
        }

        /// <summary>Gets the event type.</summary>
        public EventType Type { get; private set; }

        /// <summary>Gets the optional event text.</summary>
        public string Text { get; private set; }

        public override string ToString()
        {
            return Text ?? EnumUtils.Description(Type);
        }
    }
}
