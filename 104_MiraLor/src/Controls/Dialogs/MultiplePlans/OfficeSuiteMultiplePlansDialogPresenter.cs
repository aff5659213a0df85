/*
 * Picks a discount code, gathers in-app identifiers, fetches their prices and shows the
 * multiple-plans dialog. The one-argument Present takes the code from the personal promo when one
 * is admitted, and otherwise from the partner discount. If that code is null or empty, it uses the
 * configured multiple-plans code. The two-argument overload skips this choice. Both overloads end
 * in PresentCore. PresentCore adds the optional fallback in-app to the provider's in-app values,
 * asks the pricing service for plan info, and passes the converted plans to a new dialog service
 * together with the trial and in-app context.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Partners;
using MiraLor.WebServices;
using OfficeSuite.TagManager.MultiplePlans;
using OfficeSuite.TagManager.PersonalPromo;
using System.Linq;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class OfficeSuiteMultiplePlansDialogPresenter : IMultiplePlansDialogPresenter
    {
        private readonly IPricingInfoService pricingInfoService;
        private readonly IPersonalPromoAdmission personalPromoAdmission;
        private readonly PersonalPromoConfiguration personalPromoConfiguration;
        private readonly PartnerDiscount partnerDiscount;
        private readonly MultiplePlansConfiguration multiplePlansConfig;

        public OfficeSuiteMultiplePlansDialogPresenter(
            IPricingInfoService pricingInfoService,
            IPersonalPromoAdmission personalPromoAdmission,
            IPersonalPromoConfigProvider personalPromoConfigProvider,
            PartnerDiscount partnerDiscount,
            IMultiplePlansConfigProvider multiplePlansConfigProvider)
        {
            this.pricingInfoService = pricingInfoService;
            this.personalPromoAdmission = personalPromoAdmission;
            // Both configurations are read once here and then reused by every Present call.
            personalPromoConfiguration = personalPromoConfigProvider.GetPersonalPromoConfig();
            this.partnerDiscount = partnerDiscount;
            multiplePlansConfig = multiplePlansConfigProvider.GetMultiplePlansConfig();
        }

        public async Task Present(string clickedBy, string discountCode)
        {
            await PresentCore(clickedBy, discountCode);
        }

        public async Task Present(string clickedBy)
        {
            string discountCode;
            // The personal promo takes precedence, so when it is admitted the partner discount
            // code is never requested.
            if (personalPromoAdmission.HasPersonalPromo)
            {
                discountCode = personalPromoConfiguration.DiscountCode;
            }
            else
            {
                discountCode = partnerDiscount.RequestDiscountCode();
            }

            // A null or empty code from either source falls back to the configured code, which may
            // itself be empty.
            if (string.IsNullOrEmpty(discountCode))
            {
                discountCode = multiplePlansConfig.DiscountCode;
            }

            await PresentCore(clickedBy, discountCode);
        }

        public async Task PresentCore(string clickedBy, string discountCode)
        {
            // Only the dictionary's values are used, and the hash set drops duplicate identifiers
            // before the fallback is considered.
            var inApps = MiraLor.CommonServiceLocator.InAppsProvider.GetInApps().Values.ToHashSet();
            var fallbackInApp  = multiplePlansConfig.FallbackInApp;
            if (!string.IsNullOrEmpty(fallbackInApp))
            {
                // If the fallback identifier is already in the set, the set stays unchanged.
                inApps.Add(fallbackInApp);
            }

            var pricesResponse = await pricingInfoService.GetPlansInfo(inApps, discountCode);
            var plansInfo = pricesResponse.ToOfficeMultiplePlans();
            IDialogParameters parameter = new OfficeSuiteMultiplePlansDialogParameters(
                plansInfo,
                MiraLor.CommonServiceLocator.TrialAvailability,
                MiraLor.CommonServiceLocator.InAppsProvider,
                clickedBy,
                multiplePlansConfig.ShowMonthlyPrices,
                fallbackInApp);

            // A new dialog service is created on every call.
            IMultiplePlansDialogService presenter = new CommonDialogService();
            presenter.ShowMultiplePlansDialog(parameter);
        }
    }
}
