using System;
using System.Diagnostics;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.PurchaseNotification;
using OfficeSuite.Settings;

namespace QuareFen.Monetization.Purchases
{
    /// <summary>
    /// Keeps the last abandoned cart in the settings that the suite's processes share, where the
    /// updater's purchase reminder reads it; nothing is kept while the reminder is turned off.
    /// </summary>
    public class SharedSettingsAbandonedCarts
    {
        private readonly IAbandonedPurchaseConfigProvider configProvider;
        private readonly ISharedSettingsRepository settingsRepository;

        public SharedSettingsAbandonedCarts(IAbandonedPurchaseConfigProvider configProvider, ISharedSettingsRepository settingsRepository)
        {
            this.configProvider = configProvider;
            this.settingsRepository = settingsRepository;
        }

        public void Store(AbandonedCart cart)
        {
            if (!configProvider.GetAbandonedPurchaseConfig().IsEnabled)
            {
                return;
            }

            using Process process = Process.GetCurrentProcess();
            string processName = process.ProcessName;
            int processId = process.Id;
            settingsRepository.ReadWriteAtomic((IAbandonedPurchaseSettings settings) =>
            {
                settings.InApp = cart.InApp;
                settings.AddOns = string.Join(",", cart.AddOns);
                settings.SelectedAddOns = string.Join(",", cart.SelectedAddOns);
                settings.Flow = cart.Flow;
                settings.DiscountCode = cart.DiscountCode;
                settings.HasTrial = cart.HasTrial;
                settings.AbTestGroup = cart.AbTestGroup;
                settings.ProcessName = processName;
                settings.ProcessId = processId;
                settings.Modified = DateTime.UtcNow;
            });
        }
    }
}
