/*
 * Records which paddle type is in use. The event is tagged as Paddle, and the type's Description()
 * is inserted into the EventPaddle resource format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPaddle : Event, IEventPaddle
    {
        public EventPaddle(int index, int time, PaddleType paddle) : base(index, time, EventType.Paddle)
        {
            Paddle = paddle;
        }

        public PaddleType Paddle { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPaddle, Paddle.Description());
        }
    }
}
