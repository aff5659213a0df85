/*
 * Reopens an upgrade cart from the abandoned-purchase notification. When the application mode
 * allows upgrading, it reads the stored abandoned-purchase settings into CartParams. It builds GA4
 * flow data with the tracking id from the purchase-notification settings and passes both to
 * CartUpgrade, centered on the owner window. Any exception along the way, including a malformed
 * stored tracking id, is logged and swallowed, so Activate itself does not throw.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade.StandaloneTrial;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;

namespace MiraLor.BrivoVia.Upgrade;

public class FennoVexAbandonedCartActivator : IAbandonedCartActivator {

    private readonly ISharedSettingsRepository settingsRepository;
    private readonly CartUpgrade cartUpgrade;
    private readonly ILogger logger;
    private readonly IApplicationMode applicationMode;
    private readonly IOneOffFullPricePeriod fullPricePeriod;

    public FennoVexAbandonedCartActivator(ISharedSettingsRepository settingsRepository, CartUpgrade cartUpgrade, ILogger logger, IApplicationMode applicationMode, IOneOffFullPricePeriod fullPricePeriod) {
        this.settingsRepository = settingsRepository;
        this.cartUpgrade = cartUpgrade;
        this.logger = logger;
        this.applicationMode = applicationMode;
        this.fullPricePeriod = fullPricePeriod;
    }

    public async Task Activate() {
        try {
            // When upgrading isn't allowed, the method returns without reading any settings or
            // logging anything.
            if (this.applicationMode.CanUpgrade) {
                IAbandonedPurchaseSettings settings = this.settingsRepository.Read<IAbandonedPurchaseSettings>();

                // The init setters replace the add-on lists and discount flag that the constructor
                // leaves empty or false when no redirect params are given. An empty Flow setting
                // still gets the trial-based default.
                CartParams cartParams = new CartParams(clickedBy: TriggeredBySource.abondoned_purchase_notification.ToString(),
                                                       discountCode: settings.DiscountCode,
                                                       isTrialAvailable: settings.HasTrial,
                                                       inApp: settings.InApp,
                                                       flow: settings.Flow,
                                                       isAddOn: false,
                                                       shouldSaveCartData: false) {
                    AddOns = settings.GetAddOns(),
                    SelectedAddOns = settings.GetSelectedAddOns(),
                    IgnoresGlobalDiscounts = this.fullPricePeriod.IsNowFor(settings.InApp)
                };

                GA4UserFlowData userFlowData =
                    new GA4UserFlowData(triggerEntrypoint: "Notification complete order", TriggeredBySource.abondoned_purchase_notification);

                IPurchaseNotificationSettings notifSettings = this.settingsRepository.Read<IPurchaseNotificationSettings>();
                // new Guid throws on a null or malformed stored id, and the catch below then logs
                // the error, so no cart opens.
                userFlowData.TrackingId = new Guid(notifSettings.GA4TrackingId);

                await this.cartUpgrade.Upgrade(cartParams, userFlowData, System.Windows.WindowStartupLocation.CenterOwner);
            }
        } catch (Exception ex) {
            this.logger.LogError("Failed to show abandoned purchase cart.", ex);
        }
    }
}
