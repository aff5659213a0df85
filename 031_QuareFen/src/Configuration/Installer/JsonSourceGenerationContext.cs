using System.Text.Json.Serialization;
using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

/// <summary>
/// The JSON form of the shared install configuration file.
/// </summary>
[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(InstallConfigurationData))]
internal partial class JsonSourceGenerationContext : JsonSerializerContext
{
}
