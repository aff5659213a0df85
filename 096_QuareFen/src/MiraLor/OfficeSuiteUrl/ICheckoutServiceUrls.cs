using System.Collections.Generic;

namespace MiraLor.OfficeSuiteUrl
{
    /// <summary>
    /// Builds the addresses of the checkout service: the pricing info of in-app products and the
    /// trial consumption of a device.
    /// </summary>
    public interface ICheckoutServiceUrls
    {
        string BuildPricingInfoServiceUrl(IEnumerable<string> inApps, string appId, string appVersion, string discountCode, string region, string regionalFormat, bool ignoreGlobalDiscounts = false);

        string BuildTrialConsumptionServiceUrl(string deviceId, IEnumerable<string> inApps);
    }
}
