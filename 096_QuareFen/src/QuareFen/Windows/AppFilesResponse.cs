using System.Text.Json.Serialization;

namespace QuareFen.Windows;

/// <summary>
/// The files that the update publisher lists for one app version: the App Installer file and the MSIX packages.
/// </summary>
public class AppFilesResponse
{
    [JsonPropertyName("appinstaller")]
    public string Appinstaller { get; set; }

    [JsonPropertyName("msix")]
    public List<string> Msix { get; set; } = [];
}

[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
[JsonSerializable(typeof(AppFilesResponse))]
public partial class AppFilesJsonContext : JsonSerializerContext;
