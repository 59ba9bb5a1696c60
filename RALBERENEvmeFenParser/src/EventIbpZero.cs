/*
 * Stores an IBP zeroing result for one channel and renders it through the EventIbpZero resource
 * format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventIbpZero : Event, IEventIbpZero
    {
        public EventIbpZero(int index, int time, ZeroStatus zeroStatus, short channel) : base(index, time, EventType.IbpZero)
        {
            Status = zeroStatus;
            Channel = channel;
        }

        public ZeroStatus Status { get; private set; }
        public short Channel { get; private set; }

        public override string ToString()
        {
            // The channel fills the first argument and the ZeroStatus Description() text fills the
            // second, so the format's placeholders must follow that order.
            return string.Format(Resources.EventIbpZero, Channel, Status.Description());
        }
    }
}
