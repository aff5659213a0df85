/*
 * Backs the mail settings page. LoadAsync reads the delay before a message is set unseen from the
 * application settings repository. It also builds a sorted list of supported translation languages
 * and the service's current default language. The delay and the selected default language are each
 * wrapped in a ChangeTracking value and registered with the SourceUpdater along with their own
 * write-back callback. The delay is saved to the settings repository, but the default language is
 * saved to the translation languages service. The bindable properties only work after LoadAsync
 * has run.
 */
using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Presentation.Settings;
using OfficeSuite.Translation;
using MiraLor.ViewModels.Translation;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Settings;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;

public class MailSettingsViewModel : BindableBase, ISettingsPageViewModel, IAsyncLoadable
{
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    private readonly ITranslationLanguagesService translationLanguagesService;
    private readonly SourceUpdater sourceUpdater = new();
    /// <summary>
    /// Both trackers are assigned only in LoadAsync.
    /// </summary>
    private ChangeTracking<double> waitBeforeSetUnseen;
    private ChangeTracking<TranslationLanguageViewModel> selectedDefaultTranslationLanguage;

    public MailSettingsViewModel(
        IApplicationSettingsRepository applicationSettingsRepository,
        ITranslationLanguagesService translationLanguagesService)
    {
        this.applicationSettingsRepository = applicationSettingsRepository;
        this.translationLanguagesService = translationLanguagesService;
    }

    public Task ActivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task DeactivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The value is passed through unchanged to IMailSettings.WaitBeforeSetUnseenDelay, with no
    /// range check on this page.
    /// </summary>
    public double WaitBeforeSetUnseen
    {
        get => waitBeforeSetUnseen.Value;
        set => SetProperty(ref waitBeforeSetUnseen.Value, value);
    }

    /// <summary>
    /// Get and set work directly on the tracker's Value, and SetProperty raises change notification
    /// only when the value differs.
    /// </summary>
    public TranslationLanguageViewModel SelectedDefaultTranslationLanguage
    {
        get => selectedDefaultTranslationLanguage.Value;
        set => SetProperty(ref selectedDefaultTranslationLanguage.Value, value);
    }

    /// <summary>
    /// LoadAsync fills this with a new collection. Assigning it does not raise PropertyChanged.
    /// </summary>
    public ObservableCollection<TranslationLanguageViewModel> TranslationLanguages { get; set; }

    /// <summary>
    /// Everything here runs synchronously, and the method returns a completed task.
    /// </summary>
    public Task LoadAsync(CancellationToken cancellationToken)
    {
        IMailSettings settings = applicationSettingsRepository.Read<IMailSettings>();

        waitBeforeSetUnseen = new ChangeTracking<double>(settings.WaitBeforeSetUnseenDelay);
        sourceUpdater.Add(waitBeforeSetUnseen, UpdateWaitBeforeSetUnseenDelaySource);

        // Each supported language is converted with ToViewModel. List.Sort then orders the view
        // models by their own default comparison, so TranslationLanguageViewModel must be
        // comparable.
        List<TranslationLanguageViewModel> translationLanguages = translationLanguagesService.SupportedLanguages.Select(l => l.ToViewModel()).ToList();
        translationLanguages.Sort();
        TranslationLanguages = new ObservableCollection<TranslationLanguageViewModel>(translationLanguages);

        // The selected default is built from the service's DefaultLanguage with its own
        // ToViewModel call, separately from the list above.
        TranslationLanguageViewModel defaultTranslationLanguage = translationLanguagesService.DefaultLanguage.ToViewModel();
        selectedDefaultTranslationLanguage = new ChangeTracking<TranslationLanguageViewModel>(defaultTranslationLanguage);
        sourceUpdater.Add(selectedDefaultTranslationLanguage, UpdateSelectedDefaultTranslationLanguageSource);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Copies the tracked delay into IMailSettings through the repository's Write callback. The
    /// context and token are ignored.
    /// </summary>
    private Task UpdateWaitBeforeSetUnseenDelaySource(object? context, CancellationToken cancellationToken)
    {
        applicationSettingsRepository.Write<IMailSettings>(settings =>
        {
            settings.WaitBeforeSetUnseenDelay = waitBeforeSetUnseen.Value;
        });

        return Task.CompletedTask;
    }

    /// <summary>
    /// Converts the selected view model back with ToLanguage and assigns it to the service's
    /// DefaultLanguage property instead of writing it to the repository.
    /// </summary>
    private Task UpdateSelectedDefaultTranslationLanguageSource(object? context, CancellationToken cancellationToken)
    {
        translationLanguagesService.DefaultLanguage = selectedDefaultTranslationLanguage.Value.ToLanguage();

        return Task.CompletedTask;
    }

    /// <summary>
    /// The page has no rules, so validation always passes.
    /// </summary>
    public Task<bool> ValidateAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// Runs the write-back callbacks that LoadAsync registered.
    /// </summary>
    public Task UpdateSourceAsync(object? context, CancellationToken cancellationToken)
    {
        return sourceUpdater.UpdateSourceAsync(context, cancellationToken);
    }
}
