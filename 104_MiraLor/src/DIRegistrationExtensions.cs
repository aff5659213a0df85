/*
 * Extension methods that add service registrations to an OfficeSuite service collection for four
 * areas: application settings, theming, issue reporting and recorded feedback. Each method returns
 * the same collection it received, so calls can be chained. Most registrations are factory
 * lambdas, which read their dependencies from the provider only when the service is first built.
 * Because of this, the order of the registrations inside a method does not matter. Services
 * registered by one method, such as the shared attachment provider, the logger and the test hooks,
 * are read by registrations in another.
 */
using System;
using System.IO;
using QuareFen;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting;
using QuareFen.IssueReporting.Collection;
using QuareFen.IssueReporting.Upload;
using QuareFen.Feedback;
using QuareFen.ScreenRecording;
using QuareFen.Logging;
using QuareFen.Threading;
using QuareFen.Utils;
using QuareFen.Wpf.Themes;
using QuareFen.Wpf.Controls.Themes;
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.Utils;
using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.DialogServices;
using MiraLor;
using OfficeSuite;
using OfficeSuite.Settings;
using OfficeSuite.DependencyInjection;
using System.Net.Http;
using System.Windows.Threading;
using QuareFen.Presentation.IssueReporting;
using QuareFen.RecentFiles;
using MiraLor.IssueReporting;
using MiraLor.Utils.Products;
using EldaNix = MiraLor.EldaNix;

namespace MiraLor;

public static partial class DIRegistrationExtensions
{
    private const string MicrosoftStoreUniqueId = "<microsoft-store-unique-id> : OfficeSuite RateProduct";
    private const string AmazonStoreUniqueId = "<amazon-store-unique-id> : OfficeSuite Amazon RateProduct";

    public static OfficeSuite.DependencyInjection.IServiceCollection RegisterApplicationSettingsDependencies(
        this OfficeSuite.DependencyInjection.IServiceCollection services, string settingsFilePath)
    {
        // The new repository is passed through RegisterForApplicationShutDownDispose, and the
        // value that call returns becomes the registered service. The repository gets a factory
        // from the provider that turns a string into an owned cross-process event handler.
        services.AddSingleton<IApplicationSettingsRepository>(provider =>
        {
            return OfficeSuite.RegistrationExtensions.RegisterForApplicationShutDownDispose(
                provider,
                new ApplicationSettingsRepository(
                    settingsFilePath,
                    provider.GetService<Func<string, Owned<ICrossProcessEventHandler>>>()));
        });

        return services;
    }

    /// <summary>
    /// Sets up the registration for all types related to theming support:
    /// IThemesSettings, IApplicationResources, IThemesSupport
    /// </summary>
    /// <typeparam name="TThemeSettings">An implementation of IThemesSettings</typeparam>
    /// <typeparam name="TThemeResources">An implementation of IApplicationResources</typeparam>
    /// <typeparam name="TThemesSupport">An implementation of IThemesSupport</typeparam>
    /// <typeparam name="TImageLibrary">An implementation of ImageLibrary</typeparam>
    public static OfficeSuite.DependencyInjection.IServiceCollection RegisterThemesDependencies<
        TThemeSettings,
        TThemeResources,
        TThemesSupport,
        TImageLibrary>(
        this OfficeSuite.DependencyInjection.IServiceCollection services)
        where TThemeSettings : class, IThemesSettings
        where TThemeResources : class, IApplicationResources
        where TThemesSupport : class, IThemesSupport
        where TImageLibrary : ImageLibrary
    {
        // The four generic arguments pick the concrete types, so a host can swap any of them
        // without changing this method.
        services.AddSingleton<ImageLibrary, TImageLibrary>();
        services.AddSingleton<IThemesSupport, TThemesSupport>();
        services.AddSingleton<IThemesSettings, TThemeSettings>();
        services.AddSingleton<IApplicationResources, TThemeResources>();
        // The dispatcher of System.Windows.Application.Current is captured when the factory first
        // runs. A WPF Application must already exist at that point, because Application.Current is
        // null otherwise.
        services.AddSingleton<IWaitCursor>(sp => new WaitCursor(System.Windows.Application.Current.Dispatcher));

        return services;
    }

