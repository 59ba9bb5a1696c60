/*
 * Routes diagnostic text to subscribers of a static event, prefixing the local time as
 * HH:mm:ss.fff. Messages are dropped when DebugOn is false or nobody subscribes.
 */
using System;

namespace Domain
{
    public class Debugger
    {
        public delegate void MessageDelegate(String msg);

        public static event MessageDelegate MessageEvent;


        public static Boolean DebugOn
        {
            get;
            set;
        }


        public static void Message(String msg)
        {
            if (DebugOn)
            {
                if (MessageEvent != null)
                    MessageEvent(String.Format("{0} - {1}", DateTime.Now.ToString("HH:mm:ss.fff"), msg));
            }
        }

    }
}
