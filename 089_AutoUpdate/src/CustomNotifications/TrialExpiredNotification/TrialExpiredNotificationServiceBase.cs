using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MiraLor.Settings;
using MiraLor.Utils;
using OfficeSuite.Settings;
using Prism.Commands;
using QuareFen.BrivoVia;

namespace AutoUpdate.CustomNotifications.TrialExpiredNotification
{
    /// <summary>
    /// Shows the trial-expired notification once per account, when the account's card-less trial has
    /// ended and the user is free, unless a suite app already showed its own trial-expired dialog to
    /// that account. It checks at start and whenever the application mode changes.
    /// </summary>
    public abstract class TrialExpiredNotificationServiceBase : CustomNotificationService, IDisposable
    {
        private readonly IApplicationMode applicationMode;
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly IEnumerable<string> productNames;
        private readonly TrialExpiredNotificationSettingsService notificationSettingsService;
        private readonly IUserProvider userProvider;
        private readonly TrialExpiredDialogSettingsService trialExpiredDialogSettingsService;
        private readonly DelegateCommand upgradeCommand;
        private readonly DelegateCommand closeCommand;
        private TrialExpiredNotificationBase activeNotification;
        private IDisposable dialogSettingsSubscription;

        protected abstract TrialExpiredNotificationBase CreateTrialExpiredNotification();
        protected abstract bool TryGetProductInstallLocation(out string installLocation);

        protected TrialExpiredNotificationServiceBase(
            IApplicationMode applicationMode,
            ISharedSettingsRepository sharedSettingsRepository,
            IEnumerable<string> productNames,
            TrialExpiredNotificationSettingsService notificationSettingsService,
            IUserProvider userProvider,
            TrialExpiredDialogSettingsService trialExpiredDialogSettingsService,
            double marginBottom = 16,
            double marginRight = 20)
            : base(marginBottom, marginRight)
        {
            this.applicationMode = applicationMode;
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.productNames = productNames;
            this.notificationSettingsService = notificationSettingsService;
            this.userProvider = userProvider;
            this.trialExpiredDialogSettingsService = trialExpiredDialogSettingsService;

            upgradeCommand = new DelegateCommand(Upgrade);
            closeCommand = new DelegateCommand(CloseNotification);
        }

        public void Start()
        {
            applicationMode.ModeChanged += ApplicationMode_ModeChanged;
            // When an app shows its own trial-expired dialog, the notification has done its part.
            dialogSettingsSubscription = sharedSettingsRepository.SubscribeForNotifications<ITrialExpiredDialogSettings>(OnDialogSettingsChanged, null);
            ShowNotificationIfTrialExpired();
        }

        public void Dispose()
        {
            applicationMode.ModeChanged -= ApplicationMode_ModeChanged;
            dialogSettingsSubscription?.Dispose();
        }

        protected override void HideNotification(CustomNotification notification)
        {
            base.HideNotification(notification);
            activeNotification = null;
        }

        private bool ShouldShowNotification(out string accountId)
        {
            accountId = userProvider.UserId;

            return !string.IsNullOrEmpty(accountId) &&
                applicationMode.IsFree &&
                applicationMode.HasTrialWithoutCardExpiredSubscription &&
                !notificationSettingsService.TryGetNotificationDataForUser(accountId, out _) &&
                !trialExpiredDialogSettingsService.TryGetDialogDataForUser(accountId, out _);
        }

        private void ShowNotificationIfTrialExpired()
        {
            if (activeNotification != null || !ShouldShowNotification(out string accountId))
            {
                return;
            }

            activeNotification = CreateTrialExpiredNotification();
            activeNotification.CloseCommand = closeCommand;
            activeNotification.UpgradeCommand = upgradeCommand;
            ShowNotification(activeNotification);
            notificationSettingsService.SaveNotificationShown(accountId, DateTime.UtcNow);
        }

        /// <summary>
        /// Brings a running suite app to the front, or starts the first product app from the install
        /// location; failures are swallowed and the notification closes either way.
        /// </summary>
        private void Upgrade()
        {
            try
            {
                var runningApps = AppActivationChecker.GetRunningOfficeSuiteApps(productNames);
                if (runningApps.Any())
                {
                    ApplicationUtils.BringWindowToFront(AppActivationChecker.GetAppToActivate(runningApps, productNames.First()));
                }
                else if (TryGetProductInstallLocation(out string installLocation))
                {
                    Process.Start(new ProcessStartInfo(Path.Combine(installLocation, productNames.First() + ".exe")) { UseShellExecute = false });
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                HideNotification(activeNotification);
            }
        }

        private void CloseNotification()
        {
            HideNotification(activeNotification);
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(ShowNotificationIfTrialExpired));
        }

        private void OnDialogSettingsChanged(IEnumerable<string> propertiesChanged)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (activeNotification != null)
                {
                    HideNotification(activeNotification);
                }
            }));
        }
    }
}
