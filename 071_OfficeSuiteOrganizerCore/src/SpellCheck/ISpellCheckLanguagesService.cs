/*
 * Manages spell-check languages by exposing the full list and the enabled subset. Single languages
 * or batches are enabled or disabled, or the whole set is replaced, with each call returning a
 * bool. Two settable flags switch spell checking and auto-detection.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.SpellCheck
{
    public interface ISpellCheckLanguagesService
    {
        bool ChangeSpellCheckLanguages(IReadOnlyCollection<ISpellCheckLanguage> newLanguages);
        IEnumerable<ISpellCheckLanguage> SpellCheckLanguages { get; }
        IEnumerable<ISpellCheckLanguage> EnabledLanguages { get; }
        bool EnableLanguage(ISpellCheckLanguage language);
        bool EnableLanguages(IEnumerable<ISpellCheckLanguage> languages);
        bool DisableLanguage(ISpellCheckLanguage language);
        bool DisableLanguages(IEnumerable<ISpellCheckLanguage> languages);

        bool SpellCheckEnabled { get; set; }
        bool AutoDetectEnabled { get; set; }
    }
}
