/*
 * Builds the application's dependency-injection setup. The public entry on IApplicationScope fills
 * the root service collection with the shell, platform and application registrations. It then adds
 * child-scope setups for mail composition, the account and import wizards, account settings and
 * localization. Many registrations are Func<...> factory delegates that resolve a type with
 * DependencyOverride values, so callers supply run-time data (an account, a wizard context, an
 * email address) and the container supplies the rest. Composer windows and account settings get
 * their own child scopes, created per call and torn down through callbacks. Platform registrations
 * branch once on the detected deployment type, so only the packaged or the desktop variants of the
 * application object and the global settings are added.
 */
using CommunityToolkit.Mvvm.Messaging;
using QuareFen;
using QuareFen.Configuration;
using QuareFen.Constants;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.Monetization;
using QuareFen.Presentation;
using QuareFen.Telemetry;
using QuareFen.Utils;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Packages;
using QuareFen.Wpf;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Dialogs;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.Controls.FileMenuWindow.About;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.FileSystemInteractions;
using MiraLor.LockedFeatures;
using MiraLor.NewFeatures;
using MiraLor.Utils.Analytics;
using QuareFen.Platform;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Calendar.Wpf;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Localization;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Wpf;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.App.Commands;
using OfficeSuite.Organizer.App.Configuration;
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.App.ImportWizard;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.Services;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.App.Notifications;
using OfficeSuite.Organizer.App.Services;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.App.ViewModels.AccountSettings;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Notifications;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;
using OfficeSuite.Organizer.Localization;
using OfficeSuite.Organizer.Rpc.CommandService;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Wpf.Controls.TreeView;
using OfficeSuite.Mail.Wpf.Services;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.App.Windows;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using AppConfig = OfficeSuite.Organizer.App.Configuration.AppConfig;
using AccountViewModel = OfficeSuite.Mail.Wpf.ViewModels.FileMenu.AccountViewModel;
using EmailAddress = OfficeSuite.Mail.AutoConfiguration.EmailAddress;
using ICalendarSettings = OfficeSuite.Calendar.Core.Configuration.ICalendarSettings;
using ISystemEvents = OfficeSuite.Organizer.Core.ISystemEvents;
namespace OfficeSuite.Organizer.App;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// Entry point on the root scope; it only adds registrations and resolves nothing itself. The
    /// trailing AddOrganizerAppApplicationServices call binds to the private IServiceCollection
    /// overload further down, not back to this method, because its receiver is rootScope.Services
    /// rather than a scope.
    /// </summary>
    public static IApplicationScope AddOrganizerAppApplicationServices(this IApplicationScope rootScope)
    {
        // Order in this chain: the layout shell provider first, then the platform registrations
        // (which hold the deployment-specific IUIApplication and IGlobalSettings), then the
        // application services.
        rootScope.Services
            .AddMainLayoutShellViewModelRegistrations(
                layoutContainer =>
                {
                    // These lines run only when IMainLayoutViewModelProvider is first resolved,
                    // not here. Each maps a MainLayoutType value to the shell view model
                    // registered for it.
                    layoutContainer.RegisterLayoutViewModel<MailShellViewModel>(MainLayoutType.Mail);
                    layoutContainer.RegisterLayoutViewModel<CalendarShellViewModel>(MainLayoutType.Calendar);
                    layoutContainer.RegisterLayoutViewModel<ContactsShellViewModel>(MainLayoutType.Contacts);
                })
            .AddPlatformSpecificDependencies()
            .AddOrganizerAppApplicationServices();

        // Scope-level setups. Most of them register factories that create child scopes on demand
        // instead of resolving anything now. The two wizard setups also add window factories taken
        // from the windows manager.
        rootScope
            .AddMailAutoConfigurationServices()
            .AddMailComposerWindowScope()
            .AddAccountWizzard()
            .AddImportWizard()
            .AddAccountSettingsScope()
            .AddLocalization();

        // Organizer specific
        rootScope.Services.AddTransient<IAppConfig, AppConfig>();
        // The factory keeps a delegate, so the GraphFirebaseConfig is built from
        // AppConfiguration.FirebaseWebAppConfig only when the factory invokes it, not at
        // registration.
        rootScope.Services.AddSingleton(_ => new GraphFirebaseConfigFactory(
                () => new GraphFirebaseConfig(AppConfiguration.FirebaseWebAppConfig)));
        // Same pattern for the relay API config. The device id is fetched from IDeviceIdService
        // inside the delegate, so the id service is resolved only when a config is built. The
        // provider used is the one that created this singleton.
        rootScope.Services.AddSingleton(
                provider => new GraphRelayApiConfigFactory(
                    () => new GraphRelayApiConfig(provider.GetService<IDeviceIdService>().GetDeviceId())));

        // Returning the same scope lets callers chain further scope extensions after this one.
        return rootScope;
    }

    /// <summary>
    /// Registers one shared Func&lt;MailCompositionContext, MailComposerWindow&gt;. Each call of
    /// that delegate makes a fresh child scope, so every composer window has its own view model and
    /// window instances even though both are singletons inside the scope.
    /// </summary>
    private static IApplicationScope AddMailComposerWindowScope(this IApplicationScope applicationScope)
    {
        applicationScope.Services
            .AddSingleton(
                provider => new Func<MailCompositionContext, MailComposerWindow>(
                    (MailCompositionContext mailCompositionContext) =>
                    {
                        // The child scope is made from the applicationScope captured when this
                        // registration was added. It gets only the registrations from
                        // AddMailCompositionRegistrations.
                        OfficeSuite.DependencyInjection.IServiceProvider mailCompositionServices = applicationScope.CreateChildScope<IMailCompositionService>(
                            mailCompositionScope =>
                            {
                                mailCompositionScope.AddMailCompositionRegistrations();
                            });

                        // The view model is resolved first, with the caller's composition context
                        // supplied as an override. The window is then resolved from that same
                        // child scope.
                        var mailComposerWindowViewModel = mailCompositionServices
                            .GetService<ComposeWindowViewModel>(
                                DependencyOverride.With(mailCompositionContext));

                        MailComposerWindow mailComposerWindow = mailCompositionServices.GetService<MailComposerWindow>();

                        // A local function is used as the handler so that it closes over this
                        // call's mailCompositionServices. Each window therefore tears down only
                        // its own scope.
                        EventHandler windowClosedHandler = OnMailComposerWindowClosedHandler;
                        mailComposerWindow.Closed += windowClosedHandler;

                        return mailComposerWindow;

                        void OnMailComposerWindowClosedHandler(object s, EventArgs e)
                        {
                            // Teardown is queued on the application dispatcher with InvokeAsync
                            // instead of running inside the Closed event. It runs after the
                            // current close handling has returned, and GC.Collect follows in the
                            // same queued callback.
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                mailCompositionServices.Teardown();
                                GC.Collect();
                            });
                        }
                    }));

        return applicationScope;
    }

    /// <summary>
    /// Registrations for one composition child scope. Because each composer call makes a new scope,
    /// "singleton" here means one view model and one window per composer window.
    /// </summary>
    private static IServiceScope<IMailCompositionService> AddMailCompositionRegistrations(
        this IServiceScope<IMailCompositionService> compositionScope)
    {
        var services = compositionScope.Services;

        services
            .AddSingleton<ComposeWindowViewModel>()
            .AddSingleton<MailComposerWindow>();

        return compositionScope;
    }

    /// <summary>
    /// Public so that the wizard scope's callback in AddAccountWizzard can call it on the wizard's
    /// own service collection. It holds the page factories plus the services the wizard's pages and
    /// strategy resolve.
    /// </summary>
    public static IServiceCollection AddWizardScopeRegistrations(this IServiceCollection services)
    {
        // Register page factories (AccountWizardPageStrategy depends on Func<TAccountPage>)
        AddAccountWizardPageFactory<AutomaticSetupPage>(services);
        // Every page type the wizard can show needs its own line here. The generic helper below
        // builds the factory, so each page is resolved with the caller's AccountWizardContext.
        AddAccountWizardPageFactory<ChooseKnownServerPage>(services);
        AddAccountWizardPageFactory<DisplayNameOnlyPage>(services);
        AddAccountWizardPageFactory<ManualSetupPage>(services);
        AddAccountWizardPageFactory<OAuthSetupPage>(services);
        AddAccountWizardPageFactory<WelcomePage>(services);
        AddAccountWizardPageFactory<CalendarCredentialsPage>(services);
        AddAccountWizardPageFactory<FinishPage>(services);
        AddAccountWizardPageFactory<ExchangeSetupPage>(services);

        // MailConnectionSettingsIterator is used as context-dependent factory
        services.AddTransient<Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsIterator>>(
            sp => (emailAddress, settingsPair) =>
            {
                // IAutoConfiguration is resolved inside the delegate, so GetSources is called
                // afresh for every iterator the factory makes, not once at registration.
                var settings = sp.GetService<IAutoConfiguration>();

                // The address, the settings pair and the current sources are supplied as overrides
                // in a collection expression when the iterator is resolved. The settings-provider
                // factory below follows the same pattern with two overrides.
                return sp.GetService<MailConnectionSettingsIterator>([
                    DependencyOverride.With(emailAddress),
                    DependencyOverride.With(settingsPair),
                    DependencyOverride.With(settings.GetSources())
                ]);
            })
            .AddTransient<IAccountWizardConnectionTester, AccountWizardConnectionTester>()
            .AddTransient<IAccountConfigurationContextFactory, AccountConfigurationContextFactory>()
            .AddTransient<Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider>>(
                sp => (emailAddress, mailSettingsPair) => sp.GetService<MailConnectionSettingsProvider>([
                    DependencyOverride.With(emailAddress),
                    DependencyOverride.With(mailSettingsPair)
                ]))
            .AddSingleton<IAccountWizardAnalyticsService, AccountWizardAnalyticsService>()
            .AddSingleton<IExchangeAccountWizardContextService, ExchangeAccountWizardContextService>()
            .AddSingleton<IGraphAccountWizardContextService, GraphAccountWizardContextService>();

        // Returning the collection lets the wizard's scope callback chain after this call.
        return services;
    }

    /// <summary>
    /// AddWizard receives the page base type, context, page factory map, page strategy and main
    /// view model types. Its callback fills the wizard's own scope through
    /// AddWizardScopeRegistrations.
    /// </summary>
    private static IApplicationScope AddAccountWizzard(this IApplicationScope applicationScope)
    {
        applicationScope
            .AddWizard<AccountWizardPage, AccountWizardContext, AccountWizardPageFactoryMap, AccountWizardPageStrategy,
                AccountWizardMainViewModel>(wizardScope =>
            {
                wizardScope.Services
                    .AddWizardScopeRegistrations();
            });

        // The window factory is the windows manager itself, cast with as. If the registered
        // IWindowsManager did not implement IAccountWizardWindowFactory, the cast would yield null
        // rather than throw.
        applicationScope.Services
            .AddSingleton<IAccountWizardWindowFactory>(sp => sp.GetService<IWindowsManager>() as IAccountWizardWindowFactory);

        return applicationScope;
    }

    /// <summary>
    /// Constrained to AccountPageViewModel. Each call of the registered Func resolves TAccountPage
    /// with the given AccountWizardContext as an override.
    /// </summary>
    private static void AddAccountWizardPageFactory<TAccountPage>(IServiceCollection services)
        where TAccountPage : AccountPageViewModel
    {
        services.AddTransient<Func<AccountWizardContext, TAccountPage>>(sp =>
            context => sp.GetService<TAccountPage>(DependencyOverride.With(context)));
    }

    /// <summary>
    /// The register callback is not run at registration. It runs inside the singleton factory the
    /// first time IMainLayoutViewModelProvider is resolved, and BuildProvider receives the
    /// resolving service provider.
    /// </summary>
    private static IServiceCollection AddMainLayoutShellViewModelRegistrations(
        this IServiceCollection serviceCollection,
        Action<IMainLayoutViewModelCollection> register)
    {
        return serviceCollection.AddSingleton<IMainLayoutViewModelProvider>(
            serviceProvider =>
            {
                // A fresh collection is made inside the factory, so the mappings exist only once
                // the provider is first requested.
                var collection = new MainLayoutViewModelCollection();

                register(collection);

                // Only the built provider is kept as the singleton; the collection itself is not
                // registered.
                return collection.BuildProvider(serviceProvider);
            });
    }

    /// <summary>
    /// Shared by the store and sideloading branches of AddPlatformSpecificDependencies; the desktop
    /// branch registers its own pair instead.
    /// </summary>
    private static IServiceCollection RegisterOrganizerPackageDependencies(this IServiceCollection services)
    {
        // Common package registrations go first. The IUIApplication and IGlobalSettings
        // registrations after them are the packaged ones: PackagedApplication and
        // GlobalSettingsUwp.
        services.RegisterCommonPackageDependencies();

        services
            .AddSingleton<IUIApplication, PackagedApplication>()
            .AddSingleton<IGlobalSettings>(
                provider =>
                {
                    // The settings object is resolved and its CefCachePath is set before it is
                    // returned. Anything that takes IGlobalSettings therefore already sees the
                    // cache path from PathConstants.
                    var applicationSettings = provider.GetService<GlobalSettingsUwp>();

                    applicationSettings.CefCachePath = PathConstants.CefCachePath;

                    return applicationSettings;
                });

        return services;
    }

    /// <summary>
    /// Called once from the public entry. Which registrations are added depends on the deployment
    /// type read during that call.
    /// </summary>
    private static IServiceCollection AddPlatformSpecificDependencies(this IServiceCollection services)
    {
        // Common
        services.RegisterApplicationSettingsDependencies(Path.Combine(PathConstants.ApplicationDataDirectory, "mail-settings.dat"));

        // ProcessType.Mail and the string form of ApplicationID.Mail identify the process to the
        // common registrations.
        services.RegisterCommonDependencies(ProcessType.Mail, ApplicationID.Mail.ToString());
        services.RegisterRecordFeedbackDependencies(false);
        // The themes that the App's InitializeResources reads: settings, resources, support and images.
        services.RegisterThemesDependencies<MailThemesSettings, ApplicationResources, SingleThemeSupport, MailImageLibrary>();

        // WPF
        services.RegisterWpfDialogFramework();
        services.RegisterTelreZoSetupTip();

        // The deployment type is read once and tested in order: store, sideloading, desktop. The
        // first match wins, and a type matching none of them adds none of the three blocks.
        DeploymentType deploymentType = DeploymentTypeDetector.DeploymentType;

        // Store installs get the packaged application and settings plus the store-only
        // registrations. No other branch adds RegisterUetDraraTorConversionTracking.
        if (deploymentType.IsMicrosoftStore())
        {
            // Packaged
            services.RegisterOrganizerPackageDependencies();
            services.RegisterCommonMicrosoftStoreDependencies();
            services.RegisterUetDraraTorConversionTracking();
        }
        else if (deploymentType.IsSideLoading())
        {
            // Packaged
            services.RegisterOrganizerPackageDependencies();
            // Sideloaded and desktop installs share the same setup.
            services.RegisterCommonDesktopAndSideLoadingDependencies();
            // Sideloading combines the packaged registrations with the desktop-and-sideloading
            // set, then adds its own registrations last.
            services.RegisterCommonSideLoadingDependencies();
        }
        else if (deploymentType.IsDesktop())
        {
            // Desktop installs are not packaged, so IUIApplication is WpfApplication and the
            // global settings come from GlobalSettingsWpf.
            services.RegisterCommonDesktopAndSideLoadingDependencies();
            services.RegisterCommonDesktopDependencies();

            services
                .AddSingleton<IUIApplication, WpfApplication>()
                .AddSingleton<IGlobalSettings>(
                    provider =>
                    {
                        var applicationSettings = provider.GetService<GlobalSettingsWpf>();

                        // Same cache path as the packaged branch, so CEF sees one location
                        // whatever the deployment type.
                        applicationSettings.CefCachePath = PathConstants.CefCachePath;

                        return applicationSettings;
                    });
        }

        // Added after the deployment branch, so these registrations hold for every deployment
        // type.
        services
            .AddSingleton<IPopupService<CalloutPopupSettings>, PopupService>()
            .AddSingleton<IPendingPopupService, PendingPopupService>()
            // Locked Features, Tips of the Day & Welcome Dialog
            .AddTransient<IRelatedFeatures, OrganizerRelatedFeatures>()
            .AddTransient<ILockedFeatures, OrganizerLockedFeatures>()
            .AddTransient<ITipsOfTheDay, OrganizerTipsOfTheDay>()
            // The what's-new list that the file menu's About page (FileMenuAboutViewModel, below) takes.
            .AddTransient<WhatIsNewFeatures, OrganizerWhatIsNew>()
            .AddTransient<IWelcomeDialogData, OrganizerWelcomeDialogData>()
            // The start's language provider (its Code is set from the chosen culture) and the main window's survey display manager.
            .AddSingleton(_ => FourLetterLanguageProvider.Instance)
            .AddTransient<MiraLor.Controls.SurveyDuringUsage.ISurveyDuringUsageDisplayManager, MiraLor.Controls.SurveyDuringUsage.SurveyDuringUsageDisplayManager>()
            .AddSingleton<ILocalAppData>(provider => new LocalAppData("LorvoTec"));

        return services;
    }

    /// <summary>
    /// Fills the root collection with the application's own services and is called from the public
    /// entry after the platform registrations. Mostly interface-to-implementation mappings and Func
    /// factories that pass run-time values as overrides; nothing is resolved until the container is
    /// used.
    /// </summary>
    private static void AddOrganizerAppApplicationServices(this IServiceCollection services)
    {
        services
            .AddSingleton<ITelemetry>(_ => MsTelemetry.Instance)
            // One file logger for the application, made by the shell's LoggerFactory from the global settings.
            .AddSingleton<OfficeSuite.Framework.ILogger>(provider => provider.GetService<OfficeSuite.Organizer.Shell.Core.LoggerFactory>().Create())
            .AddSingleton(provider => new FileMenuAboutViewModel(
                provider.GetService<IUpdateChannelStore>(),
                provider.GetService<Func<IBetaChannelViewModel>>(),
                provider.GetService<WhatIsNewFeatures>(),
                provider.GetService<ILibrariesUsedProvider>(),
                FourLetterLanguageProvider.Instance.Code,
                provider.GetService<IApplicationModeViewModel>(),
                provider.GetService<IApplicationMode>(),
                provider.GetService<INavigationAnalyticsTracker>(),
                provider.GetService<IPackageUpdateStatusProvider>(),
                new AboutFileMenuItemLabels
                {
                    AutomationId = "FileMenuAboutItem",
                    TitleResourceKey = "OSM_FileMenuAbout"
                }))
            .AddSingleton<Func<Account, IAccountSettingsContext, ExchangeSettingsViewModel>>(
                provider => (account, context) => provider.GetService<ExchangeSettingsViewModel>(
                    DependencyOverride.With(account),
                    DependencyOverride.With(context)))
            .AddSingleton<Func<Account, IAccountSettingsContext, GraphSettingsViewModel>>(
                provider => (account, context) => provider.GetService<GraphSettingsViewModel>(
                    DependencyOverride.With(account),
                    DependencyOverride.With(context)))
            .AddSingleton<Func<Account, GeneralSettingsViewModel>>(
                provider => account => provider.GetService<GeneralSettingsViewModel>(
                    DependencyOverride.With(account)))
            .AddSingleton<Func<Account, IAccountSettingsContext, ImapPop3SmtpConnectionSettingsViewModel>>(
                provider => (account, context) => provider.GetService<ImapPop3SmtpConnectionSettingsViewModel>(
                    DependencyOverride.With(account),
                    DependencyOverride.With(context)))
            .AddSingleton<IImageLoader>(provider =>
            {
                // The DPI-aware loader is resolved and then pointed at resources/images inside the
                // named theme assembly. This happens before any consumer receives it as
                // IImageLoader.
                var localResourceLoader = provider.GetService<DpiAwareImageLoader>();
                localResourceLoader.ImagesPath = "resources/images";
                localResourceLoader.ResourceAssemblyName = "OfficeSuite.Mail.Themes.Ocean";
                return localResourceLoader;
            })
            .AddSingleton<Func<IMailAccount, AccountSettingsViewModel>>(
                provider => mailAccount => provider.GetService<AccountSettingsViewModel>(
                    DependencyOverride.With(mailAccount)))
            .AddSingleton<Func<Account, AccountSettingsViewModel>>(
                provider => account => provider.GetService<AccountSettingsViewModel>(
                    DependencyOverride.With(account)))
            .AddSingleton<Func<IMailAccount, AccountDetailsViewModel>>(
                provider => mailAccount => mailAccount is null
                    ? null
                    : provider.GetService<AccountDetailsViewModel>(
                        DependencyOverride.With(mailAccount)))
            .AddSingleton<Func<Account, AccountViewModel>>(
                provider => account => provider.GetService<AccountViewModel>(
                    DependencyOverride.With(account)))
            .AddSingleton<Func<AccountType, ITreeViewDataSource>>(
                provider => (accType) =>
                {
                    // The tree-event observer is resolved by name, using the account type's string
                    // form; for an enum value such as AccountType.Mail, ToString gives the member
                    // name "Mail". That observer is the override for whichever data source is
                    // built below.
                    var subject = provider.GetService<IObserver<TreeEventArgs>>(accType.ToString());
                    // Each account type gets its own tree data source type, and all three are
                    // built with the same kind of subject override.
                    switch (accType)
                    {
                        case AccountType.Mail:
                            return provider.GetService<OfficeSuite.Mail.Wpf.Controls.TreeView.MailTreeViewDataSource>(
                                DependencyOverride.With(subject));

                        case AccountType.Calendar:
                            return provider.GetService<OfficeSuite.Calendar.Wpf.Controls.TreeView
                                .CalendarTreeViewDataSource>(DependencyOverride.With(subject));

                        case AccountType.Contacts:
                            return provider.GetService<OfficeSuite.Contacts.Wpf.Controls.TreeView
                                .ContactsTreeViewDataSource>(DependencyOverride.With(subject));
                    }

                    // Any account type other than Mail, Calendar or Contacts leaves the switch and
                    // throws.
                    throw new ArgumentOutOfRangeException(nameof(accType));
                })
            // application command line handlers
            .AddSingleton<ICommandLineArgumentsHandler, CommandLineArgumentsHandler>()
            .AddSingleton<ICommandLineArgumentsHandlerFascade>(provider =>
            {
                // The facade receives a one-element array holding the single registered
                // ICommandLineArgumentsHandler, passed as an override. A second handler would take
                // effect only if it were added to this array.
                ICommandLineArgumentsHandler[] handlers =
                [
                    provider.GetService<ICommandLineArgumentsHandler>()
                ];

                return provider.GetService<CommandLineArgumentsHandlerFascade>(
                    DependencyOverride.With(handlers));
            })
            .AddSingleton<IClipboard, ClipboardImpl>()
            // One windows manager for the application; the window factories are the manager itself.
            .AddSingleton<IWindowsManager, WindowsManager>()
            // The activation handler that the windows manager hands the application's activations to, the compose
            // window launcher that it opens shared messages with, and the file menu's pages.
            .AddSingleton<IActivatedEventArgsHandler, ActivatedEventArgsHandler>()
            .AddSingleton<IComposeWindowLauncher, ComposeWindowLauncher>()
            .AddSingleton<MiraLor.Controls.FileMenuWindow.IFileMenuItemsFactory, MailFileMenuItemsFactory>()
            // The premium sign-in that the start runs for the --premiumEmail and --premiumPassword switches.
            .AddSingleton<IPremiumLoginService, PremiumLoginService>()
            .AddSingleton<OfficeSuite.Calendar.Wpf.WindowServices.IAppointmentEditorWindowFactory>(sp => sp.GetService<IWindowsManager>() as OfficeSuite.Calendar.Wpf.WindowServices.IAppointmentEditorWindowFactory)
            .AddSingleton<OfficeSuite.Contacts.Wpf.WindowServices.IContactWindowFactory>(sp => sp.GetService<IWindowsManager>() as OfficeSuite.Contacts.Wpf.WindowServices.IContactWindowFactory)
            // The window services of the main window's screens, and its one application view model (the layout view's,
            // whose sign-in handlers would run once per instance).
            .AddSingleton<IChangeLoginWindowService, ChangeLoginWindowService>()
            .AddSingleton<IShortcutsSettingsWindowService, ShortcutsSettingsWindowService>()
            .AddSingleton<IAccountSettingsWindowService, AccountSettingsWindowService>()
            // The activities window that the status bar's request opens.
            .AddTransient<IActivitiesWindowService, ActivitiesWindowService>()
            .AddTransient<IApplicationSettingsWindowService, ApplicationSettingsWindowService>()
            // Made when it is asked for: it takes the main window that exists by then.
            .AddTransient<IWelcomeToCalendarPopupWindowService, WelcomeToCalendarPopupWindowService>()
            // The Microsoft 365 reconnect dialog that the start shows once the main window is up, the two account wizard
            // services (the wizard's scope has its own) that build the migrated account's configuration, the migration
            // service that finds the accounts to reconnect, over the tag manager's migration setting, and the avatars.
            .AddTransient<IGraphReconnectDialogWindowService, GraphReconnectDialogWindowService>()
            .AddTransient<IAccountConfigurationContextFactory, AccountConfigurationContextFactory>()
            // The known hosts' settings of an address (the wizard's pages, the account details, the migrations).
            .AddSingleton<OfficeSuite.Organizer.Wpf.Setup.IAccountHostDataProvider, OfficeSuite.Organizer.App.Setup.AccountHostDataProvider>()
            .AddSingleton<IGraphAccountWizardContextService, GraphAccountWizardContextService>()
            .AddSingleton<OfficeSuite.Organizer.Core.Interfaces.IGraphMigrationConfigurationProvider, OfficeSuite.Organizer.Core.Interfaces.GraphMigrationConfigurationProvider>()
            // The mail translations' configuration (the translation service, its rate limiter), from the tag manager's.
            .AddSingleton<OfficeSuite.Organizer.Core.Interfaces.IOrganizerConfigurationProvider, OfficeSuite.Organizer.Core.Interfaces.OrganizerConfigurationProvider>()
            .AddSingleton<OfficeSuite.Mail.Core.GraphMigration.IGraphMigrationService, OfficeSuite.Mail.Core.GraphMigration.GraphMigrationService>()
            .AddTransient<MiraLor.Cloud.IProfileImages, MiraLor.Services.ProfileImages>()
            .AddSingleton<ApplicationViewModel>()
            .AddSingleton<OfficeSuite.Organizer.Common.Interfaces.IOrganizerAnalytics, OfficeSuite.Organizer.App.Analytics.OrganizerAnalytics>()
            .AddSingleton<IAppConfigSettings, AppConfigSettings>()
            //MS Settings
            .AddSingleton<IImapSettings>(provider => provider.GetService<IAppConfigSettings>())
            .AddSingleton<IPop3Settings>(provider => provider.GetService<IAppConfigSettings>())
            .AddSingleton<ISmtpSettings>(provider => provider.GetService<IAppConfigSettings>())
            .AddSingleton<IAutoConfigurationSettings>(provider => provider.GetService<IAppConfigSettings>())
            .AddSingleton<ICalendarSettings>(provider => provider.GetService<IAppConfigSettings>())
            .AddSingleton<IExchangeSettings>(provider => provider.GetService<IAppConfigSettings>())
            .AddSingleton<IGraphSettings>(provider => provider.GetService<IAppConfigSettings>())

            // Node services
            .AddSingleton<IWorkerService>(provider => provider.GetService<SystemEventsObserver>())
            .AddSingleton<IWorkerService>(provider => provider.GetService<GalreRex.Organizer.Wpf.Services.NotificationActivationListener>(), nameof(GalreRex.Organizer.Wpf.Services.NotificationActivationListener))

            // Services
            .AddSingleton<ISystemEvents>(provider => provider.GetService<SystemEventsObserver>())
            .AddSingleton<OfficeSuite.Organizer.Core.SpellCheck.ILanguageIdentification, LanguageIdentification>()
            .AddSingleton<Func<ICommandService>>(provider => () =>
            { 
                // Each call of the Func resolves CommandServiceImpl at call time rather than when
                // the Func singleton itself is created.
                return provider.GetService<CommandServiceImpl>();
            })
            .AddSingleton<IAppInfoProvider>(services => services.GetService<AppInfoProvider>([
                ConstructorParameterOverride.With("applicationName", "com.quarefen.windows.appx.drarator"),
                ConstructorParameterOverride.With("msixFilePrefix", "DraraTor.Package")
            ]));
    }

    /// <summary>
    /// Mirrors AddAccountWizzard for the import wizard. AddWizard gets the import page, context,
    /// factory map, strategy and main view model types, and its scope is filled by
    /// AddImportWizardScopeRegistrations.
    /// </summary>
    private static IApplicationScope AddImportWizard(this IApplicationScope applicationScope)
    {
        applicationScope
            .AddWizard<ImportWizardPage, ImportWizardContext, ImportWizardPageFactoryMap, ImportWizardPageStrategy,
                ImportWizardMainViewModel>(wizardScope =>
            {
                AddImportWizardScopeRegistrations(wizardScope.Services);
            });

        // As with the account wizard, the factory is the windows manager cast with as. The cast
        // gives null instead of throwing if the manager lacks the interface.
        applicationScope.Services
            .AddSingleton<IImportWizardWindowFactory>(sp => sp.GetService<IWindowsManager>() as IImportWizardWindowFactory);

        return applicationScope;
    }

    /// <summary>
    /// Same shape as AddAccountWizardPageFactory, but constrained to ImportWizardPageViewModel and
    /// bound to an ImportWizardContext.
    /// </summary>
    private static void AddImportWizardPageFactory<TAccountPage>(IServiceCollection services)
        where TAccountPage : ImportWizardPageViewModel
    {
        services.AddTransient<Func<ImportWizardContext, TAccountPage>>(
            sp => context => sp.GetService<TAccountPage>(DependencyOverride.With(context)));
    }

    /// <summary>
    /// The import wizard's scope: a page factory for each page that ImportWizardPageFactoryMap takes, and the
    /// analytics service that the pages report to.
    /// </summary>
    private static void AddImportWizardScopeRegistrations(IServiceCollection services)
    {
        // Each line adds an independent Func for one page type, so the order of these lines does
        // not affect the registrations.
        AddImportWizardPageFactory<ChooseImportSourcePage>(services);
        AddImportWizardPageFactory<SelectAddressBookPage>(services);
        AddImportWizardPageFactory<SelectCalendarPage>(services);
        AddImportWizardPageFactory<ChoosePstFoldersPage>(services);
        AddImportWizardPageFactory<SelectTargetFolderForPstImportPage>(services);

        services.AddSingleton<IImportWizardAnalyticsService, ImportWizardAnalyticsService>();
    }

    /// <summary>
    /// Registers a factory that makes a new child scope for each call. The returned
    /// AccountSettingsScope holds a callback that tears that child scope down.
    /// </summary>
    private static IApplicationScope AddAccountSettingsScope(this IApplicationScope appScope)
    {
        appScope.Services.AddSingleton<Func<Account, IAccountSettingsScope>>(provider => account =>
        {
            // The setup callback is empty, so the child scope gets no registrations of its own.
            var childServiceProvider = appScope.CreateChildScope<IAccountSettingsScope>(_ => { });

            // The connection tester factory is taken from the child scope, so the testers it
            // yields are resolved through that scope.
            var connectionTesterProvider = childServiceProvider.GetService<Func<ServerType, IConnectionTester>>();

            // Teardown is wrapped in a lambda, so the child scope is torn down only when the
            // AccountSettingsScope invokes the callback.
            return new AccountSettingsScope(() => childServiceProvider.Teardown(), connectionTesterProvider);
        });

        return appScope;
    }
    
    /// <summary>
    /// Collects the shared, international and mail resource managers into one list, in the order
    /// given here.
    /// </summary>
    private static IApplicationScope AddLocalization(this IApplicationScope appScope)
    {
        IReadOnlyList<IResourceManager> localizations =
        [
            new SharedResourceManager(),
            new InternationalResourceManager(),
            new MailResourceManager()
        ];

        // A single AddLocalizations call registers all three managers together.
        appScope.Services
            .AddLocalizations(localizations);

        return appScope;
    }
}
