using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace QuareFen.Serialization
{
    /// <summary>
    /// Reads and writes JSON through the source-generated type information that each caller's context supplies.
    /// </summary>
    public static class ObjectSerializer
    {
        public static T DeserializeFromJson<T>(this string json, JsonTypeInfo<T> jsonTypeInfo)
        {
            return JsonSerializer.Deserialize(json, jsonTypeInfo);
        }

        public static string SerializeToJson<T>(this T value, JsonTypeInfo<T> jsonTypeInfo)
        {
            return JsonSerializer.Serialize(value, jsonTypeInfo);
        }

        /// <summary>
        /// For a value whose type no context lists: its JSON through the serializer's own reading of the type.
        /// </summary>
        public static string SerializeToJson<T>(this T value)
        {
            return JsonSerializer.Serialize(value);
        }

        /// <summary>
        /// A list of strings that SerializeToJson wrote.
        /// </summary>
        public static IEnumerable<string> DeserializeFromStringEnumerable(string json)
        {
            return JsonSerializer.Deserialize<List<string>>(json);
        }
    }
}
