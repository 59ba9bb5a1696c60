using Newtonsoft.Json;
using Domain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Reads the JSON body of a AnnotationEvent record; see JsonMapperBase.
    /// </summary>
    public class AnnotationEventJsonMapper : JsonMapperBase
    {
        [JsonIgnore]
        public AnnotationEvent AnnotationEventObj
        {
            get { return AnnotationEventXmlMapper.FromXml(ToXml(AnnotationEventXmlMapper.XNameAnnotationEvent), MediaRecord); }
        }
    }
}
