/*
 * Pairs a form field name with the value to write into it.
 */
namespace Telranor.eNet.PatientDataImport
{
    public class FieldMapping
    {
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
    }
}
