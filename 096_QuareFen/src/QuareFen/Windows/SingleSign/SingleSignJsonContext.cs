namespace QuareFen.Windows.SingleSign;

using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Data;

/// <summary>
/// Source-generated JSON metadata for <see cref="SingleSignInfo"/>, read case-insensitively and
/// written indented.
/// </summary>
[JsonSerializable(typeof(SingleSignInfo))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, WriteIndented = true)]
internal sealed partial class SingleSignJsonContext : JsonSerializerContext;
