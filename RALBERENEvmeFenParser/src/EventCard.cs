/*
 * Event recording a change of the selected card, always typed Card. It shows the card number
 * through the EventCard resource format.
 */
using System.Runtime.InteropServices;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a change in the selected card.</summary>
    [ComVisible(false)]
    internal class EventCard : Event, IEventCard
    {
        public EventCard(int second, int millisecond, int cardNumber)
            : base(second, millisecond, EventType.Card)
        {
            CardNumber = cardNumber;
        }

        /// <summary>
        /// Gets the card number.
        /// </summary>
        public int CardNumber { get; private set; }
        
        public override string ToString()
        {
            // The integer card number is formatted into the resource string as is, with no range
            // check.
            return string.Format(RsManager.EventCard, CardNumber);
        }
    }
}
