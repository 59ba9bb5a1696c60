using Newtonsoft.Json;
using Domain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Reads the JSON body of a TraceConfiguration record; see JsonMapperBase.
    /// </summary>
    public class TraceConfigurationJsonMapper : JsonMapperBase
    {
        [JsonIgnore]
        public TraceConfiguration TraceConfigurationObj
        {
            get { return TraceConfigurationXmlMapper.FromXml(ToXml(TraceConfigurationXmlMapper.XNameTraceConfiguration), MediaRecord); }
        }
    }
}
