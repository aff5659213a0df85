using System.Collections.Generic;
using System.Text.Json.Serialization;
using MiraLor.ModulesAdapters.Core.Definitions;
using MiraLor.Settings;

namespace WordApp.Serialization
{
    /// <summary>
    /// The word processor's settings objects as JSON. Named apart from the other parts' contexts: the source generator
    /// drops every context when two share a class name.
    /// </summary>
    [JsonSerializable(typeof(List<ICaptionSettings>))]
    [JsonSerializable(typeof(DialogProofOptionsSettings2))]
    public partial class DocumentsJsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
