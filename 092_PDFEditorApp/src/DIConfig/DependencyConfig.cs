/*
 * Builds the application's dependency-injection container at startup. Setup takes the services
 * collection of a new application scope and adds shared common, theme and PDF registrations first,
 * then deployment-specific ones, then the editor's own bindings.
 * RegisterPlatformSpecificDependencies reads the detected deployment type once and picks either a
 * Microsoft Store set or a desktop and side-loading set. Inside the Store set, it also picks
 * between one-off and subscription purchase bindings. Many configuration interfaces are bound to
 * the one tag-manager-backed provider class, and the dialog service is likewise bound under
 * several interfaces.
 */
using System;
using QuareFen.Core;
using QuareFen.BrivoVia;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.AppMode.ViewModeConfigProvider;
using MiraLor.AutoUpdate;
using MiraLor.Banderols.UI;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.Login.OneOff;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.SurveyDuringUsage;
using MiraLor.DialogServices;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.BrivoVia.Features;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.NewFeatures;
using MiraLor.Partners.EvdeRel;
using MiraLor.PostLoadActions;
using MiraLor.RateService;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AIAssistant;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.EmailAttachment;
using MiraLor.Utils.ProductName;
using MiraLor.ViewModels;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.InApps;
using MiraLor.WindowsStore.SubscriptionFeaturesProvider;
using QuareFen.Wpf.Controls;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using PDFCommon.DIConfig;
using PDFEditor.Apps.Common.TagManager.Configurations;
using PDFEditorApp.Banderols;
using PDFEditorApp.Dialogs;
using PDFEditorApp.GoPremium;
using PDFEditorApp.InApps;
using PDFEditorApp.LockedFeatures;
using PDFEditorApp.PostLoadActions;
using PDFEditorApp.Settings;
using PDFEditorApp.TagManager;
using PDFEditorApp.TagManager.Configurations;
using PDFEditorApp.EvdeRel;
using PDFEditorApp.Updates;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels;
using PDFEditorApp.WebLogin;
using PDFEditorApp.WindowsStore;
using PDFEditorApp.WindowsStore.GoPremium;
using PDFEditorApp.WindowsStore.LockedFeatures;
using PDFEditorApp.WindowsStore.PurchaseVerifiers;
using PDFEditorCommon.AppInfo;
using HelpCenterViewModel = PDFEditorApp.ViewModels.HelpCenterViewModel;

