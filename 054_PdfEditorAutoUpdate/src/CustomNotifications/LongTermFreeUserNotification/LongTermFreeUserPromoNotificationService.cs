/*
 * Decides when to show the long-term free user promo and keeps a one-shot timer aimed at the next
 * moment that decision could change. Each check reads the config from configProvider, the last
 * close time from shared settings and the last display time from application settings. If all the
 * rules pass, it shows a notification for the current promo state and records the display time.
 * The constructor, a LastClosed change, a config change and the timer all lead to
 * CheckForNotification, the callbacks through the application dispatcher, while Upgrade and Close
 * remove the notification through HideNotification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using AutoUpdate.CustomNotifications;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Modules;
using MiraLor.InstanceRunner;
using PDFCommon.Settings;
using PDFEditor.Apps.Common.Settings;
using PDFEditor.Apps.Common.TagManager.Configurations;
using PDFEditor.Apps.Common.Utils;
using Prism.Commands;
using OfficeSuite.Settings;

namespace PdfEditorAutoUpdate.CustomNotifications.LongTermFreeUserNotification
{
    internal class LongTermFreeUserPromoNotificationService : CustomNotificationService, IDisposable
    {
        private readonly LongTermFreeUserPromoStateProvider longTermFreeUserPromoStateProvider;
        private readonly ILongTermFreeUserPromoNotificationConfigProvider configProvider;
        private readonly ISharedSettingsRepository settingsRepository;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly DelegateCommand upgradeCommand;
        private readonly DelegateCommand closeCommand;
        /// <summary>
        /// AutoReset is false, so each Start yields one Elapsed; every later check is started again
        /// by CheckForNotification or CloseNotification.
        /// </summary>
        private readonly Timer notificationTimer;
        private readonly IDisposable settingsSubscription;
        private LongTermFreeUserPromoNotification activeNotification;

        public LongTermFreeUserPromoNotificationService(
            LongTermFreeUserPromoStateProvider longTermFreeUserPromoStateProvider,
            ILongTermFreeUserPromoNotificationConfigProvider configProvider,
            ISharedSettingsRepository settingsRepository,
            IApplicationSettingsRepository applicationSettingsRepository,
            double marginBottom = 32.0,
            double marginRight = 20.0)
        : base(marginBottom, marginRight)
        {
            this.longTermFreeUserPromoStateProvider = longTermFreeUserPromoStateProvider;
            this.configProvider = configProvider;
            this.settingsRepository = settingsRepository;
            this.applicationSettingsRepository = applicationSettingsRepository;

            upgradeCommand = new DelegateCommand(Upgrade);
            closeCommand = new DelegateCommand(CloseNotification);
            notificationTimer = new Timer { AutoReset = false };
            notificationTimer.Elapsed += OnNotificationTimerElapsed;
            // Only the LastClosed property of these settings triggers a re-check; see
            // OnSettingsChanged.
            settingsSubscription = settingsRepository.SubscribeForNotifications<IPdfExtraCommonSettings>(OnSettingsChanged, null);
            configProvider.Changed += OnConfigChanged;
            // Checks once during construction, on the calling thread, so a promo that is already
            // due shows without waiting for a trigger.
            CheckForNotification();
        }

        public void Dispose()
        {
            configProvider.Changed -= OnConfigChanged;
            settingsSubscription?.Dispose();
            notificationTimer.Stop();
            notificationTimer.Elapsed -= OnNotificationTimerElapsed;
            notificationTimer.Dispose();
        }

        protected override void HideNotification(CustomNotification notification)
        {
            // Stops the pending check before hiding; CloseNotification and CheckForNotification
            // start the timer again afterwards when they want another check.
            notificationTimer.Stop();
            base.HideNotification(notification);
            // Cleared so a later ShowNotification does not try to hide a notification that is
            // already gone.
            activeNotification = null;
        }

        /// <summary>
        /// Stops the timer first so overlapping triggers never leave two schedules running; the
        /// timer restarts when the conditions pass, even if the state is None, or when they only
        /// wait on the delay or frequency.
        /// </summary>
        private void CheckForNotification()
        {
            notificationTimer.Stop();
            var shouldShowNotification = ShoudShowNotification(out var checkAgainAfter);
            if (shouldShowNotification)
            {
                var promoSate = longTermFreeUserPromoStateProvider
                    .GetState(settingsRepository.Read<ILongTermFreeUserPromoSettings>());
                // A None state shows nothing, yet the timer below still restarts with the
                // frequency interval, so the check repeats after that period.
                if (promoSate != LongTermFreeUserPromoState.None)
                {
                    ShowNotification(promoSate);
                }
            }

            if (shouldShowNotification || checkAgainAfter > 0)
            {
                // Timer.Interval may not exceed int.MaxValue milliseconds, about 24.8 days; a
                // 30-day frequency is 2,592,000,000 ms, so it is clamped, and that early check
                // computes the remaining wait and schedules again.
                notificationTimer.Interval = Math.Min(checkAgainAfter, int.MaxValue);
                notificationTimer.Start();
            }
        }

        private bool ShoudShowNotification(out double checkAgainAfter)
        {
            var currentDate = DateTime.UtcNow;
            var config = configProvider.GetLongTermFreeUserPromoNotificationConfig();
            var lastUsageClosed = settingsRepository.Read<IPdfExtraCommonSettings>().LastClosed;
            var lastNotificationDisplayed = applicationSettingsRepository.Read<ILongTermFreeUserPromoNotificationSettings>().LastDisplayed;

            // All four must hold: the feature is enabled, a close time exists,
            // NotificationDelayDays have passed since it, and the promo was never shown or was
            // shown at least NotificationFrequencyDays ago.
            if (config.IsEnabled &&
                lastUsageClosed != default &&
                lastUsageClosed.AddDays(config.NotificationDelayDays) <= currentDate &&
                (lastNotificationDisplayed == default || lastNotificationDisplayed.AddDays(config.NotificationFrequencyDays) <= currentDate))
            {
                // After showing, the next check is one full frequency period away; 7 days gives
                // 604,800,000 ms.
                checkAgainAfter = TimeSpan.FromDays(config.NotificationFrequencyDays).TotalMilliseconds;
                return true;
            }

            // Zero means no re-check is scheduled; otherwise it is the time left until the delay
            // and frequency have both elapsed.
            checkAgainAfter = 0;
            if (config.IsEnabled && lastUsageClosed != default)
            {
                // Takes the later of the two thresholds. Closed at day 0 with a 3-day delay and
                // last shown at day 1 with a 7-day frequency gives day 8; checked at day 2 this
                // waits 6 days, 518,400,000 ms. Since a threshold failed above, the later one lies
                // ahead and the wait is positive.
                var nextCheck = lastUsageClosed.AddDays(config.NotificationDelayDays);
                if (lastNotificationDisplayed != default &&
                    lastNotificationDisplayed.AddDays(config.NotificationFrequencyDays) > nextCheck)
                {
                    nextCheck = lastNotificationDisplayed.AddDays(config.NotificationFrequencyDays);
                }

                checkAgainAfter = (nextCheck - currentDate).TotalMilliseconds;
            }

            return false;
        }

        private void Upgrade()
        {
            try
            {
                // Any exception from opening the subscriptions module is swallowed and the
                // notification is hidden either way; HideNotification stops the timer, so no check
                // runs until a LastClosed or config change triggers one.
                Runner.OpenModule(Modules.Subscriptions);
            }
            catch
            {
            }
            finally
            {
                HideNotification(activeNotification);
            }
        }

        private void CloseNotification()
        {
            HideNotification(activeNotification);
            // Restarts the timer that HideNotification just stopped, reusing the Interval from the
            // last CheckForNotification, so the next check comes that long after the close.
            notificationTimer.Start();
        }

        private void ShowNotification(LongTermFreeUserPromoState promoState)
        {
            // Only one promo stays on screen; an older one is hidden first.
            if (activeNotification != null)
            {
                HideNotification(activeNotification);
            }

            activeNotification = new LongTermFreeUserPromoNotification(promoState, upgradeCommand, closeCommand);
            ShowNotification(activeNotification);
            // Writing the display time starts the frequency countdown that ShoudShowNotification
            // reads.
            applicationSettingsRepository.Write<ILongTermFreeUserPromoNotificationSettings>(settings =>
            {
                settings.LastDisplayed = DateTime.UtcNow;
            });
        }

        private void OnSettingsChanged(IEnumerable<string> propertiesChanged)
        {
            // Other changes to these settings are ignored; LastClosed is the only value from them
            // that the show rules use.
            if (propertiesChanged.Contains(nameof(IPdfExtraCommonSettings.LastClosed)))
            {
                // Sent to the WPF dispatcher because CheckForNotification may create a
                // notification control, which must be built on the UI thread.
                Application.Current.Dispatcher.InvokeAsync(CheckForNotification);
            }
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            // Disabling stops further checks but leaves an already visible notification in place.
            if (!configProvider.GetLongTermFreeUserPromoNotificationConfig().IsEnabled)
            {
                notificationTimer.Stop();
                return;
            }

            // While a check is scheduled, the new config takes effect only when that timer fires;
            // otherwise it is applied at once.
            if (!notificationTimer.Enabled)
            {
                CheckForNotification();
            }
        }

        private void OnNotificationTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, hence the dispatcher
            // hop.
            Application.Current.Dispatcher.InvokeAsync(CheckForNotification);
        }
    }
}
