using Newtonsoft.Json;
using Domain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Reads the JSON body of a PatientData record; see JsonMapperBase.
    /// </summary>
    public class PatientDataJsonMapper : JsonMapperBase
    {
        [JsonIgnore]
        public PatientData PatientDataObj
        {
            get { return PatientDataXmlMapper.FromXml(ToXml(PatientDataXmlMapper.XNamePatientData), MediaRecord); }
        }
    }
}
