/*
 * Loads pricing for a discount code and then opens one modal promotion dialog. Configuration picks
 * either the multiple-plans dialog or the single personal-plan dialog. The constructor reads the
 * multiple-plans configuration once, so a later config change does not affect an existing
 * presenter. Present awaits the pricing load before it builds any UI.
 */
using System.Windows;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.TagManager.MultiplePlans;
using OfficeSuite.TagManager.PersonalPromo;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class PromotionDialogPresenter
    {
        private readonly PersonalPromoConfiguration personalPromoConfiguration;
        private readonly IPersonalPromoFeatures personalPromoFeatures;
        private readonly IAnalytics analytics;
        private readonly IUpgrader upgrader;
        private readonly MultiplePlansConfiguration multiplePlansConfiguration;

        public PromotionDialogPresenter(
            PersonalPromoConfiguration personalPromoConfiguration,
            IPersonalPromoFeatures personalPromoFeatures,
            IAnalytics analytics,
            IUpgrader upgrader,
            IMultiplePlansConfigProvider multiplePlansConfigProvider)
        {
            this.personalPromoConfiguration = personalPromoConfiguration;
            this.personalPromoFeatures = personalPromoFeatures;
            this.analytics = analytics;
            this.upgrader = upgrader;
            multiplePlansConfiguration = multiplePlansConfigProvider.GetMultiplePlansConfig();
        }

        /// <summary>
        /// Only the multiple-plans dialog receives clickedBy; the personal promo path takes just
        /// the personal plan price from the loaded pricing.
        /// </summary>
        public async System.Threading.Tasks.Task Present(string discountCode, string clickedBy)
        {
            var pricingInfoService = new PricingInfoService();
            var pricingInfo = await pricingInfoService.Load(discountCode);

            if (multiplePlansConfiguration.OfferMultiplePlans)
            {
                new MultiplePlansDialog(pricingInfo, clickedBy).ShowDialog();
            }
            else
            {
                var viewModel = new PersonalPromoViewModel(
                    personalPromoConfiguration,
                    personalPromoFeatures,
                    pricingInfo.Plans.Personal.Price,
                    analytics,
                    upgrader);
                var dialog = new PersonalPromoDialog {DataContext = viewModel};
                // ShowDialog blocks until the dialog closes, so the returned task completes only
                // after the user dismisses it.
                dialog.ShowDialog();
            }
        }
    }
}
