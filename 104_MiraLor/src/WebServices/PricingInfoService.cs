/*
 * Fetches pricing plans for a set of in-app identifiers from a web service and turns the JSON
 * reply into a PlansInfo. The constructor reads the product name and assembly version once. Load
 * builds the request URL from objects held by CommonServiceLocator, sends it with that name and
 * version as the user agent, and reports any failure to telemetry before passing it on.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using QuareFen.Logging;
using QuareFen.Telemetry;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using MiraLor.Utils.ProductName;
using Newtonsoft.Json;

namespace MiraLor.WebServices
{
    public class PricingInfoService : IPricingInfoService
    {
        private readonly string productName;
        private readonly string productVersion;

        public PricingInfoService(IProductNameProvider productNameProvider)
        {
            productName = productNameProvider.GetName();
            // The version is taken from the executing assembly and reused by every later request.
            productVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public async Task<PlansInfo> Load(IEnumerable<string> inApps, string discountCode = null)
        {
            // A new HttpClient is made for each call and disposed when Load returns or throws.
            using (var httpClient = new HttpClient())
            {
                try
                {
                    var officeSuiteUrlBuilder = CommonServiceLocator.OfficeSuiteBuilder;
                    var appInfo = CommonServiceLocator.AppInfo;

                    // discountCode defaults to null and is handed to the URL builder unchanged.
                    string url = officeSuiteUrlBuilder.BuildPricingInfoServiceUrl(inApps, appInfo.AppId, ApplicationUtils.GetApplicationVersion(), discountCode);

                    Log.WriteRelease(nameof(PricingInfoService), $"Pricing info URL: {url}");
                    var response = await httpClient.SendWithUserAgentAsync(url, productName, productVersion);

                    var result = JsonConvert.DeserializeObject<PlansInfo>(response);
                    return result;
                }
                catch (Exception ex)
                {
                    MsTelemetry.Instance.SendException(ex, false);
                    // A bare throw keeps the original stack trace, so callers still see the
                    // failure after telemetry has recorded it.
                    throw;
                }
            }
        }
    }
}
