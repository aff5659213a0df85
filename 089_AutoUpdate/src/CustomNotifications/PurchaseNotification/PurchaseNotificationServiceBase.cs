/*
 * Shows a delayed purchase reminder after the abandoned-cart settings change, and handles its
 * upgrade and close buttons. Start subscribes to cart changes only while the abandoned-purchase
 * config is enabled, and the config's Changed event adds or removes that subscription later. Each
 * change while no notification is visible restarts a one-shot timer. When the timer fires, on the
 * UI thread and only in free or trial-without-card mode, the subclass builds the notification,
 * which is shown and tracked. Upgrade tracks the click, then brings a running suite app to the
 * front or launches one, recording a tracking id in shared settings; either way it hides the
 * notification.
 */
using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite.Settings;
using MiraLor;
using MiraLor.InstanceRunner;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Timer = System.Timers.Timer;

namespace AutoUpdate.CustomNotifications.PurchaseNotification;

public abstract class PurchaseNotificationServiceBase : CustomNotificationService, IDisposable
{
    private readonly ISharedSettingsRepository settingsRepository;
    private readonly IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider;
    private readonly IGA4Analytics ga4Analytics;
    private readonly IEnumerable<string> productNames;
    private DelegateCommand upgradeCommand;
    private DelegateCommand closeCommand;
    private PurchaseNotificationBase activeNotification;
    private Timer notificationTimer;
    private GA4UserFlowData userFlowData;
    /// <summary>
    /// Set when a notification is shown; Upgrade reports the time elapsed since then to analytics.
    /// </summary>
    private DateTime timeOfCreationUtc;
    /// <summary>
    /// Non-null only while subscribed to cart setting changes; Dispose and a disabled config
    /// release it.
    /// </summary>
    private IDisposable settingsSubscription;

    /// <summary>
    /// Called on the UI thread each time the timer fires in an eligible mode; a new instance is
    /// built for every showing.
    /// </summary>
    protected abstract PurchaseNotificationBase CreatePurchaseNotification();
    /// <summary>
    /// When this returns false, LaunchNewApp starts nothing and writes no tracking id.
    /// </summary>
    protected abstract bool TryGetProductInstallLocation(out string installLocation);

    public PurchaseNotificationServiceBase(
        ISharedSettingsRepository settingsRepository,
        IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider,
        IGA4Analytics ga4Analytics,
        IEnumerable<string> productNames,
        int purchaseNotificationDelay,
        double marginBottom = 16,
        double marginRight = 20)
        : base(marginBottom, marginRight)
    {
        this.settingsRepository = settingsRepository;
        this.abandonedPurchaseConfigProvider = abandonedPurchaseConfigProvider;
        this.ga4Analytics = ga4Analytics;
        this.productNames = productNames;

        upgradeCommand = new DelegateCommand(Upgrade);
        closeCommand = new DelegateCommand(CloseNotification);

        // One-shot timer (AutoReset false); a delay of 30 gives an interval of 30000 ms.
        notificationTimer = new Timer(TimeSpan.FromSeconds(purchaseNotificationDelay).TotalMilliseconds) { AutoReset = false };
        // Created once, so the shown and clicked events and the stored GA4TrackingId share one
        // TrackingId.
        userFlowData = new GA4UserFlowData("Notification complete order", TriggeredBySource.office_suite_ittoaster);
        notificationTimer.Elapsed += NotificationTimer_Elapsed;
    }

    public void Start()
    {
        if (abandonedPurchaseConfigProvider.GetAbandonedPurchaseConfig().IsEnabled)
        {
            // Start subscribes only when the config is enabled;
            // AbandonedPurchaseConfigProvider_Changed subscribes later if it becomes enabled.
            settingsSubscription = settingsRepository.SubscribeForNotifications<IAbandonedPurchaseSettings>(OnCartSettingsChanged, null);
        }

        abandonedPurchaseConfigProvider.Changed += AbandonedPurchaseConfigProvider_Changed;
    }

    public void Dispose()
    {
        settingsSubscription?.Dispose();
        notificationTimer.Stop();
        notificationTimer.Dispose();
    }

    protected override void HideNotification(CustomNotification notification)
    {
        // The timer is stopped first so that a pending delay cannot show another notification
        // straight after this one is hidden.
        notificationTimer.Stop();
        base.HideNotification(notification);
        activeNotification = null;
    }

