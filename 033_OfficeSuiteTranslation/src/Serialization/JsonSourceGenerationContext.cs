using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.Translation.Serialization;

[JsonSerializable(typeof(List<Language>))]
public partial class TranslationJsonSourceGenerationContext : JsonSerializerContext
{
}
