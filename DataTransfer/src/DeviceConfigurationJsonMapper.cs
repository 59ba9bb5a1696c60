using Newtonsoft.Json;
using Domain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Reads the JSON body of a DeviceConfiguration record; see JsonMapperBase.
    /// </summary>
    public class DeviceConfigurationJsonMapper : JsonMapperBase
    {
        [JsonIgnore]
        public DeviceConfiguration DeviceConfigurationObj
        {
            get { return DeviceConfigurationXmlMapper.FromXml(ToXml(DeviceConfigurationXmlMapper.XNameDeviceConfiguration), MediaRecord); }
        }
    }
}
