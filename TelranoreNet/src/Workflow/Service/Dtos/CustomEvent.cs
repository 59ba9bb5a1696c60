/*
 * Case event with a name, an object id and a list of named fields, where each field holds a list
 * of string values, so one field can carry several values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CustomEvent : CaseEvent
    {
        public string Name { get; set; }
        public string ObjectId { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new event can be filled with Add without a null check.
        /// </summary>
        public List<CustomEventField> Fields { get; set; } = new List<CustomEventField>();
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CustomEventField
    {
        public string FieldName { get; set; }
        public List<CustomEventFieldValue> FieldValues { get; set; } = new List<CustomEventFieldValue>();
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CustomEventFieldValue
    {
        public string FieldValue { get; set; }
    }
}
