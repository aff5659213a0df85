using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Services;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Translation;
using Language = OfficeSuite.Translation.Language;

namespace OfficeSuite.Mail.Wpf.Services
{
    /// <summary>
    /// The languages a message may be translated into: the supported set is the one the Organizer's
    /// translation service offers, loaded once; the default language and the user's shortlist are kept
    /// in the translation settings.
    /// </summary>
    public class TranslationLanguagesService : ITranslationLanguagesService
    {
        private readonly ITranslationService translationService;
        private readonly ITranslationSettings translationSettings;
        private IReadOnlyList<Language> supportedLanguages = new List<Language>();

        public TranslationLanguagesService(ITranslationService translationService, ITranslationSettings translationSettings)
        {
            this.translationService = translationService;
            this.translationSettings = translationSettings;
        }

        public event EventHandler DefaultLanguageChanged;
        public event EventHandler SelectedLanguagesChanged;
        public event EventHandler LanguagesUpdated;

        /// <summary>
        /// Empty until LoadSupportedLanguagesIfNeededAsync has loaded it.
        /// </summary>
        public IEnumerable<Language> SupportedLanguages => supportedLanguages;

        /// <summary>
        /// The stored shortlist; while none is stored, the default language alone.
        /// </summary>
        public IEnumerable<Language> SelectedLanguages
        {
            get
            {
                List<Language> shortlist = translationSettings.ShortlistOfDestinationLanguages;
                return shortlist.Count > 0 ? shortlist : new List<Language> { DefaultLanguage };
            }
        }

        /// <summary>
        /// The stored default destination, else the application's language.
        /// </summary>
        public Language DefaultLanguage
        {
            get
            {
                string languageId = translationSettings.DefaultDestinationLanguageId;
                if (string.IsNullOrEmpty(languageId))
                {
                    languageId = translationSettings.ApplicationLanguageId;
                }

                return new Language(languageId, LanguageLocalizationHelper.GetDisplayName(languageId));
            }
            set
            {
                if (value.TwoLetterISOLanguageName != translationSettings.DefaultDestinationLanguageId)
                {
                    translationSettings.DefaultDestinationLanguageId = value.TwoLetterISOLanguageName;
                    DefaultLanguageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public async Task LoadSupportedLanguagesIfNeededAsync(CancellationToken cancellationToken)
        {
            if (supportedLanguages.Count > 0)
            {
                return;
            }

            var languages = await translationService.SupportedLanguages(translationSettings.ApplicationLanguageId, cancellationToken);
            supportedLanguages = languages
                .Select(language => new Language(language.TwoLetterISOLanguageName, LanguageLocalizationHelper.GetDisplayName(language.TwoLetterISOLanguageName)))
                .ToList();

            LanguagesUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateSelectedLanguages(IEnumerable<Language> languagesToSet)
        {
            translationSettings.ShortlistOfDestinationLanguages = languagesToSet.ToList();
            SelectedLanguagesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
