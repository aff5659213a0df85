/*
 * Declares a contract for translation languages: a supported set filled by an asynchronous,
 * cancellable load, a selected set replaced as a whole, and a settable default, with change
 * events.
 */
using OfficeSuite.Organizer.Common.Services;

namespace OfficeSuite.Organizer.Core.Translation;

public interface ITranslationLanguagesService
{
    public event EventHandler DefaultLanguageChanged;
    public event EventHandler SelectedLanguagesChanged;
    public event EventHandler LanguagesUpdated;

    IEnumerable<Language> SupportedLanguages { get; }
    IEnumerable<Language> SelectedLanguages { get; }
    Language DefaultLanguage { get; set; }

    Task LoadSupportedLanguagesIfNeededAsync(CancellationToken cancellationToken);
    void UpdateSelectedLanguages(IEnumerable<Language> languagesToSet);
}
