/*
 * Supplies the PDF editor's purchase notification service: all arguments pass straight to
 * PurchaseNotificationServiceBase, which decides when the two overridden hooks run. One hook
 * builds a PdfEditorPurchaseNotification, the other reports the install location through
 * QuarefenRegistries.
 */
using AutoUpdate.CustomNotifications.PurchaseNotification;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System.Collections.Generic;

namespace PdfEditorAutoUpdate.CustomNotifications.PurchaseNotification
{
    public class PdfEditorPurchaseNotificationService : PurchaseNotificationServiceBase
    {
        public PdfEditorPurchaseNotificationService(
            ISharedSettingsRepository settingsRepository,
            IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider,
            IGA4Analytics ga4Analytics,
            IEnumerable<string> productNames,
            int purchaseNotificationDelay,
            double marginBottom = 16.0,
            double marginRight = 20.0)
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

        protected override PurchaseNotificationBase CreatePurchaseNotification()
        {
            // Returns a new instance on each call, so no control is shared between displays.
            return new PdfEditorPurchaseNotification();
        }

        protected override bool TryGetProductInstallLocation(out string installLocation)
        {
            var quarefenRegistries = new QuarefenRegistries();
            // Both the result and installLocation come directly from
            // TryReadPdfExtraInstallLocation; nothing is cached between calls.
            return quarefenRegistries.TryReadPdfExtraInstallLocation(out installLocation);
        }
    }
}
