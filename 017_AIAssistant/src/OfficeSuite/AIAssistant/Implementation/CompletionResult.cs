using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.AIAssistant.Implementation;

/// <summary>
/// One line of the AI service's streamed answer: an error, or the engine's next predictions.
/// </summary>
public class CompletionResult
{
    public string Error { get; set; }
    public string ErrorMessage { get; set; }
    public EngineResponse EngineResponse { get; set; }
}

public class EngineResponse
{
    /// <summary>
    /// Set on the line that ends the stream.
    /// </summary>
    public bool? Last { get; set; }
    public List<Prediction> Predictions { get; set; }
}

public class Prediction
{
    public string Content { get; set; }
}

/// <summary>
/// Named apart from the library's other JsonSourceGenerationContext classes, whose generated files
/// would otherwise share names; BrivoViaAiService reads it under that name through an alias.
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(CompletionResult))]
public partial class AIAssistantJsonContext : JsonSerializerContext
{
}
