/*
 * Records the AC and battery state together. ToString fills the EventPowerStatus format with the
 * AcStatus description as the first argument and the BatteryStatus description as the second, so
 * the format's placeholders must follow that order.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPowerStatus : Event, IEventPowerStatus
    {
        public EventPowerStatus(int index, int time, AcStatus acStatus, BatteryStatus batteryStatus) : base(index, time, EventType.PowerStatus)
        {
            AcStatus = acStatus;
            BatteryStatus = batteryStatus;
        }

        public AcStatus AcStatus { get; private set; }
        public BatteryStatus BatteryStatus { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPowerStatus, AcStatus.Description(), BatteryStatus.Description());
        }
    }
}
