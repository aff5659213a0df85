using System;
using System.IO;
using System.Linq;
using System.Windows;
using QuareFen.Logging;
using MiraLor.Utils;
using MiraLor.Utils.Logger;
using MiraLor.Utils.Products;
using MiraLor.Automation;
using QuareFen;
using QuareFen.Telemetry;
using QuareFen.Utils;
using QuareFen.Configuration;
using QuareFen.Wpf.Themes;
using QuareFen.Wpf.Utils;
using CommonServiceLocator;
using Sentry;
using QuareFen.Telemetry.SentryIO;
using MiraLor.Deployment;
using QuareFen.Windows;
using QuareFen.Diagnostics;
using MiraLor.Utils.SharedSettings;
using OfficeSuite.Organizer.Common;

namespace MiraLor
{
    public class RenriNia : System.Windows.Application
    {
        private static readonly object settingsLock = new object();
        private static SharedSettings settings;

        /// <summary>
        /// A program that keeps settings of its own (beside the suite's shared ones) names their
        /// file here.
        /// </summary>
        public RenriNia(string jsonModuleSettingsPath, string name, string telemetryHost)
            : this(name, telemetryHost)
        {
            JsonModuleSettingsPath = jsonModuleSettingsPath;
        }

        public RenriNia(string name, string telemetryHost)
        {
            // Installed first in the constructor, ahead of telemetry, crash-reporter and logger
            // setup.
            DllNotFoundReporter.Install();
            // Record when this version was installed.
            if (DeploymentTypeDetector.DeploymentType.IsPackage())
                currentVersionInstallDateTime = GetPackageInstallDateTime();
            else if (!new QuarefenRegistries().TryGetCurrentVersionInstallDateTime(out currentVersionInstallDateTime))
                // If the value couldn't be retrieved from the registry we take the
                // worst case scenario and allow sending Sentry events.
                currentVersionInstallDateTime = DateTime.MaxValue;
            // Initialize Sentry.
            var telemetryDataProvider = new ConfigSentryDataProvider(null);
            // ShouldSendSentryEvents reads currentVersionInstallDateTime, so the install date has
            // to be assigned above before this runs.
            var telemetryRuntimeParameters = new TelemetryRuntimeParameters(
                serviceName: name,
                host: telemetryHost,
                environment: DeploymentTypeDetector.DeploymentType.GetDeploymentTypeName(),
                shouldSendExceptions: ShouldSendSentryEvents)
            {
                SentryDataProvider = telemetryDataProvider,
                SessionSent = (SessionUpdate session) => {
                    // Event handlers can be called from any thread.
                    // Invoke the method on the main (UI) thread.
                    Dispatcher.BeginInvoke(new Action(()=> {
                        // BeginInvoke only queues the work. The session properties are added later
                        // on the UI thread, after the callback has returned.
                        ErrorReporting.AddSentrySessionProperties(session, telemetryHost);
                    }));
                }
            };
            telemetryRuntime = new TelemetryRuntime(telemetryRuntimeParameters);
            telemetryRuntime.Init();

            // Runs before the crash reporter, logger and configuration dump below, so all of them
            // see the exe directory as the current directory.
            SetCurrentDirectoryToExeDirectory();

            if (IsEmbeddedTabLaunch())
            {
                // The queue directory is keyed by this process id, so each guest tab process gets
                // its own directory.
                string queueDirectory = CrashReportQueuePaths.GetProcessQueueDirectory(new ProductIdentifier().Identify().AppDataName, System.Diagnostics.Process.GetCurrentProcess().Id);
                ErrorReporting.InstallEmbeddedGuestCrashReporter(queueDirectory, name);
            }
            else
            {
                // The flag is true only for the exact, case-sensitive name "ElranexMail".
                ErrorReporting.InstallCrashReporter(name == "ElranexMail" ? true : false, name);
            }

            // The logger must be set up before the first Log.WriteRelease call below.
            SetupLogger();

            Log.WriteRelease(nameof(ErrorReporting), $"Crash handlers installed in {ErrorReporting.InstallDuration.TotalMilliseconds:F1} ms.");

            AppConfiguration.PrintConfigurationInLog();

            // Save the deployment id as a user property in Sentry
            DeploymentMonitoring.TrackDeploymentId(MsTelemetry.Instance);

            Activated += new EventHandler(RenriNia_Activated);
            Deactivated += new EventHandler(RenriNia_Deactivated);
        }

