using System.Text.Json.Serialization;

// ReSharper disable once CheckNamespace
namespace QuareFen.Windows.Serialization;

[JsonSerializable(typeof(ApplicationRestartRegisterInfo))]
public partial class WindowsJsonSourceGenerationContext : JsonSerializerContext;
