/*
 * Backs the translation view: it loads the languages a document can be translated into, keeps the
 * chosen source and destination, and runs a translation. Translate reads both selections, so they
 * need to be set first. InitializeSupportedLanguages sets the source, and sets the destination
 * when a stored or application language code matches. Translate checks the document and saves a
 * temporary copy. It then checks the copy's size and hands it to the ITranslator with progress
 * scaled into the 0.1-to-1.0 range, reporting outcomes to analytics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Threading.Tasks;
using OfficeSuite.BrivoVia.Extensions;
using OfficeSuite.Localization;
using Prism.Mvvm;


namespace OfficeSuite.Translation.ViewModels;

public class TranslationViewModel : BindableBase
{
    private readonly ITranslatableDocument document;
    private readonly ITranslator translator;
    private readonly ITranslationSettings translationSettings;
    private readonly ITranslationAnalytics translationAnalytics;
    private IList<SupportedLanguage> sourceLanguages;
    private IList<SupportedLanguage> destLanguages;
    private SupportedLanguage selectedSourceLang;
    private SupportedLanguage selectedDestLang;

    public event Action OnTranslationSuccess;

    public TranslationViewModel(
        ITranslatableDocument document,
        ITranslator translator,
        ITranslationSettings translationSettings,
        ITranslationAnalytics translationAnalytics)
    {
        this.document = document;
        this.translator = translator;
        this.translationSettings = translationSettings;
        this.translationAnalytics = translationAnalytics;
    }

    public IList<SupportedLanguage> SourceLanguages
    {
        get => sourceLanguages;
        private set => SetProperty(ref sourceLanguages, value);
    }

    public IList<SupportedLanguage> DestinationLanguages
    {
        get => destLanguages;
        private set => SetProperty(ref destLanguages, value);
    }

    public SupportedLanguage SelectedSourceLanguage
    {
        get => selectedSourceLang;
        set => SetProperty(ref selectedSourceLang, value);
    }
    
    public SupportedLanguage SelectedDestinationLanguage
    {
        get => selectedDestLang;
        set
        {
            SetProperty(ref selectedDestLang, value);
            // CanTranslate is computed from this property, so its change notice has to be raised
            // here by hand.
            RaisePropertyChanged(nameof(CanTranslate));
        }
    }

    public bool CanTranslate => SelectedDestinationLanguage != null;

    /// <summary>
    /// Returns with the lists untouched when no translator was supplied.
    /// </summary>
    public async Task InitializeSupportedLanguages(string account, string token, CancellationToken ct)
    {
        if (translator == null)
        {
            return;
        }

        IEnumerable<SupportedLanguage> languages = await translator.GetSupportedDocumentLanguagesAsync(account, token,
            document.RealContentType.TrimStart('.'), ct);

        // Sorted by name and copied separately for each list, so inserting the auto-detect entry
        // into the source list leaves the destination list without it.
        var orderedLanguages = languages.OrderBy(sl => sl.LanguageName).ToList();
        DestinationLanguages = orderedLanguages.ToList();
        var sourceLanguageOptions = orderedLanguages.ToList();
        sourceLanguageOptions.Insert(0,
            SupportedLanguage.CreateAutoDetectLanguage(
                LocalizersRegistry.Localize("TranslationView_AutoDetect_Language")));
        SourceLanguages = sourceLanguageOptions;
        // Auto-detect is always the first source choice; the destination may stay null if no code
        // matches, which leaves CanTranslate false.
        SelectedSourceLanguage = SourceLanguages[0];

        InitializeDestinationLanguage(orderedLanguages);
    }

    public async Task<DocumentTranslationResult> Translate(string account, string token, IProgress<float> progress, CancellationToken cancellationToken)
    {
        // The word count is read first because every analytics click call below reports it,
        // including the early rejections.
        int wordsCount = await document.GetWordsCount();

        // This rejection and the word-limit one throw before the try block, so they record a click
        // but no TrackTranslateResult.
        if (document.HasProtection)
        {
            translationAnalytics.TrackTranslateClicked(wordsCount, -1, false);
            throw new TranslationErrorException(TranslationErrorReason.DocumentIsProtected, "Document is protected.");
        }
        
        // With a limit of 5000 and a document of 5200 words, the message reads "Shortage of 200
        // words."
        if (wordsCount > translationSettings.MaxTranslateWords)
        {
            translationAnalytics.TrackTranslateClicked(wordsCount, -1, true);
            throw new TranslationErrorException(TranslationErrorReason.HardWordLimitReachedError,
                $"Shortage of {wordsCount - translationSettings.MaxTranslateWords} words.");
        }

        FileInfo sourceFileInfo = null;

        try
        {
            // The copy is written to a new temporary file from GetUniqueFile and takes the first
            // tenth of the progress range.
            FileInfo sourceFile = await TaskWithProgressExecutor.ExecuteTaskWithResultWithIncrementalProgressReporting(
                document.SaveCopyForTranslation(GetUniqueFile),
                progress, 0.0f, 0.1f, TimeSpan.FromSeconds(0.5));

            sourceFileInfo = sourceFile;

            // The size is checked on the saved copy; this throw is inside the try block, so it
            // also records a failed result.
            if (sourceFileInfo.Length > translationSettings.MaxFileSizeBytes)
            {
                translationAnalytics.TrackTranslateClicked(wordsCount, sourceFileInfo.Length, true);
                throw new TranslationErrorException(TranslationErrorReason.FileSizeTooLargeError,
                    $"File's size is {sourceFileInfo.Length} bytes");
            }

            FileInfo destinationFile = GetUniqueFile();
            
            // The destination choice is stored before the call, so it is remembered even when the
            // translation fails.
            translationSettings.DefaultDestinationLanguageId = SelectedDestinationLanguage.ISOCode;
            translationAnalytics.TrackTranslateClicked(wordsCount, sourceFileInfo.Length,false);

            var nestedProgress = new NestedProgress(0.1f, 1.0f, progress);
            DocumentTranslationResult result = await translator.TranslateFileAsync(account, token, sourceFileInfo, destinationFile,
                nestedProgress, cancellationToken,
                SelectedDestinationLanguage.ISOCode, SelectedSourceLanguage.ISOCode);

            // The translated file keeps its temporary name on disk; the name shown to the user
            // comes from the document.
            result.TranslatedFileName = document.GetTranslatedFileName(SelectedSourceLanguage, SelectedDestinationLanguage);
            
            translationAnalytics.TrackTranslateResult(true, "", result.ChargedCharacters);
            OnTranslationSuccess?.Invoke();

            return result;
        }
        catch (TranslationErrorException e)
        {
            // e.Message here already includes the "Reason: ..." prefix added by
            // TranslationErrorException.
            translationAnalytics.TrackTranslateResult(false, e.Message, 0, 0, false);
            throw;
        }
        catch (Exception e)
        {
            translationAnalytics.TrackTranslateResult(false, e.Message, 0, 0, false);
            // Any other failure, cancellation included, becomes ClientError carrying only the
            // original message.
            throw new TranslationErrorException(TranslationErrorReason.ClientError, e.Message);
        }
        finally
        {
            // Deletes the temporary source copy on a thread-pool task that is not awaited, on
            // success and failure alike; the destination file is left for the caller.
            Task.Run(() => { File.Delete(sourceFileInfo?.FullName); }).Forget();
        }
    }

    private void InitializeDestinationLanguage(IEnumerable<SupportedLanguage> languagesCollection)
    {
        // try to preselect the preferred language for translation
        // otherwise the language set for the application will be preselected.
        // Use the difference between the translation lang code and ISO lang codes: e.g. UsingLangCode:  EN-us UsingISOCode: EN
        // this only happens on the first translation, after this the default
        // destination lang. Id will store the last used destination language ID
        if (!InitializeDestinationLanguageFromLanguageCode(languagesCollection, translationSettings.DefaultDestinationLanguageId))
        {
            InitializeDestinationLanguageFromLanguageCode(languagesCollection,
                translationSettings.ApplicationLanguageId);
        }
    }

    /// <summary>
    /// Tries an exact ISO code match first, then the part before the first '-', so "pt-BR" with no
    /// exact entry selects "pt". Comparisons are case-sensitive. A miss leaves the selection
    /// unchanged and returns false, so the caller can try its fallback code.
    /// </summary>
    private bool InitializeDestinationLanguageFromLanguageCode(IEnumerable<SupportedLanguage> languagesCollection,
        string langCode)
    {
        if (string.IsNullOrEmpty(langCode))
        {
            return false;
        }

        SupportedLanguage destinationLanguageMatchingLangCode =
            languagesCollection.FirstOrDefault(sl => sl.ISOCode == langCode);

        if (destinationLanguageMatchingLangCode != null)
        {
            SelectedDestinationLanguage = destinationLanguageMatchingLangCode;
            return true;
        }

        string[] splitLangCode = langCode.Split('-');
        SupportedLanguage destinationLanguageMatchingISOCode =
            languagesCollection.FirstOrDefault(sl => sl.ISOCode == splitLangCode[0]);

        if (splitLangCode.Length > 0 && destinationLanguageMatchingISOCode != null)
        {
            SelectedDestinationLanguage = destinationLanguageMatchingISOCode;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Joins the temp directory, a new GUID and RealContentType, giving
    /// "&lt;temp&gt;/&lt;guid&gt;.docx" for ".docx"; Path.GetTempPath ends with a separator, so
    /// plain concatenation yields a valid path.
    /// </summary>
    private FileInfo GetUniqueFile() => new(Path.GetTempPath() + Guid.NewGuid() + document.RealContentType);
}
