using System.Text.Json.Serialization;
using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

/// <summary>
/// The JSON form of the shared install configuration file. Named apart from the other parts' contexts: the source
/// generator drops every context when two share a class name.
/// </summary>
[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(InstallConfigurationData))]
internal partial class InstallerJsonSourceGenerationContext : JsonSerializerContext
{
}
