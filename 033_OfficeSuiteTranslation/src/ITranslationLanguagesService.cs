using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Translation;

/// <summary>
/// The languages a document may be translated into: the supported set is loaded on demand, the
/// user's shortlist can be replaced, and each change raises its own event.
/// </summary>
public interface ITranslationLanguagesService
{
    event EventHandler DefaultLanguageChanged;
    event EventHandler SelectedLanguagesChanged;
    event EventHandler LanguagesUpdated;

    IEnumerable<Language> SupportedLanguages { get; }
    IEnumerable<Language> SelectedLanguages { get; }
    Language DefaultLanguage { get; set; }

    Task LoadSupportedLanguagesIfNeededAsync(CancellationToken cancellationToken);
    void UpdateSelectedLanguages(IEnumerable<Language> languagesToSet);
}
