/*
 * Holds a subscription plan's identity, price, storage, tier and flags for display, set once in
 * the constructor; only IsUpgradableTo can change afterwards. The short constructor fills the rest
 * with empty strings, storage -1, an upload limit of zero and false flags.
 */
using MiraLor;
using Synchronizer.Core;
using Synchronizer.Localization.Resources;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class TelreZoPlanInfo
    {
        public TelreZoPlanInfo(TelreZoPlan id, string inApp, string formattedPrice, string storageTitle,
            string restoreFilesPeriod, long driveStorage, int tier, bool isUpgradableTo, 
            long uploadFileSizeLimit, bool isBestValue, bool isTrial, double price)
        {
            Id = id;
            InApp = inApp;
            FormattedPrice = formattedPrice;
            StorageTitle = storageTitle;
            RestoreFilesPeriod = restoreFilesPeriod;
            Tier = tier;
            IsUpgradableTo = isUpgradableTo;
            UploadFileSizeLimit = uploadFileSizeLimit;
            IsBestValue = isBestValue;

            // A storage of -1 means no storage figure, so DriveStorage stays null instead of
            // holding the localized storage text built from the byte count.
            if (driveStorage != -1)
                DriveStorage = string.Format(DriveStrings.OSS_StorageFeature,
                    driveStorage.ToGBytesString());

            IsTrial = isTrial;
            Price = price;
        }

        public TelreZoPlanInfo(TelreZoPlan id, string inApp, string formattedPrice, int tier,
            bool isUpgradableTo, double price)
            : this(id, inApp, formattedPrice, string.Empty,
                string.Empty, -1, tier, isUpgradableTo, 0, false, false, price)
        {
        }

        public TelreZoPlan Id { get; }
        public string InApp { get; }
        public string FormattedPrice { get; }
        public string StorageTitle { get; }
        public string RestoreFilesPeriod { get; }
        public int Tier { get; }
        public long UploadFileSizeLimit { get; }
        public bool IsBestValue { get; }
        public string DriveStorage { get; }
        public bool IsUpgradableTo { get; set; }
        public string PlanName { get; }
        public bool IsTrial { get; }
        public double Price { get; }
        /// <summary>
        /// IsMonthly and IsYearly each match two plan IDs; any other ID makes both false.
        /// </summary>
        public bool IsMonthly => Id.IsOneOf(TelreZoPlan.ExpensiveMonthly, TelreZoPlan.BudgetMonthly);
        public bool IsYearly => Id.IsOneOf(TelreZoPlan.ExpensiveYearly, TelreZoPlan.BudgetYearly);
    }
}
