/*
 * Asks a web service which in-app products have already had their trial used on a given device,
 * and returns the JSON reply as a string-to-bool map.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using MiraLor.Utils.ProductName;
using Newtonsoft.Json;

namespace MiraLor.WebServices
{
    public class TrialConsumptionService : ITrialConsumptionService
    {
        private readonly string productName;
        private readonly string productVersion;

        /// <summary>
        /// The user agent is built the same way as in PricingInfoService, from the product name and
        /// the executing assembly's version.
        /// </summary>
        public TrialConsumptionService(IProductNameProvider productNameProvider)
        {
            productName = productNameProvider.GetName();
            productVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public async Task<Dictionary<string, bool>> IsTrialConsumed(string deviceId, IEnumerable<string> inApps)
        {
            using (var httpClient = new HttpClient())
            {
                var officeSuiteUrlBuilder = CommonServiceLocator.OfficeSuiteBuilder;

                string url = officeSuiteUrlBuilder.BuildTrialConsumptionServiceUrl(deviceId, inApps);

                // There is no catch here, so network and JSON errors reach the caller without
                // being sent to telemetry.
                var response = await httpClient.SendWithUserAgentAsync(url, productName, productVersion);

                // Keys come from the service reply and are not checked against inApps.
                var result = JsonConvert.DeserializeObject<Dictionary<string, bool>>(response);
                return result;
            }
        }
    }
}
