// Stand-in for the RestSharp.Serializers.NewtonsoftJson package: the only served version (108.0.3)
// does not fit RestSharp 114. It gives RestSharp's serializer configuration a JSON serializer
// that hands on to Newtonsoft.Json with the caller's settings.
using System;
using System.Linq;
using Newtonsoft.Json;

namespace RestSharp.Serializers.NewtonsoftJson
{
    public class JsonNetSerializer : IRestSerializer, ISerializer, IDeserializer
    {
        private static readonly string[] JsonContentTypes =
        {
            "application/json", "text/json", "text/x-json", "text/javascript", "application/vnd.api+json"
        };

        private readonly JsonSerializerSettings _settings;

        public JsonNetSerializer(JsonSerializerSettings settings)
        {
            _settings = settings ?? new JsonSerializerSettings();
        }

        public string Serialize(object obj) => obj == null ? null : JsonConvert.SerializeObject(obj, _settings);

        public string Serialize(Parameter bodyParameter) => Serialize(bodyParameter.Value);

        public T Deserialize<T>(RestResponse response) =>
            response.Content == null ? default : JsonConvert.DeserializeObject<T>(response.Content, _settings);

        public ContentType ContentType { get; set; } = ContentType.Json;

        public ISerializer Serializer => this;

        public IDeserializer Deserializer => this;

        public DataFormat DataFormat => DataFormat.Json;

        public string[] AcceptedContentTypes => JsonContentTypes;

        public SupportsContentType SupportsContentType =>
            contentType => JsonContentTypes.Contains(contentType.Value, StringComparer.OrdinalIgnoreCase) || contentType.Value.EndsWith("+json", StringComparison.OrdinalIgnoreCase);
    }

    public static class RestClientExtensions
    {
        public static SerializerConfig UseNewtonsoftJson(this SerializerConfig config, JsonSerializerSettings settings) =>
            config.UseSerializer(() => new JsonNetSerializer(settings));
    }
}
