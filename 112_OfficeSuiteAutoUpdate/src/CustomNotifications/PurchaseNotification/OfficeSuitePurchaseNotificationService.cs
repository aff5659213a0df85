/*
 * Product-specific purchase notification service. It passes its settings, analytics, product
 * names, delay and margins unchanged to PurchaseNotificationServiceBase and supplies two hooks the
 * base calls: one builds the window and one reads the install location.
 */
using AutoUpdate.CustomNotifications.PurchaseNotification;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuiteAutoUpdate.CustomNotifications.PurchaseNotification
{
    public class OfficeSuitePurchaseNotificationService : PurchaseNotificationServiceBase
    {
        public OfficeSuitePurchaseNotificationService(
            ISharedSettingsRepository settingsRepository,
            IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider,
            IGA4Analytics ga4Analytics,
            IEnumerable<string> productNames,
            int purchaseNotificationDelay,
            double marginBottom = 16d,
            double marginRight = 20d)
            : base(
                  settingsRepository,
                  abandonedPurchaseConfigProvider,
                  ga4Analytics,
                  productNames,
                  purchaseNotificationDelay,
                  marginBottom,
                  marginRight)
        {
        }

        /// <summary>
        /// Each call returns a new window instance, styled by that window's own constructor.
        /// </summary>
        protected override PurchaseNotificationBase CreatePurchaseNotification()
        {
            return new OfficeSuitePurchaseNotification();
        }

        /// <summary>
        /// Reads the install location through a new QuarefenRegistries; the boolean reports
        /// success, and the out value is whatever that lookup sets.
        /// </summary>
        protected override bool TryGetProductInstallLocation(out string installLocation)
        {
            var registries = new QuarefenRegistries();
            return registries.TryReadOfficeSuiteInstallLocation(out installLocation);
        }
    }
}
