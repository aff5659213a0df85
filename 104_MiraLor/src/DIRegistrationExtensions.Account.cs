using System;
using System.Windows.Threading;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.FileOpening;
using MiraLor.Partners;
using MiraLor.PostLoadActions;
using MiraLor.SingleSign;
using MiraLor.Utils.FirstStartUpDataProvider;
using MiraLor.ViewModels;
using OfficeSuite.DependencyInjection;
using OfficeSuite.TagManager.GarnoVia.Types;
using Quarefen.PublisherStorage.Settings;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.SingleSign;
using QuareFen.Windows.TagManager;

namespace MiraLor
{
    /// <summary>
    /// The account and start-up helpers that RegisterCommonDependencies calls.
    /// </summary>
    public static partial class DIRegistrationExtensions
    {
        /// <summary>
        /// The program's UI dispatcher (the banderols and the post-load actions run on it), taken from the running
        /// application when first asked for.
        /// </summary>
        private static void RegisterDispatcher(IServiceCollection services)
        {
            services.AddSingleton<Dispatcher>(_ => System.Windows.Application.Current.Dispatcher);
        }

        /// <summary>
        /// Registration for restart after Windows ends the session, kept in the program's local settings.
        /// </summary>
        private static void RegisterApplicationRestartRegister(IServiceCollection services)
        {
            services.AddSingleton<IApplicationRestartRegister, LocalSettingsApplicationRestartRegister>();
        }

        private static void RegisterGoogleClientId(IServiceCollection services)
        {
            services.AddTransient<IGoogleClientId, OfficeSuiteGoogleClientId>();
        }

        /// <summary>
        /// The single sign-on store shared by the publisher's programs: each call of the factory opens it anew
        /// (the start's SingleSign takes it as the observable store; the log-in dialogs and the automation's auto-login
        /// take the same factory as a plain store).
        /// </summary>
        private static void RegisterSingleSignStore(IServiceCollection services)
        {
            services.AddSingleton<IPublisherSettingsStore>(_ => new PublisherSettingsStore());
            services.AddTransient<Func<IObservableSingleSignStore>>(sp => () => SingleSignStoreFactory.Create(
                sp.GetService<IPublisherSettingsStore>(),
                sp.GetService<ILogger>(),
                sp.GetService<QuareFen.Telemetry.ITelemetry>()));
            services.AddTransient<Func<ISingleSignStore>>(sp => sp.GetService<Func<IObservableSingleSignStore>>());
        }

        private static void RegisterDateTimeProvider(IServiceCollection services)
        {
            services.AddSingleton<IDateTimeProvider, QuareFen.DateTimeProvider>();
        }

        /// <summary>
        /// The tag manager's proxies, each on the rules that the updater downloads into the suite's data folder
        /// and on this install's setup variables. The programs' tag manager configuration providers take them.
        /// </summary>
        public static IServiceCollection RegisterTagManagerProxyFactory(this IServiceCollection services)
        {
            services.AddSingleton<TagManagerProxyFactory>();
            services.AddTransient<Func<Owned<ITagManagerProxy>>>(sp => () =>
                Ownership.Transfer<ITagManagerProxy>(sp.GetService<TagManagerProxyFactory>().Create(PathConstants.OfficeSuiteDataDirectory)));
            services.AddTransient<Func<ITagManagerProxy>>(sp => () =>
                sp.GetService<TagManagerProxyFactory>().Create(PathConstants.OfficeSuiteDataDirectory));
            return services;
        }

        private static void RegisterBanderolsPresenter(IServiceCollection services)
        {
            services.AddTransient<BanderolsPresenter>();
        }

