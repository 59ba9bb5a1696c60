/*
 * Event recording a transition of the defibrillator to a new state, always typed DefibState. Its
 * text is the EventDefibState resource format filled with the state description.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a defibrillator transition between defibrillator states.</summary>
    [ComVisible(false)]
    internal class EventDefibState : Event, IEventDefibState
    {
        public EventDefibState(int second, int millisecond, DefibState state)
            : base(second, millisecond, EventType.DefibState)
        {
            State = state;
        }

        /// <summary>Gets the stated being transitioned to.</summary>
        public DefibState State { get; private set; }
        
        public override string ToString()
        {
            // The target state's enum description is the only argument inserted into the format.
            return string.Format(RsManager.EventDefibState, EnumUtils.Description(State));
        }
    }
}
