using System.Text.Json.Serialization;
using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

/// <summary>
/// The JSON form of install configuration data handed in by the installer, read whatever the case of
/// its property names.
/// </summary>
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
[JsonSerializable(typeof(InstallConfigurationData))]
internal partial class CaseInsensitiveJsonSourceGenerationContext : JsonSerializerContext
{
}
