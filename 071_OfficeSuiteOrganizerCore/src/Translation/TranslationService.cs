using OfficeSuite.Organizer.Common.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Translation
{
    /// <summary>
    /// Translates through the cloud translation service: plain texts go in requests that each stay within
    /// its MaxArrayElements and MaxCharacters (a longer single text goes alone), HTML as one request.
    /// </summary>
    public class TranslationService : ITranslationService
    {
        private readonly IClouldTranslationService clouldTranslationService;

        public TranslationService(IClouldTranslationService clouldTranslationService)
        {
            this.clouldTranslationService = clouldTranslationService;
        }

        public async Task<IReadOnlyList<Language>> SupportedLanguages(string langCode, CancellationToken cancellationToken)
        {
            var languages = await clouldTranslationService.SupportedLanguages(langCode, cancellationToken);

            return languages.Select(language => new Language(language.Code)).ToList();
        }

        public async Task<IReadOnlyList<string>> TranslatePlainText(string fromLanguage, string toLanguage, IReadOnlyList<string> texts, CancellationToken cancellationToken)
        {
            var translations = new List<string>(texts.Count);
            var request = new List<string>();
            int requestCharacters = 0;

            foreach (string text in texts)
            {
                if (request.Count > 0
                    && (request.Count == clouldTranslationService.MaxArrayElements
                        || requestCharacters + text.Length > clouldTranslationService.MaxCharacters))
                {
                    translations.AddRange(await clouldTranslationService.MakeTranslateRequest(fromLanguage, toLanguage, request, false, cancellationToken));
                    request = new List<string>();
                    requestCharacters = 0;
                }

                request.Add(text);
                requestCharacters += text.Length;
            }

            if (request.Count > 0)
            {
                translations.AddRange(await clouldTranslationService.MakeTranslateRequest(fromLanguage, toLanguage, request, false, cancellationToken));
            }

            return translations;
        }

        public Task<IReadOnlyList<string>> TranslateHtml(string fromLanguage, string toLanguage, string htmlString, CancellationToken cancellationToken)
        {
            return clouldTranslationService.MakeTranslateRequest(fromLanguage, toLanguage, new[] { htmlString }, true, cancellationToken);
        }
    }
}
