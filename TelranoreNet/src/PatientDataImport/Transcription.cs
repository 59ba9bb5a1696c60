/*
 * Holds transcribed text for the Transcription property of ExtractedData.
 */
namespace Telranor.eNet.PatientDataImport
{
    public class Transcription
    {
        public string Text { get; set; }
    }
}