    private void Upgrade()
    {
        try
        {
            var cartSettings = settingsRepository.Read<IAbandonedPurchaseSettings>();

            ga4Analytics.TrackPremiumHintClicked(userFlowData, cartSettings.HasTrial, timeOfCreationUtc.SinceUtcNow());
            // With no suite app running, a new one is launched; otherwise the first
            // maximized-window app whose ProcessName matches the cart's is chosen, falling back to
            // the first running app.
            var officeSuiteApps = AppActivationChecker.GetRunningOfficeSuiteApps(productNames);
            if (officeSuiteApps.Count() == 0)
            {
                LaunchNewApp(cartSettings);
            }
            else
            {
                var windowedApps = AppActivationChecker.GetAppsWithMaximazedWindow(officeSuiteApps);
                Process appToActivate = null;
                if (windowedApps.Count > 0)
                {
                    appToActivate = windowedApps.FirstOrDefault(app => app.ProcessName == cartSettings.ProcessName);
                }

                if (appToActivate == null)
                {
                    appToActivate = officeSuiteApps.First();
                }

                // Records the tracking id and the chosen process id atomically, then brings that
                // window to the front.
                settingsRepository.ReadWriteAtomic((IPurchaseNotificationSettings purchaseNotificationSettings) =>
                {
                    purchaseNotificationSettings.GA4TrackingId = userFlowData.TrackingId.ToString();
                    purchaseNotificationSettings.ActivatedProcessId = appToActivate.Id;
                    purchaseNotificationSettings.Modified = DateTime.UtcNow;
                });

                ApplicationUtils.BringWindowToFront(appToActivate);
            }
        }
        catch
        {
            // ignored
        }
        finally
        {
            // Runs whether activation succeeded or threw, so a click always hides the
            // notification.
            HideNotification(activeNotification);
        }
    }

    private void LaunchNewApp(IAbandonedPurchaseSettings cartSettings)
    {
        if (TryGetProductInstallLocation(out string programLocation))
        {
            settingsRepository.ReadWriteAtomic((IPurchaseNotificationSettings purchaseNotificationSettings) =>
            {
                purchaseNotificationSettings.GA4TrackingId = userFlowData.TrackingId.ToString();
            });

            // The executable name is the cart's ProcessName plus ".exe"; for example "Editor"
            // becomes "Editor.exe".
            Runner.OpenModuleWithAbandonedPurchase(
                cartSettings.ProcessName + ".exe",
                programLocation);
        }
    }

    private void CloseNotification()
    {
        HideNotification(activeNotification);
    }

    private void AbandonedPurchaseConfigProvider_Changed(object sender, EventArgs e)
    {
        if (abandonedPurchaseConfigProvider.GetAbandonedPurchaseConfig().IsEnabled)
        {
            // This guard stops a repeated enabled signal from adding a second subscription.
            if (settingsSubscription == null)
            {
                settingsSubscription = settingsRepository.SubscribeForNotifications<IAbandonedPurchaseSettings>(OnCartSettingsChanged, null);
            }
        }
        else
        {
            settingsSubscription?.Dispose();
            settingsSubscription = null;
        }
    }

    private void OnCartSettingsChanged(IEnumerable<string> propertiesChanged)
    {
        // Changes are ignored while a notification is visible; otherwise Stop then Start restarts
        // the countdown. With a 30 s delay and changes at 0 s and 10 s, the timer fires at 40 s.
        if (activeNotification == null)
        {
            notificationTimer.Stop();
            notificationTimer.Start();
        }
    }

    private void NotificationTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // The System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is passed to
        // the WPF dispatcher before any UI is created.
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            // In other application modes the firing passes and nothing is shown.
            if (BrivoVia.Instance.ApplicationMode.IsFree || BrivoVia.Instance.ApplicationMode.IsTrialWithoutCard)
            {
                timeOfCreationUtc = DateTime.UtcNow;
                activeNotification = CreatePurchaseNotification();
                // The shared commands are attached before ShowNotification so that the buttons
                // work as soon as they appear.
                activeNotification.CloseCommand = closeCommand;
                activeNotification.UpgradeCommand = upgradeCommand;
                ShowNotification(activeNotification);
                var cartSettings = settingsRepository.Read<IAbandonedPurchaseSettings>();
                ga4Analytics.TrackPremiumHintShown(userFlowData, cartSettings.HasTrial);
            }
        }));
    }
}
