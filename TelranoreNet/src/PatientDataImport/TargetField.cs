/*
 * Holds a field name and a list of allowed values.
 */
using System.Collections.Generic;

namespace Telranor.eNet.PatientDataImport
{
    public class TargetField
    {
        public string Name { get; set; }
        public List<string> AllowedValues { get; set; }
    }
}
