using System;
using System.Linq;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Utils.FirstStartUpDataProvider;
using QuareFen.BrivoVia;
using QuareFen.Configuration.Installer;
using QuareFen.Feedback;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The document programs' registrations. The common one (104's RegisterCommonDependencies, which the word processor's,
    /// spreadsheet's and presentations' DependencyConfig make): OfficeDocumentApplication's start looks the
    /// program's string tables up through the service locator to choose the UI language.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class DocumentProgramsStartTests
    {
        [Fact]
        public void CommonRegistration_GivesTheStringTablesThatTheStartChoosesTheLanguageWith()
        {
            using (new TempDataHome("documents-"))
            {
                ((IServiceScope)ServiceScope.CreateApplicationScope())
                    .Services
                    .RegisterCommonDependencies(ProcessType.Documents);

                var resources = ServiceLocator.Current.GetInstance<IAppResourcesProvider>();
                Assert.Same(resources, ServiceLocator.Current.GetInstance<IAppResourcesProvider>());
            }
        }
    

        public static TheoryData<string> DocumentPrograms => new TheoryData<string> { "Sheets", "Documents", "Slides", "PDF", "PDFEditor" };

        /// <summary>
        /// Each document program's own registrations (its DependencyConfig, as its App or Bootstrapper runs it on a
        /// desktop install) give what the start resolves first: the install data under the suite's analytics product,
        /// one account service under both its names, the desktop start-up setup (the updater's launcher, the country
        /// code through the account API), the recovery files on the product's data folder, and the feedback sweeper
        /// and the restart register (Windows' own on an install without a package) that the window view model takes, and
        /// the themes that the main window's preparation initialises.
        /// </summary>
        [Theory]
        [MemberData(nameof(DocumentPrograms))]
        public void EachProgramsRegistrations_GiveWhatItsStartResolves(string program)
        {
            using (new TempDataHome("start-"))
            {
                var locator = Setup(program);

                Assert.Equal(string.Empty, locator.GetInstance<IInstallDataRegistries>().GetProductPrimaryNickName());
                Assert.Same(locator.GetInstance<IBrivoViaService>(), locator.GetInstance<BrivoViaService>());
                Assert.IsType<DesktopStartupSetup>(locator.GetInstance<IStartupSetup>());
                Assert.False(locator.GetInstance<IRecoveryFilesManager>().HasFilesForRecovery());
                Assert.NotNull(locator.GetInstance<FeedbackFileSweeper>());
                Assert.IsType<MiraLor.ApplicationRestart.ApplicationRestartRegister>(locator.GetInstance<global::QuareFen.Windows.ApplicationRestart.IApplicationRestartRegister>());
                // The themes that the window's preparation initialises (RenriNia.InitializeResources); the resources are
                // WPF dictionaries (no PresentationFramework under Mono): their registration is what is checked.
                Assert.True(locator.GetInstance<IUnityContainer>().IsRegistered<global::QuareFen.Wpf.Themes.IApplicationResources>());
                Assert.True(locator.GetInstance<global::QuareFen.Wpf.Themes.IThemesSettings>().MultipleThemesSupportEnabled);
                foreach (Type service in WindowPreparationServices)
                    AssertGives(locator, service);
                // Built, as far as Mono can: the idle time that the window view model's happy flow takes (HappyFlowProcessor
                // itself names WPF's Window, which Mono can't load), the post-load actions' standalone trial and the single
                // sign-on's store (CreateSingleSign).
                Assert.NotNull(locator.GetInstance<global::QuareFen.Windows.IIdleTimeProvider>());
                Assert.NotNull(locator.GetInstance<MiraLor.BrivoVia.Upgrade.StandaloneTrial.IStandaloneTrialStarter>());
                using (var singleSignStore = locator.GetInstance<Func<global::QuareFen.Windows.SingleSign.IObservableSingleSignStore>>()())
                    Assert.NotNull(singleSignStore);
            }
        }

        /// <summary>What the window's preparation (104's EldaNix.PrepareWindowViewModel) resolves for the window view model.</summary>
        private static readonly Type[] WindowPreparationServices =
        {
            typeof(Prism.Events.IEventAggregator), typeof(CommunityToolkit.Mvvm.Messaging.IMessenger), typeof(MiraLor.Banderols.UI.IBanderolsViewModel),
            typeof(IRecoveryFilesManager), typeof(MiraLor.FileSystemIO.IFileSystem), typeof(MiraLor.TagManager.Providers.Collaboration.IAutoSaveConfigurationProvider),
            typeof(MiraLor.DialogServices.IDialogsService), typeof(MiraLor.TagManager.Providers.RateUs.IRateUsConfigurationProvider),
            typeof(MiraLor.Settings.InfoPopupSettingsService), typeof(MiraLor.AutoUpdate.IUpdateChannelStore), typeof(OfficeSuite.Settings.ISharedSettingsRepository),
            typeof(MiraLor.BrivoVia.Upgrade.IAbandonedCartActivator), typeof(MiraLor.BrivoVia.Upgrade.IPromoPlansActivator), typeof(MiraLor.ViewModels.AvatarViewModel),
            typeof(MiraLor.Controls.SurveyDuringUsage.ISurveyDuringUsageSettingsProvider), typeof(MiraLor.Controls.SurveyDuringUsage.ISurveyDuringUsageDisplayManager),
            typeof(MiraLor.Utils.Analytics.IGA4Analytics), typeof(MiraLor.Cloud.DataStorage.ICloudDataManager), typeof(global::QuareFen.Telemetry.ITelemetry),
            typeof(Func<MiraLor.Cloud.IProfileImages>), typeof(Func<MiraLor.RateService.IRateProductService>), typeof(MiraLor.UserProductResearchService.IUserResearchService),
            typeof(MiraLor.DialogServices.IEngagementDialogsSessionState), typeof(MiraLor.HappyFlow.IHappyFlowProcessor), typeof(OfficeSuite.BrivoVia.FileTransfer.IHttpFileTransfer),
            typeof(MiraLor.Cloud.ITelreZoIntegration), typeof(global::QuareFen.Constants.AppInfo.BrivoViaAppInfo), typeof(MiraLor.OfficeSuiteUrl.IOfficeSuiteUrlBuilder),
            typeof(global::QuareFen.Wpf.Themes.IThemesManager), typeof(MiraLor.TagManager.Providers.ViewMode.IViewModeConfigurationProvider),
            typeof(MiraLor.Controls.Dialogs.Winback.IWinbackActivator), typeof(MiraLor.AppMode.IApplicationModeViewModel), typeof(MiraLor.AppMode.IApplicationMode),
            typeof(Func<MiraLor.BrivoVia.UserInfo>), typeof(MiraLor.ViewModels.HelpCenterViewModel), typeof(global::QuareFen.BrivoVia.DeviceIdentification.IDeviceIdService),
            typeof(MiraLor.TagManager.Providers.AppLinks.IOfficeSuiteAppsLinksConfigProvider), typeof(global::QuareFen.Windows.SessionManagement.ISessionEndTracker),
            typeof(Func<global::QuareFen.Windows.IDataShareService>), typeof(MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport.IFunctionalitySupport),
            typeof(Func<MiraLor.RecentFiles.RecentFileStorages.LocalStorage.IRecentFoldersStorage>), typeof(Func<MiraLor.ViewModels.IApplicationThemeSelector>),
            typeof(Func<MiraLor.ViewModels.AppSwitcher.IAppSwitcher>), typeof(Func<MiraLor.Referral.CelloReferralViewModel>), typeof(IFeedbackUploadCoordinator),
            typeof(global::QuareFen.BrivoVia.InAppEvents.IFileFirstOpenEventSender),
        };

        /// <summary>
        /// What each program's file menu takes from its container when the window first shows it: the file menu's view
        /// model and its About page; the common file menu's items (MSWindow's, on CommonFileMenuItemsFactory) for the
        /// spreadsheet, the word processor and presentations, whose windows have no menu of their own.
        /// </summary>
        [Theory]
        [MemberData(nameof(DocumentPrograms))]
        public void EachProgramsRegistrations_GiveWhatItsFileMenuTakes(string program)
        {
            using (new TempDataHome("file-menu-"))
            {
                var locator = Setup(program);

                foreach (Type service in FileMenuServices)
                    AssertGives(locator, service);
                if (!program.StartsWith("PDF"))
                {
                    foreach (Type service in CommonFileMenuItemsServices)
                        AssertGives(locator, service);
                    // File › Settings' page, from the factory that the common items' Settings calls.
                    using (var settings = locator.GetInstance<Func<bool, MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsViewModel>>()(true))
                        Assert.NotNull(settings);
                    // The external templates' provider that the common menu hands the New page, built on the program's tag
                    // manager (its template is WPF's, which Mono lacks): the Quick Invoice promo is off until that turns it on.
                    Assert.False(locator.GetInstance<MiraLor.QuickInvoice.IQuickInvoicePromoProvider>().IsAvailable);
                }
            }
        }

        /// <summary>
        /// The recent files list that the window's view model and the file menu's Home and Open pages resolve is the
        /// application's own (the container can't build one: it has no filter to give it).
        /// </summary>
        [Theory]
        [MemberData(nameof(DocumentPrograms))]
        public void EachProgramsRegistrations_HandOutTheApplicationsRecentFiles(string program)
        {
            using (new TempDataHome("recent-files-"))
            {
                var container = Setup(program).GetInstance<IUnityContainer>();

                Assert.True(container.IsRegistered(typeof(global::QuareFen.Presentation.RecentFiles.RecentFilesViewModel)));
            }
        }

        private static readonly Type[] FileMenuServices =
        {
            typeof(MiraLor.AutoUpdate.IUpdateChannelStore), typeof(Func<MiraLor.Controls.FileMenuWindow.Account.ViewModels.IBetaChannelViewModel>),
            typeof(MiraLor.NewFeatures.WhatIsNewFeatures), typeof(MiraLor.AppMode.IApplicationModeViewModel), typeof(MiraLor.AppMode.IApplicationMode),
            typeof(MiraLor.Utils.Analytics.INavigationAnalyticsTracker), typeof(MiraLor.AutoUpdate.IPackageUpdateStatusProvider),
            typeof(MiraLor.OfficeSuiteUrl.IOfficeSuiteUrlBuilder), typeof(Prism.Events.IEventAggregator), typeof(IRecoveryFilesManager),
            typeof(MiraLor.Services.ProfileImages), typeof(MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability),
            typeof(MiraLor.BrivoVia.Upgrade.IUpgrader),
        };

        private static readonly Type[] CommonFileMenuItemsServices =
        {
            typeof(MiraLor.Controls.FileMenuWindow.FileNew.IPaidTemplates), typeof(OfficeSuite.Settings.ISharedSettingsRepository), typeof(IDispatcher),
            typeof(MiraLor.Cloud.ITelreZoIntegration), typeof(MiraLor.Cloud.ITelreZoLocations), typeof(IBrivoViaService),
            typeof(MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport.IFunctionalitySupport), typeof(ILogger), typeof(MiraLor.Utils.Analytics.MSGA4AnalyticsImpl),
            typeof(MiraLor.Controls.FileMenuWindow.FileNew.GetTemplatesPrices), typeof(MiraLor.DialogServices.IDialogsService), typeof(Func<FileMenuPrintViewModel>),
            typeof(MiraLor.Partners.IPartnerProvider), typeof(global::QuareFen.Constants.AppInfo.BrivoViaAppInfo), typeof(Func<MiraLor.BrivoVia.UserInfo>),
            typeof(Func<bool, MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsViewModel>),
            typeof(MiraLor.RecentFiles.RecentFileStorages.LocalStorage.IRecentFoldersStorage),
            typeof(MiraLor.Controls.FileMenuWindow.FileNew.ITemplatesLoader), typeof(MiraLor.FileOpening.ISupportedExtensions),
            typeof(global::QuareFen.Windows.Packages.IResourcePackagesService), typeof(MiraLor.Controls.FileMenuWindow.Home.IDirectoryFileOpener),
            typeof(MiraLor.TagManager.Providers.LoyaltyPromo.ILoyaltyPromoConfigProvider), typeof(MiraLor.Utils.IUriOpener),
            typeof(MiraLor.Controls.Dialogs.GalleTraPromo.LoyaltyPromoStateManager), typeof(global::QuareFen.BrivoVia.DeviceIdentification.IDeviceIdService),
            typeof(Func<MiraLor.Controls.FileMenuWindow.IFileMenu, MiraLor.Controls.FileMenuWindow.Home.ISharedFileOpener>), typeof(MiraLor.Utils.Analytics.IGA4Analytics),
        };

        /// <summary>
        /// The container gives the service: it registers it (what a registration builds may reach WPF, which Mono
        /// lacks), or the service is a class (or a Func of one) that the container builds itself.
        /// </summary>
        private static void AssertGives(IServiceLocator locator, Type service)
        {
            Type built = service.IsGenericType && service.Name.StartsWith("Func`") ? service.GetGenericArguments().Last() : service;
            var container = locator.GetInstance<IUnityContainer>();
            Assert.True(container.IsRegistered(service) || container.IsRegistered(built) || !built.IsAbstract, service.ToString());
        }

        /// <summary>The program's own registrations, as its App or Bootstrapper runs them on a desktop install.</summary>
        internal static IServiceLocator Setup(string program)
        {
            switch (program)
            {
                case "Sheets": SpreadsheetApp.DIConfig.DependencyConfig.Setup(); break;
                case "Documents": WordApp.DIConfig.DependencyConfig.Setup(); break;
                case "Slides": PowerPoint.DIConfig.DependencyConfig.Setup(); break;
                case "PDFEditor": PDFEditorApp.DIConfig.DependencyConfig.Setup(); break;
                default: PDFViewerApp.DIConfig.DependencyConfig.Setup(); break;
            }
            var locator = ServiceLocator.Current;
            // Windows' package query (kernel32) is not there under Mono: the install answers as the detector does.
            locator.GetInstance<IUnityContainer>().RegisterInstance<IDeploymentContext>(new DetectedInstall());
            return locator;
        }

        private sealed class DetectedInstall : IDeploymentContext
        {
            public DeploymentType DeploymentType => DeploymentTypeDetector.DeploymentType;
        }
    }
}
