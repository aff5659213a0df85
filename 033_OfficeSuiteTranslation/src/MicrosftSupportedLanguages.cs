/*
 * Deserializes the JSON "translation" object into a dictionary of language entries keyed by that
 * object's property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OfficeSuite.Translation;

[JsonObject(MemberSerialization.OptIn)]
class MicrosftSupportedLanguages
{
    [JsonProperty("translation")] public Dictionary<string, MicrosoftSupportedLanguage> LangTwoLetterCodeToLangInfoMap { get; set; }
}
