/*
 * Pairs a playback start time in milliseconds with an input and an output audio file name.
 */
using System;

namespace Domain
{
    public class AudioPlayback
    {
        public UInt64 ElapsedTimeStartMs { get; set; }
        public UInt64 AudioLeadTimeMs { get; set;}
        public String AudioInputFile { get; set;}
        public String AudioPlaybackFile { get; set; }

        public AudioPlayback(ulong elapsedTime, string audioInputFile, string audioPlaybackFile)
        {
            // AudioLeadTimeMs is not set here, so it stays 0 until assigned.
            this.ElapsedTimeStartMs = elapsedTime;
            this.AudioInputFile = audioInputFile;
            this.AudioPlaybackFile = audioPlaybackFile;
        }
    }
}