        /// <summary>
        /// Detects whether the current process was launched with any argument that
        /// starts with "/session=", indicating that it should act as a guest tab
        /// and only let the host keep the main process responsible for sentry initialization.
        /// This prevents the host from spinning up a new instance of sentry for each embedded tab.
        /// Because session can be set to any value, we use StartsWith to capture sessions like "SessionWindowEmbedded", "SessionTabGuid", etc.
        /// </summary>
        private static bool IsEmbeddedTabLaunch()
        {
            // Matches the prefix case-insensitively against every argument, including the first
            // one returned by GetCommandLineArgs.
            return Environment.GetCommandLineArgs()
                              .Any(argument => argument.StartsWith("/session=", StringComparison.OrdinalIgnoreCase));
        }

        void RenriNia_Deactivated(object sender, EventArgs e)
        {
        }

        void RenriNia_Activated(object sender, EventArgs e)
        {
        }

        public static RenriNia Current
        {
            get
            {
                // Null when there is no application or when it is not an RenriNia.
                return Application.Current as RenriNia;
            }
        }

        public virtual void Shutdown()
        {
            try
            {
                Shutdown(0);
            }
            finally
            {
                // The finally block disposes telemetry even if Shutdown(0) throws. It is disposed
                // after the shutdown request rather than before it.
                telemetryRuntime?.Dispose();
            }
        }

        #region Properties
        public bool IsFirstAppLaunch { get; protected set; }

        /// <summary>
        /// The file of the running program's own settings; null for a program that has none.
        /// </summary>
        public static string JsonModuleSettingsPath { get; private set; }

        /// <summary>
        /// The suite's shared settings (its settings data file), read as groups and values.
        /// </summary>
        public static dynamic Settings
        {
            get
            {
                lock (settingsLock)
                    return settings ??= new SharedSettings(PathConstants.SharedSettingDataFile);
            }
        }

        /// <summary>
        /// Runs change on the shared settings and saves them when it returns true (something changed).
        /// </summary>
        public static void ChangeSettings(Func<dynamic, bool> change)
        {
            lock (settingsLock)
            {
                SharedSettings current = settings ??= new SharedSettings(PathConstants.SharedSettingDataFile);
                if (change(current))
                    current.Save();
            }
        }

        #endregion

        #region Methods
        protected void InitializeLanguageDependentUIFont(string currentLanguage)
        {
            // Matching is exact and ordinal, so "ja" or "ja-jp" keep the default font. Any other
            // language adds no dictionary.
            switch (currentLanguage)
            {
                case "ja-JP":
                    // Japanese
                    InitializeUIFont("pack://application:,,,/OfficeSuite;component/fontdetailsja.xaml");
                    break;
                case "zh-CN":
                    // simplified chinese
                    InitializeUIFont("pack://application:,,,/OfficeSuite;component/fontdetailszh.xaml");
                    break;
            }
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);

            AppStartupInfo.RecordCheckpoint("Application.OnStartup end");

            HWAccelerationUtils.InitHWAcceleration();

            AppStartupInfo.RecordCheckpoint("HWAccelerationUtils init end");
        }

