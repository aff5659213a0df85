/*
 * Drives document translation for a view. It loads the languages a translator supports for the
 * document's content type, localizes and orders their names, and exposes source and destination
 * lists with their selections. It then runs the file translation. The constructor restores the
 * destination shortlist and default destination from translation settings.
 * InitializeSupportedLanguages, directly or through LoadSupportedLanguagesIfNeededAsync, must
 * finish before Translate, because CanTranslate needs LanguagesInitialized and both selections.
 * DefaultLanguage and SelectedDestinationLanguage update each other and write the chosen code back
 * to settings, while Translate validates the document, saves a temporary copy, calls the
 * translator with split progress, records analytics and TranslateResult, and deletes the copy.
 */
using System.Runtime.InteropServices;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using QuareFen.Threading.Tasks;
using OfficeSuite.Translation;
using OfficeSuite.Translation.ViewModels;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;

using OfficeSuite.BrivoVia.Data.Translation;


namespace MiraLor.ViewModels.Translation
{
    public class DocumentTranslationViewModel : BindableBase, ITranslationLanguagesService
    {
        private readonly ITranslatableDocument document;
        private readonly ITranslator translator;
        private readonly ITranslationSettings translationSettings;
        private readonly ITranslationAnalytics translationAnalytics;
        private readonly IUserProvider userProvider;
        /// <summary>
        /// When true, the fetched list is narrowed to languages found in both the document and the
        /// text language lists.
        /// </summary>
        private readonly bool useTextLanguagesForDocumentTranslation;
        /// <summary>
        /// Optional predicate applied after fetching; null keeps every fetched language.
        /// </summary>
        private readonly Func<SupportedLanguage, bool> filterLanguages;

        private IList<SupportedLanguage> sourceLanguages;
        private IList<SupportedLanguage> destLanguages;
        private Language defaultLanguage;
        private SupportedLanguage selectedSourceLang;
        private SupportedLanguage selectedDestLang;
        private bool languagesInitialized;
        private IEnumerable<Language> supportedLanguages;
        /// <summary>
        /// Mirrors the destination shortlist stored in settings; the property setter writes each
        /// change back there.
        /// </summary>
        private IEnumerable<Language> selectedLanguages;

        /// <summary>
        /// Label for the auto-detect entry placed first in SourceLanguages; subclasses may override
        /// it.
        /// </summary>
        protected virtual string AutoDetectLanguageString => SharedStrings.TranslationView_AutoDetect_Language;
        /// <summary>
        /// When a subclass returns false, LocalizeNames drops entries with no localized name, but
        /// only if at least one entry has one.
        /// </summary>
        protected virtual bool KeepUnlocalizedLanguages => true;

        public event Action OnTranslationSuccess;
        public event EventHandler DefaultLanguageChanged;
        public event EventHandler SelectedLanguagesChanged;
        public event EventHandler LanguagesUpdated;
        public event EventHandler SourceLanguagesChanged;
        public event EventHandler<SupportedLanguageChangedEventArgs> SourceLanguageChanged;

        /// <summary>
        /// Set only at the end of a successful InitializeSupportedLanguages; a change also
        /// re-notifies CanTranslate.
        /// </summary>
        public bool LanguagesInitialized
        {
            get => languagesInitialized;
            private set
            {
                if (SetProperty(ref languagesInitialized, value))
                {
                    RaisePropertyChanged(nameof(CanTranslate));
                }
            }
        }

        /// <summary>
        /// Outcome of the latest Translate call: ok on success, emptyResult when the translator
        /// reports EmptyResult, other for every other failure.
        /// </summary>
        public TranslateResult TranslateResult { get; set; }

        public DocumentTranslationViewModel(
            ITranslatableDocument document,
            ITranslator translator,
            ITranslationSettings translationSettings,
            ITranslationAnalytics translationAnalytics,
            IUserProvider userProvider,
            bool useTextLanguagesForDocumentTranslation,
            Func<SupportedLanguage, bool> filterLanguages = null)
        {
            this.document = document;
            this.translator = translator;
            this.translationSettings = translationSettings;
            this.translationAnalytics = translationAnalytics;
            this.userProvider = userProvider;
            this.useTextLanguagesForDocumentTranslation = useTextLanguagesForDocumentTranslation;
            this.filterLanguages = filterLanguages;

            // Runs before any languages are fetched, so the default and destination selection may
            // hold a settings-derived language while DestinationLanguages is still null.
            InitFromSettings();
        }

