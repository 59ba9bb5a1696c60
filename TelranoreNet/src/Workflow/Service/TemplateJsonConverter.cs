/*
 * Reads a Template from JSON given either wrapped as {"caseTemplate": {...}} or bare, and always
 * stores the wrapped, compact JSON text in Template.Json; writing is not supported.
 */
using System;
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Service
{
    public class TemplateJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Template);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            Template template;
            // Only the first property is checked; when it is "caseTemplate" the inner object is
            // deserialized and the input is kept as is.
            if (jObject.First.Path == "caseTemplate")
            {
                template = jObject["caseTemplate"].ToObject<Template>();
                template.Json = jObject.ToString(Formatting.None);
            }
            else
            {
                template = jObject.ToObject<Template>();
                // A bare object is wrapped under "caseTemplate" so Json has the same shape in both
                // branches.
                template.Json = new JObject(new JProperty("caseTemplate", jObject)).ToString(Formatting.None);
            }

            return template;
        }
    }
}
