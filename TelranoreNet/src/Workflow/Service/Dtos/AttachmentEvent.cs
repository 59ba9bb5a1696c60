/*
 * Case event describing a file attached through a control, written as camel-case JSON with the
 * file's id, type, name and folder path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AttachmentEvent : CaseEvent
    {
        public string ControlName { get; set; }
        public int FileId { get; set; }
        public string AttachmentType { get; set; }
        public string FileName { get; set; }
        public string FolderPath { get; set; }
    }
}