        /// <summary>
        /// The process's one account service (BrivoVia.Instance), under the interfaces that it serves, and the
        /// applications API (the translations) on the account server's address, for the same app and device.
        /// </summary>
        private static void RegisterBrivoVia(IServiceCollection services)
        {
            services.AddSingleton<MiraLor.BrivoVia.BrivoVia>(_ => MiraLor.BrivoVia.BrivoVia.Instance);
            services.AddSingleton<IBrivoViaService>(sp => sp.GetService<MiraLor.BrivoVia.BrivoVia>());
            services.AddSingleton<BrivoViaService>(sp => sp.GetService<MiraLor.BrivoVia.BrivoVia>());
            services.AddSingleton<OfficeSuite.BrivoVia.Contracts.IConnect>(sp => sp.GetService<MiraLor.BrivoVia.BrivoVia>().Api);
            services.AddSingleton<OfficeSuite.BrivoVia.Contracts.IBrivoVia>(sp => sp.GetService<MiraLor.BrivoVia.BrivoVia>().Api);
            services.AddSingleton<IUserProvider>(sp => sp.GetService<IBrivoViaService>());
            services.AddSingleton<ILoginDataProvider>(sp => sp.GetService<IBrivoViaService>());
            services.AddSingleton(sp =>
            {
                var brivoVia = sp.GetService<MiraLor.BrivoVia.BrivoVia>();
                return new OfficeSuite.BrivoVia.Contracts.EldaNixsApi(brivoVia.AppId, brivoVia.DeviceId, brivoVia.ApiUrl);
            });
        }

        /// <summary>
        /// A PDF or an Apple iWork file is converted into the program's own format when opened.
        /// </summary>
        private static void RegisterConvertOnOpen(IServiceCollection services)
        {
            services.AddTransient<IConversionFormatsProvider>(_ => new OfficeConversionFormats(EldaNix.ApplicationID));
            services.AddTransient<IOpenFileConverter, OfficeOpenFileConverter>();
        }

        /// <summary>
        /// The view models that the file menus take from the container, with the values that their callers hand in.
        /// </summary>
        private static void RegisterViewModels(IServiceCollection services)
        {
            services.AddTransient<IUpgradeButtonViewModel, UpgradeButtonViewModel>();
            services.AddTransient<Func<bool, FileMenuSettingsViewModel>>(
                provider => enableReceiveNotificationsOption => new FileMenuSettingsViewModel(enableReceiveNotificationsOption,
                    provider.GetService<IApplicationModeViewModel>(), provider.GetService<IBrivoViaService>(),
                    provider.GetService<OfficeSuite.Settings.ISharedSettingsRepository>(), provider.GetService<OfficeSuite.Settings.IApplicationSettingsRepository>(),
                    provider.GetService<MiraLor.Utils.Analytics.INavigationAnalyticsTracker>()));
            services.AddTransient<Func<string, SaveAsLocalViewModel>>(
                provider => root => provider.GetService<SaveAsLocalViewModel>(DependencyOverride.With(root)));
        }

        /// <summary>
        /// The first start-up's time is the real clock's when it is first recorded.
        /// </summary>
        private static void RegisterFirstStartupSeed(IServiceCollection services)
        {
            services.AddTransient<IFirstStartupDateTimeSeed, FirstStartupDateTimeSeed>();
        }

        /// <summary>
        /// One functionality support for the process: a key-required retail install offers monetization, the drive
        /// and the account only in a premium mode that is not one-off; every other install (the store's has no
        /// partner) offers them always.
        /// </summary>
        private static void RegisterSideLoadingAndDesktopFunctionalitySupport(IServiceCollection services)
        {
            services.AddSingleton<IFunctionalitySupport>(sp => sp.GetService<IPartnerProvider>().IsPartner(PartnerName.KeyRequiredRetail)
                ? new KeyRequiredRetailFunctionalitySupport(sp.GetService<IApplicationMode>())
                : new FunctionalitySupport(sp.GetService<IApplicationMode>()));
        }

        /// <summary>
        /// Files are opened in the main window; a folder's files are chosen with the main window's open filter.
        /// </summary>
        private static void RegisterFileOpeners(IServiceCollection services)
        {
            services.AddTransient<ILocalFileOpener, LocalFileOpener>();
            services.AddTransient<IDirectoryFileOpener>(sp => new DirectoryFileOpener(
                () => (System.Windows.Application.Current.MainWindow.DataContext as OfficeWindowViewModel)?.FileOpenExtensions(),
                sp.GetService<ILocalFileOpener>()));
        }
    }
}
