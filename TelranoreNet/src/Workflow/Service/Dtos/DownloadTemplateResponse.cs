/*
 * Internal response whose template is read from the JSON property named caseTemplate rather than
 * template.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    class DownloadTemplateResponse
    {
        public Error Error { get; set; }

        [JsonProperty(PropertyName = "caseTemplate")]
        public Template Template { get; set; }
    }
}
