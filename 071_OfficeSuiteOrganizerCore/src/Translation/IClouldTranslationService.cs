/*
 * Contract for a remote translation backend: translate a batch of texts from a source language
 * into a target, list the supported languages for a language code, and report the batch limits the
 * backend accepts.
 */
using QuareFen.Translation;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Translation
{
    public interface IClouldTranslationService
    {
        Task<IReadOnlyList<string>> MakeTranslateRequest(string fromLanguage, string toLanguage, IReadOnlyList<string> textToTranslate, bool isHtml, CancellationToken cancellationToken);

        Task<IReadOnlyList<Language>> SupportedLanguages(string langCode, CancellationToken cancellationToken);

        int MaxCharacters { get; }

        int MaxArrayElements { get; }
    }
}
