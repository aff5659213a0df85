/*
 * Supplies translation limits and language preferences; the view model rewrites
 * DefaultDestinationLanguageId on each translate attempt that gets past the early checks.
 */
using System.Collections.Generic;

namespace OfficeSuite.Translation
{
    public interface ITranslationSettings
    {
        string DefaultDestinationLanguageId { get; set; }
        string ApplicationLanguageId { get; }
        int MaxTranslateWords { get; }
        long MaxFileSizeBytes { get; }
        List<Language> ShortlistOfDestinationLanguages { get; set; }
    }
}
