/*
 * Exposes the translation language lists to the mail UI and keeps them in step with
 * ITranslationLanguagesService. The constructor copies the supported and selected languages into
 * sorted observable collections and takes the service default as the initial choice. It also
 * subscribes to three service events and starts loading the supported languages without awaiting.
 * When the service reports updated or changed languages, the handlers add missing entries in
 * sorted position and remove entries that are gone, matching by two-letter ISO name rather than by
 * instance. Choosing languages and opening settings go through interaction requests raised to the
 * view, and a returned choice is passed back to the service.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Translation;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ITranslationLanguagesService = OfficeSuite.Translation.ITranslationLanguagesService;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Translation;
using MiraLor.ViewModels.Translation;
using OfficeSuite.Organizer.Common.Interfaces;
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class TranslationViewModel : BindableBase
    {
        private readonly OfficeSuite.Framework.ILogger logger;
        private readonly ITranslationLanguagesService translationLanguagesService;

        private LanguageTranslationFailedReason languageTranslationFailedReason;
        private ObservableCollection<TranslationLanguageViewModel> languages;
        private ObservableCollection<TranslationLanguageViewModel> selectedLanguages;
        /// <summary>
        /// Holds a language view model, not a numeric id. It starts as the service default, or null
        /// when there is none.
        /// </summary>
        private TranslationLanguageViewModel selectedLanguageId;
        private bool isTranslated;

        public event EventHandler LanguagesUpdated;
        public event EventHandler DefaultLanguageChanged;
        public event EventHandler SelectedLanguageChanged;

        public InteractionRequest<IEnumerable<Language>, IReadOnlyCollection<TranslationLanguageViewModel>> SelectTranslationLanguagesInteraction { get; } = new InteractionRequest<IEnumerable<Language>, IReadOnlyCollection<TranslationLanguageViewModel>>();
        public InteractionRequest<OpenApplicationSettingsNotification> OpenApplicationSettingsInteraction { get; } = new InteractionRequest<OpenApplicationSettingsNotification>();

        public TranslationViewModel(
            OfficeSuite.Framework.ILogger logger,
            ITranslationLanguagesService translationLanguagesService)
        {
            this.logger = logger;
            this.translationLanguagesService = translationLanguagesService;

            List<TranslationLanguageViewModel> supportedLanguages = translationLanguagesService.SupportedLanguages.Select(x => x.ToViewModel()).ToList();
            // Sorted before wrapping, so the later InsertSorted calls begin from an ordered
            // collection.
            supportedLanguages.Sort();
            Languages = new ObservableCollection<TranslationLanguageViewModel>(supportedLanguages);

            List<TranslationLanguageViewModel> selectedLanguages = translationLanguagesService.SelectedLanguages.Select(x => x.ToViewModel()).ToList();
            selectedLanguages.Sort();
            SelectedLanguages = new ObservableCollection<TranslationLanguageViewModel>(selectedLanguages);

            // Written to the field directly, so SelectedLanguageChanged is not raised during
            // construction.
            selectedLanguageId = translationLanguagesService.DefaultLanguage?.ToViewModel();

            translationLanguagesService.LanguagesUpdated += TranslationLanguagesService_LanguagesUpdated;
            translationLanguagesService.DefaultLanguageChanged += TranslationLanguagesService_DefaultLanguageChanged;
            translationLanguagesService.SelectedLanguagesChanged += TranslationLanguagesService_SelectedLanguagesChanged;

            // Started after the handlers are subscribed and Languages is set, so a
            // LanguagesUpdated raised by the load reaches
            // TranslationLanguagesService_LanguagesUpdated.
            translationLanguagesService.LoadSupportedLanguagesIfNeededAsync(System.Threading.CancellationToken.None).Forget(logger);

            SelectLanguagesCommand = new DelegateCommand(OnSelectLanguagesCommandExecuted);
            OpenApplicationSettingsCommand = new DelegateCommand(OnOpenApplicationSettingsCommandExecuted);
        }

        public ICommand SelectLanguagesCommand { get; }
        public ICommand OpenApplicationSettingsCommand { get; }

        private void OnSelectLanguagesCommandExecuted()
        {
            OnSelectLanguagesCommandExecutedAsync()
                .Forget(logger);
        }

        private async Task OnSelectLanguagesCommandExecutedAsync()
        {
            IReadOnlyCollection<TranslationLanguageViewModel> languageViewModels = await SelectTranslationLanguagesInteraction?.RaiseAsync(translationLanguagesService.SelectedLanguages);

            // A null result leaves the service's selection unchanged. Otherwise every returned
            // view model is converted back to a Language.
            if (languageViewModels is not null)
            {
                translationLanguagesService.UpdateSelectedLanguages(languageViewModels.Select(l => l.ToLanguage()));
            }
        }

        private void OnOpenApplicationSettingsCommandExecuted()
        {
            OpenApplicationSettingsInteraction?
                .RaiseAsync(new OpenApplicationSettingsNotification(ApplicationSettingsCategory.Mail))
                .Forget(logger);
        }

        public LanguageTranslationFailedReason LanguageTranslationFailedReason
        {
            get => languageTranslationFailedReason;
            set => SetProperty(ref languageTranslationFailedReason, value);
        }

        private void TranslationLanguagesService_LanguagesUpdated(object sender, EventArgs e)
        {
            var supportedLanguages = translationLanguagesService.SupportedLanguages.ToList();

            // Adds first, then removes, both matched by two-letter name. For example, with
            // Languages {de, en} and the service reporting {en, fr}, fr is inserted in sorted
            // position and de is removed from both collections.
            supportedLanguages
                .Where(l => !Languages.Select(a => a.TwoLetterISOLanguageName).Contains(l.TwoLetterISOLanguageName))
                .ToList()
                .ForEach(l => Languages.InsertSorted(l.ToViewModel()));

            var removedLanguages = Languages
                .Where(l => !supportedLanguages.Select(x => x.TwoLetterISOLanguageName).Contains(l.TwoLetterISOLanguageName))
                .ToList();

            removedLanguages.ForEach(l => Languages.Remove(l));

            // Removal from SelectedLanguages uses the instances taken from Languages, so it relies
            // on how TranslationLanguageViewModel compares for equality.
            removedLanguages.ForEach(l => SelectedLanguages.Remove(l));

            // Raised only after both collections have been brought in line.
            LanguagesUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void TranslationLanguagesService_DefaultLanguageChanged(object sender, EventArgs e)
        {
            // Only forwards the event; no collection is changed here.
            DefaultLanguageChanged?.Invoke(this, EventArgs.Empty);
        }

        private void TranslationLanguagesService_SelectedLanguagesChanged(object sender, EventArgs e)
        {
            // Keeps SelectedLanguages in step by two-letter name in the same way. Languages and
            // SelectedLanguageId are left alone.
            var selectedLanguages = translationLanguagesService.SelectedLanguages.ToList();

            selectedLanguages
                .Where(l => !SelectedLanguages.Select(a => a.TwoLetterISOLanguageName).Contains(l.TwoLetterISOLanguageName))
                .ToList()
                .ForEach(l => SelectedLanguages.InsertSorted(l.ToViewModel()));

            // ToList materialises the matches before removing, so SelectedLanguages is not changed
            // while it is being enumerated.
            SelectedLanguages
                .Where(l => !selectedLanguages.Select(x => x.TwoLetterISOLanguageName).Contains(l.TwoLetterISOLanguageName))
                .ToList()
                .ForEach(l => SelectedLanguages.Remove(l));
        }

        public ObservableCollection<TranslationLanguageViewModel> Languages
        {
            get => languages;
            set => SetProperty(ref languages, value);
        }

        public ObservableCollection<TranslationLanguageViewModel> SelectedLanguages
        {
            get => selectedLanguages;
            set => SetProperty(ref selectedLanguages, value);
        }

        public TranslationLanguageViewModel SelectedLanguageId
        {
            get => selectedLanguageId;
            set
            {
                // SelectedLanguageChanged is raised only when the value actually changes.
                if (SetProperty(ref selectedLanguageId, value))
                {
                    SelectedLanguageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A new view model is built on every read; null when the service has no default
        /// language, as in the constructor.
        /// </summary>
        public TranslationLanguageViewModel DefaultLanguage => translationLanguagesService.DefaultLanguage?.ToViewModel();

        /// <summary>
        /// Only stored and change-notified here; nothing in this class sets it.
        /// </summary>
        public bool IsTranslated
        {
            get => isTranslated;
            set => SetProperty(ref isTranslated, value);
        }
    }
}