    public static OfficeSuite.DependencyInjection.IServiceCollection RegisterIssueReportingDependencies(
        this OfficeSuite.DependencyInjection.IServiceCollection services,
        params IssueReportLogSource[] hostLogSources)
    {
        // The issue service and the attachment provider are passed as lambdas, so the provider is
        // asked again on each call. The file picker, test hooks, throttle and BrivoVia service are
        // resolved once, when this singleton is built.
        services.AddSingleton<IIssueReportDialogService>(provider =>
            new IssueReporting.IssueReportDialogService(
                () => provider.GetService<IIssueReportService>(),
                () => new Feedback.ActiveDocumentAttachmentProvider(),
                provider.GetService<QuareFen.Presentation.IssueReporting.IIssueReportFilePicker>(),
                provider.GetService<QuareFen.Presentation.IssueReporting.IIssueReportTestHooks>(),
                provider.GetService<IIssueReportThrottle>(),
                provider.GetService<QuareFen.BrivoVia.IBrivoViaService>()));
        services.AddSingleton<QuareFen.Presentation.IssueReporting.IIssueReportTestHooks, IssueReporting.ConfiguredIssueReportTestHooks>();
        // One system clock is registered here, and both the collector and the cloud uploader read
        // it.
        services.AddSingleton<TimeProvider>(TimeProvider.System);
        services.AddSingleton<IIssueReportThrottle, IssueReporting.IssueReportThrottle>();
        services.AddSingleton<RunningProductIssueReporting>();
        // The registered type is whatever CreateOrigin returns for the product that
        // ProductIdentifier identifies. The collector and the uploader below read it as
        // IssueReportOrigin.
        services.AddSingleton(provider => provider.GetService<RunningProductIssueReporting>()
            .CreateOrigin(new ProductIdentifier().Identify()));
        services.AddSingleton<IIssueReportUploadAuthorization, ServiceAccountUploadAuthorization>();
        services.AddTransient<IIssueReportNotifier, SentryIssueReportNotifier>();
        // The real collector is wrapped in SimulatedIssueReportCollector together with the test
        // hooks. hostLogSources is a params array, so it is empty rather than null when the caller
        // passes no sources.
        services.AddTransient<IIssueReportCollector>(provider =>
            new IssueReporting.SimulatedIssueReportCollector(
                new IssueReportCollector(
                    provider.GetService<RunningProductIssueReporting>().CreateLogSources(
                        new ProductIdentifier().Identify(), hostLogSources),
                    provider.GetService<IssueReportOrigin>(),
                    provider.GetService<TimeProvider>(),
                    provider.GetService<ILogger>()),
                provider.GetService<QuareFen.Presentation.IssueReporting.IIssueReportTestHooks>()));
        // This uploader owns its own HttpClient with a two-minute timeout. Because it is
        // registered with AddSingleton, that client is created only once.
        services.AddSingleton(provider =>
            new GoogleCloudStorageUploader(
                new HttpClient { Timeout = TimeSpan.FromMinutes(2) },
                provider.GetService<IIssueReportUploadAuthorization>(),
                provider.GetService<IIssueReportNotifier>(),
                provider.GetService<IssueReportOrigin>(),
                provider.GetService<TimeProvider>(),
                provider.GetService<ILogger>()));
        // The delivery object combines the cloud uploader with a local writer that receives the
        // logger, and the test hooks are also passed in.
        services.AddTransient(provider =>
            new IssueReporting.SimulatedIssueReportDelivery(
                provider.GetService<GoogleCloudStorageUploader>(),
                new LocalIssueReportWriter(provider.GetService<ILogger>()),
                provider.GetService<QuareFen.Presentation.IssueReporting.IIssueReportTestHooks>(),
                provider.GetService<ILogger>()));
        // IIssueReportUploader and IIssueReportWriter are both built by asking the provider for
        // SimulatedIssueReportDelivery, which is registered with AddTransient above.
        services.AddTransient<IIssueReportUploader>(provider => provider.GetService<IssueReporting.SimulatedIssueReportDelivery>());
        services.AddTransient<IIssueReportWriter>(provider => provider.GetService<IssueReporting.SimulatedIssueReportDelivery>());
        services.AddSingleton(IssueReportProgressWeights.Default);
        services.AddTransient<IIssueReportService, IssueReportService>();

        // The dialog service at the top of this method resolves this picker only once, when it is
        // built, even though the picker is registered with AddTransient.
        services.AddTransient<IIssueReportFilePicker, IssueReporting.WindowsIssueReportFilePicker>();

        return services;
    }

