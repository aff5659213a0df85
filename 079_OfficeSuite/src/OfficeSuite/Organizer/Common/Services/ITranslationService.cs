/*
 * Translates text asynchronously: it lists the supported languages for a language code, translates
 * a list of plain texts, or translates one HTML string. Every call takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Common.Services
{
    public interface ITranslationService
    {
        Task<IReadOnlyList<Language>> SupportedLanguages(string langCode, CancellationToken cancellationToken);
        Task<IReadOnlyList<string>> TranslatePlainText(string fromLanguage, string toLanguage, IReadOnlyList<string> texts, CancellationToken cancellationToken);
        /// <summary>
        /// Takes a single HTML string yet returns a list of strings.
        /// </summary>
        Task<IReadOnlyList<string>> TranslateHtml(string fromLanguage, string toLanguage, string htmlString, CancellationToken cancellationToken);
    }
}
