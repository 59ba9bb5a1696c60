/*
 * Question text and alias, sent to Textract as one query.
 */
namespace Telranor.eNet.PatientDataImport
{
    public class TextractQuery
    {
        public string Text { get; set; }
        public string Alias { get; set; }
    }
}
