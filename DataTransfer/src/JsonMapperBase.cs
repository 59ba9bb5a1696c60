using System.Collections.Generic;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataTransfer
{
    /// <summary>
    /// Base of the JSON record mappers. The JSON body of a record is the JSON form of its XML
    /// element ("@" names are attributes), so it is turned back into that element and read by the
    /// record's XML mapper. Errors found while reading are collected in MediaRecord.
    /// </summary>
    public abstract class JsonMapperBase
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Fields { get; set; } = new Dictionary<string, JToken>();

        [JsonIgnore]
        public MediaRecordDto MediaRecord { get; } = new MediaRecordDto();

        /// <summary>
        /// The body as the XML element with the given name.
        /// </summary>
        protected XElement ToXml(string xname)
        {
            JObject body = new JObject();
            foreach (KeyValuePair<string, JToken> field in Fields)
            {
                body.Add(field.Key, field.Value);
            }
            JObject record = new JObject(new JProperty(xname, body));
            return XElement.Parse(JsonConvert.DeserializeXmlNode(record.ToString()).OuterXml);
        }
    }
}
