/*
 * Unlike its sibling events, this one takes its EventType from the caller and passes the alarm
 * value's Description() to the base as its text. ToString returns that text, or the type's
 * description when the text is blank.
 */
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    internal class EventNoBreathAlarm : Event
    {
        public EventNoBreathAlarm(int index, int time, EventType type, EnumNoBreathAlarm nba)
            : base(index, time, type, nba.Description())
        {
        }

        public override string ToString()
        {
            return string.IsNullOrWhiteSpace(Text) ? Type.Description() : Text;
        }
    }
}
