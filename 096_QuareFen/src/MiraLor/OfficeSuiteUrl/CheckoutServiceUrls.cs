/*
 * Builds the request URLs for the pricing-info and trial-consumption services. Each call creates
 * its own ParametersBuilder, appends values in a fixed order and concatenates the built string
 * directly onto a base address from the injected IQuareFenWebUrls. No separator is added here, so
 * whatever Build() returns is placed right after the base address. The two methods share no state
 * beyond the web URL source.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;

namespace MiraLor.OfficeSuiteUrl
{
    public sealed class CheckoutServiceUrls : ICheckoutServiceUrls
    {
        private readonly IQuareFenWebUrls webUrls;

        public CheckoutServiceUrls(IQuareFenWebUrls webUrls)
        {
            this.webUrls = webUrls ?? throw new ArgumentNullException(nameof(webUrls));
        }

        /// <summary>
        /// Always sends in-app ids, app, version, the currency-sign and additional-info flags.
        /// Discount, global-discount, region and regional-format parameters are added only when
        /// their inputs are set.
        /// </summary>
        public string BuildPricingInfoServiceUrl(IEnumerable<string> inApps, string appId, string appVersion, string discountCode, string region, string regionalFormat, bool ignoreGlobalDiscounts = false)
        {
            var parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendInAppIds(inApps);
            parametersBuilder.AppendApp(appId);
            parametersBuilder.AppendVersion(appVersion);
            parametersBuilder.AppendDecodeCurrencySign();
            parametersBuilder.AppendAdditionalInfo();

            if (!string.IsNullOrEmpty(discountCode))
            {
                parametersBuilder.AppendDiscountCode(discountCode);
                // The offset is sent only together with a discount code. BaseUtcOffset is the
                // zone's standard offset and ignores daylight saving, so a UTC+2 zone sends 120
                // all year and UTC-5 sends -300.
                parametersBuilder.AppendTimeZoneOffset(TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes);
            }

            if (ignoreGlobalDiscounts)
            {
                parametersBuilder.AppendIgnoreGlobalDiscounts();
            }

            if(!string.IsNullOrEmpty(region))
            {
                parametersBuilder.AppendRegion(region);
            }

            // A non-empty TestMonetizationCountry overrides the caller's regionalFormat, so at
            // most one regional-format parameter is appended.
            if (!string.IsNullOrEmpty(webUrls.TestMonetizationCountry))
            {
                parametersBuilder.AppendRegionalFormat(webUrls.TestMonetizationCountry);
            }
            else if (!string.IsNullOrEmpty(regionalFormat))
            {
                parametersBuilder.AppendRegionalFormat(regionalFormat);
            }

            string parameters = parametersBuilder.Build();
            return webUrls.PricingInfoServiceUrl + parameters;
        }

        /// <summary>
        /// Device id comes before the in-app ids, and neither is checked for null or empty here.
        /// </summary>
        public string BuildTrialConsumptionServiceUrl(string deviceId, IEnumerable<string> inApps)
        {
            ParametersBuilder parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendDeviceId(deviceId);
            parametersBuilder.AppendInAppIds(inApps);
            string parameters = parametersBuilder.Build();

            return webUrls.TrialConsumptionServiceUrl + parameters;
        }
    }
}
