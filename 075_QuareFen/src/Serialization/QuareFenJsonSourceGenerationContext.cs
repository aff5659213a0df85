using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuareFen.Serialization
{
    /// <summary>
    /// Source-generated JSON type information for the shared settings that ObjectSerializer reads
    /// and writes.
    /// </summary>
    [JsonSerializable(typeof(List<string>))]
    [JsonSerializable(typeof(IEnumerable<string>))]
    public partial class QuareFenJsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
