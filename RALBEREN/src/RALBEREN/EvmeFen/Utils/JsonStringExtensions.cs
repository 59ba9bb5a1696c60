// Written for this build: GetSubObject, which PatientDemographicClient calls on a JSON reply, was
// missing (it stands in the Utils namespace that the caller names).
using Newtonsoft.Json.Linq;

namespace RALBEREN.EvmeFen.Utils
{
    internal static class JsonStringExtensions
    {
        /// <summary>
        /// The JSON text of the named property of a JSON object, or null when it has none.
        /// </summary>
        public static string GetSubObject(this string json, string name)
        {
            JToken token = JObject.Parse(json)[name];
            return token == null ? null : token.ToString();
        }
    }
}
