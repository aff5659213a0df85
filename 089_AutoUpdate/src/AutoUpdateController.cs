/*
 * Decides how found updates are installed. It wraps an update service and, when that service
 * reports an update, either schedules a silent install or asks the user through a toast or a tray
 * balloon, according to the persisted AutoInstallUpdatesType setting. Start must be called after
 * construction: it first judges the previous install attempt from persisted settings, then starts
 * the service. A silent install waits a random delay and runs only when no product app, launcher
 * or synchronizer process is running; otherwise the controller subscribes to ApplicationClosed and
 * tries again. All install paths end in InstallUpdate, which records the version and time and then
 * runs the installer.
 */
using AutoUpdate.Notifications;
using QuareFen.Logging;
using Microsoft.Toolkit.Uwp.Notifications;
using MiraLor;
using MiraLor.AutoUpdate;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Windows.UI.Notifications;
using Application = System.Windows.Application;
using MiraLor.Utils;

namespace AutoUpdate
{
    public class AutoUpdateController
    {
        #region constants

        private static readonly string TAG = "AutoUpdaterController";

        private const string SynchronizerProcessName = "TelreZo";

        private const string ToastInstallActionArgument = "install";

        private const string ToastSkipActionArgument = "skip";

        #endregion

        /// <summary>
        /// Window in which the same version is not installed again; an attempt made 5 hours ago is
        /// still inside it, one made 13 hours ago is not.
        /// </summary>
        private readonly TimeSpan SameUpdateNextInstallAttemptInterval = TimeSpan.FromHours(12);

        private readonly AutoUpdateService _autoUpdateService;

        /// <summary>
        /// One tray icon is reused for every balloon on systems older than Windows 10; it is hidden
        /// on exit or when a settings change means a manual install is no longer needed.
        /// </summary>
        private readonly NotifyIcon _notifyIcon = new NotifyIcon();

        /// <summary>
        /// Process names checked by AreThereRunningProductApps; any one of them running blocks a
        /// silent install.
        /// </summary>
        private readonly IEnumerable<string> productApps;

        /// <summary>
        /// When false, IsSynchronizerRunning returns false, so the synchronizer neither blocks
        /// installs nor is asked to close.
        /// </summary>
        private readonly bool checkSynchronizer;

        private readonly string balloonIconPath;

        private readonly string updateAvailableStringKey;

        private readonly string updateAvailableToolTipStringKey;

        private readonly IGA4Analytics ga4Analytics;

        /// <summary>
        /// Adds a skip button to the toast besides the install button.
        /// </summary>
        private readonly bool canSkipUpdates;

        /// <summary>
        /// True while subscribed to ApplicationClosed and waiting for apps to close; it stops a
        /// second subscription and tells CancelSilentInstall whether there is anything to undo.
        /// </summary>
        private bool _startInstallerOnAllWindowsClosed = false;

        /// <summary>
        /// Last toast shown, held as object; HideToastNotification hides it only if it is a
        /// ToastNotification, so null does nothing.
        /// </summary>
        private object _toastNotificationFor8 = null;

        /// <summary>
        /// Starts true so activations are ignored until a toast is shown; ShowToastNotification
        /// clears it and the first activation sets it again, so one toast runs at most one action.
        /// </summary>
        private bool _toastActivated = true;

        private SilentUpdatePermissionChecker _silentUpdatePermissionChecker;

        public event UpdateTypeChangedDelegate UpdateTypeChanged;

        public event EventHandler InstallerStarted;

        public bool IsStarted { get; private set; }

