// Replacement for LitJson's JsonMapper (not served by any registry): the public fields of the data classes,
// enums as numbers, lists and arrays, handing on to System.Text.Json.
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        /// <summary>
        /// A null object throws here; LitJson writes "null".
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);

        // a list in the JSON replaces the one that the constructor made
        public static T ToObject<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
