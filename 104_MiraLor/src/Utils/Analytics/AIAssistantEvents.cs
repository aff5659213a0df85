/*
 * Analytics event names for the AI assistant, where each paraphrase or grammar-fix action is
 * paired with a result event, followed by the parameter keys that go with them.
 */
namespace MiraLor.Utils.Analytics;

public static class AIAssistantEvents
{
    public const string ai_assistant_open = "ai_assistant_open";
    public const string ai_assistant_paraphrase = "ai_assistant_paraphrase";
    public const string ai_assistant_paraphrase_result = "ai_assistant_paraphrase_result";
    public const string ai_assistant_fix_grammar = "ai_assistant_fix_grammar";
    public const string ai_assistant_fix_grammar_result = "ai_assistant_fix_grammar_result";
}

/// <summary>
/// Parameter key strings, shaped for the Dictionary&lt;string, object&gt; that
/// IAnalyticsTracker.TrackEvent accepts.
/// </summary>
public static class AIAssistantParams
{
    public const string language = "language";
    public const string word_count = "word_count";
    public const string token_count = "token_count";
    public const string success = "success";
    public const string error_message = "error_message";
}
