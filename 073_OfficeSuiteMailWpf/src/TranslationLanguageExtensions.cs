/*
 * Converts a translation Language into a view model keyed by its two-letter ISO code.
 */
using OfficeSuite.Translation;
using MiraLor;
using MiraLor.ViewModels.Translation;
using OfficeSuite.Organizer.Wpf;

public static class TranslationLanguageExtensions
{
    public static TranslationLanguageViewModel ToViewModel(this Language language)
    {
        // The same two-letter code is passed as the first argument and is also used to look up the
        // display name.
        return new TranslationLanguageViewModel(language.TwoLetterISOLanguageName, LanguageLocalizationHelper.GetDisplayName(language.TwoLetterISOLanguageName), false);
    }
}
