/*
 * Fetches trial-consumption flags and pricing plans from URLs built by
 * CommonServiceLocator.OfficeSuiteBuilder, sending each GET through SendWithUserAgentAsync.
 * GetPlansInfo rejects an empty in-app list, builds the pricing URL from app id, version, region
 * and discount settings, deserializes the body into PlansInfo and reports missing in-apps to
 * telemetry. JSON failures are reported with a body preview by TryReportPlansInfoFailure, and
 * other non-HTTP failures are sent as exceptions; every failure is rethrown. GetPlanInfo narrows
 * GetPlansInfo to one in-app.
 */
using QuareFen.Diagnostics;
using QuareFen.Logging;
using QuareFen.Telemetry;
using QuareFen.Utils;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.Utils;
using MiraLor.Utils.ProductName;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MiraLor.WebServices
{
    public class CheckoutService : ICheckoutService, IPricingInfoService, ITrialConsumptionService
    {
		private readonly string productName;
		private readonly string productVersion;
		private readonly PartnerDiscount partnerDiscount;
		private readonly ITelemetry telemetry;
		private readonly MethodCallTracker methodCallTracker;

		public CheckoutService(IProductNameProvider productNameProvider, PartnerDiscount partnerDiscount, ITelemetry telemetry)
        {
            // Name and version are read once here and reused as the User-Agent of every request.
            productName = productNameProvider.GetName();
            this.partnerDiscount = partnerDiscount;
            this.telemetry = telemetry;
			this.methodCallTracker = new MethodCallTracker(telemetry);
			productVersion = ApplicationVersion.GetCurrentExecutingVersion().ToString();
		}

		public async Task<Dictionary<string, bool>> IsTrialConsumed(string deviceId, IEnumerable<string> inApps)
		{
			methodCallTracker.SendTelemetryIfOverused(methodName: "IsTrialConsumed");
			using (var httpClient = new HttpClient())
			{
				string requestUrl = CommonServiceLocator.OfficeSuiteBuilder.BuildTrialConsumptionServiceUrl(deviceId, inApps);
				var responseContent = await httpClient.SendWithUserAgentAsync(requestUrl, productName, productVersion);
				// The body is deserialized as a map from string keys to bools; a non-success
				// status propagates as HttpRequestException from SendWithUserAgentAsync.
				return JsonConvert.DeserializeObject<Dictionary<string, bool>>(responseContent);
			}
		}

		public async Task<PlansInfo> GetPlansInfo(IEnumerable<string> inApps, string discountCode = null, bool ignoresGlobalDiscounts = false)
        {
            using (var httpClient = new HttpClient())
            {
                // Declared outside the try so the JSON handler can report them; either may still
                // be null when the failure came earlier.
                string pricingInfoUrl = null;
                string pricingInfoResult = null;

                try
                {
                    // The empty-list exception is caught by the general handler below, sent to
                    // telemetry and rethrown.
                    if (inApps.Count() == 0)
                    {
                        throw new InvalidOperationException("Empty In-apps collection");
                    }

                    methodCallTracker.SendTelemetryIfOverused(methodName: "GetPlansInfo");

                    pricingInfoUrl = CommonServiceLocator.OfficeSuiteBuilder.BuildPricingInfoServiceUrl(
                        inApps,
                        CommonServiceLocator.AppInfo.AppId,
                        ApplicationVersion.GetApplicationVersion(),
                        discountCode,
                        SystemSettings.GetRegion(),
                        SystemSettings.GetRegionalFormat(),
                        ignoresGlobalDiscounts);

                    Log.WriteRelease(nameof(CheckoutService), $"Pricing info URL: {pricingInfoUrl}");

                    pricingInfoResult = await httpClient.SendWithUserAgentAsync(pricingInfoUrl, productName, productVersion);

                    // The Required.Always and AllowNull rules on PlansInfo, Plan and Price make a
                    // missing required key throw here, which lands in the JsonException handler.
                    PlansInfo plansInfo = JsonConvert.DeserializeObject<PlansInfo>(pricingInfoResult);

                    // Only the Briveria partner is checked for in-apps the discount code does not
                    // cover; those get a warning but are still returned.
                    if (!string.IsNullOrEmpty(discountCode))
                    {
                        if (partnerDiscount.IsBriveria())
                        {
                            foreach (KeyValuePair<string, Plan> plan in plansInfo.Plans)
                            {
                                if (plan.Value.Price.Discount is null)
                                {
                                    telemetry.SendMessage(
                                        $"Discount code: {discountCode} is not configured for in-app: {plan.Key}",
                                        SeverityLevel.Warning,
                                        false);
                                }
                            }
                        }
                    }

                    // Example: requesting a, b and c when the response holds a and c reports
                    // "Missing price info for In-Apps: b", and the plans that did arrive are still
                    // returned.
                    if (inApps.Count() != plansInfo.Plans.Count)
                    {
                        List<string> missingInApps = inApps.Except(plansInfo.Plans.Keys).ToList();

                        telemetry.SendMessage(
                            $"Missing price info for In-Apps: {string.Join(", ", missingInApps)}",
                            SeverityLevel.Error,
                            false);
                    }

                    return plansInfo;
                }
                catch (HttpRequestException)
                {
                    throw;
                }
                catch (JsonException jsonEx)
                {
                    this.TryReportPlansInfoFailure(pricingInfoResult, pricingInfoUrl, jsonEx);
                    throw;
                }
                catch (Exception otherException)
                {
                    telemetry.SendException(otherException, false);
                    throw;
                }
            }
        }

		/// <summary>
		/// Best-effort telemetry only: any exception inside is swallowed, and the caller rethrows
		/// the original exception either way.
		/// </summary>
		private void TryReportPlansInfoFailure(string json, string url, Exception ex)
		{
			try
			{
				// The preview is capped at 2048 characters; Math.Min keeps Substring in range for
				// shorter bodies.
				string preview = string.IsNullOrEmpty(json)
					? string.Empty
					: json.Substring(0, Math.Min(json.Length, 2048));

				string firstByte = string.IsNullOrEmpty(json) ? "(empty)" : json[0].ToString();
				// Flags bodies that begin, after optional whitespace and ignoring case, with "<!",
				// "<?", "<html", "<br" or a "<b" tag, which suggests HTML came back instead of
				// JSON.
				bool startsWithHtml = !string.IsNullOrEmpty(json)
									  && Regex.IsMatch(json, @"^\s*(<!|<\?|<html|<br|<b\b)",
													   RegexOptions.IgnoreCase);

				var tags = new Dictionary<string, string>
				{
					["component"] = "checkout_get_plans_info",
					["failure_reason"] = "json_parse",
					["exception_type"] = ex.GetType().FullName,
					["response_first_byte"] = firstByte,
					["response_starts_with_html"] = startsWithHtml ? "true" : "false"
				};

				var data = new Dictionary<string, object>
				{
					["url"] = url,
					["response_length"] = json?.Length ?? 0,
					["response_preview"] = preview,
					["exception_message"] = ex.Message,
					["inner_exception"] = ex.InnerException?.ToString()
				};

				telemetry.SendEvent(
					"Pricing info response was not valid JSON",
					data,
					tags,
					SeverityLevel.Error,
					true
				);
			}
			catch
			{
				// swallow to avoid cascading failures
			}
		}

		/// <summary>
		/// Wraps the single in-app in an array and passes the default ignoresGlobalDiscounts of
		/// false.
		/// </summary>
		public async Task<Plan> GetPlanInfo(string inApp, string discountCode = null)
		{
			var plansInfo = await GetPlansInfo(new string[]{ inApp }, discountCode);

			// Throws KeyNotFoundException when the response lacks this in-app, after GetPlansInfo
			// has already reported it as missing.
			return plansInfo.Plans[inApp];
		}
    }
}
