using Newtonsoft.Json;

namespace Prinerio.Storefront.Connector.Common
{
    /// <summary>Serializes the staged documents, and reads back what it wrote, with Json.NET.</summary>
    public class JsonNetSerializer : ISerializer
    {
        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