namespace PDFEditorApp.DIConfig
{
    /// <summary>
    /// Static registry of the service bindings for the PDF editor process; it keeps no state and
    /// only writes into the scope that Setup creates.
    /// </summary>
    internal static class DependencyConfig
    {
        /// <summary>
        /// The order of steps is shared library registrations, then the deployment-dependent block,
        /// then the editor-wide bindings, all added to the same collection.
        /// </summary>
        public static void Setup()
        {
            // Every registration below, including those made by the platform-specific helper, goes
            // into this one services collection of a freshly created application scope.
            var services = ServiceScope.CreateApplicationScope().Services;

            // ProcessType.PdfEditor tells the shared registration which process these common
            // services are being set up for.
            services.RegisterCommonDependencies(ProcessType.PdfEditor);
            // The four type arguments choose the concrete theme settings, document theme
            // resources, multi-theme support and image library that the theme services are built
            // on.
            services.RegisterThemesDependencies<QuareFen.Wpf.Controls.Themes.ThemesSettings, MiraLor.Themes.DocumentThemeResources, QuareFen.Wpf.Controls.Themes.MultipleThemesSupport, SynchronizerApp.SynchronizerImageLibrary>();
            services.RegisterPdfCommonServices();

            // Runs the deployment-dependent registrations after the shared library ones and before
            // the editor-wide bindings that follow.
            RegisterPlatformSpecificDependencies(services);

            services.AddTransient<WhatIsNewFeatures, PdfEditorWhatIsNew>();
            services.AddTransient<IViewModeConfigurationProvider, DisabledViewModeConfigProvider>();
            services.AddTransient<ISmartPassUrl, PdfEditorSmartPassUrl>();
            services.AddTransient<IProductId, PdfEditorProductId>();
            services.AddTransient<IApplicationModeSettings, ApplicationModeSettings>();
            services.AddTransient<IGoogleClientId, PdfEditorGoogleClientId>();
            // PdfEditorDialogService is registered under its own type and under three dialog
            // interfaces. The dialog and activate-key bindings are singletons, while the update
            // dialog binding is transient.
            services.AddSingleton<PdfEditorDialogService>();
            services.AddSingleton<IDialogsService, PdfEditorDialogService>();
            services.AddTransient<IUpdateDialogService, PdfEditorDialogService>();
            services.AddSingleton<IActivateKeyDialogService, PdfEditorDialogService>();
            services.AddTransient<IUpdateMessages, PdfExtraUpdateMassages>();
            services.AddTransient<ShareMessageBodyProvider, PdfExtraShareMessageBodyProvider>();
            services.AddTransient<IFeatureLocker, PdfExtraFeatureLocker>();
            // The premium features' texts, which 104's OfficeOpenFileConverter takes (the window asks it of each file but a PDF).
            services.AddSingleton<ILockedFeatures>(_ => new PdfExtraLockedFeatures(new PdfEditorRelatedFeatures()));
            services.AddTransient<MiraLor.AppMode.Purchases.IPurchaseVerifier, PdfEditorPurchaseVerifier>();
            services.AddTransient<IRateProductService, PdfExtraDummyRateProductService>();

            services.RegisterTagManagerProxyFactory();
            
            // PdfExtraTagManagerConfigProvider is a singleton under its own type. The same class
            // is then bound as a transient for each tag-manager-backed configuration interface
            // below, so all of these settings lookups are answered by this one class.
            services.AddSingleton<PdfExtraTagManagerConfigProvider>();
            services.AddTransient<ITagManagerSetup, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IRateUsConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IMultiYearPlansConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IInAppsConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IUwpInAppsConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IOneOffDownloadUrlConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IHelpCenterConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IWebView2CartConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<OfficeSuite.TagManager.PDFExtra.IInAppsWithDisabledTrialConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IABTestGroup, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IRateUsConfigurationProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<ILongTermFreeUserPromoConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IAdsConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<ITagManagerBoolProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IGoPremiumConfigurationProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IGoogleAnalyticsConfig, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IAppLinksConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IPdfExtraAppLinksConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IPersonalPromoAdmission, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<ITranslationConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IAIAssistantConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<ITorlatixConsumablesConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<IConsumablesConfigProvider, PdfExtraTagManagerConfigProvider>();
            services.AddTransient<ITrialWithoutCardConfigProvider, PdfExtraTagManagerConfigProvider>();

            services.AddTransient<ILockedFeatureDialogService, PdfExtraLockedFeaturesDialogService>();
            services.AddSingleton<IWebCartManager, WebCartManager>();
            // Registers a factory delegate rather than a view model. Each call resolves a new
            // PdfExtraWindowViewModel from the provider, with DependencyOverride supplying the
            // given window parameters, so callers pass per-window arguments while the container
            // fills the rest.
            services.AddTransient<Func<IWindowViewModelParams, PdfExtraWindowViewModel>>(provider => parameters => provider.GetService<PdfExtraWindowViewModel>(DependencyOverride.With(parameters)));

            services.AddSingleton<HelpCenterViewModel>();
            services.AddSingleton<UpgradableSubscriptionIdProcessor>();

            // Beta and update channel services are bound to empty implementations, and
            // EmptyUpdateChannelStore serves both the channel store and the channel interface.
            services.AddTransient<IBetaChannelViewModel, EmptyBetaChannelViewModel>();
            services.AddTransient<IUpdateChannelStore, EmptyUpdateChannelStore>();
            services.AddTransient<IUpdateChannel, EmptyUpdateChannelStore>();
            services.AddTransient<IOneOffDetails, PdfExtraOneOffDetails>();
            // WebCartManager also fills IWebViewFolder, bound as transient even though its
            // IWebCartManager binding above is a singleton.
            services.AddTransient<IWebViewFolder, WebCartManager>();

            services.RegisterRecentFilesRepository();
            services.AddTransient<IProductNameProvider, PdfEditorProductNameProvider>();
            // Survey during usage is bound to a disabled display manager, in the same way that
            // view mode uses DisabledViewModeConfigProvider earlier.
            services.AddTransient<ISurveyDuringUsageDisplayManager, DisabledSurveyDuringUsageDisplayManager>();
            services.AddTransient<IEmailConsentDialogProvider, EmailConsentDialogProvider>();
        }

