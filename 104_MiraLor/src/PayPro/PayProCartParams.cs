/*
 * Holds the base cart options plus the PayPro product id, the storage size in bytes and the mobile
 * device count, which are used for the checkout URL and the success screen.
 */
using MiraLor.Utils.Analytics;

namespace MiraLor.PayPro
{
    public class PayProCartParams : BrivoVia.Upgrade.CartParams
    {
        public PayProCartParams(string clickedBy, string discountCode, bool isTrialAvailable, string inApp, int payProInAppId, long storageInBytes, int mobileDevices)
            : base(clickedBy, discountCode, isTrialAvailable, inApp)
        {
            this.PayProInAppId = payProInAppId;
            this.StorageInBytes = storageInBytes;
            this.MobileDevices = mobileDevices;
        }

        public int PayProInAppId { get; }

        public long StorageInBytes { get; }

        public int MobileDevices { get; }
    }
}
