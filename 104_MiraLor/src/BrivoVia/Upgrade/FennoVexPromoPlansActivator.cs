using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Settings;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;

namespace MiraLor.BrivoVia.Upgrade;

public class FennoVexPromoPlansActivator : IPromoPlansActivator {
    private readonly IUpgrader upgrader;
    private readonly ISharedSettingsRepository settingsRepository;
    private readonly ILogger logger;

    public FennoVexPromoPlansActivator(IUpgrader upgrader, ISharedSettingsRepository settingsRepository, ILogger logger) {
        this.upgrader = upgrader;
        this.settingsRepository = settingsRepository;
        this.logger = logger;
    }

    /// <summary>
    /// Opens premium offers from a custom promotion notification, as auto-prompted; an
    /// invalid stored tracking Guid ends up in the catch block, so no offers appear.
    /// </summary>
    public async Task Activate() {
        try {
            GA4UserFlowData userFlowData = new GA4UserFlowData(triggerEntrypoint: "Custom promotion notification", TriggeredBySource.custom_promo_notification);

            ICustomPromotionNotificationSettings settings = this.settingsRepository.Read<ICustomPromotionNotificationSettings>();

            userFlowData.TrackingId = new Guid(settings.CustomPromoGA4TrackingId);

            await this.upgrader.ShowPremiumOffers(isAutoPrompted: true, clickedBy: $"Custom promo notification", userFlowData);
        } catch (Exception ex) {
            this.logger.LogError("Failed to show promo plans with ex:", ex);
        }
    }

    /// <summary>
    /// Used when the caller already has flow data and a source, and the offers are not auto-prompted on this
    /// path.
    /// </summary>
    public async Task Activate(GA4UserFlowData userFlowData, string clickedBy) {
        try {
            await this.upgrader.ShowPremiumOffers(isAutoPrompted: false, clickedBy, userFlowData);
        } catch (Exception ex) {
            this.logger.LogError("Failed to show promo plans with ex:", ex);
        }
    }
}
