// Stand-in for the RestSharp.Serializers.NewtonsoftJson package (not served for the RestSharp version
// the code uses): a RestSharp serializer that reads and writes JSON with Newtonsoft.Json.
using Newtonsoft.Json;

namespace RestSharp.Serializers.NewtonsoftJson
{
    public class JsonNetSerializer : IRestSerializer, ISerializer, IDeserializer
    {
        private readonly JsonSerializerSettings _settings;

        public JsonNetSerializer(JsonSerializerSettings settings = null)
        {
            _settings = settings ?? new JsonSerializerSettings();
        }

        public ContentType ContentType { get; set; } = ContentType.Json;

        public string Serialize(object obj) => obj == null ? null : JsonConvert.SerializeObject(obj, _settings);

        public string Serialize(Parameter bodyParameter) => Serialize(bodyParameter.Value);

        public T Deserialize<T>(RestResponse response) =>
            string.IsNullOrEmpty(response.Content) ? default : JsonConvert.DeserializeObject<T>(response.Content, _settings);

        public ISerializer Serializer => this;

        public IDeserializer Deserializer => this;

        public string[] AcceptedContentTypes => ContentType.JsonAccept;

        public SupportsContentType SupportsContentType => contentType => contentType.Value.Contains("json", StringComparison.OrdinalIgnoreCase);

        public DataFormat DataFormat => DataFormat.Json;
    }

    public static class RestClientExtensions
    {
        public static SerializerConfig UseNewtonsoftJson(this SerializerConfig config, JsonSerializerSettings settings = null) =>
            config.UseSerializer(() => new JsonNetSerializer(settings));
    }
}
