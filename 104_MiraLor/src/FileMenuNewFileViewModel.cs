using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.FileNew;
using MiraLor.DialogServices;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Packages;
using QuareFen.Wpf;

namespace MiraLor
{
    /// <summary>
    /// The file menu's New page (and the Home page's new-file strip): a blank document, the templates of the UI
    /// language, loaded once through the templates loader, and the external provider's templates. Choosing one makes
    /// the new document in the window (a template opens as a new, unsaved copy); a paid template that the user does
    /// not own is offered for purchase instead (its price asked for when the templates load, the offer told to the
    /// analytics with the trial's availability), and becomes owned when the application mode gains its add-on.
    /// </summary>
    public class FileMenuNewFileViewModel : BindableBase, IFileMenuHomeScreenNew, IDisposable
    {
        private readonly IFileMenu fileMenu;
        private readonly IPaidTemplates paidTemplates;
        private readonly IUpgrader upgrader;
        private readonly ITemplatesLoader templatesLoader;
        private readonly IExternalFileMenuTemplateProvider externalTemplateProvider;
        private readonly ILogger logger;
        private readonly IApplicationMode applicationMode;
        private readonly ITrialAvailability trialAvailability;
        private readonly IDialogsService dialogsService;
        private readonly GetTemplatesPrices getTemplatesPrices;
        private readonly IGA4Analytics ga4Analytics;
        private readonly IResourcePackagesService resourcePackagesService;
        private readonly GA4UserFlowData userFlowData = new GA4UserFlowData("FileMenuNew", TriggeredBySource.file_menu);
        private DateTime paidTemplatesShownUtc = DateTime.UtcNow;
        private Dictionary<string, string> templatesPrices = new Dictionary<string, string>();
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private bool templatesLoaded;
        private bool isHomeScreen;

        public FileMenuNewFileViewModel(IFileMenu fileMenu, IApplicationMode applicationMode, IPaidTemplates paidTemplates,
            ITrialAvailability trialAvailability, IUpgrader upgrader, IDialogsService dialogsService, GetTemplatesPrices getTemplatesPrices,
            IGA4Analytics ga4Analytics, ITemplatesLoader templatesLoader, IExternalFileMenuTemplateProvider externalTemplateProvider,
            IResourcePackagesService resourcePackagesService, ILogger logger)
        {
            this.fileMenu = fileMenu;
            this.paidTemplates = paidTemplates;
            this.upgrader = upgrader;
            this.templatesLoader = templatesLoader;
            this.externalTemplateProvider = externalTemplateProvider;
            this.logger = logger;
            this.applicationMode = applicationMode;
            this.trialAvailability = trialAvailability;
            this.dialogsService = dialogsService;
            this.getTemplatesPrices = getTemplatesPrices;
            this.ga4Analytics = ga4Analytics;
            this.resourcePackagesService = resourcePackagesService;
            applicationMode.ModeChanged += OnApplicationModeChanged;

            string language = FourLetterLanguageProvider.Instance.Code ?? CultureInfo.CurrentUICulture.Name;
            SelectedTemplateLanguage = new DisplayLanguageDetails(CultureInfo.CurrentUICulture.NativeName, language);
            TemplatesLanguages = new ObservableCollection<DisplayLanguageDetails> { SelectedTemplateLanguage };
            NewFileCommand = new DelegateCommand<FileMenuNewFileItemTemplates>(template => _ = CreateAsync(template));
        }

        public ObservableCollection<FileMenuNewFileItemTemplates> Templates { get; } = new ObservableCollection<FileMenuNewFileItemTemplates>();

        /// <summary>Makes the new document from the chosen entry (a <see cref="FileMenuNewFileItemTemplates"/>).</summary>
        public ICommand NewFileCommand { get; }

        public bool TemplatesLoaded
        {
            get => templatesLoaded;
            private set => SetProperty(ref templatesLoaded, value);
        }

        public bool IsHomeScreen
        {
            get => isHomeScreen;
            set => SetProperty(ref isHomeScreen, value);
        }