        public AutoUpdateController(uint allowedAutomaticUpdateFailuresCount, string updatesUrl, IEnumerable<string> productApps, bool checkSynchronizer, string balloonIconPath, string updateAvailableStringKey, string updateAvailableToolTipStringKey, bool canSkipUpdates, IGA4Analytics ga4Analytics, ISharedSettingsRepository sharedSettingsRepository)
        {
            // Takes a minutes value from app configuration and the allowed failure count, and
            // decides whether silent updates should fall back to manual.
            _silentUpdatePermissionChecker = new SilentUpdatePermissionChecker(AppConfiguration.SwithToManualUpdateInMinutes, allowedAutomaticUpdateFailuresCount);

            _autoUpdateService = new AutoUpdateService(updatesUrl, sharedSettingsRepository);
            _autoUpdateService.RelaunchAfterUpdate = true;
            // Silent mode follows the setting at construction; Start, HandleAvailableUpdate and
            // settings changes may turn it off or recompute it later.
            _autoUpdateService.SilentUpdate = (AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatic;
            _autoUpdateService.UpdateFound += UpdateService_UpdateFound;
            _autoUpdateService.CheckForUpdateExecuted += UpdateService_CheckForUpdateExecuted;
            // Passes the creating thread's current SynchronizationContext with the subscription
            // for settings change notifications.
            sharedSettingsRepository.SubscribeForNotifications<IAutoUpdateSettings>(UpdateSettings_PropertyChanged, SynchronizationContext.Current);

            Log.WriteRelease(TAG, "Auto update controller initialized.");

            this.productApps = productApps;
            this.checkSynchronizer = checkSynchronizer;
            this.balloonIconPath = balloonIconPath;
            this.updateAvailableStringKey = updateAvailableStringKey;
            this.updateAvailableToolTipStringKey = updateAvailableToolTipStringKey;
            this.ga4Analytics = ga4Analytics;
            this.canSkipUpdates = canSkipUpdates;
        }

        public void Start(string lastResult)
        {
            Log.WriteRelease(TAG, "Starting auto update service.");

            // Hooked so a visible update notification is removed when the application exits.
            Application.Current.Exit += App_Exit;

            AutoUpdateSettings.PendingUpdateVersion = string.Empty;

            // Must run before PendingAutomaticUpdate is reset, because it reads that flag to
            // decide whether a failed install counts as an automatic failure.
            CheckUpdateResult(lastResult);

            AutoUpdateSettings.PendingAutomaticUpdate = false;

            // Checked before StartService so that, when silent updates must fall back, the service
            // starts in manual mode.
            if (_silentUpdatePermissionChecker.ShouldDisableSilentUpdate().ShouldDisableUpdate)
            {
                AutoUpdateSettings.IsManualUpdateForced = true;
                _autoUpdateService.SilentUpdate = false;
            }

            IsStarted = _autoUpdateService.StartService();

            Log.WriteRelease(TAG, "Auto update service started.");
        }

        public void Stop()
        {
            _autoUpdateService.StopService();
            IsStarted = false;
        }

        protected void OnInstallerStarted()
        {
            InstallerStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs once from Start. If the stored installing version, with a zero revision appended,
        /// equals the running version, the update succeeded: it is tracked, the stored values are
        /// cleared and the permission writer is reset. Otherwise lastResult decides: null or empty
        /// does nothing, two values are logged as cancellation, any other value is logged as a
        /// failure. On failure InstallingVersion stays set, so AlreadyTriedToInstallThisUpdate
        /// still sees it. An empty or unparsable installing version skips everything.
        /// </summary>
        private void CheckUpdateResult(string lastResult)
        {
            string installingVersion = AutoUpdateSettings.InstallingVersion;
            if (!string.IsNullOrEmpty(installingVersion) && System.Version.TryParse(installingVersion, out System.Version installingApplicationVersion))
            {
                installingVersion = installingApplicationVersion.AddZeroRevisionIfNotSpecified().ToString(); // ensure zero revision is appended in case it is not specified.

                if (installingVersion == ApplicationUtils.GetApplicationVersion())
                {
                    var fromVersion = AutoUpdateSettings.VersionBeforeUpdate;

                    MSGA4Analytics.TrackEvent(
                        "cust_app_update",
                        new Dictionary<string, object>
                        {
                            { "from_version", fromVersion },
                            { "to_version", ApplicationUtils.GetApplicationVersion() }
                        }
                    );

                    Log.WriteRelease(nameof(AutoUpdateController), $"Successfully updated {fromVersion} to {installingVersion}.");
                    AutoUpdateSettings.InstallingVersion = string.Empty;
                    AutoUpdateSettings.VersionBeforeUpdate = string.Empty;
                    SilentUpdatePermissionWriter.Reset();
                }
                else
                {
                    string currentApplicationVersion = ApplicationUtils.GetApplicationVersion();
                    if (!string.IsNullOrEmpty(lastResult))
                    {
                        // These two results are logged as a cancellation and do not raise the
                        // failure count.
                        if (lastResult.Equals("0") || lastResult.Equals("-2147023294"))
                        {
                            Log.WriteRelease(nameof(AutoUpdateController), $"Update from {currentApplicationVersion} to {installingVersion} cancelled.");
                        }
                        else
                        {
                            // Counted only when the previous run had flagged a pending automatic
                            // update, so failed manual installs do not add to it.
                            if (AutoUpdateSettings.PendingAutomaticUpdate)
                            {
                                AutoUpdateSettings.AutomaticUpdateFailuresCount++;
                            }

                            Log.WriteRelease(nameof(AutoUpdateController), $"Update from {currentApplicationVersion} to {installingVersion} failed with error {lastResult}.");
                        }
                    }
                }
            }
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            HideNotificationForNewUpdate();
        }

        public bool IsUpdateDisabled()
        {
            return (AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Disabled;
        }

        private string GetUpdateNotificationText()
        {
            // The localized text is used as a format string with the update version as its only
            // argument.
            return string.Format(LocalizersRegistry.Localize(updateAvailableStringKey), _autoUpdateService.UpdateVersion);
        }

        private void ShowNotificationForNewUpdate()
        {
            // Windows 10 or later uses a toast, and a toast failure is only logged with no balloon
            // fallback; earlier systems use the tray balloon.
            if (Windows10Detector.IsWindows10OrHigher())
            {
                try
                {
                    ShowToastNotification();
                }
                catch (Exception ex)
                {
                    Log.WriteRelease(nameof(AutoUpdateController), $"Failed to display toast notification for update with exception: {ex}");
                }
            }
            else
            {
                ShowBalloonNotification(balloonIconPath);
            }
        }

        private void HideNotificationForNewUpdate()
        {
            if (Windows10Detector.IsWindows10OrHigher())
            {
                HideToastNotification();
            }
            else
            {
                HideBalloonNotification();
            }
        }

        private void ShowBalloonNotification(string iconPath)
        {
            Log.WriteRelease(TAG, "Show notification for update.");
            var notificationText = GetUpdateNotificationText();

            _notifyIcon.BalloonTipTitle = "QuareFen";
            _notifyIcon.BalloonTipText = notificationText;
            _notifyIcon.Text = string.Format(LocalizersRegistry.Localize(updateAvailableToolTipStringKey), Array.Empty<object>());
            // The icon is loaded from an application resource at a relative path each time the
            // balloon is shown.
            Stream iconStream = Application.GetResourceStream(new Uri(iconPath, UriKind.Relative)).Stream;
            _notifyIcon.Icon = new System.Drawing.Icon(iconStream);
            // Handlers are removed before being added, so showing the balloon again still makes
            // one click run InstallUpdate once.
            _notifyIcon.BalloonTipClicked -= NotifyIcon_Click;
            _notifyIcon.BalloonTipClicked += NotifyIcon_Click;
            _notifyIcon.Click -= NotifyIcon_Click;
            _notifyIcon.Click += NotifyIcon_Click;
            _notifyIcon.DoubleClick -= NotifyIcon_Click;
            _notifyIcon.DoubleClick += NotifyIcon_Click;
            _notifyIcon.Visible = true;
            // Requests a 20000 ms, that is 20 second, balloon with the same title and text as set
            // above.
            _notifyIcon.ShowBalloonTip(20000, "QuareFen", notificationText, ToolTipIcon.Info);
        }

        private void HideBalloonNotification()
        {
            _notifyIcon.Visible = false;
        }

        private void HideToastNotification()
        {
            Log.WriteRelease(TAG, "Remove toast notification.");
            try
            {
                // Errors while hiding are logged at debug level only and never reach the caller.
                if (_toastNotificationFor8 is ToastNotification toastNotification)
                    DesktopNotificationManagerCompat.CreateToastNotifier().Hide(toastNotification);
            }
            catch (Exception ex)
            {
                Log.WriteDebug(TAG,"Failed to remove toast notification\n" + ex.ToString());
            }          
        }

        private void ShowToastNotification()
        {
            // Hides the previous toast first so at most one update toast from this controller is
            // visible.
            HideToastNotification();
            Log.WriteRelease(TAG, "Show toast notification for update.");

            var updateToastNotification = CreateUpdateToastNotification();
            updateToastNotification.Activated += ToastActivated;
            updateToastNotification.Dismissed += ToastDismissed;
            updateToastNotification.Failed += ToastFailed;

            // Stored before Show so HideToastNotification can remove it, and the activation flag
            // is cleared so this toast can run one action.
            _toastNotificationFor8 = updateToastNotification;
            _toastActivated = false;

            DesktopNotificationManagerCompat.CreateToastNotifier().Show(updateToastNotification);
            Log.WriteRelease(TAG, "Toast notification for update displayed.");
        }

        private ToastNotification CreateUpdateToastNotification()
        {
            var notificationText = GetUpdateNotificationText();

            ToastAction installAction = new ToastAction(LocalizersRegistry.Localize("InstallButton"), ToastInstallActionArgument) { ActivationType = ToastActivationType.Foreground };
            var actionList = new List<ToastAction>() { installAction };

            if (canSkipUpdates)
            {
                ToastAction skipAction = new ToastAction(LocalizersRegistry.Localize("SkipButton"), ToastSkipActionArgument) { ActivationType = ToastActivationType.Foreground };
                actionList.Add(skipAction);
            }

            var toastDetails = new ToastNotificationDetails("QuareFen", notificationText) { ToastActions = actionList };
            var toastNotificationCreator = new ToastNotificationCreator();
            var updateToastNotification = toastNotificationCreator.Create(toastDetails);

            return updateToastNotification;
        }

        /// <summary>
        /// Also public so an activation can be handed in directly. The "install" argument and any
        /// unknown one, including the empty string passed when the event args carry no arguments,
        /// start a non-silent install; "skip" tells the service to skip this update and clears
        /// PendingUpdateVersion.
        /// </summary>
        public void ToastActivated(string action)
        {
            if (!_toastActivated)
            {
                Log.WriteRelease(TAG, $"Toast activated with action {action}");
                _toastActivated = true;

                if (action == ToastInstallActionArgument)
                {
                    InstallUpdate(false);
                }
                else if (action == ToastSkipActionArgument)
                {
                    _autoUpdateService.SkipThisUpdate();
                    AutoUpdateSettings.PendingUpdateVersion = string.Empty;
                }
                else
                {
                    InstallUpdate(false);
                }
            }
            else
            {
                Log.WriteRelease(TAG, "Toast already activated");
            }
        }

        /// <summary>
        /// Event handler form; if the event args are not ToastActivatedEventArgs the action stays
        /// empty and is treated as install.
        /// </summary>
        private void ToastActivated(ToastNotification sender, object e)
        {
            Log.WriteRelease(TAG, "Toast activated");

            string action = string.Empty;
            if (e is ToastActivatedEventArgs activatedEventArgs)
            {
                action = activatedEventArgs.Arguments;
            }

            ToastActivated(action);
        }

        /// <summary>
        /// Only logs the reason; any reason not listed leaves the message empty.
        /// </summary>
        private void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs e)
        {
            string message = "";
            switch (e.Reason)
            {
                case ToastDismissalReason.ApplicationHidden:
                    message = "The app hid the toast using ToastNotifier.Hide";
                    break;
                case ToastDismissalReason.UserCanceled:
                    message = "The user dismissed the toast";
                    break;
                case ToastDismissalReason.TimedOut:
                    message = "The toast has timed out";
                    break;
            }
            Log.WriteDebug(TAG, message);            
        }

        private void ToastFailed(ToastNotification sender, ToastFailedEventArgs e)
        {
            Log.WriteRelease(TAG, $"Failed to show toast notification. Reason: {e.ErrorCode}");
        }

        /// <summary>
        /// Balloon click, icon click and double click all come here and start a non-silent install.
        /// </summary>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            InstallUpdate(false);
        }

        /// <summary>
        /// Acts only when AutoInstallUpdatesType is among the changed names. It clears the install
        /// tracking values, so the next Start judges no previous attempt and
        /// AlreadyTriedToInstallThisUpdate returns false. It then stops waiting for apps unless the
        /// type is Automatic, hides the notification unless a manual install is still needed,
        /// recomputes silent mode and raises UpdateTypeChanged.
        /// </summary>
        private void UpdateSettings_PropertyChanged(IEnumerable<string> propertiesChanged)
        {
            if (propertiesChanged.Any(p => p == nameof(AutoUpdateSettings.AutoInstallUpdatesType)))
            {
                AutoUpdateSettings.VersionBeforeUpdate = string.Empty;
                AutoUpdateSettings.InstallingVersion = string.Empty;

                AutoUpdateSettings.PendingUpdateVersion = string.Empty;
                AutoUpdateSettings.PendingAutomaticUpdate = false;

                if ((AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType != AutoUpdateType.Automatic)
                {
                    CancelSilentInstall();
                }

                if (!ShouldInstallManually())
                {
                    HideNotificationForNewUpdate();
                }

                _autoUpdateService.SilentUpdate = (AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatic;

                UpdateTypeChanged?.Invoke();
            }
        }

        /// <summary>
        /// The pending flag is set and the permission writer told of the new update before
        /// HandleAvailableUpdate reads the checker.
        /// </summary>
        private void UpdateService_UpdateFound()
        {
            SetAutomaticUpdateExistence();
            SilentUpdatePermissionWriter.NewUpdateReceived();
            HandleAvailableUpdate();
        }

        private void UpdateService_CheckForUpdateExecuted(object sender, NetSparkle.CheckForUpdateExecutedEventArgs e)
        {
            Log.WriteRelease(TAG, $"Checked for update: {e.DateTimeUtc.ToLocalTime()}.");
            // Stored in UTC; only the log line converts to local time.
            AutoUpdateSettings.LastCheckForUpdateUtc = e.DateTimeUtc;
        }

        public bool ShouldInstallAutomatically()
        {
            AutoUpdateType updateType = (AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType;

            // Automatic only when the setting is Automatic and the service supports silent
            // install.
            bool result = (updateType == AutoUpdateType.Automatic) && _autoUpdateService.SilentInstallSupported;
            Log.WriteRelease(TAG, $"Should install automatically: {result}");
            Log.WriteRelease(TAG, $"Update type: {updateType}");
            Log.WriteRelease(TAG, $"Silent update support: {_autoUpdateService.SilentInstallSupported}");

            return result;
        }

        public bool ShouldInstallManually()
        {
            AutoUpdateType updateType = (AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType;

            // Manual when the setting is Manual, or Automatic without silent support; Disabled
            // gives false here and in ShouldInstallAutomatically, so an update found then is only
            // tracked.
            var result = (updateType == AutoUpdateType.Manual) || (((AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatic) && !_autoUpdateService.SilentInstallSupported);
            Log.WriteRelease(TAG, $"Should install manually: {result}");
            Log.WriteRelease(TAG, $"Update type: {updateType}");
            Log.WriteRelease(TAG, $"Silent update support: {_autoUpdateService.SilentInstallSupported}");

            return result;
        }

        /// <summary>
        /// Reports the found update to analytics first, then chooses one path: force manual mode,
        /// start a silent install, or show a notification. When silent updates must fall back, the
        /// analytics call passes true as the silent-support argument, otherwise it passes the
        /// service's real support.
        /// </summary>
        private async void HandleAvailableUpdate()
        {
            Log.WriteRelease(TAG, "Update available.");

            var isAutomaticUpdateConfigured = (AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatic;
            var silentUpdateData = _silentUpdatePermissionChecker.ShouldDisableSilentUpdate();
            if (silentUpdateData.ShouldDisableUpdate)
            {
                ga4Analytics.TrackUpdateFound(isAutomaticUpdateConfigured, true, AutoUpdateSettings.PendingUpdateVersion, silentUpdateData.FallbackReason);
            }
            else
            {
                ga4Analytics.TrackUpdateFound(isAutomaticUpdateConfigured, _autoUpdateService.SilentInstallSupported, AutoUpdateSettings.PendingUpdateVersion, silentUpdateData.FallbackReason);
            }

            // The automatic setting is kept, but silent mode is turned off and manual update is
            // marked forced; no notification is shown in this branch.
            if (ShouldInstallAutomatically() && silentUpdateData.ShouldDisableUpdate)
            {
                AutoUpdateSettings.IsManualUpdateForced = true;
                Log.WriteRelease(nameof(AutoUpdateController), "Disable silent update.");
                _autoUpdateService.SilentUpdate = false;
                SetAutomaticUpdateExistence();
            }
            else if (ShouldInstallAutomatically())
            {
                await TryStartSilentInstall().ConfigureAwait(false);
            }
            else if (ShouldInstallManually())
            {
                // Posted through the application dispatcher so the notification is created on the
                // UI thread.
                await Application.Current.Dispatcher.BeginInvoke(
                    new Action(() => { ShowNotificationForNewUpdate(); })
                );
            }
        }

        /// <summary>
        /// True only if the stored installing version equals the found version and the last install
        /// started less than 12 hours ago; a different version or an older attempt allows a new
        /// try.
        /// </summary>
        private bool AlreadyTriedToInstallThisUpdate()
        {
            return
                !string.IsNullOrEmpty(AutoUpdateSettings.InstallingVersion)
                && AutoUpdateSettings.InstallingVersion.Equals(_autoUpdateService.UpdateVersion)
                && DateTime.Now - AutoUpdateSettings.LastInstallTime < SameUpdateNextInstallAttemptInterval;
        }

        /// <summary>
        /// Waits a random 60 to 299 seconds (the upper bound of Next is exclusive), or the
        /// configured value when it is above zero. After waiting it checks again, because the
        /// setting or running apps may have changed; if apps are running now it goes back through
        /// TryStartSilentInstall, which subscribes to ApplicationClosed.
        /// </summary>
        private async Task InstallUpdateAfterRandomTime()
        {
            Random random = new Random();
            int sleepTime = random.Next(60, 300); //in seconds
            if (AppConfiguration.AutomaticUpdateScheduleAfterSeconds > 0)
            {
                sleepTime = AppConfiguration.AutomaticUpdateScheduleAfterSeconds;
            }

            Log.WriteRelease(TAG, $"Silent update scheduled after {sleepTime} seconds");

            await Task.Delay(TimeSpan.FromSeconds(sleepTime));

            if (ShouldInstallAutomatically())
            {
                if (CanInstallUpdate())
                {
                    Log.WriteRelease(TAG, "Running installer for silent update.");
                    InstallUpdate(true);
                }
                else
                {
                    await TryStartSilentInstall().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns early for a version tried recently. When installing is allowed it clears any
        /// wait and awaits the delayed install; when it is blocked it subscribes once to
        /// ApplicationClosed. Every blocked call also asks the synchronizer to close if it is the
        /// only thing running.
        /// </summary>
        private async Task TryStartSilentInstall()
        {
            if (AlreadyTriedToInstallThisUpdate())
            {
                // Hours is the hour part of the TimeSpan, which is 12 for this 12 hour interval.
                Log.WriteRelease(TAG, $"Already tried to install this update in last {SameUpdateNextInstallAttemptInterval.Hours} hours.");
                return;
            }

            if (ShouldInstallAutomatically())
            {
                if (CanInstallUpdate())
                {
                    // The wait for apps to close is over, so the flag and the subscription are
                    // cleared. A later blocked attempt will subscribe again.
                    AutoUpdateSettings.ApplicationClosed -= AutoUpdateSettings_ApplicationClosed;
                    _startInstallerOnAllWindowsClosed = false;
                    await InstallUpdateAfterRandomTime();
                }
                else
                {
                    if (!_startInstallerOnAllWindowsClosed)
                    {
                        Log.WriteRelease(TAG, "Wait for all office windows to close.");
                        _startInstallerOnAllWindowsClosed = true;
                        // Removing before adding keeps the handler registered at most once.
                        AutoUpdateSettings.ApplicationClosed -= AutoUpdateSettings_ApplicationClosed;
                        AutoUpdateSettings.ApplicationClosed += AutoUpdateSettings_ApplicationClosed;

                        CloseSynchronizerIfRunningAlone();
                    }
                    else
                    {
                        Log.WriteRelease(TAG, "Already waiting for apps to close.");

                        CloseSynchronizerIfRunningAlone();
                    }
                }
            }
        }

        private void CloseSynchronizerIfRunningAlone()
        {
            if (IsOnlySynchronizerRunning())
            {
                Log.WriteRelease(TAG, "Only TelreZo is running. Sending close request.");
                // The persisted flag is set before the close request is sent.
                AutoUpdateSettings.StartSynchronizerOnNextLaunch = true;
                CloseSynchronizer();
            }
        }

        private void CancelSilentInstall()
        {
            if (_startInstallerOnAllWindowsClosed)
            {
                Log.WriteRelease(TAG, "Canceled silent install.");
                AutoUpdateSettings.ApplicationClosed -= AutoUpdateSettings_ApplicationClosed;
                _startInstallerOnAllWindowsClosed = false;
            }
        }

        /// <summary>
        /// Each ApplicationClosed event runs the full check again; if other apps are still open it
        /// only logs that it is already waiting.
        /// </summary>
        private async void AutoUpdateSettings_ApplicationClosed()
        {
            await TryStartSilentInstall();
        }

        /// <summary>
        /// Runs on the dispatcher. The previous version, the target version and the start time are
        /// stored before RunInstaller, so the next Start can judge the result and
        /// AlreadyTriedToInstallThisUpdate can block a quick retry. InstallerStarted is raised
        /// after RunInstaller returns.
        /// </summary>
        private void InstallUpdate(bool silentUpdate)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Log.WriteRelease(TAG, "Running installer on exit.");

                AutoUpdateSettings.VersionBeforeUpdate = ApplicationUtils.GetApplicationVersion();
                AutoUpdateSettings.InstallingVersion = _autoUpdateService.UpdateVersion;
                AutoUpdateSettings.LastInstallTime = DateTime.Now;
                _autoUpdateService.RunInstaller();
                OnInstallerStarted();
            }));
        }

        private bool CanInstallUpdate()
        {
            return !AreThereRunningProductApps() && !IsSynchronizerRunning();
        }

        private bool AreThereRunningProductApps()
        {
            Log.WriteDebug(TAG, "Looking for running documents");

            // A process named ApplicationLauncher also counts as a running product app.
            return
                productApps.Any(app => IsProcessRunning(app))
                || IsProcessRunning("ApplicationLauncher");
        }

        private bool IsSynchronizerRunning()
        {
            // The process check runs only when checkSynchronizer is true.
            var result = checkSynchronizer && IsProcessRunning(SynchronizerProcessName);
            if (result)
            {
                Log.WriteRelease(TAG, "TelreZo is running.");
            }
            return result;
        }

        /// <summary>
        /// True only when the synchronizer runs with no product app or launcher, which is the case
        /// where closing it can unblock the install.
        /// </summary>
        private bool IsOnlySynchronizerRunning()
        {
            return IsSynchronizerRunning() && !AreThereRunningProductApps();
        }

        private bool IsProcessRunning(string processName)
        {
            // Matches processes on the local machine by name without the file extension.
            return Process.GetProcessesByName(processName).Length > 0;
        }

        private void CloseSynchronizer()
        {
            // Opens or creates the named auto-reset event and sets it; the signal reaches the
            // synchronizer only if it holds a handle to the same named event.
            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Synchronizer.Close"))
            {
                eventWaitHandle.Set();
            }
        }

        private void SetAutomaticUpdateExistence()
        {
            // True only for the Automatic setting with silent install supported; CheckUpdateResult
            // reads it on the next start to decide whether a failure is counted.
            AutoUpdateSettings.PendingAutomaticUpdate = (AutoUpdateType)AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatic && _autoUpdateService.SilentInstallSupported;
        }
    }
}
