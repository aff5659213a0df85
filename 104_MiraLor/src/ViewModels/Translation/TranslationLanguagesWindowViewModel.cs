/*
 * Builds the list for the translation-languages window from the service's supported languages,
 * checking those in the current set and forcing one default entry to be checked. The list is the
 * default collection view, sorted by display name, optionally with checked entries first, and
 * filtered by SearchText, whose change refreshes the view. The codes checked at construction are
 * kept so TryGetSingleNewlyAddedLanguage can tell when exactly one language was added and none
 * removed.
 */
namespace MiraLor.ViewModels.Translation
{
    using MiraLor.Localization;
    using OfficeSuite.Translation;
    using Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;

    public class TranslationLanguagesWindowViewModel : BindableBase
    {
        private readonly HashSet<string> initiallyCheckedCodes;
        private readonly ITranslationLanguagesService translationLanguagesService;
        private readonly LanguageSortMode languageSortMode;

        public TranslationLanguagesWindowViewModel(
            IEnumerable<Language> currentLanguages,
            IUILanguageStore languageStore,
            ITranslationLanguagesService translationLanguagesService,
            LanguageSortMode languageSortMode = LanguageSortMode.DisplayName)
        {
            this.translationLanguagesService = translationLanguagesService;
            this.languageSortMode = languageSortMode;

            var viewModelLanguages = new List<LanguagesWindowLanguageViewModel>();
            foreach (var language in this.translationLanguagesService.SupportedLanguages)
            {
                // Membership uses the default equality of Language.
                var isChecked = currentLanguages.Contains(language);
                var viewModelLanguage = new LanguagesWindowLanguageViewModel(language.TwoLetterISOLanguageName, language.DisplayName, isChecked);
                viewModelLanguages.Add(viewModelLanguage);
            }

            string defaultLangCode = this.translationLanguagesService.DefaultLanguage?.TwoLetterISOLanguageName;
            // The default is the first entry whose code is a case-insensitive prefix of the
            // default code, so "EN" matches "en". With no default or no match, the first entry is
            // used, and an empty supported list makes First throw.
            var defaultLang = viewModelLanguages.FirstOrDefault(l => defaultLangCode != null && defaultLangCode.StartsWith(l.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                    ?? viewModelLanguages.First();
            // The default is checked even if it was not current, so it counts as initially checked
            // and never as newly added.
            defaultLang.IsDefault = true;
            defaultLang.IsChecked = true;

            this.initiallyCheckedCodes = new HashSet<string>(viewModelLanguages.Where(l => l.IsChecked).Select(l => l.TwoLetterISOLanguageName), StringComparer.OrdinalIgnoreCase);
            this.Languages = CollectionViewSource.GetDefaultView(viewModelLanguages);

            if (languageSortMode == LanguageSortMode.SelectedFirst)
            {
                this.Languages.SortDescriptions.Add(new SortDescription(nameof(TranslationLanguageViewModel.IsChecked), ListSortDirection.Descending));
            }

            this.Languages.SortDescriptions.Add(new SortDescription(nameof(TranslationLanguageViewModel.DisplayName), ListSortDirection.Ascending));
            // The filter reads SearchText each time it runs: blank or whitespace text shows all
            // entries, and "ger" keeps "German". Items are cast to TranslationLanguageViewModel.
            this.Languages.Filter = language => string.IsNullOrWhiteSpace(this.SearchText)
                                                || ((TranslationLanguageViewModel)language).DisplayName.IndexOf(this.SearchText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public enum LanguageSortMode
        {
            DisplayName,
            SelectedFirst,
        }

        public ICollectionView Languages { get; }

        /// <summary>
        /// Example: with en and de checked at the start, checking fr alone returns fr, while also
        /// unchecking de makes one removal and returns false. It scans SourceCollection, so entries
        /// hidden by the filter still count.
        /// </summary>
        public bool TryGetSingleNewlyAddedLanguage(out Language newLanguage)
        {
            var languages = this.Languages.SourceCollection.Cast<TranslationLanguageViewModel>().ToList();

            var newItems = languages
                .Where(l => l.IsChecked && !this.initiallyCheckedCodes.Contains(l.TwoLetterISOLanguageName))
                .ToList();

            var removedItems = languages
                .Count(l => !l.IsChecked && this.initiallyCheckedCodes.Contains(l.TwoLetterISOLanguageName));

            if (newItems.Count == 1 && removedItems == 0)
            {
                newLanguage = newItems[0].ToLanguage();
                return true;
            }

            newLanguage = null;
            return false;
        }

        private string searchText;

        public string SearchText
        {
            get => this.searchText;

            set
            {
                // SetProperty returns true only on a real change, so the view refreshes only then.
                if (this.SetProperty(ref this.searchText, value))
                {
                    this.Languages.Refresh();
                }
            }
        }
    }
}
