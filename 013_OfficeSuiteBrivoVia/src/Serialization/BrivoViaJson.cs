using System.Collections.Generic;
using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.Translation;

namespace OfficeSuite.BrivoVia.Serialization
{
    /// <summary>
    /// The JSON types of the applications service's calls, their properties named in camel case.
    /// </summary>
    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
    [JsonSerializable(typeof(DocumentTranslationRequest))]
    [JsonSerializable(typeof(DocumentTranslationResponse))]
    [JsonSerializable(typeof(TextTranslationRequest))]
    [JsonSerializable(typeof(TextTranslationResponse))]
    [JsonSerializable(typeof(IDictionary<string, string>))]
    [JsonSerializable(typeof(IDictionary<string, int>))]
    [JsonSerializable(typeof(ApplicationsServerError))]
    public partial class BrivoViaJson : JsonSerializerContext
    {
        public static BrivoViaJson Context => Default;
    }
}
