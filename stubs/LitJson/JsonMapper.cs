// Stand-in for LitJson (not served by NuGet here): JsonMapper hands on to System.Text.Json; empty text gives null.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
    public class JsonMapper
    {
        // Public fields too, as LitJson maps them; quotes in nested JSON strings come out as \" (as LitJson writes them).
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, options);
        }

        public static T ToObject<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default(T);
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
