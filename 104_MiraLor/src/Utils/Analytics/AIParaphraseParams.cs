/*
 * Analytics parameter names for paraphrasing. Each constant equals its own identifier through
 * nameof, so word_count is "word_count".
 */
namespace MiraLor.Utils.Analytics;

public static class AIParaphraseParams
{
    public const string language = nameof(language);

    public const string word_count = nameof(word_count);

    public const string token_count = nameof(token_count);

    public const string success = nameof(success);

    public const string error_message = nameof(error_message);
}
