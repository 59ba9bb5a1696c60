using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using XmlDomain;

namespace Model
{
    /// <summary>
    /// A JSON disclosure log: its schema and TDR versions and its cases, each case a list of
    /// records. A record is an object with one property, named by its record type, whose value is
    /// the record body, e.g. { "NewCase": { ... } }.
    /// </summary>
    public class JsonLog
    {
        public int SchemaVersion { get; set; }

        public int TdrVersion { get; set; }

        public List<List<JObject>> Cases { get; set; }

        [JsonIgnore]
        public int CaseCount
        {
            get { return Cases == null ? 0 : Cases.Count; }
        }

        /// <summary>
        /// The records of a case, in the order of the file.
        /// </summary>
        public List<JObject> this[int caseIndex]
        {
            get { return Cases[caseIndex]; }
        }

        /// <summary>
        /// The case's NewCase record, or null when the case has none.
        /// </summary>
        public JObject GetNewCaseFor(int caseIndex)
        {
            return Cases[caseIndex].FirstOrDefault(record => record.First is JProperty &&
                ((JProperty)record.First).Name == NewCaseXmlMapper.XNameNewCase);
        }
    }
}
