/*
 * Records named timing spans and laps into one static in-memory log, indenting each line by
 * nesting depth. It can echo each line through Debugger.Message and write the whole log to a
 * stream. Start creates or re-enters a named entry, LapEntry logs elapsed time without changing
 * state, and Stop either unwinds one re-entry or closes the entry; every overload funnels into a
 * three-argument form. All state is static and shared, and nothing happens unless PerformanceOn is
 * set.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Diagnostics;

namespace Domain
{
    public class Performance
    {
        public static Boolean PerformanceOn
        {
            get { return sPerformanceOn; }
            set { sPerformanceOn = value; }
        }

        public static IEnumerable<String> PerformanceLog
        {
            get { return (sPerformanceLog); }
        }


        public static void StartNow(String keyName)
        {
            Start(keyName, true);
        }

        public static void Start(String keyName)
        {
            Start(keyName, false);
        }

        public static void Start(String keyName, Boolean immediateDisplay)
        {
            if (!sPerformanceOn)
                return;

            // Starting a name that is already open only bumps KeywordNesting; StartTime is not
            // reset, so later laps and stops still measure from the first Start.
            if (sPerformanceEntries.ContainsKey(keyName))
            {
                sPerformanceEntries[keyName].KeywordNesting++;
            }
            else
            {
                // sNestingLevel starts at -1, so the first outer Start gets level 0 and no
                // indentation; a second, nested name gets level 1 and four spaces.
                sNestingLevel++;
                sPerformanceEntries.Add(keyName, new Performance(sNestingLevel));
            }

            String spaces = new String(' ', 4 * (sNestingLevel + sPerformanceEntries[keyName].KeywordNesting));
            String logItem = String.Format("{0}{1} Start {2} ({3}-{4})", spaces, sPerformanceEntries[keyName].StartTime.ToString("HH:mm:ss.fff"), keyName, sNestingLevel.ToString(), sPerformanceEntries[keyName].KeywordNesting);
            sPerformanceLog.Add(logItem);
            // Immediate display needs both the caller's flag and Debugger.DebugOn; the line is
            // logged either way.
            if (Debugger.DebugOn)
            {
                if (immediateDisplay)
                    Debugger.Message(logItem);
            }
        }

        public static void StopNow(String keyName)
        {
            Stop(keyName, true);
        }

        public static void Stop(String keyName)
        {
            Stop(keyName, false);
        }

        public static void Stop(String keyName, Boolean immediateDisplay)
        {
            if (!sPerformanceOn)
                return;

            // Stopping an unknown or already closed name does nothing.
            if (!sPerformanceEntries.ContainsKey(keyName))
                return;

            DateTime stop = DateTime.Now;

            // A re-entered name first unwinds its re-entries one Stop at a time, logging each one,
            // before the entry itself can close.
            if (sPerformanceEntries[keyName].KeywordNesting > 0)
            {
                String spaces = new String(' ', 4 * (sNestingLevel + sPerformanceEntries[keyName].KeywordNesting));
                String logItem = String.Format("{0}{1} Stop {2} ({3}-{4}) - {5} s", spaces, stop.ToString("HH:mm:ss.fff"), keyName, sNestingLevel.ToString(), sPerformanceEntries[keyName].KeywordNesting, (stop - sPerformanceEntries[keyName].StartTime).TotalSeconds);
                sPerformanceLog.Add(logItem);
                if (Debugger.DebugOn)
                {
                    if (immediateDisplay)
                        Debugger.Message(logItem);
                }
                sPerformanceEntries[keyName].KeywordNesting--;
            }
            else if (sNestingLevel <= sPerformanceEntries[keyName].NestingLevel)
            {
                // Closing requires that no name opened after this one is still open. Example:
                // Start A (level 0), then Start B (level 1); Stop A is ignored because 1 > 0. Stop
                // B then closes B, and a later Stop A closes A and returns the level to -1.
                String spaces = new String(' ', 4 * (sNestingLevel + sPerformanceEntries[keyName].KeywordNesting));
                String logItem = String.Format("{0}{1} Stop {2} ({3}-{4}) - {5} s", spaces, stop.ToString("HH:mm:ss.fff"), keyName, sNestingLevel.ToString(), sPerformanceEntries[keyName].KeywordNesting, (stop - sPerformanceEntries[keyName].StartTime).TotalSeconds);
                sPerformanceLog.Add(logItem);
                if (Debugger.DebugOn)
                {
                    if (immediateDisplay)
                        Debugger.Message(logItem);
                }
                sPerformanceEntries.Remove(keyName);
                sNestingLevel--;
            }
        }


        public static void LapEntryNow(String keyName)
        {
            LapEntry(keyName, true);
        }

        public static void LapEntry(String keyName)
        {
            LapEntry(keyName, false);
        }

        public static void LapEntry(String keyName, Boolean immediateDisplay)
        {
            LapEntry(keyName, "", immediateDisplay);
        }

        public static void LapEntry(String keyName, String lapName)
        {
            LapEntry(keyName, lapName, false);
        }

        public static void LapEntry(String keyName, String lapName, Boolean immediateDisplay)
        {
            if (!sPerformanceOn)
                return;

            if (!sPerformanceEntries.ContainsKey(keyName))
                return;

            DateTime lap = DateTime.Now;

            String spaces = new String(' ', 4 * (sNestingLevel + sPerformanceEntries[keyName].KeywordNesting));
            // A null or empty lap name adds no suffix; otherwise the name follows the key as " -
            // name".
            lapName = String.IsNullOrEmpty(lapName) ? "" : " - " + lapName;
            String logItem = String.Format("{0}{1} Lap  {2}{3} ({4}-{5}) - {6} s", spaces, lap.ToString("HH:mm:ss.fff"), keyName, lapName, sNestingLevel.ToString(), sPerformanceEntries[keyName].KeywordNesting, (lap - sPerformanceEntries[keyName].StartTime).TotalSeconds);
            sPerformanceLog.Add(logItem);

            if (Debugger.DebugOn)
            {
                if (immediateDisplay)
                    Debugger.Message(logItem);
            }
        }


        public static void WriteLog(StreamWriter logFile)
        {
            // Turning PerformanceOn off also hides lines already collected; the shown code never
            // clears the log.
            if (!sPerformanceOn)
                return;

            foreach (String line in sPerformanceLog)
            {
                logFile.WriteLine(line);
            }
        }


        private DateTime StartTime
        {
            get;
            set;
        }

        private int NestingLevel
        {
            get;
            set;
        }

        private int KeywordNesting
        {
            get;
            set;
        }

        /// <summary>
        /// One open timing entry: when it started, the global nesting level at its creation, and
        /// how many extra Starts it has taken.
        /// </summary>
        private Performance(int nestingLevel)
        {
            StartTime = System.DateTime.Now;
            KeywordNesting = 0;
            NestingLevel = nestingLevel;
        }

        private static Dictionary<String, Performance> sPerformanceEntries = new Dictionary<String, Performance>();
        private static List<String> sPerformanceLog = new List<String>();
        private static int sNestingLevel = -1;
        private static Boolean sPerformanceOn = false;

    }
}
