/*
 * Runs the product's background update service as a single-instance WPF application built on
 * AutoUpdateApplication, which gets its product app names, pipe name, tag and string keys from the
 * overrides here. On startup it sets up dependency lookup, then starts the download-folder,
 * abandoned-purchase and trial-expired notification services, migrates and locks the GCM SQLite
 * database and starts a push listener. Subscription-change events from that listener pass through
 * a debouncer into a purchase refresh. A shared-settings subscription starts or stops the
 * download-folder service at runtime, and OnExit stops and disposes whatever startup managed to
 * create.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using AutoUpdate;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Microsoft.Win32.SafeHandles;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Firebase.Listener;
using QuareFen.Firebase.Listener.EventArguments;
using QuareFen.Firebase.Storage;
using QuareFen.Firebase.Storage.Migrations;
using QuareFen.Logging;
using QuareFen.Storage.SQLite;
using QuareFen.Storage.SQLite.Implementation;
using QuareFen.Storage.SQLite.Migrations;
using QuareFen.Telemetry;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Firebase;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using MiraLor.Settings;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Components.GcmDriver.Crypto;
using Firebase.Cloud.Messaging.Register;
using PathConstants = MiraLor.PathConstants;
using Logger = log4net.Repository.Hierarchy.Logger;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;
using Microsoft.Toolkit.Uwp.Notifications;
using AutoUpdate.CustomNotifications.TrialExpiredNotification;
using OfficeSuiteAutoUpdate.CustomNotifications.TrialExpiredNotification;
using AutoUpdate.DIConfig;
using Microsoft.Win32;
using NativeWrappers;
using QuareFen.Configuration;
using QuareFen.BrivoVia;
using OfficeSuiteAutoUpdate.CustomNotifications.PurchaseNotification;
using AutoUpdate.CustomNotifications;
using MiraLor.Controls.Dialogs.Login.Bag;
using System.Net;
using CommonServiceLocator;

namespace OfficeSuiteAutoUpdate
{
    public partial class App : AutoUpdateApplication
    {
        /// <summary>
        /// Names of the product apps, collected into ProductApps and handed to the purchase and
        /// trial-expired notification services.
        /// </summary>
        private const string DocumentsProcessName = "Documents";
        private const string SheetsProcessName = "Sheets";
        private const string SlidesProcessName = "Slides";
        private const string PdfProcessName = "PDF";
        private const string MailProcessName = "Mail";

        /// <summary>
        /// Second argument to the base constructor; nothing else in this class reads it.
        /// </summary>
        private const string InstanceName = "5E743582-25FD-47D3-B5ED-BD4C8EA92653";

        /// <summary>
        /// log4net pattern for the Firebase listener log: date in the given format, thread, level
        /// left-aligned to five characters, identity, then message and a newline.
        /// </summary>
        private const string LogFormat = "%d{dd MMM yyyy  HH:mm:ss} %t %-5p %u - %m%n";
        /// <summary>
        /// Rolling limits for that log: up to 10 backups of at most 5 MB each, so the current file
        /// and its backups together stay under roughly 11 × 5 = 55 MB.
        /// </summary>
        private const int LogBackupCount = 10;
        private const int MaxLogFileSizeInMBytes = 5;

        /// <summary>
        /// Win32 CreateFile values: read access for the lock handle, and the flag CreateFile needs
        /// to open a directory, which OpenHandle adds only for directories.
        /// </summary>
        private const uint GenericReadAccess = 0x80000000;
        private const uint FileFlagBackupSemantics = 0x02000000;

        private readonly ITelemetry telemetry;
        private readonly MiraLor.Logging.Logger logger;
        /// <summary>
        /// Created in the constructor, so it is non-null even when startup returns early; OnExit
        /// disposes it.
        /// </summary>
        private MessagesDebouncer subscriptionMessagesDebouncer;

        /// <summary>
        /// Set while RefreshPurchase is awaited, so debounced actions that arrive meanwhile are
        /// dropped instead of starting a second refresh.
        /// </summary>
        private bool isRefreshingPurchase;
        private IBrivoViaNotificationListener brivoViaNotificationListener;

        /// <summary>
        /// Open handle on the GCM database file, held from startup until OnExit disposes it.
        /// </summary>
        private SafeHandle gcmDbFileHandle;

        /// <summary>
        /// Stays empty unless the Downloads known folder resolved at startup; the settings handler
        /// will not start the download service without it.
        /// </summary>
        private string downloadsFolder = string.Empty;

        private ReceivedFilesNotificationService receivedFilesNotificationService;
        private OfficeSuitePurchaseNotificationService purchaseNotificationService;
        private OfficeSuiteTrialExpiredNotificationService trialExpiredNotificationService;

        private ISharedSettingsRepository sharedSettingsRepository;

        protected override IEnumerable<string> ProductApps { get; } = new string[]
        {
            DocumentsProcessName,
            SheetsProcessName,
            SlidesProcessName,
            PdfProcessName,
            MailProcessName
        };

        protected override string BalloonNotificationIconPath { get; } = "/OfficeSuite.ico";

        protected override string UpToDateStringKey { get; } = "AppUpToDAte";

        protected override string NewUpdateAvailableStringKey { get; } = "NewUpdateAvailable";

        protected override string NewUpdateAvailableTooltipStringKey { get; } = "NewUpdateAvailableTooltip";

        /// <summary>
        /// Creates only the logger, telemetry and debouncer; every service is created in OnStartup,
        /// after the single-instance check.
        /// </summary>
        public App()
            : base("QuareFen Update", InstanceName, "OS-Windows-Wpf")
        {
            Log.WriteRelease(TAG, "Instantiating OfficeSuite App.");

            logger = new MiraLor.Logging.Logger();
            telemetry = MsTelemetry.Instance;
            subscriptionMessagesDebouncer = new MessagesDebouncer(new MainThreadDispatcher());
        }

        protected override string PipeServerName
        {
            get
            {
                return "063A4106-F0C9-4743-B012-5C646C6C6210";
            }
        }

        protected override string AnalyticsModuleId
        {
            get
            {
                return "OfficeSuite";
            }
        }

        protected override string TAG
        {
            get
            {
                return "OfficeSuiteApp";
            }
        }

        protected override bool CheckSynchronizer { get; } = false;
        protected override bool CanSkipUpdates { get; } = false;

        protected sealed override async void OnStartup(StartupEventArgs e)
        {
            // Dependency setup runs first, ahead of the base startup and of every ServiceLocator
            // lookup below.
            DependencyConfig.Setup();
            base.OnStartup(e);

            // A second instance stops here, after base startup, without creating any service;
            // OnExit handles this through its null checks.
            if (IsAlreadyRunning())
            {
                return;
            }

            #region receive file notifications

            // The download-folder service starts only if the Downloads path resolves and the
            // shared setting is on; otherwise it can still start later from
            // GeneralOfficeSettings_PropertiesChanged.
            if (KnownFolders.TryGetPath(
                KnownFolder.Downloads,
                out downloadsFolder) &&
                GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles)
            {
                this.receivedFilesNotificationService = new ReceivedFilesNotificationService(downloadsFolder);
                await this.receivedFilesNotificationService.Start();  
                
                Log.WriteRelease(TAG, $"Received Files Notification Service Started for folder {downloadsFolder}");
            }

            // Subscribing after the initial check lets later changes to the setting start or stop
            // the service; the synchronization context current at this point in startup is passed
            // along with the handler.
            this.sharedSettingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            this.sharedSettingsRepository.SubscribeForNotifications<IGeneralOfficeSettings>(
                GeneralOfficeSettings_PropertiesChanged,
                System.Threading.SynchronizationContext.Current);


            var analytics = ServiceLocator.Current.GetInstance<IGA4Analytics>();
            var abandonedPurchaseConfigProvider = ServiceLocator.Current.GetInstance<IAbandonedPurchaseConfigProvider>();

            // Receives the product app names and the configured delay; the margins 16 and 20 are
            // passed explicitly and equal the constructor defaults.
            this.purchaseNotificationService = new OfficeSuitePurchaseNotificationService(
                this.sharedSettingsRepository,
                abandonedPurchaseConfigProvider,
                analytics,
                this.ProductApps,
                AppConfiguration.PurchaseNotificationDelayInSeconds,
                marginBottom: 16,
                marginRight: 20);

            this.purchaseNotificationService.Start();

            Log.WriteRelease(TAG, "Abondoned Purchase Notification Service Started");


            var applicationMode = ServiceLocator.Current.GetInstance<IApplicationMode>();
            var userProvider = ServiceLocator.Current.GetInstance<IUserProvider>();

            // Both settings services use the same shared repository as the notification service
            // itself.
            this.trialExpiredNotificationService = new OfficeSuiteTrialExpiredNotificationService(
                    applicationMode,
                    this.sharedSettingsRepository,
                    this.ProductApps,
                    new TrialExpiredNotificationSettingsService(this.sharedSettingsRepository),
                    userProvider,
                    new TrialExpiredDialogSettingsService(this.sharedSettingsRepository));

            this.trialExpiredNotificationService.Start();

            Log.WriteRelease(TAG, "Trial Expired Notification Service Started");

            #endregion

            // An exception from migration, the file lock, config lookup or listener start lands in
            // the catch below, and the app keeps running without a started listener.
            try
            {
                // Migrations run first; LockGCMDbFile opens with FileMode.Open, so it throws if
                // the database file does not exist when it is reached.
                SetupDBMigrations(logger);
                LockGCMDbFile();

                var tagManagerConfigProvider = ServiceLocator.Current.GetInstance<DraraTorTagManagerConfigProvider>();
                var notificationMode = tagManagerConfigProvider.GetNotificationMode();

                this.brivoViaNotificationListener = this.CreateFirebaseListener(notificationMode);
                // Both handlers are attached before Start, so events raised once the listener is
                // running reach them.
                this.brivoViaNotificationListener.SubscriptionChanged += this.BrivoViaNotificationListenerSubscriptionChanged;

                this.subscriptionMessagesDebouncer.ExecuteAction += SubscriptionMessagesDebouncerExecuteAction;
                this.brivoViaNotificationListener.Start();
            }
            catch (Exception ex)
            {
                logger.LogError("GCM database migration failed:", ex);
                telemetry.SendException("GCM database migration failed.", ex);
            }

            // Runs whether or not the try block above failed.
            this.ShowUpToDateDialogIfNecessary(e);
        }

        protected override void RegisterForWin10Notifications()
        {
            // Toast registration is skipped entirely before Windows 10; on failure the error is
            // logged and sent to telemetry, and startup continues.
            if (Windows10Detector.IsWindows10OrHigher())
            {
                try
                {
                    // The AUMID and COM server are registered before the activator, and both are
                    // tied to OfficeSuiteAutoUpdateNotificationActivator.
                    DesktopNotificationManagerCompat.RegisterAumidAndComServer<Notifications.OfficeSuiteAutoUpdateNotificationActivator>("Quarefen.OfficeSuite.UpdateService");
                    DesktopNotificationManagerCompat.RegisterActivator<Notifications.OfficeSuiteAutoUpdateNotificationActivator>();
                }
                catch (Exception ex)
                {
                    Log.WriteRelease(TAG, $"Failed to register for toast notifications with exception '{ex}'");
                    this.telemetry.SendException("Failed to register for toast notifications.", ex);
                }
            }
        }

        protected override void SubscribeForToastNotifications(EventHandler<AutoUpdate.Notifications.Activator.NotificationActivatedArgs> handler)
        {
            // Attaches to the activator's static event; nothing here detaches it, so the handler
            // stays attached for the life of the process.
            Notifications.OfficeSuiteAutoUpdateNotificationActivator.Activated += handler;
        }

        private async void GeneralOfficeSettings_PropertiesChanged(IEnumerable<string> properyNames)
        {
            // Ignores notifications whose changed property names do not include
            // ReceiveNotificationForDownloadedFiles.
            if (properyNames.Any(p => p == nameof(IGeneralOfficeSettings.ReceiveNotificationForDownloadedFiles)))
            {
                if (GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles &&
                    !string.IsNullOrEmpty(this.downloadsFolder))
                {
                    // A repeated enable notification finds the service already present and does
                    // nothing, so at most one service watches the folder.
                    if (this.receivedFilesNotificationService is null)
                    {
                        this.receivedFilesNotificationService = new ReceivedFilesNotificationService(downloadsFolder);
                        await this.receivedFilesNotificationService.Start();

                        Log.WriteRelease(TAG, $"Received Files Notification Service Started for folder {downloadsFolder}");
                    }
                }
                else
                {
                    // The disable path is also taken when the folder never resolved; Stop is
                    // skipped when no service exists, but the stop message is still logged.
                    this.receivedFilesNotificationService?.Stop();
                    this.receivedFilesNotificationService = null;

                    Log.WriteRelease(TAG, $"Received Files Notification Service Stopped for folder {downloadsFolder}");
                }
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Services are stopped after base exit handling; each call is null-conditional because
            // startup may have returned early or failed before creating it.
            base.OnExit(e);

            this.receivedFilesNotificationService?.Stop();
            this.brivoViaNotificationListener?.Stop();

            this.gcmDbFileHandle?.Dispose();
            this.subscriptionMessagesDebouncer?.Dispose();

            this.purchaseNotificationService?.Dispose();
            this.trialExpiredNotificationService?.Dispose();
        }

        /// <summary>
        /// Builds the push listener for the given mode. Subscribe and WebPush each pick their own
        /// sender id, registration and key provider, and every other mode value uses the Firebase
        /// web app config from AppConfiguration. The GCM store uses the same connection string as
        /// the migrations. One SequencedTaskRunner instance is shared by the GCMClient driver and
        /// the FirebaseListener.
        /// </summary>
        private IBrivoViaNotificationListener CreateFirebaseListener(NotificationMode notificationMode)
        {
            Log.WriteRelease(TAG, $"Notification mode {notificationMode}");

            var connectionString = this.GetGcmDbConnectionString();
            var firebaseLogger = new FirebaseLogger(this.CreateFirebaseLog4netLogger());
            var gcmStore = new GCMStore(new GcmDbContextFactory(connectionString), firebaseLogger);
            var taskRunner = new SequencedTaskRunner();

            ISenderId senderId;
            IRegister register;
            IKeyProvider keyProvider;

            switch (notificationMode)
            {
                case NotificationMode.Subscribe:
                {
                    senderId = new GcmClientConfiguration();
                    register = new FcmSubscribe(senderId.SenderId, BrivoVia.Instance);
                    keyProvider = new FcmKeyProvider();
                    break;
                }

                case NotificationMode.WebPush:
                {
                    senderId = new WebPushClientConfiguration();
                    // WebPush registration combines an API register built from the sender id with
                    // an info sender built on BrivoVia.Instance.Api.
                    var webPushInfoSender = new WebPushInfoSender(BrivoVia.Instance.Api);
                    var webPushRegister = new WebPushApiRegister(senderId.SenderId);
                    register = new WebPushSubscription(webPushRegister, webPushInfoSender);
                    keyProvider = new WebPushKeyProvider();
                    break;
                }

                default:
                {
                    senderId = new FirebaseSenderId();
                    register = new FcmRegister(new RegisterToFcmConfig(
                        AppConfiguration.FirebaseWebAppConfig.ApiKey,
                        AppConfiguration.FirebaseWebAppConfig.AppID,
                        AppConfiguration.FirebaseWebAppConfig.ProjectID), BrivoVia.Instance);
                    keyProvider = new FcmKeyProvider();
                    break;
                }
            }

            var driver = new GCMClient(senderId, register, taskRunner, new GcmBackoffPolicy(), gcmStore, firebaseLogger, keyProvider);

            return new FirebaseListener(driver, taskRunner, this.logger);
        }

        /// <summary>
        /// Used by both the migrations and the GCM store, so both open the database at
        /// PathConstants.GcmDbFile with default options.
        /// </summary>
        private string GetGcmDbConnectionString()
        {
            var connectionStringBuilder = new ConnectionStringBuilder();
            string connectionString = connectionStringBuilder.GetConnectionString(PathConstants.GcmDbFile, ConnectionOptions.Default);

            return connectionString;
        }

        /// <summary>
        /// Builds a log4net logger named FirebaseLogger in the default repository. It writes every
        /// level to the Firebase listener log file and sends only Error and above to Sentry.
        /// </summary>
        private ILog CreateFirebaseLog4netLogger()
        {
            var listenerHierarchy = (Hierarchy)LogManager.GetRepository();

            var listenerLogger = CreateLog4netLogger(listenerHierarchy, "FirebaseLogger");
            var listenerAppender = CreateAppender(PathConstants.FirebaseListenerLogFileName);
            listenerLogger.AddAppender(listenerAppender);

            var sentryAppender = CreateSentryAppender(Level.Error);
            listenerLogger.AddAppender(sentryAppender);

            return new LogImpl(listenerLogger);
        }

        private Logger CreateLog4netLogger(Hierarchy hierarchy, string loggerName)
        {
            // Created through the hierarchy's logger factory, then bound to the hierarchy and
            // marked configured; Level.All leaves all filtering to the appenders.
            Logger hierarchyLogger = hierarchy.LoggerFactory.CreateLogger(hierarchy, loggerName);
            hierarchyLogger.Hierarchy = hierarchy;
            hierarchyLogger.Repository.Configured = true;
            hierarchyLogger.Level = Level.All;

            return hierarchyLogger;
        }

        /// <summary>
        /// Size-based rolling appender: with MaxLogFileSizeInMBytes at 5 the size string becomes
        /// "5MB". MinimalLock opens the file only while writing, so other processes can access it
        /// between writes.
        /// </summary>
        private RollingFileAppender CreateAppender(string fileName)
        {
            var rollingFileAppender = new RollingFileAppender();
            rollingFileAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
            rollingFileAppender.File = fileName;
            rollingFileAppender.AppendToFile = true;
            rollingFileAppender.LockingModel = new FileAppender.MinimalLock();
            rollingFileAppender.MaximumFileSize = $"{MaxLogFileSizeInMBytes}MB";
            rollingFileAppender.MaxSizeRollBackups = LogBackupCount;
            rollingFileAppender.Layout = new PatternLayout(LogFormat);

            // log4net applies the properties set above only when ActivateOptions runs, so this
            // call must come after them.
            rollingFileAppender.ActivateOptions();

            return rollingFileAppender;
        }

        private Sentry.Log4Net.SentryAppender CreateSentryAppender(Level threshold)
        {
            var sentryAppender = new Sentry.Log4Net.SentryAppender();
            // Events below the threshold are not sent; the only caller passes Level.Error.
            sentryAppender.Threshold = threshold;

            return sentryAppender;
        }

        /// <summary>
        /// Forwards only messages for an anonymous account or for the signed-in user's account id.
        /// Each matching message goes to the debouncer rather than triggering a refresh directly.
        /// </summary>
        private void BrivoViaNotificationListenerSubscriptionChanged(object sender, BrivoViaSubscriptionEventArgs e)
        {
            logger.LogInfo($"Notification for subscription change received: '{e.Change}'. Account id: '{e.AccountId}'.");

            User user = BrivoVia.Instance.User;
            if (e.IsAccountAnonymous ||
                user.Account == e.AccountId)
            {
                subscriptionMessagesDebouncer.MessageReceived();
            }
            else
            {
                logger.LogInfo("The notification is not relevant for the current account.");
            }
        }

        /// <summary>
        /// Runs when the debouncer fires. The flag is checked and set before the first await, so a
        /// second firing during the refresh returns at once, and finally clears the flag whatever
        /// the outcome.
        /// </summary>
        private async void SubscriptionMessagesDebouncerExecuteAction(object sender, EventArgs e)
        {
            logger.LogInfo("Subscription change notification handled.");

            if (this.isRefreshingPurchase)
            {
                return;
            }

            this.isRefreshingPurchase = true;

            try
            {
                await BrivoVia.Instance.RefreshPurchase();
            }
            catch (WebException)
            {
                //no connection error, ignore
            }
            catch (Exception ex)
            {
                logger.LogError("Refresh user purchase from notification failed.", ex);
            }
            finally
            {
                this.isRefreshingPurchase = false;
            }
        }

        /// <summary>
        /// Runs the GCM schema migrations: GcmDatabaseDefinitionsProvider pairs the GCM migration
        /// scripts with the database connection string, and MigrationsExecutor applies them through
        /// a MigrationService that uses the app logger. Exceptions propagate to the catch in
        /// OnStartup.
        /// </summary>
        private void SetupDBMigrations(ILogger logger)
        {
            var dbMigrationConnectionProvider = new SQLiteDbMigrationConnectionProvider();
            var migrationService = new MigrationService(dbMigrationConnectionProvider, logger);
            var gcmMigrationsScriptLoader = new GcmMigrationsScriptLoader();
            var databaseDefinitionProvider = new GcmDatabaseDefinitionsProvider(gcmMigrationsScriptLoader, GetGcmDbConnectionString());

            var migrationsExecutor = new MigrationsExecutor(migrationService, databaseDefinitionProvider);
            migrationsExecutor.Migrate();
        }

        private void LockGCMDbFile()
        {
            // Read access with FileShare.ReadWrite lets other opens read and write the file;
            // because Delete is not shared, any open that asks for delete access fails while the
            // handle is held.
            gcmDbFileHandle = OpenHandle(PathConstants.GcmDbFile, GenericReadAccess, FileShare.ReadWrite, false);
        }

        /// <summary>
        /// Opens an existing path through Win32 CreateFile with no security attributes or template;
        /// directories get the backup-semantics flag. An invalid handle is turned into an exception
        /// built from the last Win32 error.
        /// </summary>
        private SafeFileHandle OpenHandle(string path, uint accessFlags, FileShare fileShare, bool isDirectory)
        {
            uint flags = 0;

            if (isDirectory)
            {
                flags |= FileFlagBackupSemantics;
            }

            SafeFileHandle safeFileHandle = Kernel32.CreateFile(path,
                                                        accessFlags,
                                                        fileShare,
                                                        IntPtr.Zero,
                                                        (uint)FileMode.Open,
                                                        flags,
                                                        IntPtr.Zero);

            if (safeFileHandle.IsInvalid)
            {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }

            return safeFileHandle;
        }
    }
}
