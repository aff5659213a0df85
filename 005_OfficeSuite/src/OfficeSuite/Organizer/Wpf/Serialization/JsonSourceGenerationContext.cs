namespace OfficeSuite.Organizer.Wpf.Serialization
{
    using global::System.Collections.Generic;
    using global::System.Text.Json.Serialization;
    using OfficeSuite.Organizer.Wpf.Core;

    [JsonSerializable(typeof(List<IGridViewColumnDefinition>), GenerationMode = JsonSourceGenerationMode.Default)]
    [JsonSerializable(typeof(List<GridViewColumnDefinition>), GenerationMode = JsonSourceGenerationMode.Default)]
    public partial class OrganizerJsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