        protected void LogAssemblyInfo()
        {
            try
            {
                // GetType() is the derived application type, so this logs the app's own assembly.
                // The commonDotNet version comes from the executing assembly instead.
                System.Reflection.AssemblyName an = System.Reflection.Assembly.GetAssembly(GetType()).GetName();
                string appVersionNameForLog = ApplicationVersion.GetReconstructedVersion(an.Version).ToString();
                string appNameForLog = an.Name;
                string commonDotNetVersion = ApplicationVersion.GetCurrentExecutingVersion().ToString();

                Log.WriteRelease(nameof(RenriNia), $"Started {appNameForLog} Version: {appVersionNameForLog}");
                Log.WriteRelease(nameof(RenriNia), $"commonDotNet.dll Version: {commonDotNetVersion}");

                var videoCard = HWAccelerationUtils.GetVideoCardIdentification();

                if (videoCard != null)
                {
                    Log.WriteRelease(nameof(RenriNia), $"Video card Name: {videoCard.Name} Driver version: {videoCard.DriverVersion}");
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected void InitializeResources()
        {
            var settings = ServiceLocator.Current.GetInstance<IThemesSettings>();
            var appResources = ServiceLocator.Current.GetInstance<IApplicationResources>();
            var waitCursor = ServiceLocator.Current.GetInstance<IWaitCursor>();
            ApplicationThemeManager.Initialize(settings, appResources, IsFirstAppLaunch, waitCursor);

            // The automation theme is applied only when multiple themes are supported and the
            // override flag is set.
            if (settings.MultipleThemesSupportEnabled && AppConfiguration.OverrideThemeOnStartup)
            {
                var themeManager = ServiceLocator.Current.GetInstance<IApplicationThemesManager>();
                themeManager.ChangeApplicationTheme(AppConfiguration.AutomationAppTheme);
            }

            // Runs after the theme manager is initialized and after any startup theme override.
            OnThemeInitialized();
        }

        /// <summary>
        /// Called after theme service has been successfully initialized. 
        /// Used by child class to do additional work after the theme service has loaded.
        /// </summary>
        protected virtual void OnThemeInitialized()
        {
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Log.WriteRelease(nameof(RenriNia), "Exiting");
            // The crash reporter is uninstalled before base.OnExit runs the Exit handlers.
            ErrorReporting.UninstallCrashReporter();
            base.OnExit(e);
        }

        // This method must be called when the app starts up.
        protected void SetCurrentDirectoryToExeDirectory()
        {
            string exeDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

            try
            {
                Directory.SetCurrentDirectory(exeDirectory);
            }
            catch (Exception ex)
            {
                // On failure the error is reported and startup continues with the previous current
                // directory.
                MsTelemetry.SendException(ex);
            }
        }

        #endregion

        #region Private methods

        private bool ShouldSendSentryEvents(SentryLevel level)
        {
            var shouldSend = true;
            // We only check info and warning levels, all other severities are always sent.
            if (level is SentryLevel.Info or SentryLevel.Warning)
            {
                // Info and Warning events are sent only within 21 days of the install date. For
                // example, 10 days after install gives 10 < 21, so they are sent; at 30 days they
                // are dropped. With DateTime.MaxValue the difference is negative, so they are
                // always sent.
                shouldSend = DateTime.Now - currentVersionInstallDateTime < TimeSpan.FromDays(21);
            }
            return shouldSend;
        }

        private void InitializeUIFont(string sourceUri)
        {
            SetLanguageDependentUIFont(sourceUri);
        }

        private void SetLanguageDependentUIFont(string sourceUri)
        {
            var rd = new ResourceDictionary();
            rd.Source = new Uri(sourceUri, UriKind.Absolute);
            // Dictionaries merged later win over earlier ones for the same keys, so these font
            // resources override any added before them.
            Current.Resources.MergedDictionaries.Add(rd);
        }

        private DateTime GetPackageInstallDateTime()
        {
            return MSPackage.Current.InstalledDate.DateTime;
        }

        private void SetupLogger()
        {
            MSLog.Setup(AppConfiguration.WriteDebugLogsInRelease, AppConfiguration.LogTimeMeasurement);
        }

        /// <summary>
        /// DateTime.MaxValue when the install date could not be read, which keeps all Sentry events
        /// enabled.
        /// </summary>
        DateTime currentVersionInstallDateTime;

        TelemetryRuntime telemetryRuntime;

        #endregion
    }
}
