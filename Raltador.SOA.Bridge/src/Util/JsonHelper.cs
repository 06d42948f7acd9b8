/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, using the runtime type
 * of the object.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Raltador.SOA.Bridge.Util
{
    /// <summary>
    /// Json序列化
    /// </summary>
    public static class JsonHelper
    {
        public static string Serialize<T>(T obj)
        {
            // Uses the object's runtime type, so a derived instance serializes with its own
            // members. A null obj throws here.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, obj);
            string json = Encoding.UTF8.GetString(stream.ToArray());
            stream.Dispose(); return json;
        }

        public static T Deserialize<T>(string json)
        {
            // T needs a public parameterless constructor; this instance only supplies the type for
            // the serializer.
            T obj = System.Activator.CreateInstance<T>();
            MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(json));
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            obj = (T)serializer.ReadObject(stream);
            stream.Close();
            stream.Dispose();

            return obj;
        }
    }
}
