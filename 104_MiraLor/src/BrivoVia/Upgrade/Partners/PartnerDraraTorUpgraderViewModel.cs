/*
 * Sends the user to the partner's upgrade web page for every upgrade entry point except BuyAddOn,
 * which goes through the cart flow instead. Extend, Upgrade, ShowPremiumOffers and
 * GoPremiumCommand all call GoPremium and ignore their arguments. GoPremium reads the base URL
 * from the partner monetization configuration. When a standalone trial with an expiry date exists,
 * it asks PartnerRemainingDaysHelper for a discount based on the days left and appends that code
 * to the URL as a query string.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Monetization.Premium;
using Prism.Commands;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.TagManager.Providers.PartnerMonetization;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace MiraLor.BrivoVia.Upgrade.Partners
{
    class PartnerDraraTorUpgraderViewModel : IUpgrader
    {
        private readonly IUriOpener uriOpener;
        private readonly IPartnerMonetizationConfigProvider partnerConfigProvider;
        private readonly CartUpgrade cartUpgrade;
        private readonly IApplicationMode applicationMode;
        private readonly PartnerRemainingDaysHelper remainingDaysHelper;

        public PartnerDraraTorUpgraderViewModel(
            IUriOpener uriOpener,
            IPartnerMonetizationConfigProvider partnerConfigProvider,
            CartUpgrade cartUpgrade,
            IApplicationMode applicationMode)
        {
            this.uriOpener = uriOpener;
            this.partnerConfigProvider = partnerConfigProvider;
            this.cartUpgrade = cartUpgrade;
            this.applicationMode = applicationMode;
            // The helper has no fields, so creating it here instead of injecting it keeps no
            // hidden state.
            remainingDaysHelper = new PartnerRemainingDaysHelper();
            // Lets a view start the same browser path as the interface methods, without any
            // arguments.
            GoPremiumCommand = new DelegateCommand(GoPremium);
        }

        public ICommand GoPremiumCommand { get; }

        public async Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData)
        {
            // Only clickedBy and inApp come from the caller; every other positional value is a
            // fixed constant.
            CartParams cartParams = new(clickedBy, string.Empty, false, inApp, "upgrade", true, true, null);
            await cartUpgrade.Upgrade(cartParams, userFlowData, WindowStartupLocation.CenterOwner);
        }

        public Task Extend(string clickedBy, GA4UserFlowData userFlowData)
        {
            // Returns an already completed task, so callers that await it continue as soon as the
            // URL open call returns.
            GoPremium();
            return Task.CompletedTask;
        }

        public Task Upgrade(
            string clickedBy,
            string inApp,
            string discountCode,
            GA4UserFlowData userFlowData,
            CartRedirectParams cartRedirectParams)
        {
            GoPremium();
            return Task.CompletedTask;
        }

        public Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData)
        {
            GoPremium();
            return Task.CompletedTask;
        }

        private void GoPremium()
        {
            OfficeSuite.TagManager.PartnerMonetization.PartnerMonetizationWithTrialConfiguration config =
                partnerConfigProvider.GetPartnerMonetizationConfiguration();
            string upgradeUrl = config.UpgradeUrl;

            // A trial without ValidTo skips the discount lookup, and the configured URL is opened
            // unchanged.
            if (applicationMode.TryGetStandaloneTrial(out OfficeSuite.BrivoVia.Data.SubscriptionResult trial) && trial.ValidTo.HasValue)
            {
                // Days are fractional, so a trial ending in 60 hours gives 2.5 here.
                double daysUntilExpiration = new Controls.Dialogs.Trial.DateTimeCalculator(new QuareFen.DateTimeProvider()).TotalDaysUntil(trial.ValidTo.Value);
                RemainingDaysDiscountInfo discountInfo = remainingDaysHelper.GetDiscount(daysUntilExpiration, config);
                // HasDiscount is false both when no tier matches and when the tier has a zero
                // percent or a blank code.
                if (discountInfo.HasDiscount)
                {
                    ParametersBuilder parametersBuilder = new();
                    parametersBuilder.AppendDiscountCode(discountInfo.DiscountCode);
                    string query = parametersBuilder.Build();
                    upgradeUrl = QuareFen.Utils.UrlHelper.AppendQueryString(upgradeUrl, query);
                }
            }

            // Reached on every path, with or without the discount query appended.
            uriOpener.OpenSafe(upgradeUrl);
        }
    }
}
