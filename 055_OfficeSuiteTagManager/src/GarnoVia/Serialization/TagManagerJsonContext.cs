namespace OfficeSuite.TagManager.GarnoVia.Serialization
{
    using global::System.Collections.Generic;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;

    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, PropertyNameCaseInsensitive = true, AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip, NumberHandling = JsonNumberHandling.AllowReadingFromString, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::OfficeSuite.TagManager.GarnoVia.Serialization.TagManagerConfigJson))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.Dictionary<string, string>))]
    internal partial class TagManagerJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
