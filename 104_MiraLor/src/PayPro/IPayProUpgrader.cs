/*
 * Starts PayPro purchase flows. UpgradeWithPayPro also takes an optional close callback and label,
 * while ExtendWithPayPro takes the same plan details without them.
 */
using System;
using System.Threading.Tasks;

using MiraLor.Utils.Analytics;

namespace MiraLor.PayPro
{
    public interface IPayProUpgrader
    {
        Task UpgradeWithPayPro(string clickedBy, string inApp, GA4UserFlowData userFlowData, int payProInAppId,
            long storageInBytes, int mobileDevices, string discountCode, Func<Task> closeAction = null,
            string label = null);

        Task ExtendWithPayPro(string clickedBy, string inApp, GA4UserFlowData userFlowData, int payProInAppId,
            long storageInBytes, int mobileDevices, string discountCode);
    }
}
