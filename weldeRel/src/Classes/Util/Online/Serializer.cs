using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;

namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// Writes request bodies for the Online API, which takes JSON.
    /// </summary>
    public static class Serializer
    {
        public static string Serialize<T>(T o)
        {
            return JsonConvert.SerializeObject(o);
        }
    }

    /// <summary>
    /// Reads Online API responses: JSON, or XML when the response says so.
    /// </summary>
    public static class Deserializer
    {
        public static T Deserialize<T>(string content, string contentType)
        {
            if (contentType != null && contentType.ToLowerInvariant().Contains("xml"))
            {
                return DeserializeXml<T>(content);
            }
            return DeserializeJson<T>(content);
        }

        public static T DeserializeJson<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content);
        }

        public static T DeserializeXml<T>(string content)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