        public bool HasTemplateLanguagesInstalled =>
            TemplatesLanguages.Any(language => resourcePackagesService.IsInstalled(resourcePackagesService.GetResourceId(language.LangCode)));

        /// <summary>The prices of the paid templates offered, by their in-app ids (empty until the templates load).</summary>
        public Dictionary<string, string> TemplatesPrices
        {
            get => templatesPrices;
            private set => SetProperty(ref templatesPrices, value);
        }

        public ObservableCollection<DisplayLanguageDetails> TemplatesLanguages { get; }

        public DisplayLanguageDetails SelectedTemplateLanguage { get; }

        public async Task InitializeTemplatesAsync()
        {
            Templates.Add(new BlankDocumentTemplate(LocalizersRegistry.Localize("miStartFileMenuNew")));
            foreach (FileMenuNewFileItemTemplates templates in await templatesLoader.LoadTemplates(SelectedTemplateLanguage.LangCode, cancellation.Token))
            {
                Templates.Add(templates);
            }

            if (externalTemplateProvider != null)
            {
                foreach (ExternalFileMenuTemplate template in externalTemplateProvider.GetTemplates())
                {
                    Templates.Add(template);
                }
            }

            TemplatesLoaded = true;

            // The paid templates that the user does not own are offered: their prices are asked for once they show.
            List<string> notOwned = Templates.Where(template => !template.IsOwned).Select(template => template.FileNameWithoutExtension).ToList();
            if (notOwned.Count > 0)
            {
                paidTemplatesShownUtc = DateTime.UtcNow;
                ga4Analytics.TrackPremiumHintShown(userFlowData, trialAvailability.IsTrialAvailable);
                TemplatesPrices = await getTemplatesPrices(paidTemplates.GetInAppsByTemplateIds(notOwned));
            }
        }

        /// <summary>
        /// A blank entry makes a new document, an owned template opens as a new copy (both in another instance where the
        /// window holds a file), an external one opens itself; the file menu then closes. A template that the user has
        /// not bought is offered through the add-on purchase.
        /// </summary>
        private async Task CreateAsync(FileMenuNewFileItemTemplates template)
        {
            try
            {
                if (!template.IsOwned)
                {
                    ga4Analytics.TrackPremiumHintClicked(userFlowData, trialAvailability.IsTrialAvailable, paidTemplatesShownUtc.SinceUtcNow());
                    await upgrader.BuyAddOn("FileMenuNew", paidTemplates.GetInAppByTemplateId(template.FileNameWithoutExtension), userFlowData);
                    return;
                }

                fileMenu.Close();
                MSWindow window = EldaNix.Current.MainWindow as MSWindow;
                if (template is ExternalFileMenuTemplate external)
                {
                    await external.OpenAsync(cancellation.Token);
                }
                else if (template.IsBlankDocument && window.ShouldRunAnotherInstance())
                {
                    InstanceRunner.Runner.OpenInSameModule(QuareFen.Windows.CommandLine.ArgumentsBuilder.GetOpenNewFileArguments());
                }
                else if (template.IsBlankDocument)
                {
                    await window.ViewModel.Document.OpenNewFile();
                }
                else
                {
                    await window.OpenTemporaryFile(template.FullPath, null);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Creating a new document failed.", ex);
                dialogsService.ShowGenericErrorDialog();
            }
        }

        /// <summary>A paid template is owned while the application mode holds the add-on of its feature.</summary>
        private void OnApplicationModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            List<string> ownedAddOns = applicationMode.OwnedAddOns.ToList();
            foreach (FileMenuNewFileItemTemplates template in Templates)
            {
                if (paidTemplates.IsPaid(template.FileNameWithoutExtension, out TemplateData templateData))
                {
                    template.IsOwned = ownedAddOns.Contains(templateData.Feature);
                }
            }
        }

        /// <summary>Stops a load that is still running.</summary>
        public void Dispose()
        {
            cancellation.Cancel();
            applicationMode.ModeChanged -= OnApplicationModeChanged;
        }
    }
}
