using System;
using System.Collections.Generic;

namespace Telranor.eNet.PatientDataImport.TranscribeStreaming
{
    /// <summary>
    /// Event payload for one transcript result. Transcript and Items hold only this result, while
    /// FullTranscript and FullItems hold the accumulated final results. IsPartial marks interim
    /// text that is not final.
    /// </summary>
    public class TranscriptEventArgs : EventArgs
    {
        /// <summary>
        /// The text of the transcript, without punctuation.
        /// </summary>
        public string Transcript { get; }

        /// <summary>
        /// False for final results and true for partial results.  
        /// </summary>
        public bool IsPartial { get; }

        /// <summary>
        /// A concatenated list of all the prior final results.  
        /// </summary>
        public string FullTranscript { get; }
        
        /// <summary>
        /// Items and their confidence scores.  
        /// </summary>
        public List<TranscriptItem> Items { get; }
        
        /// <summary>
        /// All items. Items and their confidence scores.  
        /// </summary>
        public List<TranscriptItem> FullItems { get; }

        /// <summary>
        /// A new transcript event containing the payload from a
        /// transcript event.
        /// </summary>
        /// <param name="transcript">The full text of the results.</param>
        /// <param name="isPartial">True if the results are partial, false
        /// otherwise.</param>
        /// <param name="fullTranscript">The full text of all the final results.</param>
        /// <param name="items">A list of items detected in the transcript.</param>
        /// <param name="fullItems">A list of all items detected in the transcript.</param>
        public TranscriptEventArgs(string transcript, bool isPartial, string fullTranscript,
            List<TranscriptItem> items, List<TranscriptItem> fullItems)
        {
            Transcript = transcript;
            IsPartial = isPartial;
            FullTranscript = fullTranscript;
            // Null item lists become empty lists, so handlers can enumerate Items and FullItems
            // without checks. The transcript strings get no such default and may be null.
            Items = items ?? new List<TranscriptItem>();
            FullItems = fullItems ?? new List<TranscriptItem>();
        }
    }
}
