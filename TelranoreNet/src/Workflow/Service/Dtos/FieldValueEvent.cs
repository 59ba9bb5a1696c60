/*
 * Case event carrying a field name and its values, with each value wrapped in its own object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class FieldValueEvent : CaseEvent
    {
        /// <summary>
        /// JsonIgnore keeps FieldName and FieldValues out of Json.NET serialization and
        /// deserialization of this type.
        /// </summary>
        [JsonIgnore] public string FieldName { get; set; }
        [JsonIgnore] public List<FieldValueEventFieldValue> FieldValues { get; set; } = new List<FieldValueEventFieldValue>();
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class FieldValueEventFieldValue
    {
        public string FieldValue { get; set; }
    }
}
