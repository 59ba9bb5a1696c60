/*
 * Records a power-on event whose PowerUpType defaults to ColdStart when the caller passes none.
 * ToString returns the fixed EventPowerOn text, the same for every power-up type.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPowerOn : Event, IEventPowerOn
    {
        public EventPowerOn(int index, int time, PowerUpType powerUpType = PowerUpType.ColdStart) : base(index, time, EventType.PowerOn)
        {
            PowerUpType = powerUpType;
        }

        public PowerUpType PowerUpType { get; private set; }

        public override string ToString()
        {
            return Resources.EventPowerOn;
        }
    }
}
