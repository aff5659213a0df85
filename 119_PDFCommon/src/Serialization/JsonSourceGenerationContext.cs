using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using PDFCommon.Settings;

namespace PDFCommon.Serialization;

[JsonSerializable(typeof(PdfExtraWinBackDisplaySettings))]
public partial class PdfJsonSourceGenerationContext : JsonSerializerContext
{
}