        #region Public Properties 

        /// <summary>
        /// Holds the ordered languages with the auto-detect entry at index 0.
        /// </summary>
        public IList<SupportedLanguage> SourceLanguages
        {
            get => sourceLanguages;
            private set
            {
                if (SetProperty(ref sourceLanguages, value))
                {
                    SourceLanguagesChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public IList<SupportedLanguage> DestinationLanguages
        {
            get => destLanguages;
            private set => SetProperty(ref destLanguages, value);
        }

        public SupportedLanguage SelectedSourceLanguage
        {
            get => selectedSourceLang;
            set
            {
                // Uses the != operator, unlike the destination setter, which compares code and
                // name; on a change SourceLanguageChanged receives both the old and new values.
                if (selectedSourceLang != value)
                {
                    var oldValue = selectedSourceLang;
                    selectedSourceLang = value;

                    RaisePropertyChanged(nameof(SelectedSourceLanguage));
                    RaisePropertyChanged(nameof(CanTranslate));

                    SourceLanguageChanged?.Invoke(this, new SupportedLanguageChangedEventArgs(oldValue, value));
                }
            }
        }

        public SupportedLanguage SelectedDestinationLanguage
        {
            get { return selectedDestLang; }
            set
            {
                // Compares ISO code and name rather than instance; this guard is also what ends
                // the mutual update with DefaultLanguage.
                if (SameLanguageAndName(selectedDestLang, value))
                {
                    return;
                }

                selectedDestLang = value;
                RaisePropertyChanged(nameof(SelectedDestinationLanguage));

                // Mirrors the choice into DefaultLanguage, which persists its code and assigns
                // this property again; that second assignment returns at the guard above once code
                // and name match.
                DefaultLanguage = new Language(value.ISOCode, value.LanguageName);

                RaisePropertyChanged(nameof(CanTranslate));
            }
        }

        public IEnumerable<Language> SupportedLanguages
        {
            get => supportedLanguages;
            private set => SetProperty(ref supportedLanguages, value);
        }

        public IEnumerable<Language> SelectedLanguages
        {
            get => selectedLanguages;
            private set
            {
                if (SetProperty(ref selectedLanguages, value))
                {
                    SelectedLanguagesChanged?.Invoke(this, EventArgs.Empty);
                    // Stores a materialized copy, so later changes to the caller's sequence do not
                    // reach settings.
                    translationSettings.ShortlistOfDestinationLanguages = value.ToList();
                }
            }
        }
        
        public Language DefaultLanguage
        {
            get => defaultLanguage;
            set
            {
                // Equal code and name returns early, so events fire and settings are written only
                // on a real change.
                if (SameLanguageAndName(defaultLanguage, value))
                {
                    return;
                }

                defaultLanguage = value;
                RaisePropertyChanged(nameof(DefaultLanguage));

                DefaultLanguageChanged?.Invoke(this, EventArgs.Empty);

                translationSettings.DefaultDestinationLanguageId = value.TwoLetterISOLanguageName;
                // Triggers the destination setter; the guards on both setters stop the two from
                // updating each other.
                SelectedDestinationLanguage = new SupportedLanguage(value);
            }
        }

        /// <summary>
        /// Two nulls compare as the same, since both sides of each comparison are null.
        /// </summary>
        static bool SameLanguageAndName(SupportedLanguage current, SupportedLanguage value)
            => current?.ISOCode == value?.ISOCode
                && current?.LanguageName == value?.LanguageName;

        static bool SameLanguageAndName(Language current, Language value)
            => current?.TwoLetterISOLanguageName == value?.TwoLetterISOLanguageName
                && current?.DisplayName == value?.DisplayName;

        #endregion

        #region Public Methods

        /// <summary>
        /// Thin wrapper; InitializeSupportedLanguages itself skips work once languages are
        /// initialized.
        /// </summary>
        public async Task LoadSupportedLanguagesIfNeededAsync(CancellationToken cancellationToken)
        {
            await InitializeSupportedLanguages(cancellationToken);
        }

        public void UpdateSelectedLanguages(IEnumerable<Language> languagesToSet)
        {
            // Goes through the property setter, so the event and the settings write happen only
            // when SetProperty sees a different value.
            SelectedLanguages = languagesToSet;
        }

        /// <summary>
        /// True only after languages have loaded and both sides are selected; Translate throws
        /// otherwise.
        /// </summary>
        public bool CanTranslate
        {
            get
            {
                return LanguagesInitialized
                    && SelectedSourceLanguage != null
                    && SelectedDestinationLanguage != null;
            }
        }
        #endregion

        #region Private Methods

        private void InitFromSettings()
        {
            // Any exception in this block is swallowed, leaving whatever state had been assigned
            // before it.
            try
            {
                // Assigned to the field directly, so the stored shortlist is neither announced
                // through SelectedLanguagesChanged nor written back.
                selectedLanguages = translationSettings.ShortlistOfDestinationLanguages;

                // Prefers the shortlist entry matching the stored default id; otherwise builds a
                // Language from the application language id, whose display name is null when no
                // resource exists.
                DefaultLanguage = selectedLanguages.FirstOrDefault(
                    l => l.TwoLetterISOLanguageName == translationSettings.DefaultDestinationLanguageId)
                    ?? new Language(translationSettings.ApplicationLanguageId,
                    TranslateLanguageLocalizationHelper.GetDisplayName(translationSettings.ApplicationLanguageId));
                
                // An empty shortlist is seeded with the default language through the setter, which
                // raises SelectedLanguagesChanged and saves the one-item list.
                if (SelectedLanguages.Count() == 0)
                {
                    SelectedLanguages = new List<Language>
                    {
                        DefaultLanguage
                    };
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pairs each language with its localized name and whether that name came from its own code
        /// rather than a parent fallback, then decides entry by entry which name to use.
        /// </summary>
        private IEnumerable<SupportedLanguage> LocalizeNames(IEnumerable<SupportedLanguage> languages)
        {
            var localized = languages.Select(language =>
            {
                var name = TranslateLanguageLocalizationHelper.GetDisplayName(language.ISOCode, out var isExactMatch);
                return (language, name, isExactMatch);
            })
                .ToList();

            // Drop unlocalized entries when others are available
            if (!KeepUnlocalizedLanguages && localized.Any(l => !string.IsNullOrEmpty(l.name)))
            {
                localized = localized.Where(l => !string.IsNullOrEmpty(l.name)).ToList();
            }

            // Languages whose localized name conflicts with another in the list revert to the
            // original name, unless they are the only exact match for that name.
            var nameCounts = localized
                .Where(l => !string.IsNullOrEmpty(l.name))
                .GroupBy(l => l.name)
                .ToDictionary(
                    g => g.Key,
                    g => (count: g.Count(), exact: g.Count(l => l.isExactMatch)));

            // Example: two entries both localize to the same name, one exact and one via parent
            // fallback, so the group is (count 2, exact 1); the exact one takes the localized name
            // and the other keeps its service name. If neither or both were exact, both keep
            // service names, and entries with no localized name keep theirs.
            return localized.Select(l =>
                !string.IsNullOrEmpty(l.name) && KeepsLocalizedName(l.isExactMatch, nameCounts[l.name])
                    ? new SupportedLanguage(l.language.ISOCode, l.name)
                    : l.language);
        }

        /// <summary>
        /// A unique name is kept; a shared name is kept only by its sole exact match.
        /// </summary>
        private static bool KeepsLocalizedName(bool isExactMatch, (int count, int exact) nameCount)
            => nameCount.count == 1 || isExactMatch && nameCount.exact == 1;

        /// <summary>
        /// Requests document languages for the content type without its leading dot and, when
        /// enabled, text languages at the same time.
        /// </summary>
        private async Task<IEnumerable<SupportedLanguage>> GetSupportedLanguagesAsync(CancellationToken ct)
        {
            var documentLangTask = translator.GetSupportedDocumentLanguagesAsync(
                    userProvider.User.Account,
                    userProvider.User.Token,
                    document.DefaultContentType.TrimStart('.'), ct);

            Task<IEnumerable<SupportedLanguage>> textLangTask = null;
            if (useTextLanguagesForDocumentTranslation)
            {
                textLangTask = translator.GetSupportedTextLanguagesAsync(ct);
            }

            // Task.CompletedTask replaces the absent text task, so WhenAll waits only on the
            // document request; a failure in either request surfaces here.
            await Task.WhenAll(documentLangTask, textLangTask ?? Task.CompletedTask);

            IEnumerable<SupportedLanguage> languagesCollection = await documentLangTask;
            if (useTextLanguagesForDocumentTranslation)
            {
                var textLanguages = await textLangTask;
                // Keeps only document languages also present in the text list, with equality
                // decided by SupportedLanguageComparer.
                languagesCollection = languagesCollection.Intersect(textLanguages, new SupportedLanguageComparer());
            }

            return languagesCollection;
        }

        /// <summary>
        /// Loads the lists once; every early return leaves LanguagesInitialized false, so a later
        /// call tries again.
        /// </summary>
        public async Task InitializeSupportedLanguages(CancellationToken ct)
        {
            if (LanguagesInitialized || translator == null || document.DefaultContentType == null)
            {
                return;
            }

            var languagesCollection = await GetSupportedLanguagesAsync(ct);
            // A null or empty result returns without touching any list or selection.
            if (languagesCollection == null || !languagesCollection.Any())
            {
                return;
            }

            if (filterLanguages != null)
            {
                // Where is deferred, so the predicate runs when LocalizeNames enumerates the
                // sequence.
                languagesCollection = languagesCollection.Where(filterLanguages);
            }

            // Localize the language names
            var localizedLanguages = LocalizeNames(languagesCollection);

            //order all languages by display name
            var orderedLanguages = localizedLanguages
                .OrderBy(sl => sl.LanguageName, TranslateLanguageLocalizationHelper.NameComparer)
                .ToList();

            SupportedLanguages = orderedLanguages
                .Select(sl => new Language(sl.ISOCode, sl.LanguageName)).ToList();

            DestinationLanguages = orderedLanguages.ToList();

            var sourceLanguagesList = orderedLanguages.ToList();
            // Only the source list gets the auto-detect entry; the destination list never contains
            // it.
            sourceLanguagesList.Insert(0, SupportedLanguage.CreateAutoDetectLanguage(AutoDetectLanguageString));

            SourceLanguages = sourceLanguagesList;
            // Each successful load starts on auto-detect, raising SourceLanguageChanged when the
            // selection differs.
            SelectedSourceLanguage = SourceLanguages[0];

            // The destination comes from the stored default id, falling back to the application
            // language.
            InitializeDestinationLanguage(orderedLanguages);

            // Set last, so CanTranslate turns true only once lists and selections are in place.
            LanguagesInitialized = true;
        }

        public async Task<DocumentTranslationResult> Translate(
            string account,
            string token,
            IProgress<float> progress,
            CancellationToken cancellationToken,
            FileInfo destFileInfo)
        {

            // These pre-checks run before the try block, so their exceptions bypass the failure
            // analytics and temp-file cleanup below.
            if (!CanTranslate)
            {
                TranslateResult = TranslateResult.other;
                throw new TranslationErrorException(TranslationErrorReason.Other, innerException: new InvalidOperationException("The supported languages are not loaded."));
            }

            int wordsCount = await document.GetWordsCount();

            // A protected document is tracked as a click with unknown size (-1) and rejected.
            if (document.HasProtection)
            {
                translationAnalytics?.TrackTranslateClicked(wordsCount, fileSizeBytes: -1,
                    wordShortage: false);
                TranslateResult = TranslateResult.other;
                throw new TranslationErrorException(TranslationErrorReason.DocumentAccessIsDenied, innerException: new Exception("Document is protected."));
            }

            // Example: MaxTranslateWords 1000 and 1250 counted words gives a message about a
            // shortage of 250 words.
            if (wordsCount > translationSettings.MaxTranslateWords)
            {
                translationAnalytics?.TrackTranslateClicked(wordsCount, fileSizeBytes: -1,
                    wordShortage: true);
                TranslateResult = TranslateResult.other;
                throw new TranslationErrorException(TranslationErrorReason.DocumentExceedsTheLimitOfWords, innerException: new Exception($"Shortage of {wordsCount - translationSettings.MaxTranslateWords} words."));
            }

            FileInfo sourceFileInfo = null;

            try
            {
                // Saves a temporary copy to a GetUniqueFile path while reporting progress in the 0
                // to 0.1 band.
                sourceFileInfo = await document.SaveCopyForExternalService(GetUniqueFile, true)
                                                .ExecuteTaskWithResultWithIncrementalProgressReporting(progress, 0, 0.1f, TimeSpan.FromSeconds(0.5), 5);

                // The size limit is checked on the saved copy; this exception reaches the first
                // catch below, which records a failed result and rethrows it.
                if (sourceFileInfo.Length > translationSettings.MaxFileSizeBytes)
                {
                    translationAnalytics?.TrackTranslateClicked(wordsCount, fileSizeBytes: sourceFileInfo.Length,
                        wordShortage: true);
                    throw new TranslationErrorException(TranslationErrorReason.DocumentExceedsTheFileSizeLimit, innerException: new Exception($"File's size is {sourceFileInfo.Length} bytes"));
                }

                if (destFileInfo == null)
                {
                    // Without a caller-provided target, the output goes to another unique temp
                    // file.
                    destFileInfo = GetUniqueFile();
                }

                // Persists the destination actually used before sending the request.
                translationSettings.DefaultDestinationLanguageId = SelectedDestinationLanguage.ISOCode;

                translationAnalytics?.TrackTranslateClicked(wordsCount, fileSizeBytes: sourceFileInfo.Length,
                    wordShortage: false);

                // Passes the remaining 0.1 to 1 progress range to the translator.
                var nestedProgress = new NestedProgress(0.1f, 1f, progress);

                var result = await translator.TranslateFileAsync(
                        account,
                        token,
                        sourceFileInfo,
                        destFileInfo,
                        nestedProgress,
                        cancellationToken,
                        SelectedDestinationLanguage.ISOCode,
                        SelectedSourceLanguage.ISOCode
                    );

                // The document names the output from both selected languages.
                result.TranslatedFileName = document.GetTranslatedFileName(
                    SelectedSourceLanguage,
                    SelectedDestinationLanguage);

                translationAnalytics?.TrackTranslateResult(success: true,
                    errorMessage: "", result.ChargedCharacters);

                // Subscribers run before TranslateResult becomes ok.
                OnTranslationSuccess?.Invoke();
                TranslateResult = TranslateResult.ok;
                return result;
            }
            catch (TranslationErrorException e)
            {
                translationAnalytics?.TrackTranslateResult(success: false,
                    errorMessage: e.Message, chargedCharacters: 0, totalCharacters: 0, missingConnection: false);

                // Only EmptyResult maps to emptyResult; the exception is rethrown unchanged.
                TranslateResult = e.Reason == TranslationErrorReason.EmptyResult ? TranslateResult.emptyResult : TranslateResult.other;
                throw;
            }
            catch (Exception e)
            {
                translationAnalytics?.TrackTranslateResult(success: false,
                    errorMessage: e.Message, chargedCharacters: 0, totalCharacters: 0, missingConnection: false);

                TranslateResult = TranslateResult.other;
                // Any other exception is wrapped with reason Other, keeping the original as the
                // inner exception.
                throw new TranslationErrorException(TranslationErrorReason.Other, innerException: e);
            }
            finally
            {
                // Deletes the temporary copy on a background task that is not awaited, passing any
                // error to ErrorHandler.DoNothing.
                Task.Run(() =>
                {
                    File.Delete(sourceFileInfo?.FullName);
                }).Forget(ErrorHandler.DoNothing);
            }
        }

        private void InitializeDestinationLanguage(IEnumerable<SupportedLanguage> languagesCollection)
        {
            // The application language is tried only when the stored default id finds no match.
            if (!InitializeDestinationLanguageFromLanguageCode(languagesCollection, translationSettings.DefaultDestinationLanguageId))
            {
                InitializeDestinationLanguageFromLanguageCode(languagesCollection, translationSettings.ApplicationLanguageId);
            }
        }

        /// <summary>
        /// Tries an exact ISO code match, then the part before the first '-': for "en-US" with only
        /// "en" listed, "en" is selected. Returns false and leaves the selection unchanged when the
        /// code is null or empty or nothing matches.
        /// </summary>
        private bool InitializeDestinationLanguageFromLanguageCode(IEnumerable<SupportedLanguage> languagesCollection, string langCode)
        {
            if (string.IsNullOrEmpty(langCode))
            {
                return false;
            }

            var languageData = languagesCollection.FirstOrDefault(sl => sl.ISOCode == langCode);

            if (languageData != null)
            {
                SelectedDestinationLanguage = languageData;
                return true;
            }

            var splitLangCode = langCode.Split('-');
            var baseLanguageData = languagesCollection.FirstOrDefault(sl => sl.ISOCode == splitLangCode[0]);

            if (splitLangCode.Length > 0 && baseLanguageData != null)
            {
                SelectedDestinationLanguage = baseLanguageData;
                return true;
            }

            return false;
        }

        private FileInfo GetUniqueFile()
        {
            // Temp path, then a new GUID, then the content type appended exactly as stored.
            return new FileInfo(Path.GetTempPath() + Guid.NewGuid().ToString() + document.DefaultContentType);
        }
        #endregion
    }
}
