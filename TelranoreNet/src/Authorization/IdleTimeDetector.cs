/*
 * Reads the Windows last-input tick through user32 and turns it into an idle span and the moment
 * of last input.
 */
using System;
using System.Runtime.InteropServices ;

namespace Telranor.eNet.Authorization
{
    public static class IdleTimeDetector
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 cbSize ;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public static IdleTimeInfo GetIdleTimeInfo()
        {
            int systemUptime = Environment.TickCount;
            int lastInputTick = 0;
            LASTINPUTINFO lastInputInfo = new LASTINPUTINFO();
            // The Win32 call requires cbSize to hold the struct size before it is made.
            lastInputInfo.cbSize = (uint)Marshal.SizeOf(lastInputInfo);
            lastInputInfo.dwTime = 0;

            if (GetLastInputInfo(ref lastInputInfo))
            {
                int lastInputTime = (int)lastInputInfo.dwTime;
                // Both ticks count milliseconds since boot, so the difference is the idle span:
                // uptime 100000 and last input at 95000 give 5000 ms idle, and LastInputTime five
                // seconds before now. If the call fails the idle span stays 0.
                lastInputTick = systemUptime - lastInputTime;
            }

            return new IdleTimeInfo
                   {
                       LastInputTime = DateTime.Now.AddMilliseconds(-1 * lastInputTick),
                       IdleTime = new TimeSpan(0, 0, 0, 0, lastInputTick),
                       SystemUptimeMilliseconds = systemUptime,
                   };
        }
    }

    public class IdleTimeInfo
    {
        public DateTime LastInputTime { get; internal set; }
        public TimeSpan IdleTime { get; internal set; }
        public int SystemUptimeMilliseconds { get; internal set; }
    }
}
