using Newtonsoft.Json;
using Domain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Reads the JSON body of an AED record; see JsonMapperBase.
    /// </summary>
    public class AedJsonMapper : JsonMapperBase
    {
        [JsonIgnore]
        public AED AedObj
        {
            get { return AEDXmlMapper.FromXml(ToXml(AEDXmlMapper.XNameAED), MediaRecord); }
        }
    }
}
