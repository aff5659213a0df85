/*
 * Builds lists of localized premium-benefit strings from subscription facts given once to the
 * constructor: storage size, trial availability, mobile support, account limit and an add-on flag.
 * Each property selects a list by product and sign-in state, and each read builds a new
 * collection. Both OfficeSuite properties produce identical lists, and for add-ons that list is
 * the three fixed template benefits instead.
 */
using QuareFen.Localization.Resources;

using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs
{
    public class PremiumBenefits
    {
        private readonly string _storageSizeText;
        private readonly long _storageSize;
        private readonly bool _isSubscriptionSupportingMobileDevices;
        private readonly int _maxAccounts;
        private readonly bool _isAddOn;

        public bool IsTrialAvailable { get; }

        public PremiumBenefits(long storageSize, bool isTrialAvailable, bool isSubscriptionSupportingMobileDevices, int maxAccounts = -1, bool isAddOn = false)
        {
            // The size is formatted once here with 0 as the second argument, so every list that
            // mentions storage shows the same text.
            _storageSizeText = ByteToKBExt.ToKBytesString(storageSize, 0);
            _storageSize = storageSize;
            IsTrialAvailable = isTrialAvailable;
            _isSubscriptionSupportingMobileDevices = isSubscriptionSupportingMobileDevices;
            // The default of -1, like any value up to 1, makes the sign-in list show the billing
            // line instead of the accounts line.
            _maxAccounts = maxAccounts;
            _isAddOn = isAddOn;
        }

        public IEnumerable<string> OfficeSuiteLoggedInPremiumBenefits
        {
            get
            {
                return _isAddOn
                    ? GetAddOnBenefits()
                    : GetDraraTorMandatorySignInPremiumBenefits();
            }
        }

        public IEnumerable<string> OfficeSuiteLoggedOutPremiumBenefits
        {
            get
            {
                return GetOfficeSuiteLoggedOutPremiumBenefits();
            }
        }

        public IEnumerable<string> PdfExtraLoggedInPremiumBenefits
        {
            get
            {
                // Unlike the logged-out list, this one includes the storage line even when the
                // storage size is 0 or negative.
                return new List<string>
                {
                    SharedStrings.PremiumBenefit5,
                    string.Format(SharedStrings.PremiumBenefit2,
                        _storageSizeText)
                };
            }
        }

        public IEnumerable<string> PdfExtraLoggedOutPremiumBenefits
        {
            get
            {
                return GetPdfExtraLoggedOutPremiumBenefits();
            }
        }

        private IEnumerable<string> GetPdfExtraLoggedOutPremiumBenefits()
        {
            IList<string> benefits = new List<string>();
            benefits.Add(SharedStrings.PremiumBenefit4);
            // A storage size of 0 leaves a single entry, PremiumBenefit4.
            if (_storageSize > 0)
            {
                benefits.Add(string.Format(
                    SharedStrings.PremiumBenefit2,
                    _storageSizeText));
            }

            return benefits;
        }

        private IEnumerable<string> GetOfficeSuiteLoggedOutPremiumBenefits()
        {
            return _isAddOn
                ? GetAddOnBenefits()
                : GetDraraTorMandatorySignInPremiumBenefits();
        }

        private IEnumerable<string> GetDraraTorMandatorySignInPremiumBenefits()
        {
            IList<string> benefits = new List<string>();
            benefits.Add(SharedStrings.AccessAllPremiumFeaturesPremiumBenefit);
            if (_isSubscriptionSupportingMobileDevices)
            {
                benefits.Add(SharedStrings.SyncYourDocumentsAcrossAllDevicesPremiumBenefit);
            }
            // For example, maxAccounts 5 formats PremiumBenefit7 with 4, while 1, 0 or -1 yields
            // ManageSubscriptionAndBillingPremiumBenefit, so exactly one of these two lines is
            // always present.
            if (_maxAccounts > 1)
            {
                benefits.Add(string.Format(SharedStrings.PremiumBenefit7, _maxAccounts - 1));
            }
            else
            {
                benefits.Add(SharedStrings.ManageSubscriptionAndBillingPremiumBenefit);
            }
            // Positive storage appends a fixed storage line here, without the formatted size text.
            if (_storageSize > 0)
            {
                benefits.Add(SharedStrings.AccesToStoragePremiumBenefit);
            }

            return benefits;
        }

        private IEnumerable<string> GetAddOnBenefits()
        {
            // The collection expression builds a fixed three-item sequence that ignores every
            // other constructor value.
            return
            [
                SharedStrings.TemplatePurchaseBenefit1,
                SharedStrings.TemplatePurchaseBenefit2,
                SharedStrings.TemplatePurchaseBenefit3
            ];
        }
    }
}