    /// <summary>
    /// Registers the record-feedback dependencies.
    /// </summary>
    /// <param name="services">The service collection to register into.</param>
    /// <param name="offersPopOver">
    /// Whether the record-feedback session offers the pop-over.
    /// </param>
    public static OfficeSuite.DependencyInjection.IServiceCollection RegisterRecordFeedbackDependencies(
        this OfficeSuite.DependencyInjection.IServiceCollection services, bool offersPopOver = true)
    {
        services.AddSingleton<IRecordFeedbackWindowService, CommonDialogService>();
        // One session for the whole application. The view model is passed as a factory, and it is
        // transient, so each recorder window gets a new one.
        services.AddSingleton<Feedback.RecordFeedbackSession>(provider => new Feedback.RecordFeedbackSession(
            provider.GetService<TagManager.Providers.HelpCenter.IHelpCenterConfigProvider>(),
            provider.GetService<Localization.IUILanguageStore>(),
            provider.GetService<ISharedSettingsRepository>(),
            provider.GetService<IRecordFeedbackWindowService>(),
            provider.GetService<IMessageBoxDialogService>(),
            provider.GetService<IFeedbackUploadCoordinator>(),
            provider.GetService<Utils.Analytics.IGA4Analytics>(),
            provider.GetService<Func<RecordFeedbackViewModel>>(),
            offersPopOver));
        // This line and the next hand out the same RecordFeedbackSession singleton under two
        // interfaces. Code that uses either interface therefore shares one session.
        services.AddSingleton<Feedback.IRecordFeedbackSession>(sp => sp.GetService<Feedback.RecordFeedbackSession>());
        services.AddSingleton<IRecordFeedbackDialogService>(sp => sp.GetService<Feedback.RecordFeedbackSession>());
        // Feedback files live in a Feedback subfolder of PathConstants.ApplicationDataDirectory.
        // The sweeper below reads its Root from this object.
        services.AddSingleton(new FeedbackFolders(Path.Combine(PathConstants.ApplicationDataDirectory, "Feedback")));
        services.AddSingleton(_ => new FeedbackProduct(EldaNix.ApplicationID.ToString()));
        // The sweeper is given that root folder and a span of seven days.
        services.AddSingleton(sp => new FeedbackFileSweeper(
            sp.GetService<FeedbackFolders>().Root, TimeSpan.FromDays(7), sp.GetService<ILogger>()));
        // The uploader and the session provider each get their own HttpClient, with timeouts of
        // ten minutes and thirty seconds.
        services.AddSingleton<IFeedbackUploader>(_ => new ResumableFeedbackUploader(new HttpClient { Timeout = TimeSpan.FromMinutes(10) }));
        services.AddSingleton<IUploadSessionProvider>(_ => new GoogleCloudUploadSessionProvider(new HttpClient { Timeout = TimeSpan.FromSeconds(30) }));
        // The last argument joins the application ID and the current version with a hyphen; for an
        // ID of A and a version of 1.2, it reads "A-1.2".
        services.AddTransient<IFeedbackSender>(sp => new FeedbackSender(
            sp.GetService<IFeedbackUploader>(),
            sp.GetService<IUploadSessionProvider>(),
            sp.GetService<ILogger>(),
            sp.GetService<QuareFen.Feedback.IFeedbackTelemetry>(),
            $"{EldaNix.ApplicationID}-{ApplicationVersion.GetCurrentApplicationVersion()}"));
        services.AddSingleton<IFeedbackTelemetry, FeedbackTelemetry>();
        services.AddSingleton<IFeedbackPackageBuilder, FeedbackPackageBuilder>();
        services.AddTransient<IFeedbackAttachmentProvider, Feedback.ActiveDocumentAttachmentProvider>();
        services.AddTransient<IFeedbackSubmissionService, FeedbackSubmissionService>();
        // The coordinator comes from RegisterAndStartCoordinator, and RecordFeedbackSession asks
        // for it in its constructor. Building the session therefore also creates and starts the
        // coordinator.
        services.AddSingleton<IFeedbackUploadCoordinator>(sp => FeedbackUploadCoordinatorRegistration.RegisterAndStartCoordinator(sp));
        // The limits are five minutes and 60 × 1024 × 1024 = 62,914,560 bytes. The L suffix makes
        // the product a long.
        services.AddSingleton(new RecordingLimits(TimeSpan.FromMinutes(5), 60L * 1024 * 1024));
        services.AddSingleton<ICaptureScope, DisplayCaptureScope>();
        services.AddTransient<QuareFen.ScreenRecording.IScreenRecorder, QuareFen.ScreenRecording.ScreenRecorder>();
        // The view model is registered with AddTransient, and the session receives a
        // Func<RecordFeedbackViewModel> factory for it.
        services.AddTransient<RecordFeedbackViewModel>();

        return services;
    }
}
