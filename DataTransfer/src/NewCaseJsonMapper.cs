using Newtonsoft.Json;
using Domain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Reads the JSON body of a NewCase record; see JsonMapperBase.
    /// </summary>
    public class NewCaseJsonMapper : JsonMapperBase
    {
        [JsonIgnore]
        public NewCase NewCaseObj
        {
            get { return NewCaseXmlMapper.FromXml(ToXml(NewCaseXmlMapper.XNameNewCase), MediaRecord); }
        }
    }
}
