/*
 * Declares a cloud translation service. It lists the supported Language entries for a language
 * code and translates a list of strings between two languages, optionally as HTML. It also exposes
 * character and element-count limits.
 */
using QuareFen.Translation;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Translation
{
    public interface IClouldTranslationService
    {
        Task<IReadOnlyList<Language>> SupportedLanguages(string langCode, CancellationToken cancellationToken);

        Task<IReadOnlyList<string>> MakeTranslateRequest(string fromLanguage, string toLanguage, IReadOnlyList<string> textToTranslate, bool isHtml, CancellationToken cancellationToken);

        int MaxCharacters { get; }

        int MaxArrayElements { get; }
    }
}
