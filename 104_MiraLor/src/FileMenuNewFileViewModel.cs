using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.FileNew;
using MiraLor.DialogServices;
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
    /// not own is offered for purchase instead.
    /// </summary>
    public class FileMenuNewFileViewModel : BindableBase, IFileMenuHomeScreenNew, IDisposable
    {
        private readonly IFileMenu fileMenu;
        private readonly IPaidTemplates paidTemplates;
        private readonly IUpgrader upgrader;
        private readonly ITemplatesLoader templatesLoader;
        private readonly IExternalFileMenuTemplateProvider externalTemplateProvider;
        private readonly ILogger logger;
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

        public bool HasTemplateLanguagesInstalled => TemplatesLanguages.Count > 0;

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
        }

        /// <summary>
        /// A blank entry makes a new document, an owned template opens as a new copy, an external one opens itself;
        /// the file menu then closes. A template that the user has not bought is offered through the add-on purchase.
        /// </summary>
        private async Task CreateAsync(FileMenuNewFileItemTemplates template)
        {
            try
            {
                if (!template.IsOwned)
                {
                    await upgrader.BuyAddOn("FileMenuNew", paidTemplates.GetInAppByTemplateId(template.FileNameWithoutExtension), null);
                    return;
                }

                fileMenu.Close();
                MSWindow window = EldaNix.Current.MainWindow as MSWindow;
                if (template is ExternalFileMenuTemplate external)
                {
                    await external.OpenAsync(cancellation.Token);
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
            }
        }

        /// <summary>Stops a load that is still running.</summary>
        public void Dispose()
        {
            cancellation.Cancel();
        }
    }
}
