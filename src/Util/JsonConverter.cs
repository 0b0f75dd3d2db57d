/*
 * Converts between objects and UTF-8 JSON text with DataContractJsonSerializer over an in-memory
 * stream. The contract comes from the type parameter T. Serialization and parse errors are not
 * caught and reach the caller.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace TouchpointGpuInfo.Util
{
    class JsonConverter
    {
        public static string SerializeObject<T>(T obj)
        {
            string jsonString = string.Empty;
            MemoryStream ms = null;
            try
            {
                using (ms = new MemoryStream())
                {
                    // Uses the static type T, not obj's runtime type, so a derived instance needs
                    // a contract the serializer for T knows.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    serializer.WriteObject(ms, obj);
                    byte[] json = ms.ToArray();
                    // The serializer writes UTF-8, so the bytes are decoded with the same
                    // encoding.
                    jsonString = Encoding.UTF8.GetString(json, 0, json.Length);
                }
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
            return jsonString;
        }

        public static T DeserializeObject<T>(string input)
        {
            var output = default(T);
            MemoryStream ms = null;
            try
            {
                // A null input makes GetBytes throw ArgumentNullException before any parsing.
                using (ms = new MemoryStream(Encoding.UTF8.GetBytes(input)))
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                    // Malformed JSON makes ReadObject throw a serialization exception, which
                    // reaches the caller.
                    output = (T)ser.ReadObject(ms);
                }
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
            return output;
        }
    }
}
