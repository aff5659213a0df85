/*
 * Deserializes one language entry: its text direction, English name and native name, reading only
 * the three attributed JSON properties.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OfficeSuite.Translation;

[JsonObject(MemberSerialization.OptIn)]
class MicrosoftSupportedLanguage
{
    /// <summary>
    /// StringEnumConverter, together with the EnumMember values, reads and writes the direction as
    /// the lowercase strings "ltr" and "rtl".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LanguageDirection
    {
        [EnumMember(Value = "ltr")] LTR,
        [EnumMember(Value = "rtl")] RTL
    }
    
    [JsonProperty("dir")] public LanguageDirection LanguageTextDirection { get; set; }

    [JsonProperty("name")] public string LanguageNameInEnglish { get; set; }

    [JsonProperty("nativeName")] public string LanguageNativeName { get; set; }
}