        /// <summary>
        /// Adds the bindings that differ by how the app was installed. It reads the deployment type
        /// once and takes exactly one of two branches.
        /// </summary>
        private static void RegisterPlatformSpecificDependencies(IServiceCollection services)
        {
            var deploymentType = DeploymentTypeDetector.DeploymentType;
            
            // Microsoft Store branch: it adds packaged-app services and Store services with the
            // "PdfEditor-Windows-Uwp" tag-manager container id, then the UWP in-app,
            // locked-feature and post-load implementations.
            if (deploymentType.IsMicrosoftStore())
            {
                services.RegisterCommonPackageDependencies();
                services.RegisterCommonMicrosoftStoreDependencies(tagManagerContainerId: "PdfEditor-Windows-Uwp");
                
                // UwpPdfExtraInAppsProvider answers both the in-app list interface and the
                // featured in-app interface.
                services.AddTransient<IInApps, UwpPdfExtraInAppsProvider>();
                services.AddTransient<IFeaturedInApp, UwpPdfExtraInAppsProvider>();
                services.AddTransient<IPostLoadActionsDirectorFactory, MiraLor.WindowsStore.PostloadActions.MicrosoftStorePostloadActionsDirectorFactory>();
                services.AddTransient<ILockedFeatureDialogFactory, UwpLockedFeatureDialogFactory>();

                // The factory runs when the interface is first resolved, so the subscription ids
                // are read from AppConfiguration.SupportedPdfExtraSubscriptionIds at that moment
                // and held by the singleton.
                services.AddSingleton<IUwpInAppIdsProvider>(_ => new PdfExtraStoreInAppIds(AppConfiguration.SupportedPdfExtraSubscriptionIds));

                services.AddTransient<IProductFeatures, UwpPdfExtraFeatures>();
                services.AddTransient<IGeneralPremiumFeatures, UwpPdfEditorGeneralPremiumFeatures>();

                // One-off detection happens once per Setup call, so the purchase mode chosen here
                // stays fixed for the container's lifetime.
                var oneOffIdentifier = new PdfExtraOneOffIdentifier();

                // A detected one-off install swaps the purchase verifier, default in-app features
                // and app info together for their one-off variants. Otherwise the subscription
                // variants are registered.
                if (oneOffIdentifier.Detect())
                {
                    services.AddTransient<MiraLor.AppMode.Purchases.IPurchaseVerifier, UwpPdfEditorOneOffPurchaseVerifier>();
                    services.AddTransient<IInAppDefaultFeatures, PdfEditorOneOffInAppDefaultFeatures>();
                    services.AddTransient<IAppInfo, UwpPdfEditorOneOffAppInfo>();
                }
                else
                {
                    services.AddTransient<MiraLor.AppMode.Purchases.IPurchaseVerifier, UwpPdfEditorPurchaseVerifier>();
                    services.AddTransient<IInAppDefaultFeatures, PdfEditorInAppDefaultFeatures>();
                    services.AddTransient<IAppInfo, UwpPdfEditorAppInfo>();
                }
            }
            else
            {
                // Non-Store branch: the shared desktop and side-loading registrations go in first,
                // then at most one of the side-loading or desktop extras, then the WPF bindings
                // that apply to both.
                services.RegisterCommonDesktopAndSideLoadingDependencies();
                
                if (deploymentType.IsSideLoading())
                {
                    // Side-loaded installs use the "PdfEditor-Windows-Wpf" tag-manager container
                    // and also get the packaged-app services, which plain desktop installs do not
                    // get here.
                    services.RegisterCommonSideLoadingDependencies(tagManagerContainerId: "PdfEditor-Windows-Wpf");
                    services.RegisterCommonPackageDependencies();
                }
                else if (deploymentType.IsDesktop())
                {
                    services.RegisterCommonDesktopDependencies();
                }
                
                // Trial availability is registered as a singleton in this branch; the Store branch
                // above adds no binding for it.
                services.AddSingleton<ITrialAvailability, WpfPdfExtraTrialAvailability>();
                services.AddTransient<IAppInfo, WpfPdfEditorAppInfo>();
                // WpfPdfEditorUpgraderViewModel serves both the general upgrader interface and the
                // PDF-specific one.
                services.AddTransient<IUpgrader, WpfPdfEditorUpgraderViewModel>();
                services.AddTransient<IPdfExtraUpgrader, WpfPdfEditorUpgraderViewModel>();
                services.AddTransient<IPostLoadActionsDirectorFactory, WpfPdfEditorPostloadActionsDirectorFactory>();

                services.AddTransient<IGoPremiumConfigurationProvider, PdfExtraTagManagerConfigProvider>();
                services.AddTransient<ITrialConfigurationProvider, PdfExtraTagManagerConfigProvider>();
                services.AddSingleton<IPromoAvailability, PromoAvailability>();
                // WpfPdfExtraInAppsProvider is a singleton under its own type and is also bound as
                // a transient for the multi in-app, in-app and featured in-app interfaces.
                services.AddSingleton<WpfPdfExtraInAppsProvider>();
                services.AddTransient<IWpfPdfExtraMultiInAppsProvider, WpfPdfExtraInAppsProvider>();
                
                services.AddTransient<IInApps, WpfPdfExtraInAppsProvider>();
                services.AddTransient<IFeaturedInApp, WpfPdfExtraInAppsProvider>();
                services.AddTransient<IMultiplePlansConfigProvider, DisabledMultiplePlansConfigProvider>();
                services.AddTransient<IProductFeatures, PdfExtraFeatures>();
                services.AddTransient<IGeneralPremiumFeatures, PdfEditorGeneralPremiumFeatures>();

                services.AddTransient<IGoogleAnalyticsConfig, PdfExtraTagManagerConfigProvider>();

                // Startup login, cart links and abandoned purchase settings come from the
                // tag-manager provider in this branch, while the Store branch binds none of them.
                services.AddTransient<IStartupLoginConfigurationProvider, PdfExtraTagManagerConfigProvider>();

                services.AddTransient<ICartLinksConfigProvider, PdfExtraTagManagerConfigProvider>();
                services.AddTransient<IAppLinksConfigProvider, PdfExtraTagManagerConfigProvider>();
                services.AddTransient<IPdfExtraAppLinksConfigProvider, PdfExtraTagManagerConfigProvider>();

                services.AddTransient<IAbandonedPurchaseConfigProvider, PdfExtraTagManagerConfigProvider>();
                // The launcher factory gets the logger from the provider at resolution time and
                // always targets the "PdfEditorUpdate.exe" executable.
                services.AddTransient<IServiceLauncher>(sp => new WpfServiceLauncher(sp.GetService<QuareFen.Core.Contracts.Interfaces.ILogger>(), "PdfEditorUpdate.exe"));
                
                // The banderols view model is a singleton under its own type and is also bound
                // under IBanderolsViewModel.
                services.AddSingleton<WpfPdfExtraBanderolsViewModel>();
                services.AddSingleton<IBanderolsViewModel, WpfPdfExtraBanderolsViewModel>();
            }
        }
    }
}
