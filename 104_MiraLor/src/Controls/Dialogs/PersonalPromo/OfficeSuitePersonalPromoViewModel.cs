/*
 * Runs the personal-plan promo dialog: it fills its displayed data from the open parameters and
 * starts a purchase when the upgrade command runs. OnDialogOpened must run with
 * PersonalPromoDialogParameters before Upgrade, since it stores the click source, flow data,
 * discount code and plan info that Upgrade reads. It also builds the feature list and reports the
 * promo as shown to GA4 analytics. Upgrade marks the dialog to close and hands the plan's product,
 * billing, price and storage details to the upgrader.
 */
using Microsoft.Win32;
using QuareFen.Core;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using MiraLor.AppMode;
using static MiraLor.ByteToKBExt;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.DialogServices.Parameters;
using MiraLor.Dialogs.ViewModels;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using System.Collections.Generic;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    public class OfficeSuitePersonalPromoViewModel : AutoCloseOnPremiumViewModel
    {
        /// <summary>
        /// Added to the user-flow data on open and passed as the screen name when the promo is
        /// tracked as shown.
        /// </summary>
        private const string ScreenName = "Personal promo";

        private readonly IUpgrader upgrader;
        private readonly IGA4Analytics ga4Analytics;

        private string clickedBy;
        private GA4UserFlowData userFlowData;
        private string discountCode;

        public IEnumerable<string> PremiumFeatures { get; private set; }
        public OfficeSuitePlanInfo PersonalInfo { get; private set; }
        public bool IsAutoPrompted { get; private set; }
        public ICommand UpgradeCommand { get; private set; }

        public OfficeSuitePersonalPromoViewModel(IUpgrader upgrader,
            IGA4Analytics ga4Analytics,
            IApplicationMode applicationMode) : base(applicationMode)
        {
            this.upgrader = upgrader;
            this.ga4Analytics = ga4Analytics;
            UpgradeCommand = new DelegateCommand(Upgrade);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Other parameter types leave every property unset, so PremiumFeatures stays null and
            // nothing is tracked.
            if (parameters is PersonalPromoDialogParameters personalPromoDialogParameters)
            {
                clickedBy = personalPromoDialogParameters.ClickedBy;
                userFlowData = personalPromoDialogParameters.UserFlowData;
                userFlowData.TryAddScreenName(ScreenName);
                discountCode = personalPromoDialogParameters.DiscountCode;
                PersonalInfo = personalPromoDialogParameters.PersonalInfo;
                IsAutoPrompted = personalPromoDialogParameters.IsAutoPrompted;

                // The fifth entry puts the plan's storage, formatted from bytes with
                // ToKBytesString(0), into a format string; the other four entries are fixed
                // strings.
                PremiumFeatures = new[]
                {
                    SharedStrings.OfficeSuitePersonalPromoFeature1,
                    SharedStrings.OfficeSuitePersonalPromoFeature2,
                    SharedStrings.PdfTableFeature2,
                    SharedStrings.OfficeSuitePersonalPromoFeature3,
                    string.Format(SharedStrings.OfficeSuitePersonalPromoFeature4, PersonalInfo.AdditionalInfo.StorageInBytes.ToKBytesString(0))
                };

                ga4Analytics.TrackPremiumShownStep1(userFlowData,
                    ScreenName,
                    PersonalInfo.IsTrialAvailable);
            }
        }

        private void Upgrade()
        {
            // Set before the try, so it stays set even when building the parameters or the upgrade
            // throws.
            PerformClose = true;
            // Example: a ClickedBy of "Banner" gives the source "Personal Promo.Banner".
            var from = $"Personal Promo.{clickedBy}";
            try
            {
                // The last argument is true only when the plan allows at least one mobile device.
                CartRedirectParams metaParameters = new CartRedirectParams(
                    PersonalInfo.AdditionalInfo.PurchaseProduct,
                    PersonalInfo.Plan.BillingPeriod,
                    PersonalInfo.Plan.TrialPeriod,
                    PersonalInfo.Currency.Code,
                    PersonalInfo.Plan.Price.Sell,
                    PersonalInfo.Plan.AdditionalInfo.StorageInBytes,
                    PersonalInfo.Plan.AdditionalInfo.DevicesMobile > 0);

                upgrader.Upgrade(from, PersonalInfo.InApp, discountCode, userFlowData, metaParameters);
            }
            catch { }
        }
    }
}
