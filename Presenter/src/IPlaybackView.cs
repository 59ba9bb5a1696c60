/*
 * Declares the playback window, which is handed a case id, audio playback, and continuous waveform
 * and trend records in SortedDictionary maps ordered by ascending uint key.
 */
using System;
using System.Collections.Generic;
using Domain;
using DataTransfer;

namespace Presenter
{
    /// <summary>
    /// Defines the playback view
    /// ADVANCED Defibrillator Module EVENT/Episode Playback
    /// </summary>
    public interface IPlaybackView
    {
        Boolean IsPlaybackVisible { get; }
        /// <summary>
        /// This is write-only, so the trace count can be set here but not read back.
        /// </summary>
        int TraceCount { set; }
        void Display(String caseUid, AudioPlayback audioPlayback, 
            SortedDictionary<uint,ContinuousWaveformDto> waveRecords, 
            SortedDictionary<uint,TrendEventDto> trendRecords);
        void GetFocus();
        void Shutdown();
    }
}
