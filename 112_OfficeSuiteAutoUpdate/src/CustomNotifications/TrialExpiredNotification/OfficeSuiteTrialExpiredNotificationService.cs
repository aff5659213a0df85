/*
 * Product-specific trial-expired notification service. All six constructor arguments go unchanged
 * to TrialExpiredNotificationServiceBase. It supplies the hooks that build the notification window
 * and look up the product's install location.
 */
using AutoUpdate.CustomNotifications.TrialExpiredNotification;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MiraLor.Settings;
using MiraLor.Utils;
using OfficeSuite.Settings;
using QuareFen.BrivoVia;
using System.Collections.Generic;

namespace OfficeSuiteAutoUpdate.CustomNotifications.TrialExpiredNotification
{
    internal class OfficeSuiteTrialExpiredNotificationService : TrialExpiredNotificationServiceBase
    {
        public OfficeSuiteTrialExpiredNotificationService(
            IApplicationMode applicationMode,
            ISharedSettingsRepository sharedSettingsRepository,
            IEnumerable<string> productNames,
            TrialExpiredNotificationSettingsService notificationSettingsService,
            IUserProvider userProvider,
            TrialExpiredDialogSettingsService trialExpiredDialogSettingsService)
            : base(
                  applicationMode,
                  sharedSettingsRepository,
                  productNames,
                  notificationSettingsService,
                  userProvider,
                  trialExpiredDialogSettingsService)
        {
        }

        /// <summary>
        /// Returns a new window on each call, styled by that window's own constructor.
        /// </summary>
        protected override TrialExpiredNotificationBase CreateTrialExpiredNotification()
        {
            return new OfficeSuiteTrialExpiredNotification();
        }

        /// <summary>
        /// Uses the same registry lookup as the purchase service, creating a new QuarefenRegistries
        /// on each call.
        /// </summary>
        protected override bool TryGetProductInstallLocation(out string installLocation)
        {
            var registries = new QuarefenRegistries();
            return registries.TryReadOfficeSuiteInstallLocation(out installLocation);
        }
    }
}
