using System;
using System.Windows.Threading;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.SingleSign;
using OfficeSuite.DependencyInjection;
using Quarefen.PublisherStorage.Settings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.SingleSign;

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
        /// (the sign-in, the log-in dialogs and the automation's auto-login take it so).
        /// </summary>
        private static void RegisterSingleSignStore(IServiceCollection services)
        {
            services.AddSingleton<IPublisherSettingsStore>(_ => new PublisherSettingsStore());
            services.AddTransient<Func<ISingleSignStore>>(sp => () => SingleSignStoreFactory.Create(
                sp.GetService<IPublisherSettingsStore>(),
                sp.GetService<ILogger>(),
                sp.GetService<QuareFen.Telemetry.ITelemetry>()));
        }

        private static void RegisterDateTimeProvider(IServiceCollection services)
        {
            services.AddSingleton<IDateTimeProvider, QuareFen.DateTimeProvider>();
        }
    }
}
