/*
 * Sets the contract for an AI text service: it lists the supported styles and languages, returns
 * paraphrased or grammar-fixed text as an async sequence of strings that can be cancelled, and
 * counts tokens.
 */
using Newtonsoft.Json.Linq;
using SharpToken;
using System.Collections.Generic;
using System.Threading;

namespace OfficeSuite.AIAssistant;

public interface IAiService
{
    List<ParaphraseMode> SupportedTemplates { get; }
    List<Language> SupportedLanguages { get; }
    IAsyncEnumerable<string> ParaphraseAsync(string text, ParaphraseMode mode, string languageCode, CancellationToken cancellationToken);
    int CountTokens(string text);
    IAsyncEnumerable<string> FixGrammarAsync(string text, string languageCode, CancellationToken cancellationToken);
}
