namespace Telranor.eNet.PatientDataImport.TranscribeStreaming
{
    /// <summary>
    /// Represents a token returned by the transcription service.
    /// </summary>
    public class TranscriptItem
    {
        /// <summary>
        /// The textual content of the token.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The token type (e.g., "word" or "punctuation").
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Confidence value for the token as returned by the service.
        /// </summary>
        public double Confidence { get; set; }
    }
}
