/*
 * A holder that gathers the services a document view model needs into one object, so they can be
 * handed over as a single constructor argument. The constructor only copies each argument into its
 * property.
 */
#nullable enable
using QuareFen.Telemetry;
using OfficeSuite.Translation;
using QuareFen.Wpf.Themes;
using QuareFen.Wpf.Utils;
using Prism.Events;
using MiraLor.AppMode;
using MiraLor.Commands;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.DialogServices;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemIO;
using MiraLor.OfficeSuiteUrl;
using MiraLor.SessionManagement;
using MiraLor.TagManager.Providers.ProofingOptions;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels.Collaboration;
using QuareFen.BrivoVia;
using QuareFen.Windows.ApplicationRestart;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Settings;

namespace MiraLor.ViewModels
{
    public class DocumentViewModelDependencies
    {
        /// <summary>
        /// Only code in the same assembly can construct this holder, since the constructor is
        /// internal.
        /// </summary>
        internal DocumentViewModelDependencies(
            IEventAggregator messenger,
            ITelreZoIntegration telreZoIntegration,
            ITelreZoLocations telreZoLocations,
            IOfficeSuiteUrlBuilder urlBuilder,
            IWebUrlBuilder webUrlBuilder,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            IFileSystem fileSystem,
            IDialogsService dialogService,
            ICloudDataManager cloudDataManager,
            ITranslationConfigProvider translationConfigProvider,
            ISharedSettingsRepository sharedSettingsRepository,
            IApplicationSettingsRepository applicationSettingsRepository,
            IHttpFileTransfer httpFileTransfer,
            IProofingOptionsConfigProvider proofingOptionsConfigProvider,
            IFileDownloader fileDownloader,
            IApplicationModeViewModel applicationMode,
            IApplicationMode applicationModeService,
            ILocalAppData localAppData,
            ISessionEndManager sessionEndManager,
            IApplicationRestartRegister applicationRestartRegister,
            ITranslator translator,
            IApplicationThemesManager themeManager,
            IDocumentThemesManager documentThemeManager,
            IFunctionalitySupport functionalitySupport,
            ITelemetry telemetry,
            IEditCommandFactory editCommandFactory,
            IGA4Analytics ga4Analytics,
            IWaitCursor waitCursor
        )
        {
            Messenger = messenger;
            TelreZoIntegration = telreZoIntegration;
            TelreZoLocations = telreZoLocations;
            UrlBuilder = urlBuilder;
            WebUrlBuilder = webUrlBuilder;
            BrivoViaService = brivoViaService;
            RecoveryFilesManager = recoveryFilesManager;
            FileSystem = fileSystem;
            DialogService = dialogService;
            CloudDataManager = cloudDataManager;
            TranslationConfigProvider = translationConfigProvider;
            SharedSettingsRepository = sharedSettingsRepository;
            ApplicationSettingsRepository = applicationSettingsRepository;
            HttpFileTransfer = httpFileTransfer;
            ProofingOptionsConfigProvider = proofingOptionsConfigProvider;
            FileDownloader = fileDownloader;
            ApplicationMode = applicationMode;
            ApplicationModeService = applicationModeService;
            LocalAppData = localAppData;
            ThemeManager = themeManager;
            SessionEndManager = sessionEndManager;
            ApplicationRestartRegister = applicationRestartRegister;
            Translator = translator;
            DocumentThemeManager = documentThemeManager;
            FunctionalitySupport = functionalitySupport;
            Telemetry = telemetry;
            EditCommandFactory = editCommandFactory;
            GA4Analytics = ga4Analytics;
            WaitCursor = waitCursor;
        }

        public IEventAggregator Messenger { get; }
        public ITelreZoIntegration TelreZoIntegration { get; }
        public ITelreZoLocations TelreZoLocations { get; }
        public IOfficeSuiteUrlBuilder UrlBuilder { get; }
        public IWebUrlBuilder WebUrlBuilder { get; }
        public IBrivoViaService BrivoViaService { get; }
        public IRecoveryFilesManager RecoveryFilesManager { get; }
        public IFileSystem FileSystem { get; }
        public IDialogsService DialogService { get; }
        /// <summary>
        /// These four services are internal, so they cannot be reached from outside the assembly
        /// even though the class is public.
        /// </summary>
        internal ICloudDataManager CloudDataManager { get; }
        internal ITranslationConfigProvider TranslationConfigProvider { get;}
        internal ISharedSettingsRepository SharedSettingsRepository { get; }
        internal IApplicationSettingsRepository ApplicationSettingsRepository { get; }
        public IHttpFileTransfer HttpFileTransfer { get; }
        public IProofingOptionsConfigProvider ProofingOptionsConfigProvider { get; }
        public IFileDownloader FileDownloader { get; }
        public IApplicationModeViewModel ApplicationMode { get; }
        public IApplicationMode ApplicationModeService { get; }
        public ILocalAppData LocalAppData { get; }
        public IApplicationThemesManager ThemeManager { get; }
        public ISessionEndManager SessionEndManager { get; }
        public IApplicationRestartRegister ApplicationRestartRegister { get; }
        /// <summary>
        /// Translator can be replaced after construction, so code that stores the instance it reads
        /// does not see a later replacement.
        /// </summary>
        public OfficeSuite.Translation.ITranslator Translator { get; set; }
        /// <summary>
        /// CollaborationManager is not a constructor parameter. It stays null until some code
        /// assigns it, so readers must handle null.
        /// </summary>
        public ICollaborationManager? CollaborationManager { get; set; }
        /// <summary>
        /// The private setter is used only by the constructor, so the document theme manager cannot
        /// change after construction.
        /// </summary>
        public IDocumentThemesManager DocumentThemeManager { get; private set; }
        public IFunctionalitySupport FunctionalitySupport { get; }
        public ITelemetry Telemetry { get; }
        public IEditCommandFactory EditCommandFactory { get; }
        public IGA4Analytics GA4Analytics { get; }
        public IWaitCursor WaitCursor { get; }
    }
}
