/*
 * Records an Xmit event holding an XmitMethod and a number string, both fixed at construction.
 * ToString passes the method description first and the number second, and a null number is
 * formatted as empty text.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventXmit : Event, IEventXmit
    {
        public EventXmit(int index, int time, XmitMethod method, string number) : base(index, time, EventType.Xmit)
        {
            Method = method;
            Number = number;
        }

        public XmitMethod Method { get; private set; }
        public string Number { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventXmit, Method.Description(), Number);
        }
    }
}
